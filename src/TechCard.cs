/*
 * Defines the shared base class for tech cards and the outcome record their calculations return.
 * Subclasses override calculateAttack, calculateDefense or calculateCounter, and the base versions
 * return an invalid zero outcome, so a card without an override is rejected for that role. The
 * base class also handles on-screen selection by scaling and flipping the card's object, and turns
 * a card type and game event into an instruction for choosing number cards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// used with mainManeger
/// </summary>
public class TechCardOutComes
{
	public int value;
	/// <summary>
	/// Whether the selected cards satisfy the card's rule; several cards still fill in value and
	/// formula when this is false.
	/// </summary>
	public bool isValid;
	/// <summary>
	/// Text shown to the player, either the worked calculation or a rejection message.
	/// </summary>
	public string formula;
	/// <summary>
	/// Set by the defense calculations. It often repeats formula, but the multiply/divide zero-card
	/// and no-match cases put the equation or the bare attack value here instead.
	/// </summary>
	public string defenseResult;
	public bool passing;
}

public class TechCard : MonoBehaviour
{
	// MainManager properties
	public bool isActive = false;
	public bool toggle = false;
	public bool playable = true;
	public string cardName;
	public string publicName;
	public string bcardName;
	public string helpText1;
	public string helpText2;
	public CardFunction function;
	public TechCardType techType;
	/// <summary>
	/// Bounds on how many number cards a selection may hold; each card sets them in OnEnable, for
	/// example 3 and 3 for the triangle attacks.
	/// </summary>
	public int minNumberCards;
	public int maxNumberCards;
	/// <summary>
	/// Null when no specific card is required; the exponent card sets it to 2.
	/// </summary>
	public int? activationValue;

	public virtual TechCardOutComes calculateAttack(List<int> cardHand)
	{
		return new TechCardOutComes()
		{
			value = 0,
			isValid = false,
			formula = string.Empty
		};
	}
	public virtual TechCardOutComes calculateDefense(List<int> cardHand, int attackValue)
	{
		return new TechCardOutComes()
		{
			value = 0,
			isValid = false,
			formula = string.Empty,
			defenseResult = string.Empty
		};
	}
	public virtual TechCardOutComes calculateCounter(List<int> cardHand, int attackValue)
	{
		return new TechCardOutComes()
		{
			value = 0,
			isValid = false,
			formula = string.Empty,
			defenseResult = string.Empty
		};
	}

	/// <summary>
	/// used for single player cards, enlarge on the fly
	/// </summary>
	/// <param name="opponent"></param>
	public void enlarge(bool opponent)
	{
		// if on the scene, activate and enlarge
		if (this != null)
		{
			// The this != null test uses Unity's overloaded equality, which is false for a
			// destroyed object. Scaling is additive, so each call grows the card by 0.2 on x and
			// y, and only deactivate restores an absolute size.
			isActive = true;
			this.gameObject.transform.localScale += new Vector3(0.2f, 0.2f, 0);
		}

		// flip if opponent
		if (opponent) flip();
	}

	/// <summary>
	/// this function is used to flip over this card
	/// </summary>
	private void flip()
	{
		FlipCard flip = this.gameObject.GetComponent<FlipCard>();
		flip.turnCard();
	}

	/// <summary>
	/// deactivate this card and resize it into a deselected state
	/// </summary>
	/// <param name="opponent"></param>
	public void deactivate(bool opponent, bool tablet)
	{
		// if active and on the scene, de-enlarge
		if (this != null)
		{
			isActive = false;

			// Sets an absolute scale instead of subtracting, which undoes any number of earlier
			// enlarge calls: 0.95 on tablets and 1.2 otherwise.
			if (tablet)
			{
				this.gameObject.transform.localScale = new Vector3(0.95f, 0.95f, 0);

			}
			else
			{
				this.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 0);
			}

		}

		// flip if opponent
		if (opponent) flip();
	}

	/// <summary>
	/// used for multiplayer deck
	/// </summary>
	/// <param name="card"></param>
	/// <param name="gEvent"></param>
	/// <returns></returns>
	public string cardCount(TechCard card, GameEvent gEvent)
	{
		// Reads the type of the card passed in, not this card's type; a type with no branch, such
		// as CounterGolden, gets an empty string.
		if (card.techType == TechCardType.ShieldTriangle)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.ShieldSquare)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.ShieldPentagon)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.ShieldHexagon)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.ShieldOctagon)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.UltimateDefenseCircle)
		{
			return "Select 2 Number Cards. You must include the number 2 card.";
		}
		else if (card.techType == TechCardType.UltimateDefenseTriangle)
		{
			return "Select 3 Number Cards. You must include the number 2 card.";
		}
		else if (card.techType == TechCardType.UltimateDefenseParallelogram)
		{
			return "Select 3 Number Cards. You must include the number 2 card.";
		}
		else if (card.techType == TechCardType.AttackScalene)
		{
			return "Select 3 Number Cards";
		}
		else if (card.techType == TechCardType.AttackOdd)
		{
			return "Select Up To 4 Number Cards, the sum must be an odd number";
		}
		else if (card.techType == TechCardType.AttackLCM)
		{
			return "Select 2 Cards";
		}
		else if (card.techType == TechCardType.AttackIsosceles)
		{
			return "Select 3 Number cards. Two of the cards must be the same.";
		}
		else if (card.techType == TechCardType.AttackExponent)
		{
			return "Select the number 2 card and one additional number";
		}
		else if (card.techType == TechCardType.AttackEven)
		{
			return "Select Up To 4 Number Cards, the sum must be an even number";
		}
		else if (card.techType == TechCardType.UnstoppablePi)
		{
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.UnstoppableLess)
		{
			return "Unstoppable Attack Less Than";
		}
		else if (card.techType == TechCardType.UnstoppablePrime)
		{
			return "Select Up To 4 Cards, the sum must be a prime number";
		}
		else if (card.techType == TechCardType.UnstoppableGreater)
		{
			return "Unstoppable Attack Greater Than";
		}
		else if (card.techType == TechCardType.UnstoppableComposite)
		{
			return "Select Up To 4 Number Cards, the sum must be a composite number";
		}
		else if (card.techType == TechCardType.UnstoppableEquilateral)
		{
			return "Select 3 Number cards. All three cards must be the same.";

		}
		else if (card.techType == TechCardType.UnstoppableProbability)
		{
			return "Try to guess your opponent's largest card!";
		}
		else if (card.techType == TechCardType.AddSubtract)
		{
			// The two-way cards ask for two numbers only when the event is Player1Attack; every
			// other event asks for one.
			if (gEvent == GameEvent.Player1Attack) return "Select 2 Number Cards";
			return "Select 1 Number Card";
		}
		else if (card.techType == TechCardType.MultiplyDivide)
		{
			if (gEvent == GameEvent.Player1Attack) return "Select 2 Number Cards";
			return "Select 1 Number Card";
		}

		return string.Empty;
	}

}
