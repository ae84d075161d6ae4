/*
 * Plays the round's sound effects by name: each public method passes its name to Play, which loads
 * that clip from Resources/Sounds and plays it at the origin.
 */
using UnityEngine;

public class SoundManager {
	
	public static void PlayTimeout(){ Play("timeout"); }
	public static void PlayTick(){ Play("tick"); }
	public static void PlayCollect(){ Play("collect"); }
	public static void PlayWins(){ Play("wins"); }
	public static void PlayError(){ Play("error"); }
	public static void PlayTouch(){ Play("touch"); }
	public static void PlayWin(){ Play("win"); }
	public static void PlayPauseOn(){ Play("pause_on"); }
	
	private static void Play(string name){
		AudioSource.PlayClipAtPoint(Resources.Load("Sounds/"+name) as AudioClip,new Vector3(0,0,0));
	}
}
