using UnityEngine;

/// <summary>
/// Rock, paper or scissors card that grows when selected and shrinks when deselected.
/// </summary>
public class Rps : MonoBehaviour
{
	public bool flipped = false;
	public bool isActive = false;
	public bool mine = false;

	/// <summary>
	/// this function enlarges or deceases the card based on if tapped or not
	/// </summary>
	/// <param name="opponent"></param>
	public void enlarge(bool opponent)
	{
		// if not active and on the scene, enlarge
		if ((this != null) != isActive)
		{
			// Each call changes the scale by 0.2, so calls must alternate grow and shrink for the
			// card to return to its starting size.
			this.gameObject.transform.localScale += new Vector3(0.2f, 0.2f, 0);
		}
		// if active, de-enlarge
		else
		{
			this.gameObject.transform.localScale -= new Vector3(0.2f, 0.2f, 0);
		}

		// toggle switch, turn off toggle switch
		isActive = !isActive;

		// flip if opponent
		if (opponent) flip();

	}

	/// <summary>
	/// this function is used to expose the rock paper scissors card to tap event
	/// </summary>
	private void flip()
	{
		FlipCard flip = this.gameObject.GetComponent<FlipCard>();
		// flipped is only ever set to true here.
		flipped = true;
		flip.turnCard();
	}

	public Rps()
	{

	}
}
