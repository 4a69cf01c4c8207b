/*
 * Checks a scalene-triangle attack on three number cards: the hand is sorted and summed, and it is
 * valid only when no card is zero and all three values differ.
 */
using System.Collections.Generic;
using System.Linq;

public class AttackScalene : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		// sort the list
		cardHand.Sort();

		//total sum
		calculatedValue = cardHand.Take(3).Sum();

		// correct placements
		foreach (int card in cardHand)
		{
			// Any zero card rejects the hand, but its value still carries the sum computed above.
			if (card == 0)
			{
				result.value = calculatedValue;
				result.isValid = false;
				result.formula = "invalid attack";
				return result;
			}
		}

		// For example, [7, 2, 5] sorts to [2, 5, 7] and gives 14; any repeated value fails this
		// test and falls through to the invalid result.
		if (cardHand[0] != cardHand[1] &&
			cardHand[1] != cardHand[2] &&
			cardHand[2] != cardHand[0])
		{
			result.value = calculatedValue;
			result.isValid = true;
			result.formula = string.Format("({0} + {1} + {2}) = {3}", cardHand[0], cardHand[1], cardHand[2], calculatedValue);
			return result;
		}

		result.value = calculatedValue;
		result.isValid = false;
		result.formula = "invalid attack";
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "a2";
		this.bcardName = "Ba2";
		this.publicName = "Scalene Triangle";
		this.helpText1 = "select three number cards";
		this.function = CardFunction.attack;
		this.techType = TechCardType.AttackScalene;
		this.minNumberCards = 3;
		this.maxNumberCards = 3;
		this.activationValue = null;
	}
}
