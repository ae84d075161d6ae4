/// <summary>
/// A quest from the menu; subject is the index of the object that it asks for.
/// </summary>
public class Quest {
	public int subject;
}
