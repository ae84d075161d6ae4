/// <summary>
/// The level chosen for the round.
/// </summary>
public class LevelData {
	public int levelNo;
	public int side;
	public int mode;
	public int index;
}
