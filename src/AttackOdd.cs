/*
 * Checks an odd-number attack by summing every selected card; the outcome is valid only when the
 * sum leaves remainder 1 on division by 2, and the sum is kept as the value either way.
 */
using System.Collections.Generic;
using System.Linq;

public class AttackOdd : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();
		calculatedValue = cardHand.Sum();

		// An empty hand sums to 0 and is rejected as even.
		if (calculatedValue % 2 == 1)
		{
			result.isValid = true;
			result.formula = string.Format("{0} is odd", calculatedValue);
		}
		else
		{
			result.isValid = false;
			result.formula = string.Format("{0} is even", calculatedValue);
		}

		result.value = calculatedValue;

		return result;
	}

	private void OnEnable()
	{
		this.cardName = "a5";
		this.bcardName = "Ba5";
		this.publicName = "Odd Number";
		this.helpText1 = "select up to four number cards";
		this.function = CardFunction.attack;
		this.techType = TechCardType.AttackOdd;
		this.minNumberCards = 1;
		this.maxNumberCards = 4;
		this.activationValue = null;
	}
}
