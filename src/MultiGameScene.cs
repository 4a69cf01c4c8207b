/*
 * Runs one networked two-player card duel over Photon, in which each client holds four number
 * cards and three tech cards and the players take turns to attack and defend. The master client
 * deals both hands from the static decks and sends each card to the other client by RPC with the
 * row prefixes swapped, so every client sees its own cards in the number/techCard row and the
 * rival's in the opponent row. A tap goes through checkTouch, which selects cards, then action,
 * which calls player1Attack or player1Defense. These work out the result on this client, send the
 * matching remote RPC, and change health after coroutine delays. Once a round ends,
 * masterReplaceActive redraws the used cards on the master and pushes them through
 * remoteReplaceCards. After that, nextTurn resets the prompts and checkHealth ends the match when
 * either health drops to zero or below.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Photon;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using Facebook.Unity;

/// <summary>
/// PunBehaviour supplies the photonView through which every RPC in this class is sent and received
/// by method name.
/// </summary>
public class MultiGameScene : PunBehaviour {
	public float speed = 10f;
	RaycastHit2D hit;
	/// <summary>
	/// Filled only by dealNumbers on the master; they hold the values dealt to number1..4 and
	/// opponentNumber1..4 and are sent in swapped order to the other client.
	/// </summary>
	public int[] myNumberArray = new int[4];
	public int[] theirNumberArray = new int[4];
	/// <summary>
	/// The four tag arrays below are found once in Start and found again after each card
	/// replacement and in some attack paths, so they follow the objects carrying those tags.
	/// </summary>
	private GameObject[] myNumCards;
	private GameObject[] opponentNumCards;
	private GameObject[] myTechCards;
	private GameObject[] opponentTechCards;
	/// <summary>
	/// Number cards chosen for the current move, in the order they were tapped; deactivateNumber
	/// drops index 0, so this list and activeNumberList must stay parallel.
	/// </summary>
	public List<GameObject> myActiveNumbers = new List<GameObject>();
	public List<GameObject> opponentActiveNumbers = new List<GameObject>();
	/// <summary>
	/// Opponent cards highlighted during the round; replaceActiveCards walks these lists to decide
	/// which opponent slots get new cards.
	/// </summary>
	public List<GameObject> opponentActiveTech = new List<GameObject>();
	public List<TechCard> myActiveTech = new List<TechCard>();
	/// <summary>
	/// Zero-based slot indices of the chosen numbers, taken from the trailing digit of the object
	/// name (number3 gives 2); the receiver adds 1 back to find opponentNumber3.
	/// </summary>
	public List<int> activeNumberList = new List<int>();
	/// <summary>
	/// Opponent number values gathered only for the greater/less sum attack; the attacker sums
	/// them, and they are cleared on every replacement.
	/// </summary>
	public List<int> opponentN = new List<int>();
    /// <summary>
    /// Static decks shared by every instance; only the master draws from them, and
    /// checkNumberDeck/checkTechDeck rebuild a deck whenever it runs empty.
    /// </summary>
    public static List<int> numberDeck;
    public static List<string> techDeck;
    private GameObject[] opponentTechFaces;
    /// <summary>
    /// Object name of the tech card used in the last action; the receiving client reads only its
    /// last character to find the matching opponentTech slot.
    /// </summary>
    public string activeTindex;
    /// <summary>
    /// Selection limits copied from the activated tech card; checkTouch swaps out the oldest number
    /// once maxNumberCards is reached.
    /// </summary>
    int maxNumberCards;
	int minNumberCards;
	int? activationValue = null;
	/// <summary>
	/// Gates action, pass and every card tap in checkTouch; cleared while a move resolves and set
	/// again by remoteAttack, nextTurn or the end-of-game handlers.
	/// </summary>
	public bool canTap = true;
	/// <summary>
	/// Counts failed activation attempts since the last replacement; the third one sets mustPass
	/// through enforcePass.
	/// </summary>
	int inactiveCards = 0;
	public GameManager gameManager;
	public Preferences prefs;
	public GameObject player1Box;
	public GameObject player2Box;
	/// <summary>
	/// Once set, action returns early so only a pass can move the game on; reset by the card
	/// replacement.
	/// </summary>
	bool mustPass = false;
	/// <summary>
	/// Toggled by pass; while true, the next tap on one of this player's own cards discards it
	/// instead of selecting it.
	/// </summary>
	bool isPassing = false;
	/// <summary>
	/// True while this player is guessing the rival's highest number for the probability attack;
	/// opponent-number taps are handled only in this mode.
	/// </summary>
	bool probabilityTime = false;
	/// <summary>
	/// After game over, any tap loads the MultiRPS level; it also stops the remotePass defense
	/// chain from requesting a card replacement.
	/// </summary>
	bool newGame = false;
	/// <summary>
	/// bigCard, shownCard and oldPosition track the single tech card currently shown enlarged; only
	/// one position is stored, so only one card can be enlarged at a time.
	/// </summary>
	bool bigCard = false;
	GameObject shownCard;
	Vector3 oldPosition;
	public Button actionButton;
	public Button passButton;
	/// <summary>
	/// anim drives the action button, anim2 the pass button, anim3 this player's box and anim4 the
	/// opponent's box.
	/// </summary>
	private Animator anim;
	private Animator anim2;
	Animator anim3;
	Animator anim4;
	private string myName;
	private string otherName;
	/// <summary>
	/// Set when the incoming or outgoing attack is unstoppable, so damage effects use the
	/// unstoppable particles; cleared on replacement.
	/// </summary>
	bool unstoppableAttack = false;

	public MultiGameScene() {
	}

	/// <summary>
	/// Spends one credit every time this scene starts; with no stored key, PlayerPrefs.GetInt
	/// returns 0 and the stored count becomes -1.
	/// </summary>
	void Start () {
		int credits = PlayerPrefs.GetInt("credits");
		credits--;
		PlayerPrefs.SetInt("credits", credits);
		// Screens wider than 6.5 inches on the diagonal count as tablets; the flag later picks
		// card scales in reposition and position offsets in the probability mode.
		if(DeviceDiagonalSizeInInches() > 6.5f){
			resizeCards ();
			gameManager.tablet = true;
		}
		// The tag lookups run after resizeCards so the cached arrays point at the objects already
		// placed.
		myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
		opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
		myTechCards = GameObject.FindGameObjectsWithTag("myTech");
		opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
		anim = actionButton.GetComponent<Animator>();
		anim2 = passButton.GetComponent<Animator>();
		anim3 = player1Box.GetComponent<Animator>();
		anim4 = player2Box.GetComponent<Animator>();

		// Only the master deals; the other client receives its hands through remoteNumbers and
		// remoteTechs.
		if (PhotonNetwork.isMasterClient) {
            dealNumbers();
			dealTechs();
		}
		// The GameStateObject must exist in the scene, or this lookup throws before the names are
		// set.
		prefs = GameObject.Find ("GameStateObject").GetComponent<Preferences>();
		myName = prefs.myName;
		otherName = prefs.otherName;
		GameObject player2NameObj = GameObject.Find ("player2Name");
		Text player2NameUIText = player2NameObj.GetComponent<Text>();
		player2NameUIText.text=otherName;

		gameManager.prepGameManager ();
		gameManager.player1Event.text = string.Empty;
		gameManager.player2Event.text = string.Empty;
		// The player who does not start waits in defense with taps off; remoteAttack turns taps
		// back on when the first attack arrives.
		if (!prefs.startFirst) {
			canTap = false;
			gameManager.gameEvent = GameEvent.Player1Defense;
			gameManager.mainEvent.text = "Waiting to Defend";
			actionButton.image.sprite = Resources.Load <Sprite>("defend");
		} else {
			gameManager.gameEvent = GameEvent.Player1Attack;
			gameManager.mainEvent.text = "Your Turn To Attack";
			gameManager.player1Event.text = "Select a Tech Card";
		}
    }

	/// <summary>
	/// Lays out the tablet board: number slots at x = 0, 2.2, 4.4, 6.6 and tech slots at x = -2.2,
	/// -4.4, -6.6, own row at y = -3 and opponent row at y = 3, all scaled to 1.1.
	/// </summary>
	private void resizeCards(){
		for (int i = 1; i < 5; i++) {
			GameObject number = GameObject.Find ("number" + i);
			int j = i - 1;
			number.transform.position = new Vector3 (2.2f * j, -3f, 0);
			number.transform.localScale = new Vector3 (1.1f, 1.1f, 1f);
			
			GameObject opponentNumber = GameObject.Find ("opponentNumber" + i);
			opponentNumber.transform.position = new Vector3 (2.2f * j, 3f, 0);
			opponentNumber.transform.localScale = new Vector3 (1.1f, 1.1f, 1f);
		}
		for (int i = 1; i < 4; i++) {
			GameObject tCard = GameObject.Find ("techCard" + i);
			tCard.transform.position = new Vector3 (-2.2f * i, -3f, 0);
			tCard.transform.localScale = new Vector3 (1.1f, 1.1f, 1f);
				
			GameObject opponentTCard = GameObject.Find ("opponentTech" + i);
			opponentTCard.transform.position = new Vector3 (-2.2f * i, 3f, 0);
			opponentTCard.transform.localScale = new Vector3 (1.1f, 1.1f, 1f);
		}
	}

	private void flip(GameObject card) {
		FlipCard script = card.GetComponent<FlipCard>();
		script.turnCard();
	}

	/// <summary>
	/// Public wrappers so UI events can show a given tech slot; checkTouch also calls them for the
	/// show1..show3 tags.
	/// </summary>
	public void showCard1() {
		showCard(1);
	}

	public void showCard2() {
		showCard(2);
	}

	public void showCard3() {
		showCard(3);
	}

	/// <summary>
	/// Works as a toggle: it first puts back any card already shown, and if one was enlarged the
	/// call only closes it. For example, a tap on show2 while techCard1 is big shrinks techCard1
	/// and returns, and a second tap then enlarges techCard2.
	/// </summary>
	void showCard(int value) {
		if (shownCard != null) {
			reposition(shownCard);
		}

		if (bigCard) {
			bigCard = !bigCard;
			return;
		}
		
		shownCard = GameObject.Find (String.Format("techCard{0}", value));
		unfadeObject (shownCard);

		// The position is saved before the move to the centre, because reposition puts the card
		// back at exactly this spot.
		oldPosition = shownCard.transform.position;
		TechCard card = shownCard.GetComponent<TechCard>();
		// The enlarged art is loaded from Resources by the card's bcardName, while reposition
		// reloads the small art by cardName.
		string name = String.Format ("{0}", card.bcardName);
		shownCard.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
		shownCard.GetComponent<SpriteRenderer> ().sortingLayerName = "BigCard";
		shownCard.transform.position = new Vector3 (0, 0, 10);
		shownCard.transform.localScale = new Vector3 (3.5f, 3.5f, 10f);

		bigCard = !bigCard;
	}

	/// <summary>
	/// Undoes showCard: small sprite, normal sorting layer, the saved position, and a scale of 0.95
	/// on tablets or 1.2 otherwise.
	/// </summary>
	void reposition(GameObject card) {
		TechCard tcard = card.GetComponent<TechCard>();
		string name = String.Format ("{0}", tcard.cardName);				
		card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
		card.GetComponent<SpriteRenderer> ().sortingLayerName = "Object";
		card.transform.position = oldPosition;
		if (gameManager.tablet) {
			card.transform.localScale = new Vector3 (0.95f, 0.95f, 0f);
		} else {
			card.transform.localScale = new Vector3 (1.2f, 1.2f, 0f);
		}
	}

	/// <summary>
	/// player1 true means this client took the hit: its box animates, the device vibrates and the
	/// camera shakes by player2Attack/10; otherwise the opponent box animates. The takeDamage flag
	/// is cleared again after 3 seconds.
	/// </summary>
	void showDamage (bool player1, bool unstoppable) {
		GameObject maincam = GameObject.Find ("Main Camera");
		if (unstoppable) {
			particleEffect ("unstoppable");
		}
		particleEffect ("attack");
		gameManager.playSound (GameSound.damage);
		if (player1) {
			anim3.SetBool ("takeDamage", true);
			Handheld.Vibrate ();
			maincam.GetComponent<CameraShake>().shakecamera (gameManager.player2Attack/10, .5f);
		} else {
			anim4.SetBool ("takeDamage", true);
		}
		StartCoroutine (WaitAndDo (3, () => {
			if (player1) {
				anim3.SetBool ("takeDamage", false);
			} else {
				anim4.SetBool ("takeDamage", false);
			}
		}));
	}

	/// <summary>
	/// Finds the effect object by name, so each effect name passed in must match a scene object
	/// that carries a ParticleSystem.
	/// </summary>
	void particleEffect(string named) {
		GameObject go = GameObject.Find (named);
		ParticleSystem ps = go.GetComponent<ParticleSystem> ();
		var emission = ps.emission;
		emission.enabled = true;
		ps.Play ();
	}

    /// <summary>
    /// The master builds a new tech deck and turns its first six type names into TechCard
    /// components by reflection: three for its own slots and three for the opponent row, whose art
    /// goes on the front child.
    /// </summary>
    private void dealTechs() {
		techDeck = TechDeck.makeDeck();
		List<string> remoteDeck = new List<string> ();
		List<string> myDeck = new List<string> ();
		for(int i=0; i < 3; i++){
			checkTechDeck();
			GameObject card = GameObject.Find("techCard" + (i+1));
			string myTCard = techDeck[0];
			myDeck.Add(myTCard);
			System.Type cardType = System.Type.GetType(myTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			techDeck.RemoveAt(0);
			string name = String.Format ("{0}", techComponent.cardName);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
		}
		// This loop reads techDeck[0] without calling checkTechDeck, so it relies on the new deck
		// still holding three entries.
		for(int i=0; i < 3; i++){
			string opponentTCard = techDeck[0];
			GameObject card = GameObject.Find("opponentTech" + (i+1));
			remoteDeck.Add(opponentTCard);
			techDeck.RemoveAt(0);
			System.Type cardType = System.Type.GetType(opponentTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string name = String.Format ("{0}", techComponent.cardName);
			GameObject child = card.gameObject.transform.Find ("front").gameObject;
			if (child != null) {
				child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (name, typeof(Sprite)) as Sprite;
			}
		}
		// remoteDeck is sent first because on the receiver those cards are its own hand, while the
		// master's cards become the receiver's opponent row.
		this.photonView.RPC ("remoteTechs", PhotonTargets.Others, new object[]{remoteDeck.ToArray (), myDeck.ToArray ()});
	}

	[PunRPC]
	void remoteTechs(string[] myCards, string[] opponentCards){
		for(int i=0; i < 3; i++){
			int n = i + 1;
			GameObject card = GameObject.Find("techCard" + n);
			string myTCard = myCards[i];
			System.Type cardType = techCardType(myTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string name = String.Format ("{0}", techComponent.cardName);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
		}
		for(int i=0; i < 3; i++){
			int n = i + 1;
			string opponentTCard = opponentCards[i];
			System.Type cardType = techCardType(opponentTCard);
			GameObject card = GameObject.Find("opponentTech" + n);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string name = String.Format ("{0}", techComponent.cardName);
			GameObject child = card.gameObject.transform.Find ("front").gameObject;
			if (child != null) {
				child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (name, typeof(Sprite)) as Sprite;
			}
		}
	}

	[PunRPC]
	void remoteNumbers(int[] myCards, int[] opponentCards){
		for(int i=0; i < 4; i++){
			int value = myCards[i];
			int j = i + 1;
			string n = "number" + j;
			string name = String.Format ("{0}_card", value);
			GameObject card = GameObject.Find(n);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
			card.GetComponent<Ncard> ().value = value;
		}
		for(int i=0; i < 4; i++){
			int newValue = opponentCards[i];
			string name = String.Format ("{0}_card", newValue);
			int j = i + 1;
			string nC = "opponentNumber" + j;
			GameObject card = GameObject.Find(nC);
			Transform child = card.gameObject.transform.GetChild(0);
			child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (name, typeof(Sprite)) as Sprite;
			card.GetComponent<Ncard> ().value = newValue;
		}
	}

    /// <summary>
    /// The master draws four values for its own row, then four for the opponent row, calling
    /// checkNumberDeck before each draw so an empty deck is rebuilt mid-deal.
    /// </summary>
    private void dealNumbers() {
		numberDeck = NumberDeck.makeDeck();
		for(int i=0; i < 4; i++){
			checkNumberDeck();
			int n = i + 1;
			string obj = "number" + n;
			GameObject card = GameObject.Find(obj);
			int newValue = numberDeck[0];
			myNumberArray[i] = newValue;
			string name = String.Format ("{0}_card", newValue);
			numberDeck.RemoveAt(0);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
			card.GetComponent<Ncard> ().value = newValue;
		}
		for(int i=0; i < 4; i++){
			checkNumberDeck();
			int n = i + 1;
			string obj = "opponentNumber" + n;
			GameObject card = GameObject.Find(obj);
			int newValue = numberDeck[0];
			theirNumberArray[i] = newValue;
			string name = String.Format ("{0}_card", newValue);
			numberDeck.RemoveAt(0);
			Transform child = card.gameObject.transform.GetChild(0);
			child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (name, typeof(Sprite)) as Sprite;
			card.GetComponent<Ncard> ().value = newValue;
		}
		// theirNumberArray goes first because on the receiver those values are its own number row.
		this.photonView.RPC ("remoteNumbers", PhotonTargets.Others, new object[]{theirNumberArray, myNumberArray});
	}

	/// <summary>
	/// Collects the opponent's number values in the order of the cached opponentNumCards array.
	/// </summary>
	private List<int> opponentNumbers() {
		List<int> numbers = new List<int>();
		foreach(GameObject number in opponentNumCards) { 
			Ncard n = number.GetComponent<Ncard>();
			numbers.Add(n.value);
		}
		return numbers;
	}

	void checkNumberDeck() {
		if (numberDeck.Count == 0) {
			numberDeck = NumberDeck.makeDeck();
		}
	}

	void checkTechDeck() {
		if (techDeck.Count == 0) {
			techDeck = TechDeck.makeDeck();
		}
	}

	/// <summary>
	/// Resolves a received type name and accepts it only if it names a concrete subclass of
	/// TechCard; null, empty, unknown or abstract names raise ArgumentException instead of adding a
	/// wrong component.
	/// </summary>
	private static System.Type techCardType(string typeName) {
		System.Type cardType = string.IsNullOrEmpty(typeName) ? null : System.Type.GetType(typeName);
		if (cardType == null || cardType.IsAbstract || !typeof(TechCard).IsAssignableFrom(cardType)) {
			throw new ArgumentException("Unknown tech card type: " + typeName);
		}
		return cardType;
	}

	/// <summary>
	/// Each active tech card goes through deactivateCard, which also clears every chosen number, so
	/// switching tech cards always starts a new selection.
	/// </summary>
	void deactivateAllTechs() {
		foreach (GameObject t in myTechCards) {
			TechCard tech = t.GetComponent<TechCard> ();
			if (tech.isActive) {
				deactivateCard (tech);
			}
		}
	}

	/// <summary>
	/// Besides turning the tech card back, this empties all three selection lists and flips back
	/// every active own number card, so no numbers stay chosen without a tech card.
	/// </summary>
	void deactivateCard(TechCard card) {
		card.deactivate (false, gameManager.tablet);
		gameManager.playSound (GameSound.flip);
		myActiveTech.Clear ();
		myActiveNumbers.Clear ();
		activeNumberList.Clear ();
		foreach (GameObject n in myNumCards) {
			Ncard num = n.GetComponent<Ncard> ();
			if (num.isActive) {
				num.deactivate (false, gameManager.tablet);
				gameManager.playSound (GameSound.flip);
			}
		}
	}

	/// <summary>
	/// Checks the card against the whole hand, not the current selection. If it can be used, it
	/// enlarges the card, records the min/max limits and grows the action button; if not, it fades
	/// the card and counts the failure, and the third failure forces a pass.
	/// </summary>
	void activateCard(TechCard card) {
		List<GameObject> numberArray = new List<GameObject> ();
		foreach (GameObject n in myNumCards) { 
			numberArray.Add (n);
		}
		bool activateCard = validateTechCards (card, numberArray, true);
		if (activateCard) {
			card.enlarge (false);
			myActiveTech.Add (card);
			minNumberCards = card.minNumberCards;
			maxNumberCards = card.maxNumberCards;
			gameManager.playSound (GameSound.flip);
			growButton (true);
		} else {
			inactiveCards++;
			GameObject techCard = card.gameObject;
			fadeObject(techCard);
			if (inactiveCards == 3) {
				enforcePass();
			}
		}
	}

	/// <summary>
	/// Sets material alpha to 0.75 to mark a card as unavailable; unfadeObject restores it to 1.
	/// </summary>
	void fadeObject(GameObject obj) {
		Renderer rend = obj.GetComponent<Renderer>();
		Color currentColour = rend.material.color;
		currentColour.a = .75f;
		rend.material.color = currentColour;
	}

	void unfadeAll() {
		foreach (GameObject t in myTechCards) {
			unfadeObject(t);
		}
		foreach (GameObject n in myNumCards) {
			unfadeObject(n);
		}
	}

	/// <summary>
	/// Locks input and dims every own card that is not part of the move, so only the chosen cards
	/// stay fully visible while the move resolves.
	/// </summary>
	void fadeAll() {
		canTap = false;
		foreach (GameObject t in myTechCards) {
			TechCard tcard = t.GetComponent<TechCard>();
			if (!tcard.isActive) {
				fadeObject(t);
			}
		}
		foreach (GameObject n in myNumCards) {
			Ncard num = n.GetComponent<Ncard>();
			if (!num.isActive) {
				fadeObject(n);
			}
		}
	}

	void unfadeObject(GameObject obj) {
		Renderer rend = obj.GetComponent<Renderer>();
		Color currentColour = rend.material.color;
		currentColour.a = 1f;
		rend.material.color = currentColour;
	}

	void enforcePass() {
		mustPass = true;
	}

	/// <summary>
	/// Drops the oldest chosen number from both parallel lists. For example, with a limit of 2 and
	/// number1 then number3 chosen, tapping number4 removes number1 and leaves activeNumberList as
	/// [2, 3].
	/// </summary>
	void deactivateNumber() {
		GameObject n = myActiveNumbers [0];
		Ncard num = n.GetComponent<Ncard>();
		num.deactivate (false, gameManager.tablet);
		gameManager.playSound (GameSound.flip);
		myActiveNumbers.RemoveAt (0);
		activeNumberList.RemoveAt (0);
	}

	/// <summary>
	/// passedCard is already the opponent-row name, so the rival finds the discarded card in its
	/// own opponent row. gameEvent is read before it is flipped: a pass while defending first takes
	/// the full player2Attack. The RPC's int marks tech (0) or number (1), and the bool is true
	/// when the passer was attacking.
	/// </summary>
	void completePass(string passedCard, bool tech) {
		isPassing = false;
		shrinkButton (false);
		shrinkButton (true);
		if (gameManager.gameEvent == GameEvent.Player1Attack) {
			insertText("You Passed", "main");
		} else if (gameManager.gameEvent == GameEvent.Player1Defense) {
			gameManager.player1Event.text = "you passed";
			insertText(string.Format("You took {0} damage!", gameManager.player2Attack), "main");
			gameManager.player1Health -= gameManager.player2Attack;
			showDamage(true, false);
		}

		if (tech) {
			if (gameManager.gameEvent == GameEvent.Player1Attack) {
				gameManager.gameEvent = GameEvent.Player1Defense;
				this.photonView.RPC("remotePass", PhotonTargets.Others, new object[]{passedCard, 0, true});
			} else {
				gameManager.gameEvent = GameEvent.Player1Attack;
				this.photonView.RPC("remotePass", PhotonTargets.Others, new object[]{passedCard, 0, false});
			}
		} else {
			if (gameManager.gameEvent == GameEvent.Player1Attack) {
				gameManager.gameEvent = GameEvent.Player1Defense;
				this.photonView.RPC("remotePass", PhotonTargets.Others, new object[]{passedCard, 1, true});
			} else {
				gameManager.gameEvent = GameEvent.Player1Attack;
				this.photonView.RPC("remotePass", PhotonTargets.Others, new object[]{passedCard, 1, false});
			}
		}
		checkHealth();
	}

	void fadeInText(Text text) {
		FadeScript script = text.GetComponent<FadeScript>();
		script.StartCoroutine(script.FadeTextToFullAlpha(1f, text));
	}

	void fadeOutText(Text text) {
		FadeScript script = text.GetComponent<FadeScript>();
		script.StartCoroutine(script.FadeTextToZeroAlpha(1f, text));
	}

	/// <summary>
	/// true drives the action button animator and false the pass button animator; shrinkButton is
	/// the reverse.
	/// </summary>
	void growButton(bool action) {
		if (action) {
			anim.SetBool ("Activate", true);
		} else {
			anim2.SetBool ("Activate", true);
		}
	}

	void shrinkButton(bool action) {
		if (action) {
			anim.SetBool ("Activate", false);
		} else {
			anim2.SetBool ("Activate", false);
		}
	}

	/// <summary>
	/// The checks run in a fixed order: tap lock, then the forced pass, then leaving pass mode,
	/// then whether a tech card is chosen. Only after that are the selected numbers counted against
	/// the card minimum.
	/// </summary>
	public void action() {
		if (canTap) {
			shrinkButton(true);
			if (mustPass) {
				return;
			}

			if (isPassing) {
				pass();
				return;
			}

			if (myActiveTech.Count > 0) {
				TechCard card = myActiveTech[0];
				minNumberCards = card.minNumberCards;
				// && binds tighter than ||, so this reads as (MultiplyDivide or AddSubtract) while
				// attacking; in that case at least two numbers are needed whatever the card's own
				// minimum is.
				if (card.techType == TechCardType.MultiplyDivide && gameManager.gameEvent == GameEvent.Player1Attack || card.techType == TechCardType.AddSubtract && gameManager.gameEvent == GameEvent.Player1Attack) {
					minNumberCards = 2;
				}
				if (myActiveNumbers.Count < minNumberCards) {
					gameManager.player1Event.text = card.cardCount(card, gameManager.gameEvent);
				} else {
					// fadeAll also clears canTap, so further taps are ignored until the turn
					// handlers turn them back on.
					fadeAll();
					gameManager.player1Event.text = string.Empty;

					activeTindex = card.name;
					if (gameManager.gameEvent == GameEvent.Player1Attack) {
						player1Attack();
					} else if (gameManager.gameEvent == GameEvent.Player1Defense) {
						player1Defense();
					}
				}
			} else {
				gameManager.player1Event.text = "Select a Tech Card";
			}
		}
	}

	[PunRPC]
	void remotePass(string objectName, int toggle, bool attack) {
		GameObject card = GameObject.Find (objectName);
		if (toggle == 0) {
			TechCard techcard = card.GetComponent<TechCard>();
			techcard.enlarge(true);
			opponentActiveTech.Add(card);
		} else {
			Ncard numcard = card.GetComponent<Ncard>();
			numcard.enlarge(true);
			opponentActiveNumbers.Add(card);
		}
		shrinkButton (false);
		shrinkButton (true);
		if (attack) {
			insertText(otherName + " Passed", "main");
			gameManager.gameEvent = GameEvent.Player1Attack;
			StartCoroutine (WaitAndDo (2f, () => {
				// masterReplaceActive is sent to all clients, but only the master acts on it, so
				// the replacement runs once whichever client sends it.
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
		}));
		} else {
			canTap = false;
			gameManager.player2Event.text = otherName + " passed";
			
			gameManager.gameEvent = GameEvent.Player1Defense;
			StartCoroutine(CoroutineUtils.Chain(
				CoroutineUtils.WaitForSeconds(1),
				CoroutineUtils.Do(() => doDefense()),
				CoroutineUtils.WaitForSeconds(3),
				CoroutineUtils.Do(() => {
				if (!newGame) this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			})
			));
		}
	}

	/// <summary>
	/// Applies this client's stored attack to the opponent's health; checkHealth ends the game if
	/// that reaches zero.
	/// </summary>
	private void doDefense() {
		insertText(string.Format("{0} took {1} damage!", otherName, gameManager.player1Attack), "main");
		gameManager.player2Health -= gameManager.player1Attack;
		showDamage(false, false);
		if (checkHealth()) {
			return;
		}
	}

	[PunRPC]
	void remoteAttack(string tIndex, int[] nIndex, bool unstoppable) {
		unstoppableAttack = unstoppable;
		List<int> remoteNums = new List<int> ();
		foreach(int n in nIndex) {
			GameObject card = GameObject.Find("opponentNumber" + (n+1));
			Ncard number = card.GetComponent<Ncard>();
			number.enlarge(true);
			remoteNums.Add(number.value);
			opponentActiveNumbers.Add(card);
		}
		// Only the trailing digit of the attacker's tech card name matters, because the same slot
		// number maps to opponentTech on this side.
		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);
		TechCardOutComes attack = tcard.calculateAttack(remoteNums);
		gameManager.player2Attack = attack.value;

		insertText(string.Format("{0}", attack.formula), "main");
		StartCoroutine(WaitAndDo(3, () => {
			insertText(string.Format("{0}", attack.formula), "player2");
			gameManager.gameEvent = GameEvent.Player1Defense;
			if (unstoppable) {
				insertText("You must use an ultimate defense or pass", "player1");
			}
			insertText("Your Turn to Defend", "main");
			actionButton.image.sprite = Resources.Load <Sprite>("defend");
			gameManager.player1Event.text = "Select a Tech Card";
			canTap = true;
			unfadeAll();
		}));
	}

	[PunRPC]
	void remoteUnstoppableAttack(string tIndex, int[] nIndex, bool unstoppable) {
		unstoppableAttack = unstoppable;
		List<int> remoteNums = new List<int> ();
		foreach(int n in nIndex) {
			GameObject card = GameObject.Find("opponentNumber" + (n+1));
			Ncard number = card.GetComponent<Ncard>();
			number.enlarge(true);
			remoteNums.Add(number.value);
			opponentActiveNumbers.Add(card);
		}
		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);
		TechCardOutComes attack = tcard.calculateAttack(remoteNums);
		gameManager.player2Attack = attack.value;
		
		insertText("unstoppable attack", "player2");
		insertText(string.Format("{0}", attack.formula), "main");
		StartCoroutine(WaitAndDo(3, () => {
			gameManager.player1Health -= attack.value;
			showDamage(true, unstoppable);
			insertText(string.Format("{0}", attack.formula), "player2");
			insertText(string.Format("You take {0} damage!", attack.value), "main");
			if(checkHealth()) {
				return;
			}
			StartCoroutine(WaitAndDo(6, () => {
				gameManager.gameEvent = GameEvent.Player1Attack;
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			}));
		}));
	
	}

	/// <summary>
	/// Toggles pass mode. Entering it swaps the highlighted button and clears any chosen cards;
	/// leaving it restores the prompts for the current attack or defense state.
	/// </summary>
	public void pass() {
		if (canTap) {
			isPassing = !isPassing;
			
			if (isPassing) {
				shrinkButton(true);
				growButton(false);
				gameManager.mainEvent.text = "PASSING";
				gameManager.player1Event.text = "select a card to discard";
				deactivateAllTechs();
			} else {
				shrinkButton(false);
				growButton(true);
				if (gameManager.gameEvent == GameEvent.Player1Attack) {
					gameManager.mainEvent.text = "Your turn to attack";
					gameManager.player1Event.text = "select a tech card";
				} else if (gameManager.gameEvent == GameEvent.Player1Defense) {
					gameManager.mainEvent.text = "Your turn to defend";
					gameManager.player1Event.text = "select a tech card";
				}
			}
		}
	}

	public void exit() {

	}

	/// <summary>
	/// On mobile only a single-touch Began phase counts as a tap. On desktop only the OSX editor
	/// and player and the Windows player read the mouse, so other platforms get no input from this
	/// method.
	/// </summary>
	void Update () {
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			if (Input.touchCount > 0 && Input.touchCount < 2) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					checkTouch(Input.GetTouch(0).position);
				}
			} else {
				print("double tap");
			}
		} else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer) {
			if (Input.GetMouseButtonDown(0)) {
				checkTouch(Input.mousePosition);
			}
		}
	}

	/// <summary>
	/// Tap handling goes in order of precedence: an enlarged card is closed first, then a finished
	/// game reloads the MultiRPS level, then the collider under the point decides what happens. The
	/// show tags work even while canTap is false.
	/// </summary>
	void checkTouch(Vector3 pos) {
		if (bigCard) {
			bigCard = !bigCard;
			reposition(shownCard);
			return;
		}
		if (newGame) {
			PhotonNetwork.LoadLevel("MultiRPS");
			return;
		}
		// Screen coordinates are turned into world space and only the first 2D collider at that
		// point is used.
		Vector3 wp = Camera.main.ScreenToWorldPoint (pos);
		Vector2 touchPos = new Vector2 (wp.x, wp.y);
		Collider2D hit = Physics2D.OverlapPoint (touchPos);
		if (hit == null) {
			return;
		}
		string tag = hit.transform.tag;
		if (tag == "show1") {
			showCard1 ();
		} else if (tag == "show2") {
			showCard2 ();
		} else if (tag == "show3") {
			showCard3 ();
		}
		if (hit && canTap) {
			// In probability mode, tapping an opponent number is the guess and ends the tap.
			if (probabilityTime && tag == "opponentNumber") {
				Ncard number = hit.transform.gameObject.GetComponent<Ncard>();
				determineProbability(number);
				return;
			}
			if (tag == "myTech") {
				TechCard card = hit.transform.gameObject.GetComponent<TechCard>();
				// Tapping one of this player's tech cards during the guess cancels probability
				// mode and tells the rival.
				if (probabilityTime) {
					endProbabilityTime(false);
				}
				// Discarding a tech card while passing records it in myActiveTech, and the rival
				// records it in opponentActiveTech through remotePass, so whichever client is
				// master redraws that slot.
				if (isPassing) {
					canTap = false;
					myActiveTech.Add(card);
					string name = hit.transform.gameObject.name;
					char lastChar = name[name.Length - 1];
					string passedCard = "opponentTech" + lastChar;
					completePass(passedCard, true);
					return;
				}

				// Tapping the already active tech card turns it off and clears the selection, so
				// the player can pick another card.
				if (card.isActive) {
					deactivateCard(card);
					shrinkButton(true);
					gameManager.player1Event.text = string.Empty;
					if (gameManager.gameEvent == GameEvent.Player1Attack) {
						gameManager.mainEvent.text = "Select an Attack Card";
					} else {
						gameManager.mainEvent.text = "Select a Defense";
					}
				} else {
					deactivateAllTechs();
					activateCard(card);
					if (card.isActive) {
						// The greater/less attacks always use the whole hand, so all four own
						// numbers are chosen automatically and the player only presses attack.
						if (card.techType == TechCardType.UnstoppableGreater || card.techType == TechCardType.UnstoppableLess) {
							myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
							foreach(GameObject n in myNumCards) {
								Ncard num = n.GetComponent<Ncard>();
								num.enlarge(false);
								myActiveNumbers.Add(n);
							}
							insertText("press attack", "player1");
							return;
						}
					}
					// The probability attack needs no number selection; it goes straight to
					// guessing the rival's highest card.
					if (card.techType == TechCardType.UnstoppableProbability && gameManager.gameEvent == GameEvent.Player1Attack) {
						startProbabilityTime();
						return;
					}
				}
			} else if (tag == "myNumber") {
				Ncard num = hit.transform.gameObject.GetComponent<Ncard>();
				if (isPassing) {
					canTap = false;
					addCard(num);
					string name = hit.transform.gameObject.name;
					char lastChar = name[name.Length - 1];
					string passedCard = "opponentNumber" + lastChar;
					completePass(passedCard, false);
					return;
				}
				if (probabilityTime) {
					return;
				}
				// Numbers can be chosen only while exactly one tech card is active; at the limit
				// the oldest choice is replaced first.
				if (myActiveTech.Count == 1) {
					if (!num.isActive) {
						if (myActiveNumbers.Count == maxNumberCards) {
							deactivateNumber();
						}
						num.enlarge(false);
						gameManager.playSound (GameSound.flip);
						addCard(num);
					} else {
						TechCard card = myActiveTech[0];
						// Numbers chosen automatically for a greater/less attack cannot be removed
						// one at a time.
						if (card.techType == TechCardType.UnstoppableGreater || card.techType == TechCardType.UnstoppableLess) {
							return;
						}
						num.deactivate(false, gameManager.tablet);
						gameManager.playSound(GameSound.flip);
						removeCard(num);
					}
				}
			}
		}
	}

	/// <summary>
	/// The slot index comes from the last character of the object name, so this works only for
	/// single-digit slots: number4 gives index 3.
	/// </summary>
	void addCard(Ncard card) {
		myActiveNumbers.Add (card.gameObject);
		string str = card.gameObject.name.Substring(card.gameObject.name.Length - 1);
		int n = int.Parse (str);
		activeNumberList.Add (n - 1);
	}

	/// <summary>
	/// List.Remove deletes the first matching slot index, which keeps the two lists parallel
	/// because each slot appears at most once.
	/// </summary>
	void removeCard(Ncard card) {
		myActiveNumbers.Remove (card.gameObject);
		string str = card.gameObject.name.Substring(card.gameObject.name.Length - 1);
		int n = int.Parse (str);
		activeNumberList.Remove (n - 1);
	}

	/// <summary>
	/// Tells the rival, slides the opponent numbers left (2.75 on tablets, 3.75 otherwise) and
	/// hides the opponent tech row. It then shows how many of the four cards hold the highest
	/// value: values 5, 9, 9, 2 give "probability 2 in 4".
	/// </summary>
	void startProbabilityTime() {
		this.photonView.RPC ("toggleProbability", PhotonTargets.Others, new object[]{true});
		probabilityTime = true;
		foreach(GameObject card in opponentNumCards) {
			if (gameManager.tablet) {
				card.transform.position += new Vector3 (-2.75f, 0f, 0f);
			} else {
				card.transform.position += new Vector3 (-3.75f, 0f, 0f);
			}
		}
		foreach(GameObject card in opponentTechCards) {
			card.SetActive(false);
		}
		insertText("Probability Time", "main");
		gameManager.player2Event.text = "try to tap the highest number card";
		List<int> numbers = new List<int>();
		foreach(GameObject card in opponentNumCards) { 
			Ncard n = card.GetComponent<Ncard>();
			numbers.Add(n.value);
		}
		int max = numbers.Max();
		int count = 0;
		foreach(int n in numbers) {
			if (n == max) {
				count++;
			}
		}
		insertText(String.Format("probability {0} in 4", count), "player1");
	}

	/// <summary>
	/// Reverses the slide and unhides the tech row. The rival is told only on cancel (complete
	/// false), because after a resolved guess remoteProbability updates the rival's text.
	/// </summary>
	void endProbabilityTime(bool complete) {
		if (!complete) {
			this.photonView.RPC ("toggleProbability", PhotonTargets.Others, new object[]{false});
		}
		probabilityTime = false;
		foreach(GameObject card in opponentNumCards) {
			if (gameManager.tablet) {
				card.transform.position += new Vector3 (2.75f, 0f, 0f);
			} else {
				card.transform.position += new Vector3 (3.75f, 0f, 0f);
			}
		}
		foreach(GameObject card in opponentTechCards) {
			card.SetActive(true);
		}
		gameManager.player2Event.text = string.Empty;
		foreach(GameObject card in opponentNumCards) { 
			unfadeObject(card);
		}
	}

	/// <summary>
	/// Damage is the highest value times 4/count in integer division: a count of 1 gives x4, 2
	/// gives x2, 3 or 4 give x1. With 9 and 9 highest, a hit does 18 to the rival. A miss fades the
	/// tapped card, also reveals the first highest card, and does that highest value to this
	/// player.
	/// </summary>
	void determineProbability(Ncard card) {
		canTap = false;
		opponentActiveNumbers.Add(card.gameObject);
		card.enlarge(true);
		List<int> numbers = new List<int>();
		foreach(GameObject o in opponentNumCards) { 
			Ncard n = o.GetComponent<Ncard>();
			numbers.Add(n.value);
		}
		int max = numbers.Max();
		int count = 0;
		foreach(int n in numbers) {
			if (n == max) {
				count++;
			}
		}
		// The tech slot digit and the tapped number digit are sent as strings; the receiver adds
		// its own row prefixes.
		string text = myActiveTech[0].gameObject.name;
		char lastChar = text[text.Length - 1];
		string techIndex = lastChar.ToString();
		List<string> numbersToSend = new List<string> ();
		int sum = 0;
		string name = card.gameObject.name;
		char lastChar2 = name[name.Length - 1];
		string numberIndex = lastChar2.ToString();
		numbersToSend.Add(numberIndex);
		int damage = max * (4/count);
		// The guesser moves to defense at once; the rival's remoteProbability sets it to attack.
		gameManager.gameEvent = GameEvent.Player1Defense;
		if (card.value == max) {
			string[] numCards = numbersToSend.ToArray();
			this.photonView.RPC ("remoteProbability", PhotonTargets.Others, new object[]{true, damage, numCards, techIndex});
			insertText("You guessed correctly!", "player1");
			removeText("player2");
			StartCoroutine(WaitAndDo(3, () => {
				endProbabilityTime(true);
				gameManager.player2Health -= damage;
				gameManager.playSound (GameSound.unstoppableAttack);
				showDamage(false, true);
				insertText(String.Format("{0} takes {1} damage!", otherName, damage), "main");
				insertText(String.Format("{0} x {1} = {2}", 4/count, max, damage), "player1");
				if (checkHealth()) {
					return;
				}
			}));
		} else {
			fadeObject(card.gameObject);
			foreach(GameObject o in opponentNumCards) { 
				Ncard n = o.GetComponent<Ncard>();
				if (n.value == max) {
					sum++;
					name = o.gameObject.name;
					lastChar2 = name[name.Length - 1];
					numberIndex = lastChar2.ToString();
					numbersToSend.Add(numberIndex);
					n.enlarge(true);
					opponentActiveNumbers.Add(o);
					break;
				}
			}
			string[] numCards = numbersToSend.ToArray();
			this.photonView.RPC ("remoteProbability", PhotonTargets.Others, new object[]{false, max, numCards, techIndex});
			insertText("Attack Backfired!", "main");
			insertText("You guessed incorrectly!", "player1");
			removeText("player2");
			StartCoroutine(WaitAndDo(3, () => {
				endProbabilityTime(true);
				gameManager.player1Health -= max;
				showDamage(true, false);
				insertText(String.Format("You take {0} damage!", max), "main");
				if (checkHealth()) {
					return;
				}
			}));
		}
	}

	[PunRPC]
	void remoteProbability(bool success, int damage, string[] numberCards, string tech) {
		gameManager.gameEvent = GameEvent.Player1Attack;
		foreach(string n in numberCards) {
			string number = "number" + n;
			GameObject go = GameObject.Find(number);
			myActiveNumbers.Add(go);
			Ncard card = go.GetComponent<Ncard>();
			card.enlarge(false);
			if (card.value == damage) {
				fadeObject(go);
			}
		}
		GameObject techCard = GameObject.Find("opponentTech" + tech);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);

		removeText("player1");
		if (success) {
			insertText(otherName + " guessed correctly!", "player2");
		} else {
			insertText("Attack Backfired!", "main");
			insertText(otherName + " guessed incorrectly!", "player2");
		}
		StartCoroutine(WaitAndDo(3, () => {
			if (success) {
				gameManager.player1Health -= damage;
				showDamage(true, true);
				insertText(String.Format("You take {0} damage!", damage), "main");
				// The multiplier is worked out again from this client's own hand so the shown
				// formula matches the guesser's 4/count rule.
				int max = myNumCards.Max(o => o.GetComponent<Ncard>().value);
				insertText(String.Format("{0} x {1} = {2}", 4/myNumCards.Count(o => o.GetComponent<Ncard>().value == max), max, damage), "player2");
			} else {
				gameManager.player2Health -= damage;
				showDamage(false, false);
				insertText(String.Format("{0} takes {1} damage!", otherName, damage), "main");
			}
			if (checkHealth()) {
				return;
			}
			StartCoroutine(CoroutineUtils.Chain(
				CoroutineUtils.WaitForSeconds(3),
				CoroutineUtils.Do(() => {
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			})
			));
		}));
	}

	[PunRPC]
	void toggleProbability(bool start) {
		if (start) {
			insertText("Probability Time", "main");
		} else {
			insertText("Waiting to Defend", "main");
		}
	}

	/// <summary>
	/// Runs on the attacker after the sums are known. Greater: a higher own sum hits the rival and
	/// a lower one backfires. Less: a lower own sum hits the rival. In every case the damage is the
	/// larger of the two sums; for example, less with 10 against 14 does 14 to the rival, and equal
	/// sums do nothing.
	/// </summary>
	void greaterLessThan(TechCard tcard, int mySum, int opponentSum) {
		gameManager.gameEvent = GameEvent.Player1Defense;
		bool greater = false;
		if (tcard.techType == TechCardType.UnstoppableGreater) {
			greater = true;
		}
		// The sums go in swapped order so that on the receiver mySum is its own total.
		this.photonView.RPC ("remoteGreaterLess", PhotonTargets.Others, new object[]{greater, opponentSum, mySum, activeTindex});

		if (greater) {
			if (mySum > opponentSum) {
				gameManager.player2Health -= mySum;
				gameManager.mainEvent.text = string.Format("{0} takes {1} damage!", otherName, mySum);
				showDamage (false, true);
				gameManager.playSound (GameSound.unstoppableAttack);
			} else if (mySum < opponentSum){
				gameManager.player1Health -= opponentSum;
				insertText(string.Format("Attack Backfired! You take {0} damage!", opponentSum), "main");
				showDamage (true, true);
			} else {
				gameManager.mainEvent.text = "Both sums are equal. No Damage.";
			}
		} else {
			if (mySum < opponentSum) {
				gameManager.player2Health -= opponentSum;
				gameManager.mainEvent.text = string.Format("{0} takes {1} damage!", otherName, opponentSum);
				gameManager.playSound (GameSound.unstoppableAttack);
				showDamage (false, true);
			} else if (mySum > opponentSum){
				gameManager.player1Health -= mySum;
				insertText(string.Format("Attack Backfired! You take {0} damage!", mySum), "main");
				showDamage (true, true);
			} else {
				gameManager.mainEvent.text = "Both sums are equal. No Damage.";
			}
		}
		if (checkHealth()) {
			return;
		}
	}

	[PunRPC]
	void remoteGreaterLess(bool greater, int mySum, int opponentSum, string tIndex) {
		opponentActiveNumbers.Clear ();
		myActiveNumbers.Clear ();
		opponentN.Clear ();
		gameManager.gameEvent = GameEvent.Player1Attack;
		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);
		myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
		opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
		List<int> myNums = new List<int>();
		List<int> opponentNums = new List<int>();
		foreach (GameObject o in opponentNumCards) {
			Ncard number = o.GetComponent<Ncard>();
			number.enlarge(true);
			opponentActiveNumbers.Add(o);
			opponentNums.Add(number.value);
		}
		foreach (GameObject m in myNumCards) {
			Ncard number = m.GetComponent<Ncard>();
			number.enlarge(false);
			myActiveNumbers.Add(m);
			myNums.Add(number.value);
		}
		if (greater) {
			gameManager.mainEvent.text = "greater than attack!";
		} else {
			gameManager.mainEvent.text = "Less than attack!";
		}
		
		gameManager.player1Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", myNums[0], myNums[1], myNums[2], myNums[3], mySum);
		gameManager.player2Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", opponentNums[0], opponentNums[1], opponentNums[2], opponentNums[3], opponentSum);
		
		StartCoroutine(WaitAndDo(3, () => {
			if (greater) {
				if (mySum < opponentSum) {
					gameManager.player1Health -= opponentSum;
					gameManager.mainEvent.text = string.Format("You take {0} damage!", opponentSum);
					showDamage(true, true);
				} else if (mySum > opponentSum) {
					gameManager.player2Health -= mySum;
					insertText(string.Format("Attack Backfired! {0} takes {1} damage!", otherName, mySum), "main");
					showDamage(false, true);
				} else {
					gameManager.mainEvent.text = "Both sums are equal. No Damage.";
				}
			} else {
				if (mySum > opponentSum) {
					gameManager.player1Health -= mySum;
					gameManager.mainEvent.text = string.Format("You take {0} damage!", mySum);
					showDamage(true, true);
				} else if (mySum < opponentSum) {
					gameManager.player2Health -= opponentSum;
					insertText(string.Format("Attack Backfired! {0} takes {1} damage!", otherName, opponentSum), "main");
					showDamage(false, true);
				} else {
					gameManager.mainEvent.text = "Both sums are equal. No Damage.";
				}
			}
			if (checkHealth()) {
				return;
			}
			StartCoroutine(WaitAndDo(3, () => {
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			}));
		}));
	}

	/// <summary>
	/// Values are read in the order the numbers were chosen and passed to the tech card's
	/// calculateAttack. A valid result is shown, then after 3 seconds goes down one of three paths:
	/// greater/less, unstoppable, or a normal attack the rival can answer. An invalid result
	/// backfires and its value is taken from this player's own health.
	/// </summary>
	private void player1Attack() {
		List<int> myNums = new List<int> ();
		foreach(GameObject card in myActiveNumbers) {
			Ncard number = card.GetComponent<Ncard>();
			myNums.Add(number.value);
		}

		TechCard tcard = myActiveTech[0];
		bool unstoppable = false;
		if (tcard.function == CardFunction.unstoppableAttack) {
			unstoppable = true;
			unstoppableAttack = true;
		}
		int[] selectedNum = activeNumberList.ToArray();
		TechCardOutComes attack = tcard.calculateAttack(myNums);
		if (attack.isValid) {
			gameManager.player1Attack = attack.value;
			insertText(string.Format("{0}", attack.formula), "main");
			StartCoroutine(WaitAndDo(3, () => {
				gameManager.player1Event.text = string.Format("{0}", attack.formula);
				if (tcard.techType == TechCardType.UnstoppableGreater || tcard.techType == TechCardType.UnstoppableLess) {
					opponentActiveNumbers.Clear ();
					opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
					foreach (GameObject o in opponentNumCards) {
						Ncard number = o.GetComponent<Ncard>();
						number.enlarge(true);
						opponentActiveNumbers.Add(o);
						opponentN.Add(number.value);
					}
					// Take(4) limits each sum to the first four values, and the display then
					// indexes 0..3, so both rows must hold four numbers here.
					int sum = myNums.Take(4).Sum();
					int opponentSum = opponentN.Take(4).Sum();
					gameManager.player1Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", myNums[0], myNums[1], myNums[2], myNums[3], sum);
					gameManager.player2Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", opponentN[0], opponentN[1], opponentN[2], opponentN[3], opponentSum);
					greaterLessThan(tcard, sum, opponentSum);

				} else if (unstoppable) {
					insertText("Unstoppable Attack!", "main");
					bool canCounter = false;
					opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
					List <int> opponentNumArray = opponentNumbers();
					opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
					// The rival can answer an unstoppable attack only if it holds a tech card with
					// the ultimateDefense function and a 2 among its numbers, the same need that
					// validateTechCards checks for the ultimate defenses.
					foreach (GameObject t in opponentTechCards) {
						TechCard otcard = t.GetComponent<TechCard>();
						if (otcard.function == CardFunction.ultimateDefense) {
							if (opponentNumArray.Contains(2)) {
								canCounter = true;
							}
						}
					}
					if (!canCounter) {
						 	this.photonView.RPC ("remoteUnstoppableAttack", PhotonTargets.Others, new object[]{activeTindex, selectedNum, unstoppable});
							List<int> blank = new List<int>();
							insertText(string.Format("{0}", attack.formula), "main");
							insertText("no defense", "player2");
							// With no possible answer the damage is applied here at once, and the
							// rival applies it on its side in remoteUnstoppableAttack.
							StartCoroutine(WaitAndDo (3, () => {
								gameManager.gameEvent = GameEvent.Player1Defense;
								gameManager.player2Health -= attack.value;
								showDamage(false, unstoppable);
								gameManager.player1Event.text = string.Format("{0}", attack.formula);
								gameManager.mainEvent.text = string.Format("{0} takes {1} damage!", otherName, attack.value);
								if (checkHealth()) {
									return;
								}
							}));
					} else {
						this.photonView.RPC ("remoteAttack", PhotonTargets.Others, new object[]{activeTindex, selectedNum, unstoppable});
						insertText(otherName + " Defense", "main");
					}
				}else {
					this.photonView.RPC ("remoteAttack", PhotonTargets.Others, new object[]{activeTindex, selectedNum, unstoppable});
					insertText(otherName + " Defense", "main");
				}
			}));

		} else {
			this.photonView.RPC ("remoteBackFired", PhotonTargets.Others, new object[]{activeTindex, selectedNum, attack.value, unstoppable});
			StartCoroutine(WaitAndDo(3, () => {
				gameManager.player1Health -= attack.value;
				insertText(String.Format("Attack Backfired! You take {0} damage!", attack.value), "main");

				showDamage(true, unstoppable);
				gameManager.player2Event.text = string.Empty;
				gameManager.player1Event.text = string.Format("{0}", attack.formula);
				if (checkHealth()) {
					return;
				}
				// The attacker moves to defense only if the game did not end; the rival turns to
				// attack in remoteBackFired.
				gameManager.gameEvent = GameEvent.Player1Defense;
			}));
		}
	}

	[PunRPC]
	void remoteBackFired(string tIndex, int[] nIndex, int damage, bool unstoppable) {
		List<int> remoteNums = new List<int> ();
		foreach(int n in nIndex) {
			GameObject card = GameObject.Find("opponentNumber" + (n+1));
			Ncard number = card.GetComponent<Ncard>();
			number.enlarge(true);
			remoteNums.Add(number.value);
			opponentActiveNumbers.Add(card);
		}

		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);

		StartCoroutine(WaitAndDo(3, () => {
			gameManager.player2Health -= damage;
			insertText(String.Format("{0} takes {1} damage!", otherName, damage), "main");
			showDamage(false, unstoppable);
			gameManager.player1Event.text = string.Empty;
			gameManager.player2Event.text = "The Attack Backfired!";
			if (checkHealth()) {
				return;
			}
			gameManager.gameEvent = GameEvent.Player1Attack;
			StartCoroutine (WaitAndDo (3, () => {
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			}));
		}));
	}

	/// <summary>
	/// Writes text into one of three labels and fades it in; main text of 30 or more characters
	/// drops from size 32 to 24, and any other place name is ignored.
	/// </summary>
	void insertText(string text, string place) {
		switch (place) {
		case "player1": 
			gameManager.player1Event.text = text;
			fadeInText(gameManager.player1Event);
			break;
		case "player2":
			gameManager.player2Event.text = text;
			fadeInText(gameManager.player2Event);
			break;
		case "main":
			if (text.Length < 30) {
				gameManager.mainEvent.fontSize = 32;
			} else {
				gameManager.mainEvent.fontSize = 24;
			}
			gameManager.mainEvent.text = text;
			fadeInText(gameManager.mainEvent);
			break;
		}
	}

	void removeText(string place) {
		switch (place) {
		case "player1": 
			gameManager.player1Event.text = string.Empty;
			fadeOutText(gameManager.player1Event);
			break;
		case "player2":
			gameManager.player2Event.text = string.Empty;
			fadeOutText(gameManager.player2Event);
			break;
		case "main":
			gameManager.mainEvent.text = string.Empty;
			fadeOutText(gameManager.mainEvent);
			break;
		}
	}

	/// <summary>
	/// Runs action once after the given number of seconds; almost every delayed step in the turn
	/// flow uses this.
	/// </summary>
	private IEnumerator WaitAndDo(float time, System.Action action) {
		yield return new WaitForSeconds(time);
		action();
	}

	[PunRPC]
	void remoteDefense(string tIndex, int[] nIndex, int defenseValue, bool unstoppable) {
		List<int> remoteNums = new List<int> ();
		foreach(int n in nIndex) {
			GameObject card = GameObject.Find("opponentNumber" + (n+1));
			Ncard number = card.GetComponent<Ncard>();
			number.enlarge(true);
			remoteNums.Add(number.value);
			opponentActiveNumbers.Add(card);
		}
		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);

		gameManager.gameEvent = GameEvent.Player1Defense;
		TechCardOutComes defenseResult = tcard.calculateDefense(remoteNums, gameManager.player1Attack);
		gameManager.mainEvent.text = string.Format("{0}", defenseResult.formula);

		if (tcard.function == CardFunction.defense) {
			particleEffect("shield");
		} else if (tcard.function == CardFunction.ultimateDefense) {
			particleEffect("ultimateDefense");
		}
		particleEffect("defense");
		gameManager.playSound(GameSound.defense);
		gameManager.gameEvent = GameEvent.Player1Defense;
		StartCoroutine(WaitAndDo(3, () => {
			gameManager.player2Event.text = string.Format("{0}", defenseResult.defenseResult);
			if (defenseResult.value > 0) {
				insertText(String.Format("{0} took {1} damage!", otherName, defenseResult.value), "main");
				gameManager.player2Health -= defenseResult.value;
				showDamage(false, unstoppable);
			} else {
				insertText(String.Format("0 damage!", defenseResult.value), "main");
			}
			if (checkHealth()) {
				return;
			}
			StartCoroutine (WaitAndDo (6, () => {
				this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			}));
		}));			
	}

	/// <summary>
	/// Tells the rival it won, records a loss on this device and only then leaves the room, so the
	/// RPC goes out while still connected.
	/// </summary>
	public void LeaveRoom()
	{
		this.photonView.RPC ("notifyForfeit", PhotonTargets.Others, new object[]{});
		registerLoss ();
		PhotonNetwork.LeaveRoom(true);
	}

	[PunRPC]
	void notifyForfeit() {
		registerWin ();
	}

	/// <summary>
	/// The defender moves to attack before the result plays out. A counter attack takes the full
	/// incoming damage now and sends counter.value back after 3 seconds. Other defenses send the
	/// leftover damage from calculateDefense. Card replacement is requested by the attacker's
	/// remoteDefense or remoteCounter, not here.
	/// </summary>
	private void player1Defense() {
		TechCard tcard = myActiveTech[0];
		bool counterAttack = false;
		if (tcard.function == CardFunction.counterAttack) {
			counterAttack = true;
		}
		List<int> myNums = new List<int>();
		foreach(GameObject card in myActiveNumbers) {
			Ncard number = card.GetComponent<Ncard>();
			myNums.Add(number.value);
		}
		int[] selectedNum = activeNumberList.ToArray();
		gameManager.gameEvent = GameEvent.Player1Attack;
		if (counterAttack) {
			TechCardOutComes counter = tcard.calculateCounter(myNums, gameManager.player2Attack);
			gameManager.player1Event.text = "Counter Attack Golden Ratio!";
			gameManager.mainEvent.text = string.Format("You took {0} damage!", gameManager.player2Attack);
			gameManager.player1Health -= gameManager.player2Attack;
			showDamage(true, false);
			this.photonView.RPC ("remoteCounter", PhotonTargets.Others, new object[]{activeTindex, selectedNum, gameManager.player2Attack, counter.value});
			if (checkHealth()) {
				return;
			}
			StartCoroutine(WaitAndDo(3, () => {
				gameManager.player2Health -= counter.value;
				gameManager.mainEvent.text = string.Format("{0} x 1.6 = {1} counter attack damage!", gameManager.player2Attack, counter.value);
				showDamage(false, false);
				if (checkHealth()) {
					return;
				}
			}));
		} else {
			TechCardOutComes defenseResult = tcard.calculateDefense(myNums, gameManager.player2Attack);
			gameManager.mainEvent.text = string.Format("{0}", defenseResult.formula);
			if (tcard.function == CardFunction.defense) {
				particleEffect("shield");
			} else if (tcard.function == CardFunction.ultimateDefense) {
				particleEffect("ultimateDefense");
			}
			particleEffect("defense");
			gameManager.playSound(GameSound.defense);
			this.photonView.RPC ("remoteDefense", PhotonTargets.Others, new object[]{activeTindex, selectedNum, defenseResult.value, unstoppableAttack});
			StartCoroutine(WaitAndDo(3, () => {
				gameManager.player1Event.text = string.Format("{0}", defenseResult.defenseResult);
				if (defenseResult.value > 0) {
					insertText(String.Format("You took {0} damage!", defenseResult.value), "main");
					gameManager.player1Health -= defenseResult.value;
					showDamage(true, unstoppableAttack);
				} else {
					insertText(String.Format("0 damage!", defenseResult.value), "main");
				}
				if (checkHealth()) {
					return;
				}
			}));
		}
	}

	[PunRPC]
	void remoteCounter(string tIndex, int[] nIndex, int damage, int counter) {
		gameManager.gameEvent = GameEvent.Player1Defense;
		List<int> remoteNums = new List<int> ();
		foreach(int n in nIndex) {
			GameObject card = GameObject.Find("opponentNumber" + (n+1));
			Ncard number = card.GetComponent<Ncard>();
			number.enlarge(true);
			remoteNums.Add(number.value);
			opponentActiveNumbers.Add(card);
		}
		char lastChar = tIndex[tIndex.Length - 1];
		GameObject techCard = GameObject.Find("opponentTech" + lastChar);
		opponentActiveTech.Add(techCard);
		TechCard tcard = techCard.GetComponent<TechCard>();
		tcard.enlarge(true);
		gameManager.player2Event.text = "Preparing Counter Attack";
		gameManager.mainEvent.text = string.Format("{0} takes {1} damage!",  otherName, damage);
		gameManager.player2Health -= damage;
		showDamage(false, false);
		if (checkHealth()) {
			return;
		}
		StartCoroutine (WaitAndDo (6, () => {
			gameManager.player2Event.text = "Counter Attack Golden Ratio!";
			gameManager.player1Health -= counter;
			gameManager.mainEvent.text = string.Format("You take {0} x 1.6 = {1} counter attack damage!", damage, counter);
			showDamage(true, false);
			if (checkHealth()) {
				return;
			}
			StartCoroutine (WaitAndDo (6, () => {
					this.photonView.RPC ("masterReplaceActive", PhotonTargets.All, new object[]{});
			}));
		}));
	}

	[PunRPC]
	private void masterReplaceActive() {
		if (PhotonNetwork.isMasterClient) {
			StartCoroutine (replaceActiveCards ());
			StartCoroutine (nextTurn (1));
		}
	}

	/// <summary>
	/// Applies the master's redraw on the other client. The keys are already in this client's row
	/// names and the values are tech type names or number values. After the cards change, it resets
	/// the same round state as replaceActiveCards and schedules nextTurn.
	/// </summary>
	private IEnumerator replaceRemote(Dictionary<string, string> myTCards, Dictionary<string, string> opponentTCards, Dictionary<string, int> myNum, Dictionary<string, int> opponentNum) {
		foreach (KeyValuePair<string, string> entry in myTCards) {
			string name = entry.Key;
			GameObject card = GameObject.Find(name);
			TechCard tech = card.GetComponent<TechCard>();
			tech.deactivate(false, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			if (tech != null) {
				// The old TechCard component is destroyed before a new one of the drawn type is
				// added, so each slot carries a single card behaviour.
				Destroy(tech);
			}
			string opponentTCard = entry.Value;
			System.Type cardType = techCardType(opponentTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string n = String.Format ("{0}", techComponent.cardName);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(n, typeof(Sprite)) as Sprite;
		}
		foreach (KeyValuePair<string, string> entry in opponentTCards) {
			string name = entry.Key;
			GameObject card = GameObject.Find(name);
			TechCard tech = card.GetComponent<TechCard>();
			tech.deactivate(true, gameManager.tablet);
			yield return new WaitForSeconds(.25f);
			if (tech != null) {
				Destroy(tech);
			}
			string opponentTCard = entry.Value;
			System.Type cardType = techCardType(opponentTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string n = String.Format ("{0}", techComponent.cardName);
			GameObject child = card.gameObject.transform.Find ("front").gameObject;
			if (child != null) {
				child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (n, typeof(Sprite)) as Sprite;
			}
		}
		foreach (KeyValuePair<string, int> entry in myNum) {
			string name = entry.Key;
			GameObject card = GameObject.Find(name);
			Ncard num = card.GetComponent<Ncard>();
			num.deactivate(false, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			int newValue = entry.Value;
			string n = String.Format ("{0}_card", newValue);
			num.value = newValue;
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(n, typeof(Sprite)) as Sprite;
		}
		foreach (KeyValuePair<string, int> entry in opponentNum) {
			string name = entry.Key;
			GameObject card = GameObject.Find(name);
			Ncard oldNumber = card.GetComponent<Ncard>();
			oldNumber.deactivate(true, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			yield return new WaitForSeconds(.25f);
			string n = String.Format ("{0}_card", entry.Value);
			oldNumber.value = entry.Value;
			GameObject child = oldNumber.gameObject.transform.Find ("front").gameObject;
			child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (n, typeof(Sprite)) as Sprite;
		}
		
		gameManager.player1Attack = 0;
		opponentActiveTech.Clear();
		myActiveTech.Clear();
		myActiveNumbers.Clear();
		opponentActiveNumbers.Clear();
		opponentN.Clear();
		activeNumberList.Clear();
		inactiveCards = 0;
		mustPass = false;
		unstoppableAttack = false;
		StartCoroutine(nextTurn(1));
	}
	
	[PunRPC]
		void remoteReplaceCards(Dictionary<string, string> myTCards, Dictionary<string, string> opponentTCards, Dictionary<string, int> myNum, Dictionary<string, int> opponentNum) {
		StartCoroutine (replaceRemote (myTCards, opponentTCards, myNum, opponentNum));
	}
	
	/// <summary>
	/// Master-side redraw of every card used this round. Each new card is recorded under the name
	/// the other client uses for that slot: own techCardN becomes opponentTechN there, and
	/// opponentNumberN becomes numberN.
	/// </summary>
	private IEnumerator replaceActiveCards() {
		unstoppableAttack = false;
		Dictionary <string, int> myNums = new Dictionary<string, int>();
		Dictionary<string, int> opponentNums = new Dictionary<string, int>();
		Dictionary<string, string> myTCards = new Dictionary<string, string>();
		Dictionary<string, string> opponentTCards = new Dictionary<string, string>();
		gameManager.player1Event.text = string.Empty;
		gameManager.player2Event.text = string.Empty;
		gameManager.mainEvent.text = string.Empty;
		foreach(TechCard t in myActiveTech) {
			String name = t.gameObject.name;
			t.deactivate(false, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			GameObject card = t.gameObject;
			if (t != null) {
				Destroy(t);
			}
			// Waiting to the end of the frame lets the deferred Destroy finish before
			// AddComponent, so later GetComponent<TechCard> calls find the new card.
			yield return new WaitForEndOfFrame();
			checkTechDeck();
			char lastChar = name[name.Length - 1];
			string obj = "opponentTech" + lastChar;
			string myTCard = techDeck[0];
			System.Type cardType = System.Type.GetType(myTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			techDeck.RemoveAt(0);
			string n = String.Format ("{0}", techComponent.cardName);
			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(n, typeof(Sprite)) as Sprite;
			
			myTCards.Add(obj, myTCard);
		}
		foreach(GameObject card in myActiveNumbers) {
			string name = card.name;
			char lastChar = name[name.Length - 1];
			string obj = "opponentNumber" + lastChar;
			Ncard oldNumber = card.GetComponent<Ncard>();
			oldNumber.deactivate(false, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			checkNumberDeck();
			int newValue = numberDeck[0];
			myNums.Add(obj, newValue);
			string n = String.Format ("{0}_card", newValue);
			numberDeck.RemoveAt(0);
			oldNumber.value = newValue;

			card.GetComponent<SpriteRenderer> ().sprite = Resources.Load(n, typeof(Sprite)) as Sprite;	
		}
		
		foreach(GameObject ncard in opponentActiveNumbers) {
			string n = ncard.name;
			char lastChar = n[n.Length - 1];
			string obj = "number" + lastChar;
			Ncard oldNumber = ncard.GetComponent<Ncard>();
			oldNumber.deactivate(true, gameManager.tablet);
			gameManager.playSound(GameSound.flip);
			yield return new WaitForSeconds(.1f);
			checkNumberDeck();
			int newValue = numberDeck[0];
			string name = String.Format ("{0}_card", newValue);
			numberDeck.RemoveAt(0);
			oldNumber.value = newValue;
			opponentNums.Add(obj, newValue);
			GameObject child = oldNumber.gameObject.transform.Find ("front").gameObject;
			child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (name, typeof(Sprite)) as Sprite;	
			
		}
		foreach(GameObject card in opponentActiveTech) {
			string name = card.name;
			char lastChar = name[name.Length - 1];
			string obj = "techCard" + lastChar;
			TechCard tech = card.GetComponent<TechCard>();
			tech.deactivate(true, gameManager.tablet);
			yield return new WaitForSeconds(.1f);
			if (tech != null) {
				Destroy(tech);
			}
			yield return new WaitForEndOfFrame();
			checkTechDeck();
			string opponentTCard = techDeck[0];
			techDeck.RemoveAt(0);
			opponentTCards.Add(obj, opponentTCard);
			System.Type cardType = System.Type.GetType(opponentTCard);
			TechCard techComponent = (TechCard) card.AddComponent(cardType);
			string n = String.Format ("{0}", techComponent.cardName);
			GameObject child = card.gameObject.transform.Find ("front").gameObject;
			if (child != null) {
				child.GetComponent<SpriteRenderer> ().sprite = Resources.Load (n, typeof(Sprite)) as Sprite;
			}
			
		}
		// The dictionaries are sent opponent-first because on the receiver the master's opponent
		// row is its own row.
		this.photonView.RPC ("remoteReplaceCards", PhotonTargets.Others, new object[]{opponentTCards, myTCards, opponentNums, myNums});
		
		// Resets all per-round selection state and finds the tagged objects again so the cached
		// arrays match the replaced cards.
		unstoppableAttack = false;
		opponentActiveTech.Clear();
		myActiveTech.Clear();
		myActiveNumbers.Clear();
		opponentN.Clear();
		opponentActiveNumbers.Clear();
		activeNumberList.Clear();
		inactiveCards = 0;
		mustPass = false;
		gameManager.player1Attack = 0;
		opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
		myTechCards = GameObject.FindGameObjectsWithTag("myTech");
		myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
		opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
		yield return new WaitForEndOfFrame();
		
	}

	/// <summary>
	/// Waits twice the given seconds in total, clearing the side texts halfway. The attacker then
	/// gets taps back and the attack prompt; the defender keeps taps off until remoteAttack
	/// arrives.
	/// </summary>
	private IEnumerator nextTurn(int seconds) {
		yield return new WaitForSeconds(seconds);
		gameManager.player1Event.text = string.Empty;
		gameManager.player2Event.text = string.Empty;
		yield return new WaitForSeconds(seconds);
		if (gameManager.gameEvent == GameEvent.Player1Attack) {
			insertText("Your Turn to Attack", "main");
			insertText("select a tech card", "player1");
			actionButton.image.sprite = Resources.Load <Sprite>("attack");
			canTap = true;
			unfadeAll();
		} else if (gameManager.gameEvent == GameEvent.Player2Attack) {
			gameManager.mainEvent.text = "Player 2 Attack";
			canTap = false;
		} else if (gameManager.gameEvent == GameEvent.Player1Defense) {
			gameManager.mainEvent.text = "Waiting to Defend";
			actionButton.image.sprite = Resources.Load <Sprite>("defend");
			canTap = false;
			unfadeAll();
		} else if (gameManager.gameEvent == GameEvent.Player2Defense) {
			gameManager.mainEvent.text = "Player 2 Defense";
		}
	}

	/// <summary>
	/// Checks this player's health first, so if both reach zero together this client records a
	/// loss. A true result tells callers to skip the rest of the turn.
	/// </summary>
	bool checkHealth() {
		if (gameManager.player1Health <= 0) {
			registerLoss();

			endGame("Game Over, you lost!", false);
			return true;
		} else if (gameManager.player2Health <= 0) {
			registerWin();
			
			endGame("Game Over, you won!", true);
			return true;
		}
		return false;
	}

	void registerLoss() {
		int losses = PlayerPrefs.GetInt("losses");
		losses++;
		PlayerPrefs.SetInt("losses", losses);
	}

	void registerWin() {
		int wins = PlayerPrefs.GetInt("wins");
		wins++;
		PlayerPrefs.SetInt("wins", wins);
	}

	void playAgain(){
		gameManager.player1Event.text = "tap screen to play again";
		newGame = true;
		canTap = true;
	}

	/// <summary>
	/// The flag is sent as remotePlayAgain's loss argument, so a win here shows a loss on the
	/// rival. Input is re-enabled so the next tap reloads the level.
	/// </summary>
	void endGame(string message, bool win) {
		this.photonView.RPC ("remotePlayAgain", PhotonTargets.Others, new object[] {win});
		gameManager.mainEvent.text = string.Format ("{0} ", message);
		gameManager.player1Event.text = "tap screen to play again";
		gameManager.player2Event.text = string.Empty;
		newGame = true;
		canTap = true;
	}

	[PunRPC]
	void remotePlayAgain(bool loss) {
		gameManager.player2Event.text = string.Empty;
		gameManager.player1Event.text = "tap screen to play again";
		if (loss) {
			gameManager.mainEvent.text = "Game Over, you lost!";
		} else {
			gameManager.mainEvent.text = "Game Over, you won!";
		}
		newGame = true;
		canTap = true;
	}

	/// <summary>
	/// Decides from the whole hand whether a tech card can be used in the current phase, and when
	/// forPlayer is set it writes the matching hint. A true result also sets the main text to the
	/// card's public name.
	/// </summary>
	bool validateTechCards(TechCard activeCard, List<GameObject> numberHand, bool forPlayer) {
		List<int> numArray = new List<int> ();
		foreach(GameObject number in numberHand) {
			Ncard n = number.GetComponent<Ncard>();
			numArray.Add(n.value);
		}
		if (gameManager.gameEvent == GameEvent.Player1Defense || gameManager.gameEvent == GameEvent.Player2Defense) {
			if (forPlayer) {
				gameManager.mainEvent.text = "Your Turn to Defend";
			}
			// While defending, attack cards fail; ultimate defenses need a 2; Division, checked
			// only in Player2Defense, needs a non-zero hand value that divides player1Attack;
			// counter attacks need a 1.
			if (activeCard.function == CardFunction.attack || activeCard.function == CardFunction.unstoppableAttack) {
				if (forPlayer) {
					gameManager.player1Event.text = "You cannot use an attack card to defend";
				}
				return false;
			}
			if (activeCard.techType == TechCardType.UltimateDefenseCircle || activeCard.techType == TechCardType.UltimateDefenseTriangle || activeCard.techType == TechCardType.UltimateDefenseParallelogram) {
				if (numArray.Contains(2)) {
					return true;
				} else {
					if (forPlayer) {
					gameManager.player1Event.text = "You need a 2 to activate";
					}
					return false;
				}
			}
			if (gameManager.gameEvent == GameEvent.Player2Defense && activeCard.techType == TechCardType.Division) {
				foreach(GameObject card in numberHand) {
					Ncard n = card.GetComponent<Ncard>();
					if (n.value != 0 && gameManager.player1Attack % n.value == 0) {
						if (forPlayer) {
							gameManager.player1Event.text = "select 3 number cards, 2 numbers must be the same";
						}
						return true;
					}
				}
				if (forPlayer) {
					gameManager.player1Event.text = "The attack is not evenly divisible by this number";
				}
				return false;
			}
			if (activeCard.function == CardFunction.counterAttack) {
				if (numArray.Contains(1)) {
					if (forPlayer) {
						gameManager.player1Event.text = "select the 1 card";
					}
					return true;
				} else {
					if (forPlayer) {
						gameManager.player1Event.text = "You need a 1 to activate";
					}
					return false;
				}
			}
			// This hint is written even when forPlayer is false.
			if (activeCard.minNumberCards == 1) {
				gameManager.player1Event.text = String.Format("Select {0} number card", activeCard.minNumberCards);
			}
		} else if (gameManager.gameEvent == GameEvent.Player1Attack || gameManager.gameEvent == GameEvent.Player2Attack) {
			if (forPlayer) {
				gameManager.mainEvent.text = "Your Turn to Attack";
			}
			// While attacking, defense and counter cards fail, and some attack types need a hand
			// pattern before they can be chosen.
			if (activeCard.function == CardFunction.defense || activeCard.function == CardFunction.ultimateDefense) {
				if (forPlayer) {
					gameManager.player1Event.text = "You cannot use a defense card to attack";
				}
				return false;
			} else if (activeCard.function == CardFunction.counterAttack) {
				if (forPlayer) {
					gameManager.player1Event.text = "You cannot counter-attack now";
				}
				return false;
			}
			if (activeCard.techType == TechCardType.UnstoppableEquilateral) {
				var groupQuery =
						from num in numArray
						group num by num;
				
				foreach(var group in groupQuery) {
					// The count must be exactly three: a hand of 4, 4, 4, 4 forms one group of
					// four and fails.
					if (group.Count() == 3) {
						if (forPlayer) {
							gameManager.player1Event.text = "select 3 identical numbers";
						}
						return true;
					}
				}
				if (forPlayer) {
					gameManager.player1Event.text = "You need 3 of the same number to activate";
				}
				return false;
			}
			if (activeCard.techType == TechCardType.AttackIsosceles) {
				var groupQuery =
						from num in numArray
						group num by num;
				
				foreach (var group in groupQuery) {
					if (group.Count() >= 2) {
						if (forPlayer) {
							gameManager.player1Event.text = "select 3 numbers, 2 must be the same";
						}
						return true;
					}
				}
				if (forPlayer) {
					gameManager.player1Event.text = "You need 2 of the same number to activate";
				}
				return false;
			}
			if (activeCard.techType == TechCardType.AttackExponent) {
				if (numArray.Contains(2)) {
					if (forPlayer) {
						gameManager.player1Event.text = "select 2 numbers, you must include a 2 card";
					}
					return true;
				} else {
					if (forPlayer) {
						gameManager.player1Event.text = "You need a 2 card to activate";
					}
					return false;
				}
			}
			if (forPlayer) {
				if (activeCard.techType == TechCardType.UnstoppableComposite || activeCard.techType == TechCardType.UnstoppablePrime ||activeCard.techType == TechCardType.AttackEven || activeCard.techType == TechCardType.AttackOdd) {
					gameManager.player1Event.text = String.Format("Select up to {0} number cards", activeCard.maxNumberCards);
				} else if (activeCard.maxNumberCards == 1) {
					gameManager.player1Event.text = String.Format("Select {0} number card", activeCard.maxNumberCards);
				} else {
				gameManager.player1Event.text = String.Format("Select {0} number cards", activeCard.maxNumberCards);
				}
			}
			
		}
		gameManager.mainEvent.text = String.Format("{0}", activeCard.publicName);
		return true;
	}

	/// <summary>
	/// Each mask m from 0 to 2^n - 1 keeps the items whose bit is set; for [a, b, c], m = 5 (binary
	/// 101) gives {a, c}.
	/// </summary>
	public IEnumerable<IEnumerable<T>> GetPowerSet<T>(List<T> list) {
		return from m in Enumerable.Range(0, 1 << list.Count)
				 select 
					 from i in Enumerable.Range(0, list.Count)
					 where (m & (1 << i)) != 0
					 select list[i];
	}

	/// <summary>
	/// Finds the screen diagonal by Pythagoras on width and height in inches: 1536 x 2048 at 264
	/// dpi gives 5.82 and 7.76 inches, about 9.7 diagonally. If Screen.dpi reports 0 the divisions
	/// give infinity, which passes the 6.5-inch tablet test in Start.
	/// </summary>
	public static float DeviceDiagonalSizeInInches ()
	{
		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;
		float diagonalInches = Mathf.Sqrt (Mathf.Pow (screenWidth, 2) + Mathf.Pow (screenHeight, 2));
		
		Debug.Log ("Getting device inches: " + diagonalInches);
		
		return diagonalInches;
	}
}
