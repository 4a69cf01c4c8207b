/*
 * An unstoppable attack needing three equal number cards other than 0. Their sum is tripled, so 4,
 * 4 and 4 give 36. Any other hand is marked invalid.
 */
using System.Collections.Generic;
using System.Linq;

public class UnstoppableEquilateral : TechCard
{
	private int calculatedValue;

	/// <summary>
	/// Reads exactly the first three cards, which is why OnEnable fixes both the minimum and the
	/// maximum at three.
	/// </summary>
	public override TechCardOutComes calculateAttack(List<int> cardHand)
	{
		TechCardOutComes result = new TechCardOutComes();

		//total sum
		calculatedValue = cardHand.Take(3).Sum();

		// three of the same number, not 0
		if (cardHand[0] != 0 && cardHand[0] == cardHand[1] && cardHand[1] == cardHand[2])
		{
			calculatedValue = calculatedValue * 3;
			result.value = calculatedValue;
			result.isValid = true;
			result.formula = string.Format("({0} + {1} + {2}) x 3 = {3}", cardHand[0], cardHand[1], cardHand[2], calculatedValue);
			return result;
		}

		// An invalid hand still reports the plain sum of its first three cards, e.g. 2, 5 and 5
		// give 12. Three 0s also land here, with value 0.
		result.value = calculatedValue;
		result.isValid = false;
		result.formula = "invalid attack";
		return result;
	}

	private void OnEnable()
	{
		this.cardName = "ua3";
		this.bcardName = "Bua3";
		this.publicName = "Equilateral Triangle";
		this.helpText1 = "select three of the same number";
		this.function = CardFunction.unstoppableAttack;
		this.techType = TechCardType.UnstoppableEquilateral;
		this.minNumberCards = 3;
		this.maxNumberCards = 3;
		this.activationValue = null;
	}
}
