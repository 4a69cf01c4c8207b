/*
 * A circle ultimate defense from exactly two cards, one of which is a 2. The other card r takes pi
 * × r² off the attack, rounded half away from zero.
 */
using System;
using System.Collections.Generic;

public class UltimateCircle : UltimateDefense
{
	// area pi x r^2
	protected override int shape(List<int> numbers, out string formula)
	{
		// The formula text prints 3.14, but the area uses full pi: r = 5 gives 78.54, so 79. A
		// hand of 2 and 2 leaves r = 2, giving 13.
		int area = (int)Math.Round(Math.PI * numbers[0] * numbers[0], MidpointRounding.AwayFromZero);
		formula = string.Format("3.14 x {0}^2 = {1}", numbers[0], area);
		return area;
	}

	private void OnEnable()
	{
		this.cardName = "ud1";
		this.bcardName = "Bud1";
		this.publicName = "Ultimate Defense Circle";
		this.helpText1 = "select two cards (you must include a 2)";
		this.function = CardFunction.ultimateDefense;
		this.techType = TechCardType.UltimateDefenseCircle;
		this.minNumberCards = 2;
		this.maxNumberCards = 2;
		this.activationValue = 2;
	}
}
