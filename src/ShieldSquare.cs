/// <summary>
/// A four-sided perimeter shield: one number card n takes 4 × n off the attack, e.g. 3 takes 12.
/// </summary>
public class ShieldSquare : Shield
{
	private void OnEnable()
	{
		this.cardName = "d2";
		this.bcardName = "Bd2";
		this.publicName = "Square Perimeter Shield";
		this.helpText1 = "select one number card";
		this.function = CardFunction.defense;
		this.techType = TechCardType.ShieldSquare;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
		this.sides = 4;
	}
}
