/// <summary>
/// The six sounds; Player.match loads a GameManager clip under each name.
/// </summary>
public enum GameSound
{
	attack,
	defense,
	damage,
	unstoppableAttack,
	flip,
	shield
}
