using UnityEngine;

/// <summary>
/// A findable object in the scene, or its entry in the bottom panel.
/// </summary>
public class HiddenObject : MonoBehaviour {
	
	public tk2dTextMesh text;
	public tk2dTextMesh shadow;
	public tk2dTextMesh number;
	
	[HideInInspector]
	public HiddenObjectData data;
	[HideInInspector]
	public tk2dSprite sprite;
	[HideInInspector]
	public ControllerGame controller;
	[HideInInspector]
	public bool isQuestObject;
	
	/// <summary>
	/// Text modes show the object's text; mode 4 shows it with its shadow.
	/// </summary>
	public void SetText(string t, bool withShadow){
		text.text = t;
		text.Commit();
		shadow.gameObject.SetActive(withShadow);
		shadow.text = t;
		shadow.Commit();
	}
	
	public void ShowNumbers(string name){
		number.gameObject.SetActive(true);
		number.text = name;
		number.Commit();
	}
	
	// Shows testers, over this scene object, the number and click area of the panel entry tapped.
	public void DebugOn(ControllerGame controller, HiddenObject panelItem){
		ShowNumbers(panelItem.data.name+" "+panelItem.data.rect);
	}
	
	public void Kill(){
		Destroy(gameObject);
	}
	
	public void Hint3(GameObject explosionPrefab){
		GameObject explosion = (GameObject) Instantiate(explosionPrefab);
		explosion.transform.parent = transform.parent;
		explosion.transform.localPosition = transform.localPosition;
		Kill();
	}
	
	void OnClick(){
		controller.OnClickObject(this);
	}
}
