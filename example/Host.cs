// The engine's part of the example: builds the round scene in code as the Unity scene and its
// prefabs hold it, every inspector field wired, runs frames and takes typed commands.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Set by the --no-diffuse option; Play then leaves the controller's shaderDiffuse null instead of
/// a shader named Diffuse.
/// </summary>
public class Host {
	public bool noDiffuse;
	/// <summary>Level, side, mode and index for the controller's debug fields, or null.</summary>
	public int[] debugRound;
	/// <summary>
	/// Replaced by each play; before the first play it is null, so every command but play needs a
	/// play first.
	/// </summary>
	public ControllerGame game;
	public ControllerHintButton hint;
	public GameObject bomb;
	/// <summary>What a tap on the scene reaches first: the dialogs over the scene panel.</summary>
	GameObject[] taps;

	/// <summary>
	/// Splits the line on spaces, runs the command named by the first word, then appends every log
	/// line the frames of that command wrote and clears the log, so each call returns only its own
	/// sounds and scene loads. An empty line throws on a[0]. Do catches nothing: the caller prints
	/// the message.
	/// </summary>
	public string Do(string line) {
		string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var o = new StringBuilder();
		switch (a[0]) {
			// "play 1 1 1 1 12" passes [1,1,1,1,12]; any word that is not an int throws before
			// anything is built.
			case "play": Play(a.Skip(1).Select(int.Parse).ToArray()); break;
			case "click":
				// Same coordinates that ScreenOf gives, y counted from the bottom, so a test can
				// click where show prints an object.
				Input.mousePosition = new Vector3(float.Parse(a[1]), float.Parse(a[2]), 0);
				Tap(taps.First(g => g.activeInHierarchy));
				break;
			// The third word is read only when the second is neither hint nor bomb, as in "press
			// slot 2", which taps entry 2 of Slots; a null entry there throws.
			case "press": Tap(a[1] == "hint" ? hint.gameObject : a[1] == "bomb" ? bomb : Slots()[int.Parse(a[2])].gameObject); break;
			case "key":
				// The key is held for exactly one frame, so an Update sees GetKeyDown once, and is
				// released before the next command.
				Input.keyDown = Enum.Parse<KeyCode>(a[1]);
				Engine.Run(0);
				Input.keyDown = null;
				break;
			case "wait": Engine.Run(float.Parse(a[1])); break;
			case "show":
				// Prints from each root, in creation order.
				foreach (GameObject g in Engine.objects.Where(g => g.transform.parent == null).ToList()) Show(g, "", o);
				break;
			default: throw new ArgumentException("unknown command " + a[0]);
		}
		foreach (string e in Engine.log) o.AppendLine(e);
		Engine.log.Clear();
		return o.ToString();
	}

	/// <summary>The controller's slots, as a tap on the bottom panel finds them.</summary>
	public HiddenObject[] Slots() => (HiddenObject[])typeof(ControllerGame).GetField("targetObjects", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);

	/// <summary>NGUI's OnClick reaches an object of the loaded scene only where its collider is
	/// enabled; the frame then runs on.</summary>
	static void Tap(GameObject g) {
		// An object already removed from the scene or with its collider off takes no tap, but the
		// frame below still runs.
		if (Engine.objects.Contains(g) && g.collider.enabled) g.SendMessage("OnClick");
		// Run(0) runs exactly one frame: its end is now minus half a frame, and the do-while runs
		// once.
		Engine.Run(0);
	}

	/// <summary>Screen pixels, y from the bottom.</summary>
	public static Vector3 ScreenOf(Transform t) {
		// Sums localPosition up the parent chain and ignores scale: Lights at (512,-300) under
		// Scene at (0,600) prints at 512,300.
		Vector3 p = t.parent == null ? new Vector3() : ScreenOf(t.parent);
		return new Vector3(p.x + t.localPosition.x, p.y + t.localPosition.y, 0);
	}

	static void Show(GameObject g, string indent, StringBuilder o) {
		// An inactive object hides its whole subtree.
		if (!g.activeSelf) return;
		Vector3 p = ScreenOf(g.transform), s = g.transform.localScale;
		o.Append($"{indent}{g.name} at {p.x:0},{p.y:0}");
		if (s != new Vector3(1, 1, 1)) o.Append($" scale {s.x:0.##},{s.y:0.##}");
		var sprite = g.GetComponent<tk2dSprite>();
		// The fill shows a progress bar's share: five of ten found gives "fill 0.5".
		if (sprite?.spriteName != null) o.Append($" sprite {sprite.spriteName}" + (sprite.scale.x != 1 ? $" fill {sprite.scale.x:0.##}" : ""));
		Material m = sprite?.renderer.material;
		if (m?.mainTexture != null) {
			// Texture size times sprite scale, as the tk2d stub computes it.
			Vector3 size = sprite.GetUntrimmedBounds().size;
			o.Append($" image {m.mainTexture.name} {size.x:0}x{size.y:0}" + (m.shader != null ? " shader " + m.shader.name : "") + (m.color != Color.white ? $" {m.color}" : ""));
		}
		var text = g.GetComponent<tk2dTextMesh>();
		// Text meshes start with "", so only texts that were set are printed.
		if (text != null && text.text != "") o.Append($" text \"{text.text}\"" + (text.color != Color.white ? $" {text.color}" : ""));
		o.AppendLine();
		foreach (GameObject c in Engine.objects.Where(c => c.transform.parent == g.transform).ToList()) Show(c, indent + "  ", o);
	}

	/// <summary>Sets ExchangeData as the menu does and loads the round scene afresh.</summary>
	void Play(int[] p) {
		// Fewer than four numbers give no level and fewer than five no quest: "play 1 1 1 1 12"
		// picks level 1, side 1, mode 1, index 1 and a quest for subject 12.
		ExchangeData.level = p.Length < 4 ? null : new LevelData { levelNo = p[0], side = p[1], mode = p[2], index = p[3] };
		ExchangeData.quest = p.Length < 5 ? null : new Quest { subject = p[4] };
		// Drops the last round's objects and pending timers before the new scene is built.
		Engine.Clear();
		// Prefabs stays inactive, so its children never get Awake, Start or Update and serve only
		// as templates to copy.
		Transform prefabs = Make("Prefabs", null, 0, 0, false).transform;
		GameObject game = Make("Game", null, 0, 0);
		// Every field below is wired before the closing Engine.Run, whose first frame runs the
		// controller's Awake and Start.
		ControllerGame cg = this.game = game.AddComponent<ControllerGame>();
		if (debugRound != null) {
			cg.debug = true;
			cg.debugLevel = debugRound[0];
			cg.debugSide = debugRound[1];
			cg.debugMode = debugRound[2];
			cg.debugIndex = debugRound[3];
		}
		cg.taxesPrefab = Text(Make("taxes", prefabs, 0, 0), new Color(1, 0, 0, 1)).gameObject;
		cg.hiddenObjectPrefab = Hidden(prefabs, "hiddenObject", true);
		cg.prizeObjectPrefab = Sprite(Make("prize", prefabs, 0, 0), "prize").gameObject;
		cg.staticObjectPrefab = Sprite(Make("staticObject", prefabs, 0, 0), null).gameObject;
		cg.killPrefab = Sprite(Make("kill", prefabs, 0, 0), "kill").gameObject;
		cg.hiddenObjectMode1Prefab = Hidden(prefabs, "mode1", true);
		cg.hiddenObjectMode2Prefab = Hidden(prefabs, "mode2", true);
		cg.hiddenObjectMode2Prefab.GetComponent<Renderer>().material.color = new Color(0, 0, 0, 1);
		cg.hiddenObjectMode3Prefab = Hidden(prefabs, "mode3", false);
		cg.hiddenObjectMode4Prefab = Hidden(prefabs, "mode4", false);

		// Scene at y 600: a child at local y -70 prints at screen y 530.
		GameObject scene = Make("Scene", null, 0, 600);
		scene.AddComponent<Collider>();
		cg.panel = scene.AddComponent<DraggablePanel>();
		cg.panel.controller = cg;
		cg.parent = scene.transform;
		cg.lights = Sprite(Make("Lights", scene.transform, 512, -300, false), "lights").gameObject;
		cg.shaderDiffuse = noDiffuse ? null : new Shader { name = "Diffuse" };
		cg.bottomPanelParent = Make("BottomPanel", null, 250, 40).transform;
		cg.textTimer = Text(Make("Timer", null, 60, 570), Color.white);
		cg.textDebug = Text(Make("Debug", null, 400, 570, false), Color.white);
		cg.progressor = Make("Progress", null, 800, 570).AddComponent<Progressor>();
		cg.progressor.bar = Sprite(Make("bar", cg.progressor.transform, 0, 0), "bar");
		cg.progressor.text = Text(Make("text", cg.progressor.transform, 0, -20), Color.white);

		cg.dialogPaused = Make("DialogPaused", null, 512, 300, false).AddComponent<DialogPaused>();
		cg.dialogPaused.controller = cg;
		cg.dialogSuccess = Make("DialogSuccess", null, 512, 300, false).AddComponent<DialogSuccess>();
		cg.dialogSuccess.textHints = Text(Make("hints", cg.dialogSuccess.transform, 0, 0), Color.white);
		cg.dialogTimesUp = Make("DialogTimesUp", null, 512, 300, false).AddComponent<DialogTimesUp>();
		// The scene gets its collider at creation; the loop adds one to each dialog so Tap accepts
		// them.
		taps = new[] { cg.dialogPaused.gameObject, cg.dialogSuccess.gameObject, cg.dialogTimesUp.gameObject, scene };
		foreach (GameObject g in taps) g.AddComponent<Collider>();

		GameObject button = Make("HintButton", null, 900, 40);
		button.AddComponent<Collider>();
		hint = button.AddComponent<ControllerHintButton>();
		hint.controller = cg;
		// Eight dots ten pixels apart: i 0 sits at x -35 and i 7 at 35, under the button.
		hint.pipki = Enumerable.Range(0, 8).Select(i => Sprite(Make("pipka" + i, button.transform, i * 10 - 35, -25), "pipka-blue")).ToArray();
		hint.hintDialog = Make("HintDialog", Make("anchor", button.transform, -500, -440).transform, 0, 0);
		hint.hintText = Text(Make("text", hint.hintDialog.transform, 0, 0), Color.white);
		hint.hintShadow = Text(Make("shadow", hint.hintDialog.transform, 2, -2), new Color(0, 0, 0, 1));

		bomb = Make("BombButton", null, 980, 40);
		bomb.AddComponent<Collider>();
		var bombButton = bomb.AddComponent<ControllerBombButton>();
		bombButton.controller = cg;
		// Copies made from this prefab are named "explosion(Clone)", which the tests count.
		bombButton.explosionPrefab = Sprite(Make("explosion", prefabs, 0, 0), "explosion").gameObject;
		Engine.Run(0);
	}

	/// <summary>
	/// The constructor registers the object in Engine.objects, which is the scene that Tap, show
	/// and Frame read.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, bool active = true) {
		var g = new GameObject(name);
		g.transform.parent = parent;
		g.transform.localPosition = new Vector3(x, y, 0);
		g.SetActive(active);
		return g;
	}

	static tk2dSprite Sprite(GameObject g, string name) {
		// The Renderer comes first, since a sprite reaches its material through its object's
		// Renderer.
		g.AddComponent<Renderer>();
		var s = g.AddComponent<tk2dSprite>();
		s.spriteName = name;
		return s;
	}

	static tk2dTextMesh Text(GameObject g, Color color) {
		var t = g.AddComponent<tk2dTextMesh>();
		t.color = color;
		return t;
	}

	/// <summary>A findable object's prefab: a picture or a text, with its shadow and its number.</summary>
	static GameObject Hidden(Transform prefabs, string name, bool picture) {
		GameObject g = Make(name, prefabs, 0, 0);
		if (picture) Sprite(g, null);
		// A copy keeps its collider off until something turns it on, and Tap ignores it until
		// then.
		g.AddComponent<Collider>().enabled = false;
		var h = g.AddComponent<HiddenObject>();
		// Only text prefabs show their text at once; shadow and number start hidden, and SetText
		// and ShowNumbers turn them on.
		h.text = Text(Make("text", g.transform, 0, 0, !picture), Color.white);
		h.shadow = Text(Make("shadow", g.transform, 1, -1, false), new Color(0, 0, 0, 1));
		h.number = Text(Make("number", g.transform, 0, 30, false), new Color(1, 1, 0, 1));
		return g;
	}
}
