/// <summary>
/// A three-sided perimeter shield: one number card n takes 3 × n off the attack, e.g. 3 takes 9.
/// </summary>
public class ShieldTriangle : Shield
{
	private void OnEnable()
	{
		this.cardName = "d1";
		this.bcardName = "Bd1";
		this.publicName = "Triangle Perimeter Shield";
		this.helpText1 = "select one number card";
		this.function = CardFunction.defense;
		this.techType = TechCardType.ShieldTriangle;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
		this.sides = 3;
	}
}
