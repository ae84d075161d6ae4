using UnityEngine;

/// <summary>
/// One findable object: its number, click area, object in the scene and display text.
/// </summary>
public class HiddenObjectData {
	public int index;
	public string name;
	public Rect rect;
	public HiddenObject ho;
	public string text;
	public bool isHinted;
}
