/*
 * A parallelogram ultimate defense from three cards including a 2. Once one 2 is removed, the
 * other two, a and b, take 2 × (a + b) off the attack.
 */
using System.Collections.Generic;

public class UltimateParallelogram : UltimateDefense
{
	// perimeter 2 x (a + b)
	protected override int shape(List<int> numbers, out string formula)
	{
		// The sides are taken in the order selected. Cards 2, 3 and 5 leave 3 and 5, giving 16.
		int perimeter = 2 * (numbers[0] + numbers[1]);
		formula = string.Format("2 x ({0} + {1}) = {2}", numbers[0], numbers[1], perimeter);
		return perimeter;
	}

	private void OnEnable()
	{
		this.cardName = "ud3";
		this.bcardName = "Bud3";
		this.publicName = "Ultimate Defense Parallelogram";
		this.helpText1 = "select three cards (you must include a 2)";
		this.function = CardFunction.ultimateDefense;
		this.techType = TechCardType.UltimateDefenseParallelogram;
		this.minNumberCards = 3;
		this.maxNumberCards = 3;
		this.activationValue = 2;
	}
}
