using UnityEngine;

/// <summary>
/// The scene panel: passes taps on the scene to the round, and in mode 5 without the diffuse shader
/// holds the lights.
/// </summary>
public class DraggablePanel : MonoBehaviour {
	
	public ControllerGame controller;
	
	private Transform lights;
	
	public void SetLights(Transform lights){
		this.lights = lights;
	}
	
	/// <summary>
	/// Without lights (other modes, or the diffuse shader) there is nothing to move.
	/// </summary>
	public void LightsTo(Vector3 position){
		if(lights==null)return;
		lights.localPosition = new Vector3(position.x,position.y,lights.localPosition.z);
	}
	
	void OnClick(){
		controller.OnClick(Input.mousePosition);
	}
}
