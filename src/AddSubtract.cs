/*
 * Computes the add/subtract tech card: an attack adds the first two selected numbers, and a
 * defense subtracts the first selected number from the incoming attack value. Both are always
 * marked valid, and OnEnable fills in the display and selection settings.
 */
using System.Collections.Generic;

public class AddSubtract : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		calculatedValue = cardHand[0] + cardHand[1];
		return new TechCardOutComes()
		{
			value = calculatedValue,
			isValid = true,
			formula = string.Format("{0} + {1} = {2}", cardHand[0], cardHand[1], calculatedValue)
		};
	}
	public override TechCardOutComes calculateDefense(List<int> cardHand, int attackValue)
	{
		TechCardOutComes result = new TechCardOutComes();
		// Only cardHand[0] is used, so attack 9 with card 4 gives 5, and a larger card gives a
		// negative value such as 3 - 5 = -2.
		calculatedValue = attackValue - cardHand[0];
		result.value = calculatedValue;
		result.isValid = true;
		result.formula = string.Format("{0} - {1} = {2}", attackValue, cardHand[0], calculatedValue);
		result.defenseResult = string.Format("{0} - {1} = {2}", attackValue, cardHand[0], calculatedValue);
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "addSubtract";
		this.bcardName = "addSubtract";
		this.publicName = "addition / subtraction";
		this.helpText1 = "select two numbers to add";
		this.helpText2 = "select one numbers to subtract";
		this.function = CardFunction.both;
		this.techType = TechCardType.AddSubtract;
		this.minNumberCards = 1;
		this.maxNumberCards = 2;
		this.activationValue = null;
	}
}
