/// <summary>
/// An unstoppable attack card that only sets its card data: exactly one number card, with no
/// activation value.
/// </summary>
public class UnstoppableProbability : TechCard
{
	// the scenes run probability time themselves
	private void OnEnable()
	{
		this.cardName = "ua6";
		this.bcardName = "Bua6";
		this.publicName = "Probability";
		this.helpText1 = "Try to guess your opponent's largest card!";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppableProbability;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
	}
}
