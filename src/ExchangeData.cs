/// <summary>
/// Hands the menu's choice to the round scene.
/// </summary>
public class ExchangeData {
	public static Quest quest;
	public static LevelData level;
}
