// Stand-in for the Unity engine (UnityEngine), which can't run here: only the members that this
// project calls, written from their callers. It also does the engine's frame work on simulated time
// that the host advances with Engine.Run: Awake, Start and Update of active behaviours, Invoke
// timers, delayed Destroy and SendMessage. Nothing is drawn or heard: sounds played and scenes
// loaded are written to Engine.log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	/// <summary>
	/// Equality here is exact; Unity's Vector3 == treats vectors a tiny distance apart as equal.
	/// </summary>
	public record struct Vector3(float x, float y, float z) {
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	/// <summary>
	/// Unity's Color compares approximately and prints as RGBA(...) with three decimals; this
	/// record compares exactly and prints in record form.
	/// </summary>
	public record struct Color(float r, float g, float b, float a) {
		public static readonly Color white = new Color(1, 1, 1, 1);
	}

	public record struct Rect(float x, float y, float width, float height) {
		public bool Contains(Vector3 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
	}

	public record struct Bounds(Vector3 center, Vector3 size);

	public static class Mathf {
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
	}

	public enum KeyCode { Escape, Menu, Home }

	public static class Input {
		/// <summary>The key that the host holds down for one frame.</summary>
		public static KeyCode? keyDown;
		public static Vector3 mousePosition;
		public static bool GetKeyDown(KeyCode key) => keyDown == key;
	}

	public static class Time {
		/// <summary>
		/// Both read the simulated clock; in Unity time is scaled and fixed per frame, and
		/// realtimeSinceStartup is the real clock.
		/// </summary>
		public static float time => (float)Engine.now;
		public static float realtimeSinceStartup => (float)Engine.now;
	}

	public static class SystemInfo {
		/// <summary>
		/// A fixed value; Unity reports the running device's graphics API.
		/// </summary>
		public static string graphicsDeviceVersion = "OpenGL ES 2.0";
	}

	public class HideInInspector : Attribute { }

	public class Object {
		public string name;

		/// <summary>Copies a GameObject with its children and components; references inside the copy
		/// point into the copy, and arrays, lists and materials are copied too.</summary>
		public static Object Instantiate(Object original) {
			var map = new Dictionary<object, object>();
			GameObject copy = Copy((GameObject)original, map);
			copy.name += "(Clone)";
			copy.transform.parent = null;
			foreach (Component c in map.Values.OfType<Component>())
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(c, Fix(f.GetValue(c), map));
			return copy;
		}

		static GameObject Copy(GameObject g, Dictionary<object, object> map) {
			var copy = new GameObject(g.name) { activeSelf = g.activeSelf };
			map[g] = copy;
			copy.components.Clear();
			foreach (Component c in g.components) {
				var n = (Component)c.MemberwiseClone();
				copy.components.Add(n);
				map[c] = n;
			}
			copy.transform = (Transform)map[g.transform];
			foreach (GameObject child in g.Children()) Copy(child, map);
			return copy;
		}

		static object Fix(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			if (v is Material material) return new Material(material);
			if (v is IList list) {
				IList c = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), list);
				for (int i = 0; i < c.Count; i++) c[i] = Fix(c[i], map);
				return c;
			}
			return v;
		}

		public static void Destroy(Object obj, float t = 0) {
			Engine.timers.Add(new Engine.Timer { act = ((GameObject)obj).Remove, due = Engine.now + t });
		}
	}

	public class GameObject : Object {
		public Transform transform;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public Collider collider => GetComponent<Collider>();
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public void SendMessage(string method) {
			// A method no component has is skipped silently; Unity by default logs an error when
			// nothing receives the message.
			foreach (Component c in components.ToList()) Engine.Call(c, method);
		}

		internal List<GameObject> Children() => Engine.objects.Where(o => o.transform.parent == transform).ToList();

		internal void Remove() {
			foreach (GameObject child in Children()) child.Remove();
			Engine.objects.Remove(this);
			Engine.timers.RemoveAll(t => t.owner != null && t.owner.gameObject == this);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Renderer renderer => gameObject.GetComponent<Renderer>();
	}

	public class Transform : Component {
		/// <summary>
		/// Setting parent keeps localPosition; Unity's parent setter keeps the world position
		/// instead.
		/// </summary>
		public Transform parent;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
	}

	public class Collider : Component {
		public bool enabled = true;
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class MonoBehaviour : Component {
		internal bool awoken, started;
		public void Invoke(string method, float time) => InvokeRepeating(method, time, 0);
		public void InvokeRepeating(string method, float time, float repeatRate) {
			Engine.timers.Add(new Engine.Timer { owner = this, method = method, act = () => Engine.Call(this, method), due = Engine.now + time, rate = repeatRate });
		}
		public void CancelInvoke(string method) => Engine.timers.RemoveAll(t => t.owner == this && t.method == method);
	}

	public class Shader : Object { }

	public class Texture : Object {
		public int width, height;
	}

	public class Material : Object {
		public Shader shader;
		public Color color = Color.white;
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material() { }
		public Material(Material source) {
			shader = source.shader;
			color = source.color;
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Texture GetTexture(string name) => textures.GetValueOrDefault(name);
		public void SetTexture(string name, Texture texture) => textures[name] = texture;
	}

	public class TextAsset : Object {
		public string text;
	}

	public class AudioClip : Object { }

	public class AudioSource : Component {
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Engine.log.Add("sound " + clip.name);
	}

	public static class Application {
		/// <summary>
		/// Unity switches scenes; this only logs the name and empties the scene at once, building
		/// nothing.
		/// </summary>
		public static void LoadLevel(string name) {
			Engine.log.Add("scene " + name);
			Engine.Clear();
		}
	}

	/// <summary>Reads Resources/ beside the build output: .txt as TextAsset, .png as Texture (its size
	/// from the file), anything else as AudioClip.</summary>
	public static class Resources {
		public static Object Load(string path) {
			string name = Path.GetFileName(path);
			string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path)), name + ".*").FirstOrDefault();
			if (file == null) return null;
			if (file.EndsWith(".txt")) return new TextAsset { name = name, text = File.ReadAllText(file) };
			if (!file.EndsWith(".png")) return new AudioClip { name = name };
			byte[] b = File.ReadAllBytes(file);
			return new Texture { name = name, width = b[18] << 8 | b[19], height = b[22] << 8 | b[23] };
		}
	}

	/// <summary>The host's side of the stand-in: the objects of the loaded scene, the simulated clock
	/// and what was heard or loaded since the host last read the log.</summary>
	public static class Engine {
		public const float frame = 0.05f;
		public static List<GameObject> objects = new List<GameObject>();
		public static List<string> log = new List<string>();
		internal static List<Timer> timers = new List<Timer>();
		internal static double now;

		internal class Timer {
			public MonoBehaviour owner;
			public string method;
			public Action act;
			public double due;
			public float rate;
		}

		/// <summary>Unloads the scene.</summary>
		public static void Clear() {
			objects.Clear();
			timers.Clear();
		}

		/// <summary>Runs frames for that much time, and at least one.</summary>
		public static void Run(float seconds) {
			double end = now + seconds - frame / 2;
			do Frame(); while (now < end);
		}

		static void Frame() {
			now += frame;
			var live = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour b in live) if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			foreach (MonoBehaviour b in live) if (!b.started) { b.started = true; Call(b, "Start"); }
			foreach (MonoBehaviour b in live) if (objects.Contains(b.gameObject)) Call(b, "Update");
			for (Timer t; (t = timers.Where(x => x.due <= now + 0.001).OrderBy(x => x.due).FirstOrDefault()) != null; t.act())
				if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
		}

		internal static void Call(object target, string method) {
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}
}
