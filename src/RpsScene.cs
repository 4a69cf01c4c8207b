using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Rock, paper, scissors round that decides which player attacks first before scene 2 loads.
/// </summary>
public class RpsScene : MonoBehaviour
{
	// tap event
	RaycastHit2D hit;

	// text event fields
	public Text player1Event;
	public Text player2Event;
	public Text mainEvent;

	// game instance fields
	public List<GameObject> myCards = new List<GameObject>();
	public List<GameObject> opponentCards = new List<GameObject>();

	// is the game active, set to false once somebody taps
	bool canTap = true;

	void Start()
	{
		// setup rock, paper, scissors cards for player
		GameObject.Find("myRock").GetComponent<Rps>().mine = true;
		GameObject.Find("myPaper").GetComponent<Rps>().mine = true;
		GameObject.Find("myScissors").GetComponent<Rps>().mine = true;

		// Cards are found by object name. The outcome later uses each card's tag, not its place in
		// these lists.
		myCards.Add(GameObject.Find("myRock"));
		myCards.Add(GameObject.Find("myPaper"));
		myCards.Add(GameObject.Find("myScissors"));

		// setup rock, paper, scissors card for enemy
		GameObject.Find("theirRock").GetComponent<Rps>().mine = false;
		GameObject.Find("theirScissors").GetComponent<Rps>().mine = false;
		GameObject.Find("theirPaper").GetComponent<Rps>().mine = false;

		opponentCards.Add(GameObject.Find("theirRock"));
		opponentCards.Add(GameObject.Find("theirPaper"));
		opponentCards.Add(GameObject.Find("theirScissors"));

		// instance setup events text
		player1Event = GameObject.Find("player1Event").GetComponent<Text>();
		player2Event = GameObject.Find("player2Event").GetComponent<Text>();
		mainEvent = GameObject.Find("mainEvent").GetComponent<Text>();

		// Default text each game play
		mainEvent.text = "rock, paper, scissors?";
		player1Event.text = string.Empty;
		player2Event.text = string.Empty;

	}

	/// <summary>
	/// const the card to turn over or flip
	/// </summary>
	/// <param name="card"></param>
	private void flip(GameObject card)
	{
		// turn over card
		FlipCard flip = card.GetComponent<FlipCard>();
		flip.turnCard();
	}

	/// <summary>
	/// reset game scene, clear texts, resize and un-expose the cards
	/// </summary>
	private void reset()
	{
		// reset the main text
		mainEvent.text = "rock, paper, scissors?";

		// deactivate all cards
		foreach (GameObject card in myCards)
		{
			// enlarge toggles its state, so it is called only on active cards to shrink them.
			// Calling it on inactive cards would grow them instead.
			if (card.GetComponent<Rps>().isActive == true)
				card.GetComponent<Rps>().enlarge(false);
		}

		foreach (GameObject card in opponentCards)
		{
			// Passing true also turns the opponent's card back over.
			if (card.GetComponent<Rps>().isActive == true)
				card.GetComponent<Rps>().enlarge(true);
		}

		// reset canTap variable
		canTap = true;

	}

	/// <summary>
	/// instantiate particle effect for the win event
	/// </summary>
	/// <param name="named"></param>
	private void particleEffect(string named)
	{
		GameObject forParticle = GameObject.Find(named);
		ParticleSystem explosion = forParticle.GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule em = explosion.emission;
		em.enabled = true;
		explosion.Play();
	}

	/// <summary>
	/// check the outcome of rock paper scissors game
	/// </summary>
	/// <param name="value"></param>
	private void checkOutcome(string value)
	{
		// randomly select and flip a card for the enemy
		int random = Random.Range(0, 3);
		GameObject selection = opponentCards[random];
		selection.GetComponent<Rps>().enlarge(true);

		// The result waits 2 seconds so the revealed opponent card can be seen.
		StartCoroutine(WaitAndDo(2f, () =>
		{
			// did the tap card find a match?
			if (value == "rock")
			{
				if (selection.tag == "rock"){
					mainEvent.text = "draw, try again";
					// Invoke looks up "reset" by name, so renaming that method stops the draw from
					// resetting. A draw is the only path that sets canTap back to true.
					Invoke("reset", 1f);
				}
				else if (selection.tag == "paper"){
					// true means the tapped card beat the opponent's, and that player attacks
					// first.
					startGame(false);
				}
				else{
					startGame(true);
				}
			}
			else if (value == "paper")
			{
				if (selection.tag == "rock"){
					startGame(true);
				}
				else if (selection.tag == "paper"){
					mainEvent.text = "draw, try again";
					Invoke("reset",1f);
				}
				else{
					startGame(false);
				}
			}
			else if (value == "scissors")
			{
				if (selection.tag == "rock"){
					startGame(false);
				}
				else if (selection.tag == "paper"){
					startGame(true);
				}
				else{
					mainEvent.text = "draw, try again";
					Invoke("reset",1f);
				}
			}
		}));
	}
	IEnumerator WaitAndDo(float time, System.Action action)
	{
		yield return new WaitForSeconds(time);
		action();
	}
	private void startGame(bool startFirst)
	{
		// Preferences must already exist on "GameStateObject". It survives the load below, so
		// startFirst reaches the next scene.
		Preferences Preferences = GameObject.Find("GameStateObject").GetComponent<Preferences>();
		// start game
		//	more info at https://docs.unity3d.com/ScriptReference/SceneManagement.SceneManager.LoadScene.html
		if (startFirst)
		{
			Preferences.startFirst = true;
			mainEvent.text = "You will attack first";

		}
		else
		{
			Preferences.startFirst = false;
			mainEvent.text = "You will defend first";
		}

		StartCoroutine(WaitAndDo(2f, () =>
		{
			// Scene index 2 must be present in the build settings.
			SceneManager.LoadScene(2, LoadSceneMode.Single);
		}));
	}

	void Update()
	{
		// tap event, user taps the card on the screen
		if (Input.GetMouseButtonDown(0))
		{
			// get tap area
			Vector2 tapScreen = new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
					Camera.main.ScreenToWorldPoint(Input.mousePosition).y);

			// get tap area
			hit = Physics2D.Raycast(tapScreen, Vector2.zero, 0f);

			// did we click on an object, let's check our tapable objects
			if (hit && canTap)
			{
				// setup local reference for Rps and String for comparison
				string hitName = hit.transform.tag;
				Rps rps = hit.transform.gameObject.GetComponent<Rps>();

				// match rps, flip my card and check for outcomes
				if (rps.mine)
				{
					rps.enlarge(false);
					// Blocks further taps during the 2-second wait and until a draw resets the
					// round.
					canTap = false;
					checkOutcome(rps.tag);
					// Cleared after checkOutcome because that method only writes mainEvent later,
					// inside the delayed action.
					mainEvent.text = string.Empty;
				}
			}
		}
	}
}
