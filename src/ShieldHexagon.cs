/// <summary>
/// A six-sided perimeter shield: one number card n takes 6 × n off the attack, e.g. 3 takes 18.
/// </summary>
public class ShieldHexagon : Shield
{
	private void OnEnable()
	{
		this.cardName = "d4";
		this.bcardName = "Bd4";
		this.publicName = "Hexagon Perimeter Shield";
		this.helpText1 = "select one number card";
		this.function = CardFunction.defense;
		this.techType = TechCardType.ShieldHexagon;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
		this.sides = 6;
	}
}
