using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Display texts by key, from the "key=text" lines of Resources/strings.txt.
/// </summary>
public class Texts {
	
	private static Dictionary<string,string> texts;
	
	public static string Get(string key){
		if(texts==null){
			texts = new Dictionary<string,string>();
			foreach(string line in (Resources.Load("strings") as TextAsset).text.Split('\n')){
				int i = line.IndexOf('=');
				if(i>0)texts[line.Substring(0,i)] = line.Substring(i+1).Trim();
			}
		}
		return texts[key];
	}
}
