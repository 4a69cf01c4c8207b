/// <summary>
/// Squares the other card of a hand that holds a 2, so [2, 5] gives 25; a hand without a 2 is
/// invalid.
/// </summary>
public class AttackExponent : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(System.Collections.Generic.List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();
		if (cardHand.Contains(2))
		{
			// Remove drops only the first 2, so [2, 2] squares the other 2 into 4; Add then puts
			// the 2 back at the end, which reorders the caller's list.
			cardHand.Remove(2);
			calculatedValue = cardHand[0] * cardHand[0];
			result.value = calculatedValue;
			result.isValid = true;
			result.formula = string.Format("{0} x {1} = {2}", cardHand[0], cardHand[0], calculatedValue);
			cardHand.Add(2);
			return result;
		}

		result.value = calculatedValue;
		result.isValid = false;
		result.formula = "invalid attack";
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "a3";
		this.bcardName = "Ba3";
		this.publicName = "Exponent";
		this.helpText1 = "select two cards (you must include a 2)";
		this.function = CardFunction.attack;
		this.techType = TechCardType.AttackExponent;
		this.minNumberCards = 2;
		this.maxNumberCards = 2;
		this.activationValue = 2;
	}
}
