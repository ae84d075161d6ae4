using UnityEngine;

/// <summary>
/// The pause dialog: while it shows, the round is paused.
/// </summary>
public class DialogPaused : MonoBehaviour {
	
	public ControllerGame controller;
	
	[HideInInspector]
	public bool isVisible;
	
	public void Show(){
		isVisible = true;
		gameObject.SetActive(true);
		controller.OnPauseOn();
	}
	
	public void ClickContinue(){
		isVisible = false;
		gameObject.SetActive(false);
		controller.OnContinue();
	}
}
