using UnityEngine;

/// <summary>
/// The bomb: every object of the panel explodes and counts as found.
/// </summary>
public class ControllerBombButton : MonoBehaviour {
	
	public ControllerGame controller;
	public GameObject explosionPrefab;
	
	void OnClick(){
		if(controller.IsComplete() || controller.IsBombEnabled())return;
		controller.StartBomb();
		controller.BombAll(explosionPrefab);
		// The bomb runs until the refilled entries have slid in.
		Invoke("Finish",1);
	}
	
	public void Finish(){
		controller.FinishBomb();
	}
}
