/*
 * Plays the game music clip, loaded from Resources, at the origin.
 */
using UnityEngine;

public class MusicManager {
	
	public static void PlayGame(){
		AudioSource.PlayClipAtPoint(Resources.Load("Music/game") as AudioClip,new Vector3(0,0,0));
	}
}
