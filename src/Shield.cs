using System.Collections.Generic;
using System.Linq;

/// <summary>
/// a perimeter shield: the number card times the shape's sides is taken from the attack
/// </summary>
public class Shield : TechCard
{
	protected int sides;
	private int calculatedValue;

	public override TechCardOutComes calculateDefense(List<int> cardHand, int attackValue)
	{
		int perimeter = cardHand[0] * sides;

		calculatedValue = attackValue - perimeter;
		return new TechCardOutComes()
		{
			value = calculatedValue,
			isValid = true,
			formula = string.Format("{0} = {1}", string.Join(" + ", Enumerable.Repeat(cardHand[0], sides)), perimeter),
			defenseResult = string.Format("{0} - {1} = {2}", attackValue, perimeter, calculatedValue)
		};
	}
}
