/// <summary>
/// A five-sided perimeter shield: one number card n takes 5 × n off the attack, e.g. 3 takes 15.
/// </summary>
public class ShieldPentagon : Shield
{
	private void OnEnable()
	{
		this.cardName = "d3";
		this.bcardName = "Bd3";
		this.publicName = "Pentagon Perimeter Shield";
		this.helpText1 = "select one number card";
		this.function = CardFunction.defense;
		this.techType = TechCardType.ShieldPentagon;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
		this.sides = 5;
	}
}
