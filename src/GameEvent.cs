/// <summary>
/// Whose attack or defense is happening: one value per player and role.
/// </summary>
public enum GameEvent
{
	Player1Attack,
	Player1Defense,
	Player2Attack,
	Player2Defense
}
