/// <summary>
/// An empty Character subclass with no overrides or fields.
/// </summary>
public class Chara_19 : Character
{
	
}
