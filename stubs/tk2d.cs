// Stand-in for 2D Toolkit's sprite and text mesh, which can't be had here: only the members that this
// project calls. A sprite shows the image on its renderer's material, or a named sprite of its
// collection; a text mesh shows its text. Nothing is drawn: the host prints them.
using UnityEngine;

public class tk2dSprite : MonoBehaviour {
	public Vector3 scale = new Vector3(1, 1, 1);
	public string spriteName;

	public void SetSprite(string name) {
		spriteName = name;
	}

	/// <summary>The image's size times the scale.</summary>
	public Bounds GetUntrimmedBounds() {
		Texture t = renderer.material.mainTexture;
		return new Bounds(new Vector3(), new Vector3(t.width * scale.x, t.height * scale.y, 0));
	}
}

public class tk2dTextMesh : MonoBehaviour {
	public string text = "";
	public Color color = Color.white;

	/// <summary>The stand-in builds no mesh: the text shows as it is set.</summary>
	public void Commit() { }
}
