using UnityEngine;

/// <summary>
/// Time is up.
/// </summary>
public class DialogTimesUp : MonoBehaviour {
	
	[HideInInspector]
	public bool isVisible;
	
	public void Show(){
		isVisible = true;
		gameObject.SetActive(true);
	}
}
