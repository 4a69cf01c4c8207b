/*
 * Checks an even-number attack by summing every selected card; the outcome is valid only when that
 * sum is even, and the sum is kept as the value either way.
 */
using System.Collections.Generic;
using System.Linq;

public class AttackEven : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		calculatedValue = cardHand.Sum();

		// An empty hand sums to 0, which counts as even.
		if (calculatedValue % 2 == 0)
		{
			result.isValid = true;
			result.formula = string.Format("{0} is even", calculatedValue);
		}
		else
		{
			result.isValid = false;
			result.formula = string.Format("{0} is odd", calculatedValue);
		}

		result.value = calculatedValue;

		return result;
	}

	private void OnEnable()
	{
		this.cardName = "a4";
		this.bcardName = "Ba4";
		this.publicName = "Even Number";
		this.helpText1 = "select up to four number cards";
		this.function = CardFunction.attack;
		this.techType = TechCardType.AttackEven;
		this.minNumberCards = 1;
		this.maxNumberCards = 4;
		this.activationValue = null;
	}
}
