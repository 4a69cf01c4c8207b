/*
 * Checks a composite-number attack by summing the selected cards; the attack is valid only when
 * the sum is 2 or more and not prime. A rejection names the sum as prime or not composite, and a
 * valid formula spells out the addition for one to four cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;


public class UnstoppableComposite : TechCard
{
	private int calculatedValue;

	//https://en.wikipedia.org/wiki/Prime_number#cite_note-Caldwell-4
	public static bool isPrime(int number)
	{
		// Uses trial division: after 1, 2 and even numbers are handled, only odd divisors up to
		// the square root are tried, so 9 fails at 3, while 7 has boundary 2 and passes.
		if (number == 1) return false;
		if (number == 2) return true;
		if (number % 2 == 0) return false;
		var boundary = (int)Math.Floor(Math.Sqrt(number));
		for (int i = 3; i <= boundary; i += 2)
			if (number % i == 0)
				return false;

		return true;
	}

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		calculatedValue = cardHand.Sum();
		result.value = calculatedValue;
		// The short-circuit keeps sums below 2, such as 0 or 1, from reaching isPrime.
		bool value = calculatedValue < 2 || isPrime(calculatedValue);

		if (value)
		{
			result.isValid = false;
			result.formula = string.Format("The attack backfired! {0} is {1}", calculatedValue, calculatedValue < 2 ? "not composite" : "prime");
		}
		else
		{
			result.isValid = true;

			if (cardHand.Count == 1)
			{
				result.formula = string.Format("{0}", cardHand[0]);
			}
			else if (cardHand.Count == 2)
			{
				result.formula = string.Format("{0} + {1} = {2}", cardHand[0], cardHand[1], calculatedValue);
			}
			else if (cardHand.Count == 3)
			{
				result.formula = string.Format("{0} + {1} + {2} = {3}", cardHand[0], cardHand[1], cardHand[2], calculatedValue);
			}
			else if (cardHand.Count == 4)
			{
				result.formula = string.Format("{0} + {1} + {2} + {3} = {4}", cardHand[0], cardHand[1], cardHand[2], cardHand[3], calculatedValue);
			}

		}
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "ua1";
		this.bcardName = "Bua1";
		this.publicName = "Composite Number";
		this.helpText1 = "select up to four number cards";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppableComposite;
		this.minNumberCards = 1;
		this.maxNumberCards = 4;
		this.activationValue = null;
	}
}
