/// <summary>
/// An unstoppable attack playing all four number cards, summed by WholeHand; its help text says the
/// larger sum wins.
/// </summary>
public class UnstoppableGreater : WholeHand
{
	private void OnEnable()
	{
		this.cardName = "ua4";
		this.bcardName = "Bua4";
		this.publicName = "Unstoppable Attack Greater Than";
		this.helpText1 = "your whole hand is played, the larger sum wins";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppableGreater;
		this.minNumberCards = 4;
		this.maxNumberCards = 4;
		this.activationValue = null;
	}
}
