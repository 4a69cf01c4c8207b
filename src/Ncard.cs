using UnityEngine;

public class Ncard : MonoBehaviour
{
	public int value;
	public bool isActive = false;
	// an opponent's card that was turned over to play it
	public bool opponentSelected = false;

	/// <summary>
	/// activate and enlarge this number card, an opponent's card is turned over
	/// </summary>
	/// <param name="opponent"></param>
	public void enlarge(bool opponent)
	{
		// if on the scene, activate and enlarge
		if (this != null)
		{
			isActive = true;
			this.gameObject.transform.localScale += new Vector3(0.2f, 0.2f, 0);
		}

		// flip if opponent
		if (opponent)
		{
			opponentSelected = true;
			flip();
		}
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

			if (tablet)
			{
				this.gameObject.transform.localScale = new Vector3(0.95f, 0.95f, 0);
			}
			else
			{
				this.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 0);
			}
		}

		// flip back if opponent
		if (opponent)
		{
			opponentSelected = false;
			flip();
		}
	}
}
