using System.Collections.Generic;

/// <summary>
/// The player's progress while the game runs: items 0..8 found on each level, and the rounds won on
/// each level, which are its difficulty.
/// </summary>
public class Game {
	
	public static Game current = new Game();
	
	private Dictionary<int,int> wins = new Dictionary<int,int>();
	private HashSet<int> found = new HashSet<int>();
	
	public int GetDifficulty(int level){
		int n;
		wins.TryGetValue(level,out n);
		return n;
	}
	
	public void Success(int level){
		wins[level] = GetDifficulty(level)+1;
	}
	
	public bool Finded(int level,int item){
		return found.Contains(level*9+item);
	}
	
	public void Find(int level,int item){
		found.Add(level*9+item);
	}
}
