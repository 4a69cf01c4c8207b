using System.Collections.Generic;
using System.Linq;

/// <summary>
/// an unstoppable attack with the whole hand of four; the scenes compare its sum with the other side's
/// </summary>
public class WholeHand : TechCard
{
	private int calculatedValue;

	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		calculatedValue = cardHand.Sum();
		return new TechCardOutComes()
		{
			value = calculatedValue,
			isValid = true,
			formula = string.Format("{0} = {1}", string.Join(" + ", cardHand), calculatedValue)
		};
	}
}
