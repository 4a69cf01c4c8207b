/*
 * A triangle ultimate defense from three cards including a 2. Once one 2 is removed, the other two
 * take base × height / 2 off the attack.
 */
using System;
using System.Collections.Generic;

public class UltimateTriangle : UltimateDefense
{
	// area b x h / 2
	protected override int shape(List<int> numbers, out string formula)
	{
		// Dividing by 2.0 keeps the half, and cards are never negative, so odd products round up:
		// 3 and 5 give 7.5, so 8.
		int area = (int)Math.Round(numbers[0] * numbers[1] / 2.0, MidpointRounding.AwayFromZero);
		formula = string.Format("{0} x {1} / 2 = {2}", numbers[0], numbers[1], area);
		return area;
	}

	private void OnEnable()
	{
		this.cardName = "ud2";
		this.bcardName = "Bud2";
		this.publicName = "Ultimate Defense Triangle";
		this.helpText1 = "select three cards (you must include a 2)";
		this.function = CardFunction.ultimateDefense;
		this.techType = TechCardType.UltimateDefenseTriangle;
		this.minNumberCards = 3;
		this.maxNumberCards = 3;
		this.activationValue = 2;
	}
}
