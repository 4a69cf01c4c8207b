/// <summary>
/// An eight-sided perimeter shield: one number card n takes 8 × n off the attack, e.g. 3 takes 24.
/// </summary>
public class ShieldOctagon : Shield
{
	private void OnEnable()
	{
		this.cardName = "d5";
		this.bcardName = "Bd5";
		this.publicName = "Octagon Perimeter Shield";
		this.helpText1 = "select one number card";
		this.function = CardFunction.defense;
		this.techType = TechCardType.ShieldOctagon;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
		this.sides = 8;
	}
}
