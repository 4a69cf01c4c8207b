/*
 * Builds in code the objects each scene's scripts look up, and turns typed lines into clicks, taps
 * and keys. The constructor resets Engine and hands it build as the scene builder. It also sets
 * textChanged, so later text changes are printed through output as "name: text". build picks a
 * scene by number or by name. It mutes textChanged while that scene is put together. command finds
 * the named object and then either sets an input for the next frame, invokes a button or prints
 * the board. step advances Engine by one frame.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// does the Unity player's part: builds the scenes the scripts look up, runs the frames and takes the typed commands
/// </summary>
public class Player
{
	readonly string playerName;
	/// <summary>
	/// Every report goes through this delegate, so replacing it redirects all printing.
	/// </summary>
	public Action<string> output = Console.WriteLine;

	public Player(string playerName)
	{
		this.playerName = playerName;
		Engine.reset();
		Engine.buildScene = build;
		// Hooked after reset, so each text change from now on prints, e.g. "mainEvent: you win".
		Engine.textChanged = text => output(text.name + ": " + text.text);
	}

	public void open(object scene) { build(scene); }

	public void step(float deltaTime) { Engine.step(deltaTime); }

	// tap NAME, click NAME, key K or look
	public void command(string line)
	{
		// Splitting into at most two parts keeps the rest of the line as one name. "tap Main
		// Camera" gives "tap" and "Main Camera", and "look" gives an empty name.
		string[] words = line.Trim().Split(' ', 2);
		string name = words.Length > 1 ? words[1] : string.Empty;
		GameObject target = GameObject.Find(name);
		if (words[0] == "tap" && target != null)
		{
			// Only sets a mouse click at the object's position; the scripts see it through Input
			// on the next step, whether or not the object is a button.
			Input.click(target.transform.position);
		}
		else if (words[0] == "click" && target?.GetComponent<Button>() is Button button && button.interactable)
		{
			// Calls the listeners directly. A button that is not interactable falls through to the
			// "nothing to do" message instead.
			button.onClick.Invoke();
		}
		else if (words[0] == "key" && Enum.TryParse(name, true, out KeyCode key))
		{
			// Parsing ignores case, so "key q" gives KeyCode.Q; an unknown key name falls through
			// to the message.
			Input.press(key);
		}
		else if (words[0] == "look")
		{
			look();
		}
		else
		{
			output("nothing to do for: " + line);
		}
	}

	// each card, the health labels and every text
	void look()
	{
		// Only objects with both a SpriteRenderer and a BoxCollider2D count as cards. The front
		// and back faces have no collider, and the show markers have no renderer, so both are left
		// out.
		foreach (GameObject card in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.gameObject).Where(o => o.GetComponent<BoxCollider2D>() != null))
		{
			Rps rps = card.GetComponent<Rps>();
			Ncard number = card.GetComponent<Ncard>();
			TechCard tech = card.GetComponent<TechCard>();
			// A card counts as face up if it cannot turn, if it has turned past 90 degrees on y,
			// or if it is an Rps card marked mine. An opponent number card at y 0 prints "(face
			// down)".
			bool faceUp = card.GetComponent<FlipCard>() == null || card.transform.eulerAngles.y > 90 || (rps != null && rps.mine);
			// The face comes from the first part present: the Rps tag, the Ncard value, then the
			// TechCard public name. A card with none of these prints an empty face.
			string face = !faceUp ? "(face down)" : rps != null ? rps.tag : number != null ? number.value.ToString() : tech?.publicName;
			// The first isActive found among Rps, Ncard and TechCard decides; with none of them
			// the card is unselected.
			bool selected = rps?.isActive ?? number?.isActive ?? tech?.isActive ?? false;
			// Cards are made at scale 0.95, so only a card grown past 2 is marked as shown large.
			output(string.Format("{0}: {1}{2}{3}", card.name, face, selected ? " (selected)" : string.Empty, card.transform.localScale.x > 2 ? " (shown large)" : string.Empty));
		}
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
		{
			// A text whose alpha is below 1 is marked, e.g. " (faded to 0.40)".
			output(text.name + ": " + text.text + (text.color.a < 1 ? string.Format(" (faded to {0:0.00})", text.color.a) : string.Empty));
		}
		output("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.interactable ? b.name : b.name + " (not interactable)")));
	}

	// the texts a scene starts with are not printed as changes
	void build(object scene)
	{
		// The handler is saved and muted so the texts a scene starts with are not printed. It is
		// restored afterwards, even for a scene value that matches no case.
		Action<Text> changed = Engine.textChanged;
		Engine.textChanged = null;
		switch (scene)
		{
			case 0:
				menu();
				break;
			case 1:
				rockPaperScissors();
				break;
			case 2:
				match(false);
				break;
			case "MultiGame":
			case "MultiRPS":
				match(true);
				break;
		}
		Engine.textChanged = changed;
	}

	static GameObject make(string name, float x = 0, float y = 0, string tag = "Untagged")
	{
		GameObject obj = new GameObject(name) { tag = tag };
		obj.transform.position = new Vector3(x, y, 0);
		return obj;
	}

	static Text text(string name, string shown = "")
	{
		Text text = make(name).AddComponent<Text>();
		text.text = shown;
		return text;
	}

	static Button button(string name, Action onClick, GameObject parent = null)
	{
		Button button = make(name).AddComponent<Button>();
		button.gameObject.AddComponent<Image>();
		button.gameObject.AddComponent<Animator>();
		button.onClick.AddListener(onClick);
		if (parent != null) button.transform.SetParent(parent.transform);
		return button;
	}

	// a card to tap; one that turns over has a front and a back
	static GameObject card(string name, float x, float y, string tag, bool turns)
	{
		// A scale of 0.95 matches the scale Ncard.deactivate gives on a tablet.
		GameObject card = make(name, x, y, tag);
		card.transform.localScale = new Vector3(0.95f, 0.95f, 1);
		card.AddComponent<SpriteRenderer>();
		// Scaled by 0.95, a tap hits this card within 0.76 of its centre across and 1.045 up or
		// down.
		card.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 2.2f);
		if (turns)
		{
			card.AddComponent<FlipCard>();
			foreach (string side in new[] { "front", "back" })
			{
				GameObject face = make(side, x, y);
				// The back face loads the sprite "back"; the front face loads the card's own name,
				// e.g. "myRock".
				face.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(side == "back" ? "back" : name);
				// The faces are children without colliders, so a tap on the card reaches the
				// parent.
				face.transform.SetParent(card.transform);
			}
		}
		return card;
	}

	void menu()
	{
		GameObject state = make("GameStateObject");
		Preferences prefs = state.AddComponent<Preferences>();
		state.AddComponent<StartUp>();
		prefs.creditText = text("credits");
		prefs.winText = text("wins");
		prefs.rankText = text("rank");
		prefs.message = text("message", "out of credits: buy the game to play with others").gameObject;
		prefs.purchase = make("purchase");
		// The close button is a child of the purchase panel, so it belongs to that panel.
		button("close", prefs.hidePurchaser, prefs.purchase);
		button("buy", prefs.showPurchaser);
		button("play", () => SceneManager.LoadScene(1));
		button("demo", () =>
		{
			prefs.demo = true;
			SceneManager.LoadScene(2);
		});
		prefs.multiButton = button("multi", () =>
		{
			// links to the other player as a lobby would; the master starts
			output("waiting for the other player");
			// link blocks until the other host answers, which stalls the frames meanwhile. The
			// host that ends up listening becomes the master and starts first.
			prefs.otherName = PhotonNetwork.link(playerName);
			prefs.myName = playerName;
			prefs.startFirst = PhotonNetwork.isMasterClient;
			SceneManager.LoadScene("MultiGame");
		});
	}

	void rockPaperScissors()
	{
		string[] shapes = { "Rock", "Paper", "Scissors" };
		for (int i = 0; i < 3; i++)
		{
			// Cards are at x -3, 0 and 3, with mine at y -3 and theirs at y 3. Each is tagged with
			// the lower-case shape, e.g. "rock".
			card("my" + shapes[i], 3f * (i - 1), -3f, shapes[i].ToLower(), true).AddComponent<Rps>();
			card("their" + shapes[i], 3f * (i - 1), 3f, shapes[i].ToLower(), true).AddComponent<Rps>();
		}
		text("player1Event");
		text("player2Event");
		text("mainEvent");
		make("Main Camera", 0, 0).AddComponent<Camera>();
		make("RpsScene").AddComponent<RpsScene>();
	}

	void match(bool multiplayer)
	{
		GameObject camera = make("Main Camera");
		// The camera is put back at z -10.
		camera.transform.position = new Vector3(0, 0, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraShake>();

		GameObject managerObject = make("GameManager");
		managerObject.AddComponent<AudioSource>();
		GameManager manager = managerObject.AddComponent<GameManager>();
		manager.flipSound = Resources.Load<AudioClip>("flip");
		manager.attackSound = Resources.Load<AudioClip>("attack");
		manager.unstoppableAttackSound = Resources.Load<AudioClip>("unstoppableAttack");
		manager.defenseSound = Resources.Load<AudioClip>("defense");
		manager.shieldSound = Resources.Load<AudioClip>("shield");
		manager.damageSound = Resources.Load<AudioClip>("damage");
		manager.player1HealthLabel = text("player1Health");
		manager.player2HealthLabel = text("player2Health");
		manager.player1Name = text("player1Name", playerName);
		manager.player1Event = text("player1Event");
		manager.player2Event = text("player2Event");
		manager.mainEvent = text("mainEvent");
		foreach (Text faded in new[] { manager.player1Event, manager.player2Event, manager.mainEvent })
		{
			faded.gameObject.AddComponent<FadeScript>();
		}

		for (int i = 1; i <= 4; i++)
		{
			// Number cards are at x 0, 1.9, 3.8 and 5.7. Mine do not turn over; the opponent's do,
			// so they start hidden.
			card("number" + i, 1.9f * (i - 1), -3f, "myNumber", false).AddComponent<Ncard>();
			card("opponentNumber" + i, 1.9f * (i - 1), 3f, "opponentNumber", true).AddComponent<Ncard>();
		}
		for (int i = 1; i <= 3; i++)
		{
			// Tech cards run leftwards to x -1.9, -3.8 and -5.7. Each has a small show marker
			// tagged show1 to show3 below it.
			card("techCard" + i, -1.9f * i, -3f, "myTech", false);
			card("opponentTech" + i, -1.9f * i, 3f, "opponentTech", true);
			make("show" + i, -1.9f * i, -1.2f, "show" + i).AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
		}
		GameObject player1Box = make("player1box");
		player1Box.AddComponent<Animator>();
		GameObject player2Box = make("player2box");
		player2Box.AddComponent<Animator>();
		foreach (string effect in new[] { "attack", "unstoppable", "defense", "shield", "ultimateDefense" })
		{
			make(effect).AddComponent<ParticleSystem>();
		}

		GameObject sceneObject = make("GameScene");
		// Multiplayer adds the second name label, a PhotonView and MultiGameScene. It then returns
		// before the single-player objects are made.
		if (multiplayer)
		{
			text("player2Name");
			sceneObject.AddComponent<PhotonView>();
			MultiGameScene multi = sceneObject.AddComponent<MultiGameScene>();
			multi.gameManager = manager;
			multi.player1Box = player1Box;
			multi.player2Box = player2Box;
			multi.actionButton = button("action", multi.action);
			multi.passButton = button("pass", multi.pass);
			// Listeners run in the order added, so the room is left before the menu loads.
			button("leave", multi.LeaveRoom).onClick.AddListener(LoadSceneOnClick.ReturnMainMenu);
			return;
		}

		GameScene game = sceneObject.AddComponent<GameScene>();
		// The demo script starts disabled but shares the manager and buttons with GameScene. The
		// action and pass buttons call only GameScene's handlers.
		DemoGameScene demo = sceneObject.AddComponent<DemoGameScene>();
		demo.enabled = false;
		game.gameManager = demo.gameManager = manager;
		game.actionButton = demo.actionButton = button("action", game.action);
		game.passButton = demo.passButton = button("pass", game.pass);
		button("quit", game.showPanel);
		button("quitDemo", LoadSceneOnClick.ReturnMainMenu);
		game.quitPanel = make("quitPanel");
		button("yes", game.quitGame, game.quitPanel);
		button("no", game.closePanel, game.quitPanel);
		// The quit panel is hidden only after its yes and no buttons are parented to it.
		game.quitPanel.SetActive(false);
	}
}
