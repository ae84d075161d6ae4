using UnityEngine;

public class Settings {
	
	/// <summary>
	/// Seconds since the game started, whether paused or not.
	/// </summary>
	public static float CurrentSystemTime(){
		return Time.realtimeSinceStartup;
	}
}
