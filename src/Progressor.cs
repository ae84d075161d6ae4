using UnityEngine;

/// <summary>
/// The progress bar: the bar fills with the share found, the text shows found of total.
/// </summary>
public class Progressor : MonoBehaviour {
	
	public tk2dSprite bar;
	public tk2dTextMesh text;
	
	public void SetProgress(int found,int total){
		bar.scale = new Vector3((float)found/total,1,1);
		text.text = found+"/"+total;
		text.Commit();
	}
}
