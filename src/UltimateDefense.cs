using System.Collections.Generic;

/// <summary>
/// an ultimate defense: the 2 card enters the shape's formula with the other numbers, and the shape is taken from the attack
/// </summary>
public abstract class UltimateDefense : TechCard
{
	private int calculatedValue;

	// the shape's size from the numbers beside the 2, in the order given
	protected abstract int shape(List<int> numbers, out string formula);

	public override TechCardOutComes calculateDefense(List<int> cardHand, int attackValue)
	{
		TechCardOutComes result = new TechCardOutComes();
		List<int> numbers = new List<int>(cardHand);

		if (!numbers.Remove(2) || numbers.Count < minNumberCards - 1)
		{
			calculatedValue = attackValue;
			result.value = calculatedValue;
			result.isValid = false;
			result.formula = "invalid defense";
			result.defenseResult = string.Format("{0}", attackValue);
			return result;
		}

		int size = shape(numbers, out result.formula);
		calculatedValue = attackValue - size;
		result.value = calculatedValue;
		result.isValid = true;
		result.defenseResult = string.Format("{0} - {1} = {2}", attackValue, size, calculatedValue);
		return result;
	}
}
