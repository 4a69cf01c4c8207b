/*
 * A counter-attack tech card that returns the attack multiplied by 1.6, rounded half away from
 * zero. OnEnable gives it its names and requires exactly one number card, with activation value 1.
 */
using System;
using System.Collections.Generic;

public class CounterGolden : TechCard
{
	private int calculatedValue;

	// the attack comes back times the golden ratio, 1.6
	public override TechCardOutComes calculateCounter(List<int> cardHand, int attackValue)
	{
		// Attack 7 gives 11.2, so 11; attack 5 gives exactly 8.
		calculatedValue = (int)Math.Round(attackValue * 1.6, MidpointRounding.AwayFromZero);
		return new TechCardOutComes()
		{
			value = calculatedValue,
			isValid = true,
			formula = string.Format("{0} x 1.6 = {1}", attackValue, calculatedValue),
			defenseResult = string.Format("{0} x 1.6 = {1}", attackValue, calculatedValue)
		};
	}

	private void OnEnable()
	{
		this.cardName = "c1";
		this.bcardName = "Bc1";
		this.publicName = "Golden Ratio Counter Attack";
		this.helpText1 = "select the 1 card";
		this.function = CardFunction.counterAttack;
		this.techType = TechCardType.CounterGolden;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = 1;
	}
}
