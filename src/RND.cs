public class RND {
	
	private static System.Random random = new System.Random();
	
	/// <summary>
	/// A random int from min to max, max excluded.
	/// </summary>
	public static int Range(int min,int max){
		return random.Next(min,max);
	}
}
