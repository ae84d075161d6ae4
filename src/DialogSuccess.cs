using UnityEngine;

/// <summary>
/// The round is won; shows the hints used.
/// </summary>
public class DialogSuccess : MonoBehaviour {
	
	public tk2dTextMesh textHints;
	
	[HideInInspector]
	public bool isVisible;
	
	public void Prepare(int hintsUsed){
		textHints.text = "Hints used: "+hintsUsed;
		textHints.Commit();
	}
	
	public void Show(){
		isVisible = true;
		gameObject.SetActive(true);
	}
}
