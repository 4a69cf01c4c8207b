/// <summary>
/// The play role each tech card sets as its function in OnEnable.
/// </summary>
public enum CardFunction
{
	attack,
	defense,
	both,
	unstoppableAttack,
	ultimateDefense,
	counterAttack
}
