/*
 * An unstoppable attack from one number card n above zero, worth pi × n rounded half away from
 * zero. A 0 gives an invalid attack worth 0.
 */
using System;
using System.Collections.Generic;

public class UnstoppablePi : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		if (cardHand[0] > 0)
		{
			// n = 7 gives 21.99, so 22. The formula text shows 3.14, but the value uses full pi.
			calculatedValue = (int)Math.Round(Math.PI * cardHand[0], MidpointRounding.AwayFromZero);
			result.value = calculatedValue;
			result.isValid = true;
			result.formula = string.Format("3.14 x {0} = {1}", cardHand[0], calculatedValue);
			return result;
		}

		result.value = 0;
		result.isValid = false;
		result.formula = "invalid attack";
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "ua7";
		this.bcardName = "Bua7";
		this.publicName = "Pi";
		this.helpText1 = "select one number card";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppablePi;
		this.minNumberCards = 1;
		this.maxNumberCards = 1;
		this.activationValue = null;
	}
}
