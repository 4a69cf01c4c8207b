/*
 * Computes the multiply/divide tech card: an attack multiplies the first two selected numbers, and
 * a defense scans the selected numbers in order for one that reduces the incoming attack value.
 * The first card that exactly divides the attack, or a zero card, ends the scan; otherwise the
 * defense is invalid and keeps the attack value.
 */
using System.Collections.Generic;


public class MultiplyDivide : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		calculatedValue = cardHand[0] * cardHand[1];
		return new TechCardOutComes()
		{
			value = calculatedValue,
			isValid = true,
			formula = string.Format("{0} x {1} = {2}", cardHand[0], cardHand[1], calculatedValue)
		};
	}
	public override TechCardOutComes calculateDefense(List<int> cardHand, int attackValue)
	{
		TechCardOutComes result = new TechCardOutComes();
		foreach (int card in cardHand)
		{
			// Cards are checked in list order, so attack 12 with [5, 4] skips 5 and returns 12 ÷ 4
			// = 3, while a 0 met first returns 0 at once.
			if (card != 0)
			{
				if (attackValue % card == 0)
				{
					calculatedValue = attackValue / card;
					result.value = calculatedValue;
					result.isValid = true;
					result.formula = string.Format("{0} ÷ {1} = {2}", attackValue, card, calculatedValue);
					result.defenseResult = string.Format("{0} ÷ {1} = {2}", attackValue, card, calculatedValue);
					return result;
				}
			}
			else
			{
				calculatedValue = 0;
				result.value = calculatedValue;
				result.isValid = true;
				result.formula = "multiply by 0";
				result.defenseResult = string.Format("{0} x 0 = 0", attackValue);
				return result;
			}
		}

		// catch all
		calculatedValue = attackValue;
		result.value = calculatedValue;
		result.isValid = false;
		result.formula = "invalid defense";
		result.defenseResult = string.Format("{0}", attackValue);
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "multiplyDivide";
		this.bcardName = "multiplyDivide";
		this.publicName = "multiplication / division";
		this.helpText1 = "select two numbers to multiply";
		this.helpText2 = "select one number to multiply or divide";
		this.function = CardFunction.both;
		this.techType = TechCardType.MultiplyDivide;
		this.minNumberCards = 1;
		this.maxNumberCards = 2;
		this.activationValue = null;
	}
}
