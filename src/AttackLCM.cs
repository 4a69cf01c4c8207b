/*
 * Computes a least-common-multiple attack from exactly two cards by searching multiples of the
 * larger number; any other card count is rejected.
 */
using System.Collections.Generic;

public class AttackLCM : TechCard
{
	private int calculatedValue;


	public static int leastCommonMultiple(int a, int b)
	{
		int max, min;
		if (a > b)
		{
			max = a;
			min = b;
		}
		else
		{
			max = b;
			min = a;
		}

		// Tries max × i for each i below min until the product divides by min, so 4 and 6 give 6,
		// then 12. If none fits, as for 3 and 7, max × min (21) is returned, and a min of 0 or 1
		// skips the loop.
		for (int i = 1; i < min; i++)
		{
			if (max * i % min == 0)
				return i * max;
		}
		return max * min;
	}

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		if (cardHand.Count == 2)
		{

			calculatedValue = leastCommonMultiple(cardHand[0], cardHand[1]);
			result.value = calculatedValue;
			result.isValid = true;
			result.formula = string.Format("Least Common Multiple of {0} and {1} is {2}", cardHand[0], cardHand[1], calculatedValue);
			return result;
		}

		result.value = calculatedValue;
		result.isValid = false;
		result.formula = "invalid attack";
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "a6";
		this.bcardName = "Ba6";
		this.publicName = "Least Common Multiple";
		this.helpText1 = "select two number cards";
		this.function = CardFunction.attack;
		this.techType = TechCardType.AttackLCM;
		this.minNumberCards = 2;
		this.maxNumberCards = 2;
		this.activationValue = null;
	}
}
