using UnityEngine;

public class DestroyWithAlpha {
	
	/// <summary>
	/// Leaves the round for the named scene.
	/// </summary>
	public static void Activate(string scene){
		Application.LoadLevel(scene);
	}
}
