using System.Text.RegularExpressions;
using UnityEngine;

public class Constants {
	
	/// <summary>
	/// Testers' select switch: every panel entry shows its number and can be tapped.
	/// </summary>
	public static bool DEBUG_SELECT = false;
	
	public static int ITEMS_TO_FIND = 20;
	
	public static int GL_VERSION = int.Parse(Regex.Match(SystemInfo.graphicsDeviceVersion,"\\d+").Value);
}
