using UnityEngine;

public class Utils {
	
	public static void Load(tk2dSprite sprite, string path){
		sprite.renderer.material.mainTexture = Resources.Load(path) as Texture;
	}
	
	/// <summary>
	/// The normal map stands beside the image, its name ending in "_n".
	/// </summary>
	public static void LoadWithNormals(tk2dSprite sprite, string path){
		Load(sprite,path);
		sprite.renderer.material.SetTexture("_BumpMap",Resources.Load(path+"_n") as Texture);
	}
	
	public static void SetShader(tk2dSprite sprite, Shader shader, Color color){
		sprite.renderer.material.shader = shader;
		sprite.renderer.material.color = color;
	}
}
