/// <summary>
/// An unstoppable attack playing all four number cards, summed by WholeHand; its help text says the
/// smaller sum wins.
/// </summary>
public class UnstoppableLess : WholeHand
{
	private void OnEnable()
	{
		this.cardName = "ua5";
		this.bcardName = "Bua5";
		this.publicName = "Unstoppable Attack Less Than";
		this.helpText1 = "your whole hand is played, the smaller sum wins";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppableLess;
		this.minNumberCards = 4;
		this.maxNumberCards = 4;
		this.activationValue = null;
	}
}
