/// <summary>
/// Two difficulty levels, with easy as 0 and hard as 1.
/// </summary>
public enum Difficulty
{
	easy,
	hard
}
