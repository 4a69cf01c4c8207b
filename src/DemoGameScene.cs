/*
 * Runs a self-playing demonstration of a two-sided number-and-tech-card battle. Start deals number
 * and tech cards onto tagged scene objects, plays a timed tutorial of captions and then calls
 * player1Attack. From there both sides are played by an equivalent search that tries every subset
 * of a hand's numbers with every usable tech card, while player2Defense picks the defending card.
 * Turn order lives in gameManager.gameEvent and in chained coroutine delays. Attack and defense
 * code fill the active-card lists, and replaceActiveCards empties them and redeals the used cards
 * before the next attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DemoGameScene : MonoBehaviour
{
    private RaycastHit2D hit;
    /// <summary>
    /// Card objects for each side, found by tag. dealNumbers and dealTechs fill them, and
    /// replaceActiveCards fetches them again at its end. player2Defense points opponentTechCards at
    /// whichever side is defending, so it holds player 1's techs until that refetch.
    /// </summary>
    GameObject[] myNumCards;
    GameObject[] opponentNumCards;
    GameObject[] myTechCards;
    GameObject[] opponentTechCards;
    GameObject[] opponentTechFaces;
    /// <summary>
    /// Static decks shared by both sides. Every draw takes index 0 and then removes it, and
    /// checkNumberDeck and checkTechDeck build a fresh deck only when a deck reaches zero entries.
    /// </summary>
    public static List<int> numberDeck;
    public static List<string> techDeck;
    /// <summary>
    /// Copied from a tech card's own counts when activateCard accepts it. action() later recomputes
    /// the minimum from the active card instead of reading this field.
    /// </summary>
    int maxNumberCards = 0;
    int minNumberCards = 0;
    int? activationValue = null;
    /// <summary>
    /// Counts tech cards that activateCard rejected. When it reaches exactly 3, enforcePass sets
    /// mustPass, and from then on action() returns right after shrinking its button.
    /// </summary>
    int inactiveCards = 0;
    public GameManager gameManager;
    public Preferences prefs;


    public GameObject player1Box;
    public GameObject player2Box;
    /// <summary>
    /// mustPass blocks action(), isPassing tracks the pass-mode toggle, newGame makes the next
    /// accepted tap reload the first scene, and bigCard is true while a tech card is shown
    /// enlarged.
    /// </summary>
    bool mustPass;
    bool isPassing;
    bool probabilityTime;
    bool newGame;
    bool bigCard;

    /// <summary>
    /// The enlarged card and its position from before it was enlarged. Only one card is remembered
    /// at a time, so reposition always puts a card back at the last saved position.
    /// </summary>
    GameObject shownCard;
    Vector3 oldPosition;
    public Button actionButton;
    public Button passButton;
    public List<GameObject> myActiveNumbers = new List<GameObject>();
    public List<GameObject> opponentActiveNumbers = new List<GameObject>();
    public List<TechCard> opponentActiveTech = new List<TechCard>();
    public List<TechCard> myActiveTech = new List<TechCard>();
    /// <summary>
    /// Assigned in Start: anim drives the action button, anim2 the pass button, anim3 player 1's
    /// box and anim4 player 2's box. growButton, shrinkButton and showDamage depend on this
    /// mapping.
    /// </summary>
    Animator anim;
    Animator anim2;
    Animator anim3;
    Animator anim4;
    /// <summary>
    /// Gates action(), pass() and checkTouch. fadeAll clears it while a move plays out, and AIPass
    /// on an attack, nextTurn on player 1's turns and playAgain set it again.
    /// </summary>
    bool canTap = true;

    /// <summary>
    /// Shared scratch list. player2Defense fills it with the defender's numbers, and the
    /// unstoppable branches of both attacks fill it with player 2's numbers so they can show and
    /// sum them.
    /// </summary>
    public List<int> opponentNums = new List<int>();

    public float speed = 10f;


    // Start is called before the first frame update
    void Start()
    {

        // These lookups go by object name. If a name is missing from the scene, Find returns null
        // and the next member access throws, which stops Start before any cards are dealt.
        var player1name = GameObject.Find("player1Name");
        var text = player1name.GetComponent<Text>();
        text.text = "player 1";


        player1Box = GameObject.Find("player1box");
        player2Box = GameObject.Find("player2box");

        // The four animators are cached once here because growButton, shrinkButton and showDamage
        // use them on every turn and never look them up again.
        anim = actionButton.GetComponent<Animator>();
        anim2 = passButton.GetComponent<Animator>();
        anim3 = player1Box.GetComponent<Animator>();
        anim4 = player2Box.GetComponent<Animator>();

        // Numbers are dealt before techs. Tech validation during play reads the Ncard values that
        // dealNumbers writes here.
        dealNumbers();
        dealTechs();

        // prefs holds the difficulty setting, which player2Attack and player2Defense read to
        // choose between random and best choices.
        prefs= GameObject.Find("GameStateObject").GetComponent<Preferences>();

        // Runs before the first caption, because insertText writes into gameManager's text fields.
        gameManager.prepGameManager();

        insertText("Each round begins with an attack", "main");
        gameManager.player2Event.text = "Demo Mode";

        gameManager.player1Event.text = string.Empty;
        // A screen diagonal over 6.5 inches counts as a tablet. The cards are then laid out again,
        // and the tablet flag later decides the scale used by reposition and by every deactivate
        // call.
        if (DeviceDiagonalSizeInInches() > 6.5f)
        {
            resizeCards();
            gameManager.tablet = true;
        }


        // The tutorial chain takes 112 seconds before player1Attack: twelve 8-second pauses, one
        // 1-second pause, three 2-second and three 1-second pauses around the card previews, and
        // two final 3-second pauses. Each showCard index is called twice because the second call
        // finds bigCard set and restores the card. The early showDamage calls only play the hit
        // effect on player 1's box for one second as a demonstration.
        StartCoroutine(
           CoroutineUtils.Chain(
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => removeText("player1")),
               CoroutineUtils.Do(() => removeText("player2")),
               CoroutineUtils.Do(() => insertText("goal is to reduce oppponent's health to 0", "main")),
               CoroutineUtils.Do(() => showDamage(true, false)),
               CoroutineUtils.WaitForSeconds(1f),
               CoroutineUtils.Do(() => showDamage(false, false)),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("Attack card types:", "player2")),
               CoroutineUtils.Do(() => insertText("addition", "main")),
               CoroutineUtils.Do(() => insertText("add two number cards ", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("multiplication", "main")),
               CoroutineUtils.Do(() => insertText("multiply two number cards ", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("attack card", "main")),
               CoroutineUtils.Do(() => insertText("number of numbers will vary", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("unstoppable attack card", "main")),
               CoroutineUtils.Do(() => insertText("these can't be blocked!", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => removeText("player2")),
               CoroutineUtils.Do(() => insertText("Each round ends with a defense turn", "main")),
       CoroutineUtils.Do(() => removeText("player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("goal is to reduce/cancel attack", "main")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("Defense card types:", "player2")),
               CoroutineUtils.Do(() => insertText("subtraction", "main")),
               CoroutineUtils.Do(() => insertText("subtract one number from attack value", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("Defense card types:", "player2")),
               CoroutineUtils.Do(() => insertText("division", "main")),
               CoroutineUtils.Do(() => insertText("divide the attack value", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("Perimeter shields", "main")),
               CoroutineUtils.Do(() => insertText("one number card ", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => insertText("Ultimate Defense", "main")),
               CoroutineUtils.Do(() => insertText("needs activation value; blocks unstoppables", "player1")),
               CoroutineUtils.WaitForSeconds(8f),
               CoroutineUtils.Do(() => removeText("player1")),
               CoroutineUtils.Do(() => insertText("Click Expand to learn more about a card", "main")),
               CoroutineUtils.WaitForSeconds(2f),
               CoroutineUtils.Do(() => showCard(1)),
               CoroutineUtils.WaitForSeconds(1f),
               CoroutineUtils.Do(() => showCard(1)),
               CoroutineUtils.WaitForSeconds(2f),
               CoroutineUtils.Do(() => showCard(2)),
               CoroutineUtils.WaitForSeconds(1f),
               CoroutineUtils.Do(() => showCard(2)),
               CoroutineUtils.WaitForSeconds(2f),
               CoroutineUtils.Do(() => showCard(3)),
               CoroutineUtils.WaitForSeconds(1f),
               CoroutineUtils.Do(() => showCard(3)),
               CoroutineUtils.Do(() => insertText("Watch the computer battle itself", "main")),
               CoroutineUtils.Do(() => removeText("player1")),
               CoroutineUtils.Do(() => removeText("player2")),
               CoroutineUtils.WaitForSeconds(3f),
               CoroutineUtils.Do(() => insertText("Player 1 Will Now Attack", "main")),
               CoroutineUtils.WaitForSeconds(3f),
               CoroutineUtils.Do(() => player1Attack())

           )

       ) ;
    }
    /// <summary>
    /// Tablet layout. Player number cards number1 to number4 are placed at x = 0, 2.2, 4.4 and 6.6
    /// on y = -3, and opponent numbers at the same x on y = 3. Tech cards 1 to 3 go leftward to x =
    /// -2.2, -4.4 and -6.6, and every card is scaled to 1.1.
    /// </summary>
    void resizeCards()
    {
        for (int i = 1; i < 5; i++)
        {
            var card = GameObject.Find("number" + i);
            int j = i - 1;

            card.transform.position = new Vector3(2.2f * j, -3, 0);
            card.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            var card1 = GameObject.Find("opponentNumber" + i);
            card1.transform.position = new Vector3(2.2f * j, 3, 0);
            card1.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }
        for (int i = 1; i < 4; i++)
        {
            var card = GameObject.Find("techCard" + i);

            card.transform.position = new Vector3(-2.2f * i, -3, 0);
            card.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            var card1 = GameObject.Find("opponentTech" + i);
            card1.transform.position = new Vector3(-2.2f * i, 3, 0);
            card1.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }
    }
    /// <summary>
    /// Turns the card through its FlipCard component, which the object must carry.
    /// </summary>
    void flip(GameObject card)
    {
        FlipCard flipped = card.GetComponent<FlipCard>();

        flipped.turnCard();
    }
    /// <summary>
    /// Parameterless public entry points, such as for UI button events. Each forwards a fixed tech
    /// slot index to showCard.
    /// </summary>
    public void showCard1()
    {
        showCard(1);
    }
    public void showCard2()
    {
        showCard(2);
    }
    public void showCard3()
    {
        showCard(3);
    }
    /// <summary>
    /// Toggles the enlarged view. Any card already shown is restored first. If bigCard was set, the
    /// call only clears the flag and returns, so the same index called twice enlarges and then
    /// restores. Called with a different index while a card is enlarged, it also only restores.
    /// Otherwise techCard{value} gets its bcardName sprite, moves to the BigCard sorting layer at
    /// the origin and is scaled to 3.5.
    /// </summary>
    void showCard(int value)
    {
        if (shownCard != null)
        {
            reposition(shownCard);
        }
        if (bigCard)
        {
            bigCard = !bigCard;
            return;
        }
        shownCard = GameObject.Find($"techCard{value}");
        // The card may have been dimmed by fadeObject, so full alpha is restored before it is
        // shown large.
        unfadeObject(shownCard);
        // The position is saved before the move, because reposition has no other record of where
        // the card belongs.
        oldPosition = shownCard.transform.position;
        TechCard tCard = shownCard.GetComponent<TechCard>();
        string cardName = $"{ tCard.bcardName}";

        shownCard.GetComponent<SpriteRenderer>().sprite = Resources.Load(cardName, typeof(Sprite)) as Sprite;
        shownCard.GetComponent<SpriteRenderer>().sortingLayerName = "BigCard";
        shownCard.transform.position = new Vector3(0, 0, 10f);
        shownCard.transform.localScale = new Vector3(3.5f, 3.5f, 10f);
        bigCard = !bigCard;
    }
    /// <summary>
    /// Undoes showCard. It reloads the normal cardName sprite, returns the card to the Object
    /// sorting layer and to oldPosition, and sets a scale of 0.95 on tablets or 1.2 otherwise, both
    /// with a z scale of 0.
    /// </summary>
    void reposition(GameObject card)
    {
        TechCard tCard = card.GetComponent<TechCard>();
        string cardName = $"{ tCard.cardName}";

        card.GetComponent<SpriteRenderer>().sprite = Resources.Load(cardName, typeof(Sprite)) as Sprite;
        card.GetComponent<SpriteRenderer>().sortingLayerName = "Object";
        card.transform.position = oldPosition;

        if (gameManager.tablet==true)
            card.transform.localScale = new Vector3(0.95f, 0.95f, 0f);
        else
            card.transform.localScale = new Vector3(1.2f, 1.2f, 0f);
    }
    /// <summary>
    /// Plays the hit feedback for one side. The attack particles and damage sound always play, the
    /// unstoppable particles are added when flagged, and takeDamage is set on the hit player's box
    /// animator and cleared 3 seconds later. Only damage to player 1 also vibrates the device and
    /// shakes the camera.
    /// </summary>
    void showDamage(bool player1, bool unstoppable)
    {
        var cam = GameObject.Find("Main Camera");
        if (unstoppable)
        {
            particleEffect("unstoppable");

        }
        particleEffect("attack");
        gameManager.playSound(GameSound.damage);

        if (player1)
        {
            anim3.SetBool("takeDamage", true);
            Handheld.Vibrate();
            // The shake strength is player2Attack divided by 10 for 0.5 seconds, whatever caused
            // the damage to player 1.
            cam.GetComponent<CameraShake>().shakecamera(gameManager.player2Attack/10, 0.5f);


        }
        else
            anim4.SetBool("takeDamage", true);

        StartCoroutine(WaitAndDo(3f, () =>
        {
            if (player1)
                anim3.SetBool("takeDamage", false);
            else
                anim4.SetBool("takeDamage", false);


        }));
    }
    /// <summary>
    /// Finds a particle object by name, such as "attack", "shield", "defense", "ultimateDefense" or
    /// "unstoppable", switches its emission module on and plays it. The emission struct writes
    /// through to the particle system, so setting enabled on the local copy takes effect.
    /// </summary>
    void particleEffect(string named)
    {
        var particle = GameObject.Find(named);
        var myParticleSystem = particle.GetComponent<ParticleSystem>();

        var emission = myParticleSystem.emission;
        emission.enabled = true;


        myParticleSystem.Play();

    }
    /// <summary>
    /// Deals tech cards by adding components. Each deck entry is a type name that Type.GetType
    /// resolves, and the resolved type must derive from TechCard for the cast after AddComponent.
    /// The sprite name then comes from the new component's cardName.
    /// </summary>
    void dealTechs()
    {
        myTechCards = GameObject.FindGameObjectsWithTag("myTech");
        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");

        techDeck = TechDeck.makeDeck();

        foreach (GameObject card in myTechCards)
        {
            // The player's deck is checked before every draw, so techDeck[0] exists whenever
            // makeDeck returns a non-empty deck.
            checkTechDeck();

            string newTech = techDeck[0];
            var cardType = System.Type.GetType(newTech);
            var techComponent = (TechCard)card.AddComponent(cardType);
            techDeck.RemoveAt(0);

            var name = $"{ techComponent.cardName}";

            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
        }

        foreach (GameObject card in opponentTechCards)
        {
            // An UnstoppableProbability at the head of the deck is skipped once for opponent
            // cards: it is removed, the deck is refilled if that emptied it, and the next entry is
            // used instead. The player's cards above have no such skip.
            string newTech = techDeck[0];
            if (newTech == "UnstoppableProbability")
            {

                techDeck.RemoveAt(0);
                checkTechDeck();
                newTech = techDeck[0];


            }
            techDeck.RemoveAt(0);
            var cardType = System.Type.GetType(newTech);
            var techComponent = (TechCard)card.AddComponent(cardType);
            var name = $"{ techComponent.cardName}";
            // The opponent card shows its face on a child named "front", so the sprite is set
            // there rather than on the card object.
            var child = card.gameObject.transform.Find("front").gameObject;
            if (child != null)
            {
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;

            }
        }
    }
    /// <summary>
    /// Draws one number per card and maps it to a sprite named after it, so a draw of 7 loads
    /// "7_card" and stores 7 in Ncard.value. Opponent faces go on the first child, and player faces
    /// on the card itself.
    /// </summary>
    void dealNumbers()
    {
        myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
        opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");

        numberDeck = NumberDeck.makeDeck();
        foreach (GameObject card in myNumCards)
        {
            checkNumberDeck();

            int newNumber = numberDeck[0];
            string name = $"{newNumber}_card";
            numberDeck.RemoveAt(0);

            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            card.GetComponent<Ncard>().value = newNumber;
        }
        foreach (GameObject card in opponentNumCards)
        {
            checkNumberDeck();

            int newNumber = numberDeck[0];
            string name = $"{newNumber}_card";
            numberDeck.RemoveAt(0);

            var child = card.gameObject.transform.GetChild(0);
            child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            card.GetComponent<Ncard>().value = newNumber;
        }
    }

    /// <summary>
    /// Returns player 1's number values when player1 is true, otherwise player 2's. player2Defense
    /// passes its own player1 flag, so it always gets the defending side's numbers.
    /// </summary>
    List<int> opponentNumbers(bool player1)
    {
        List<int> numbers = new List<int>();

        if (player1)
        {
            foreach (GameObject card in myNumCards)
            {
                Ncard nCard = card.GetComponent<Ncard>();
                numbers.Add(nCard.value);
            }
        }
        else
        {
            foreach (GameObject card in opponentNumCards)
            {
                Ncard nCard = card.GetComponent<Ncard>();
                numbers.Add(nCard.value);
            }
        }
        return numbers;
    }
    /// <summary>
    /// Builds a fresh deck only when the current one is empty, which keeps index 0 valid for the
    /// draw that follows.
    /// </summary>
    void checkNumberDeck()
    {
        if (numberDeck.Count == 0)
            numberDeck = NumberDeck.makeDeck();
    }
    void checkTechDeck()
    {
        if (techDeck.Count == 0)
            techDeck = TechDeck.makeDeck();
    }
    /// <summary>
    /// Used when entering pass mode. Deactivating any active tech also clears both active lists and
    /// drops every selected number, through deactivateCard.
    /// </summary>
    void deactivateAllTechs()
    {
        foreach (GameObject myTechCard in myTechCards)
        {
            TechCard tCard = myTechCard.GetComponent<TechCard>();

            if (tCard.isActive)
                deactivateCard(tCard);

        }
    }
    /// <summary>
    /// Treats the selection as a single move. Besides this card, it empties myActiveTech and
    /// myActiveNumbers and deactivates every active number card, playing a flip sound for each.
    /// </summary>
    void deactivateCard(TechCard card)
    {
        card.deactivate(false,gameManager.tablet);
        gameManager.playSound(GameSound.flip);
        myActiveTech.Clear();
        myActiveNumbers.Clear();
        foreach (GameObject num in myNumCards)
        {
            Ncard nCard = num.GetComponent<Ncard>();
            if (nCard.isActive)
            {
                nCard.deactivate(false, gameManager.tablet);
                gameManager.playSound(GameSound.flip);
            }
        }
    }

    /// <summary>
    /// Checks the tech card against the whole number hand, not just the selected numbers. On
    /// success the card is enlarged, recorded as the active tech, its min and max counts are copied
    /// and the action button grows. On failure the card is dimmed and counted toward the three
    /// rejections that force a pass.
    /// </summary>
    void activateCard(TechCard card)
    {
        // The hand is copied into a List only because validateTechCards takes a List<GameObject>.
        List<GameObject> numberHand = new List<GameObject>();

        foreach (GameObject num in myNumCards)
        {

            numberHand.Add(num);
        }

        bool valid = validateTechCards(card, numberHand,true);


        if (valid)
        {
            card.enlarge(false);
            myActiveTech.Add(card);
            minNumberCards = card.minNumberCards;
            maxNumberCards = card.maxNumberCards;
            gameManager.playSound(GameSound.flip);
            growButton(true);
        }
        else
        {
            inactiveCards++;
            GameObject techObj = card.gameObject;
            fadeObject(techObj);

            if (inactiveCards == 3)
            {
                enforcePass();
            }
            return;
        }


    }

    /// <summary>
    /// Sets alpha to 0.75. Reading Renderer.material gives this renderer its own material instance,
    /// so dimming one card leaves the others unchanged.
    /// </summary>
    void fadeObject(GameObject obj)
    {
        Renderer objectRenderer = obj.GetComponent<Renderer>();
        Color objectColor = objectRenderer.material.color;
        objectColor.a = .75f;
        objectRenderer.material.color = objectColor;
    }
    void unfadeAll()
    {
        foreach (GameObject card in myTechCards)
        {
            unfadeObject(card);
        }
        foreach (GameObject card in myNumCards)
        {
            unfadeObject(card);
        }
    }
    /// <summary>
    /// Disables tapping and dims every card that is not active, so the cards used in the move stay
    /// at full brightness while it plays.
    /// </summary>
    void fadeAll()
    {
        canTap = false;
        foreach (GameObject card in myTechCards)
        {
            TechCard tCard = card.GetComponent<TechCard>();
            if (!tCard.isActive)
            {
                fadeObject(card);
            }
        }
        foreach (GameObject card in myNumCards)
        {
            Ncard nCard = card.GetComponent<Ncard>();
            if (!nCard.isActive)
            {
                fadeObject(card);
            }
        }

    }
    /// <summary>
    /// Sets alpha back to 1 on this renderer's own material instance. unfadeAll uses it without
    /// changing canTap.
    /// </summary>
    void unfadeObject(GameObject obj)
    {
        Renderer objectRenderer = obj.GetComponent<Renderer>();
        Color objectColor = objectRenderer.material.color;
        objectColor.a = 1f;
        objectRenderer.material.color = objectColor;
    }

    void enforcePass()
    {
        mustPass = true;

    }

    /// <summary>
    /// Discards a random tech for the given side. Random.Range with integer bounds excludes the
    /// upper bound, so the index is 0, 1 or 2 and at least three tech cards must exist. The card is
    /// enlarged and added to the active tech list so that replaceActiveCards redeals it. Passing
    /// from an attack also restores tapping and brightness, while passing after a failed defense
    /// only shows a caption.
    /// </summary>
    void AIPass(bool player1, bool attack)
    {
        int cardIndex = UnityEngine.Random.Range(0, 3);

        if (player1)
        {
            // The tech arrays are fetched again by tag before indexing, which also undoes any
            // redirection of opponentTechCards made by player2Defense.
            myTechCards = GameObject.FindGameObjectsWithTag("myTech");
            var card = myTechCards[cardIndex].GetComponent<TechCard>();
            myActiveTech.Add(card);
            card.enlarge(false);
            if (attack)
            {
                removeText("player1");
                canTap = true;
                unfadeAll();
            }
            else
            {
                insertText("player 1 replaces a card", "player1");
            }
        }
        else
        {
            opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
            var card = opponentTechCards[cardIndex].GetComponent<TechCard>();
            opponentActiveTech.Add(card);
            card.enlarge(true);
            if (attack)
            {
                removeText("player2");
                canTap = true;
                unfadeAll();
            }
            else
            {
                insertText("player 2 replaces a card", "player2");
            }
        }

    }
    /// <summary>
    /// Drops the earliest selected number, which is index 0 in myActiveNumbers. The list must hold
    /// at least one entry.
    /// </summary>
    void deactivateNumber()
    {


        GameObject go = myActiveNumbers[0];
        Ncard card = go.GetComponent<Ncard>();
        card.deactivate(false, gameManager.tablet);
        gameManager.playSound(GameSound.flip);

        myActiveNumbers.RemoveAt(0);
    }

    /// <summary>
    /// Finishes a pass by player 1. From Player1Attack, the event switches to Player2Attack at
    /// once, and after 8 + 1 + 8 seconds the cards are replaced and player2Attack runs. From
    /// Player1Defense, player 1 takes the full pending player2Attack, and unless that ends the game
    /// the cards are replaced after 6 seconds and nextTurn(1) starts 6 seconds later. Any other
    /// event does nothing.
    /// </summary>
    void completePass()
    {
        if (gameManager.gameEvent == GameEvent.Player1Attack)
        {


            StartCoroutine(
                CoroutineUtils.Chain(
            CoroutineUtils.WaitForSeconds(8f),
            CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                             CoroutineUtils.WaitForSeconds(1f),
            CoroutineUtils.Do(() => insertText("Player 2 Attack", "main")),
            CoroutineUtils.WaitForSeconds(8f),
            CoroutineUtils.Do(() => player2Attack())
                )
            );

            // Set right after the chain starts. The chain's first step is a wait, so every later
            // step sees Player2Attack.
            gameManager.gameEvent = GameEvent.Player2Attack;
        }
        else if (gameManager.gameEvent == GameEvent.Player1Defense)
        {

            gameManager.player1Event.text = "player 1 passed";
            insertText($"player 1  took {gameManager.player2Attack} damage!", "main");
            gameManager.player1Health -= gameManager.player2Attack;
            showDamage(true, false);
            if (checkHealth())
                return;
            gameManager.gameEvent = GameEvent.Player1Attack;
            StartCoroutine(
                CoroutineUtils.Chain(
                     CoroutineUtils.WaitForSeconds(6f),
                    CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                CoroutineUtils.WaitForSeconds(6f),
                CoroutineUtils.Do(() => StartCoroutine(nextTurn(1)))
                    )
                );
        }

    }
    /// <summary>
    /// Starts a 1-second fade on the FadeScript attached to the text. The coroutine runs on that
    /// script, so it is tied to the text object's lifetime, not this scene's.
    /// </summary>
    void fadeInText(Text text)
    {
        FadeScript script = text.GetComponent<FadeScript>();
        script.StartCoroutine(script.FadeTextToFullAlpha(1f, text));
    }
    void fadeOutText(Text text)
    {
        FadeScript script = text.GetComponent<FadeScript>();
        script.StartCoroutine(script.FadeTextToZeroAlpha(1f, text));
    }
    /// <summary>
    /// true selects the action button's animator and false the pass button's. Both use the same
    /// "Activate" bool, which shrinkButton clears.
    /// </summary>
    void growButton(bool action)
    {
        if (action)
        {
            anim.SetBool("Activate", true);

        }
        else
        {
            anim2.SetBool("Activate", true);
        }
    }
    void shrinkButton(bool action)
    {
        if (action)
        {
            anim.SetBool("Activate", false);

        }
        else
        {
            anim2.SetBool("Activate", false);
        }
    }

    public void action()
    /**
     * When pressing the action button, this method is called and will validate that
     * the correct amount of cards is selected for the card, and then
     * send the player to their respective turn
     *
     **/
    {
        if (canTap)
        {
            // The button shrinks on every accepted tap, even when mustPass makes the method return
            // on the next line.
            shrinkButton(true);
            if (mustPass)
                return;
            if (isPassing)
            {
                pass();
                return;
            }

            if (myActiveTech.Count > 0)
            {
                var card = myActiveTech[0];
                minNumberCards = card.minNumberCards;
                // While attacking, MultiplyDivide and AddSubtract cards need at least two numbers
                // whatever their own minimum is. For example, an AddSubtract card with
                // minNumberCards 1 and one selected number stops here, and cardCount's hint is
                // shown instead.
                if (card.techType == TechCardType.MultiplyDivide && gameManager.gameEvent == GameEvent.Player1Attack)
                    minNumberCards = 2;
                else if (card.techType == TechCardType.AddSubtract && gameManager.gameEvent == GameEvent.Player1Attack)
                    minNumberCards = 2;
                if (myActiveNumbers.Count < minNumberCards)
                {

                    gameManager.player1Event.text = card.cardCount(card, gameManager.gameEvent);
                    return;
                }
                else
                {
                    // fadeAll also clears canTap, so further presses are ignored until nextTurn,
                    // AIPass or playAgain set it again.
                    fadeAll();
                    gameManager.player1Event.text = string.Empty;
                    if (gameManager.gameEvent == GameEvent.Player1Attack)
                        player1Attack();
                    else if (gameManager.gameEvent == GameEvent.Player1Defense)
                        player1Defense();
                }
            }
            else
            {
                gameManager.player1Event.text = "Select a Tech Card";
            }

        }


    }
    /// <summary>
    /// Toggles pass mode. Entering it swaps which button is highlighted, shows PASSING and drops
    /// any selected tech and numbers. Leaving it restores the attack or defend prompt for the
    /// current event. action() calls this while pass mode is on, so a tap on the action button
    /// leaves pass mode.
    /// </summary>
    public void pass()
    {
        if (canTap)
        {
            isPassing = !isPassing;
            if (isPassing)
            {
                shrinkButton(true);
                growButton(false);
                gameManager.mainEvent.text = "PASSING";
                gameManager.player1Event.text = "select a card to discard";
                deactivateAllTechs();

            }
            else
            {
                shrinkButton(false);
                growButton(true);
                if (gameManager.gameEvent == GameEvent.Player1Attack)
                {
                    gameManager.mainEvent.text = "player 1r turn to attack";
                    gameManager.player1Event.text = "select a tech card";
                }
                else if (gameManager.gameEvent == GameEvent.Player1Defense)
                {
                    gameManager.mainEvent.text = "player 1r turn to defend";
                    gameManager.player1Event.text = "select a tech card";
                }
            }

        }

    }
    public void exit()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        // On mobile, only a frame with exactly one touch in its Began phase is checked. The else
        // branch also runs on frames with no touch at all, since a count of 0 fails the first
        // test.
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0 && Input.touchCount < 2)
            {
                
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    checkTouch(Input.GetTouch(0).position);

                }
            }
            else
            {
                print("double tap");
            }
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            if (Input.GetMouseButtonDown(0))
            {

                checkTouch(Input.mousePosition);

            }
        }
    }
    /// <summary>
    /// While a card is enlarged, any tap restores it and nothing else happens. Otherwise the tap
    /// must land on a 2D collider while canTap is set, and it only acts once playAgain has set
    /// newGame, reloading the first scene in the build.
    /// </summary>
    void checkTouch(Vector3 pos)
    {
        if (bigCard)
        {
            bigCard = !bigCard;
            reposition(shownCard);
            return;
        }
        // The screen point is converted to world space, and only x and y are kept for the 2D
        // overlap test.
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);

        Collider2D hit = Physics2D.OverlapPoint(touchPos);

        if (hit && canTap)
        {
            var tag = hit.transform.tag;

            if (newGame)
            {
                SceneManager.LoadScene(0);
                return;
            }

        }

    }

    /// <summary>
    /// Resolves an unstoppable sum comparison. mySum is always player 1's sum and opponentSum
    /// player 2's, while player says who attacked. In every branch the damage equals the larger
    /// sum. Under UnstoppableGreater the side with the smaller sum takes it, and under any other
    /// type the side with the larger sum does. Equal sums deal nothing. For example, with player 1
    /// attacking under UnstoppableGreater, 12 against 20 costs player 1 20 health.
    /// </summary>
    void greaterLessThan(TechCard tcard, int mySum, int opponentSum, bool player)
    {
        if (player)
        {
            if (tcard.techType == TechCardType.UnstoppableGreater)
            {
                if (mySum > opponentSum)
                {

                    gameManager.player2Health -= mySum;
                    gameManager.mainEvent.text = $"Player 2 takes {mySum} damage!";
                    showDamage(false, true);
                    gameManager.playSound(GameSound.unstoppableAttack);
                }
                else if (mySum < opponentSum)
                {
                    gameManager.player1Health -= opponentSum;
                    gameManager.mainEvent.text = $"Attack Backfired! player 1 take {opponentSum} damage!";
                    showDamage(true, true);
                }
                else
                {
                    gameManager.mainEvent.text = "Both sums are equal. No Damage.";
                }
            }
            else
            {
                if (mySum < opponentSum)
                {

                    gameManager.player2Health -= opponentSum;
                    gameManager.mainEvent.text = $"Player 2 takes {opponentSum} damage!";
                    gameManager.playSound(GameSound.unstoppableAttack);
                    showDamage(false, true);
                }
                else if (mySum > opponentSum)
                {

                    gameManager.player1Health -= mySum;
                    gameManager.mainEvent.text = $"Attack Backfired! Player 1 takes {mySum} damage!";
                    showDamage(true, true);
                }
                else
                {
                    gameManager.mainEvent.text = "Both sums are equal. No Damage.";
                }
            }
        }
        else
        {
            if (tcard.techType == TechCardType.UnstoppableGreater)
            {
                if (mySum < opponentSum)
                {

                    gameManager.player1Health -= opponentSum;
                    gameManager.mainEvent.text = $"Player 1 takes {opponentSum} damage!";
                    showDamage(true, true);
                }
                else if (mySum > opponentSum)
                {

                    gameManager.player2Health -= mySum;
                    gameManager.mainEvent.text = $"Attack Backfired! Player 2  takes {mySum} damage!";
                    showDamage(false, true);
                }
                else
                {
                    gameManager.mainEvent.text = "Both sums are equal. No Damage.";
                }


            }
            else
            {
                if (mySum > opponentSum)
                {

                    gameManager.player1Health -= mySum;
                    gameManager.mainEvent.text = $"Player 1 takes {mySum} damage!";
                    showDamage(true, true);
                }
                else if (mySum < opponentSum)
                {

                    gameManager.player2Health -= opponentSum;
                    gameManager.mainEvent.text = $"Attack Backfired! Player 2 takes {opponentSum} damage!";
                    showDamage(false, true);
                }
                else
                {
                    gameManager.mainEvent.text = "Both sums are equal. No Damage.";
                }
            }
        }


        // A finished game stops here, so no further attack is scheduled after the winner is shown.
        if (checkHealth())
            return;

        // The other side attacks next: after 6 seconds the used cards are replaced, then a caption
        // follows 1 second later and the attack 6 seconds after that.
        if (player)
        {
            gameManager.gameEvent = GameEvent.Player2Attack;
            StartCoroutine(
                CoroutineUtils.Chain(
                     CoroutineUtils.WaitForSeconds(6f),
                    CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                CoroutineUtils.WaitForSeconds(1f),
                CoroutineUtils.Do(() => insertText("Player 2 Attack", "main")),
                CoroutineUtils.WaitForSeconds(6f),
                CoroutineUtils.Do(() => player2Attack())
                    )
                );

        }
        else
        {

            gameManager.gameEvent = GameEvent.Player1Attack;
            StartCoroutine(
                CoroutineUtils.Chain(
                     CoroutineUtils.WaitForSeconds(6f),
                    CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                CoroutineUtils.WaitForSeconds(1f),
                CoroutineUtils.Do(() => insertText("Player 1 Attack", "main")),
                CoroutineUtils.WaitForSeconds(6f),
                CoroutineUtils.Do(() => player1Attack())
                    )
                );
        }
    }
    /// <summary>
    /// Plays player 1's attack automatically. Each tech card is validated against the whole hand.
    /// With no usable card, a random tech is discarded and player 2 attacks. Otherwise every subset
    /// of the numbers is scored with every usable card, the best is chosen, its cards are enlarged
    /// and the result is either an unstoppable sum contest or a defense by player 2.
    /// </summary>
    void player1Attack()
    {

        List<int> myNums = new List<int>();
        unfadeAll();
        gameManager.mainEvent.text = "Player 1 Attack";

        // Both lists are emptied first. myActiveNumbers is filled with the whole hand only so
        // validateTechCards can see every number, and it is cleared again after validation.
        myActiveNumbers.Clear();
        myActiveTech.Clear();
        //findNumCards and put them in a list
        foreach (GameObject card in myNumCards)
        {
            Ncard num = card.GetComponent<Ncard>();
            myNums.Add(num.value);

            myActiveNumbers.Add(card);

        }

        bool valid = false;
        List<GameObject> validTechCards = new List<GameObject>();
        //discover which valid attacks the AI can complete
        foreach (GameObject card in myTechCards)
        {

            TechCard tCard = card.GetComponent<TechCard>();
            valid = validateTechCards(tCard, myActiveNumbers,false);

           if(valid)
            {
                validTechCards.Add(card);
            }
        }
        myActiveNumbers.Clear();

        // The event switches to Player2Attack at once. The chain then spends 1+1+2+3+2+3 seconds
        // on captions, a random discard and the card replacement before calling player2Attack.
        if (validTechCards.Count == 0)
        {
            gameManager.gameEvent = GameEvent.Player2Attack;
            StartCoroutine(

                CoroutineUtils.Chain(
                      CoroutineUtils.WaitForSeconds(1f),
                    CoroutineUtils.Do(() => insertText("discard a card and pass", "player1")),

                    CoroutineUtils.WaitForSeconds(1f),
                    CoroutineUtils.Do(() => insertText("Player 1 has no viable attack", "main")),
                    CoroutineUtils.WaitForSeconds(2f),
                    CoroutineUtils.Do(() => AIPass(true, true)),
                    CoroutineUtils.WaitForSeconds(3f),
                    CoroutineUtils.Do(() => insertText("Player 1 discards a tech card", "main")),
                     CoroutineUtils.WaitForSeconds(2f),
                    CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                    CoroutineUtils.WaitForSeconds(3f),
                    CoroutineUtils.Do(() => insertText("Player 2 will now attack", "main")),
                    CoroutineUtils.Do(() => player2Attack())





                    )

                );
            return;
        }
        else
        {
            ///Get all the possible combinations of numbers in the hand
            var powerSet = GetPowerSet(myNums);
            // With four number cards the power set has 16 subsets, the empty one included. The
            // size filter below removes the subsets a card cannot use.
            List<IEnumerable<int>> enumerablenumberCombos = powerSet.ToList();
            List<int> calculatedValues = new List<int>();
            List<AIAttack> allAttacks = new List<AIAttack>();
            //foreach valid tech card, calculate the value for the numsets that match the number requirement
            //for example, if the card requires at least 3 cards, then only number sets of 3 numbers or more
            //will be calculated
            foreach (GameObject card in validTechCards)
            {
                calculatedValues.Clear();
                
                TechCard tCard = card.GetComponent<TechCard>();
                List<List<int>> numSet = new List<List<int>>();
                List<string> formulas = new List<string>();

                int maxNums = tCard.maxNumberCards;
                int minNums = tCard.minNumberCards;
                // Attacks with MultiplyDivide and AddSubtract cards need at least two numbers,
                // matching the rule in action(). For example, with min 2 and max 2, only the six
                // pairs out of four cards are scored.
                if (tCard.techType == TechCardType.MultiplyDivide || tCard.techType == TechCardType.AddSubtract)
                    minNums = 2;
                List<IEnumerable<int>> validNumSets = new List<IEnumerable<int>>();
                foreach (IEnumerable<int> set in enumerablenumberCombos)
                {

                    

                    if (set.Count() >= minNums && set.Count() <= maxNums)
                    {
                        validNumSets.Add(set);
                    }

                }
                // A rejected subset is still recorded, as value 0 with an empty set and formula.
                // This keeps calculatedValues, numSet and formulas aligned index for index.
                foreach (IEnumerable<int> set in validNumSets)
                {

                    List<int> numSetList = set.ToList<int>();
                    TechCardOutComes possibleAttack = tCard.calculateAttack(numSetList);
                    if (possibleAttack.isValid)
                    {
                        calculatedValues.Add(possibleAttack.value);
                        numSet.Add(numSetList);
                        formulas.Add(possibleAttack.formula);
                    }
                    else
                    {
                        calculatedValues.Add(0);
                        numSet.Add(new List<int>(0));
                        formulas.Add(string.Empty);
                    }


                }

                // Max needs a non-empty list, so each usable card must allow at least one subset
                // size between minNums and maxNums. IndexOf then returns the first subset that
                // reaches the maximum, which means earlier masks win ties.
                int maxCalcValue = calculatedValues.Max<int>();
                int index = calculatedValues.IndexOf(maxCalcValue);
                if (index != -1)
                {
                    AIAttack AIChoice = new AIAttack();
                    AIChoice.card = tCard;//card that can be activated by the computer using the correct numbers
                    AIChoice.value = maxCalcValue;//the value calculated
                    AIChoice.formula = formulas[index];
                    AIChoice.numSet = numSet[index];// takes the index of the largest number set and uses it to grab the numbers
                    allAttacks.Add(AIChoice);
                }

            }

            // The card with the highest value wins. Because the comparison is strictly greater,
            // the first card reaches its value keeps it on a tie.
            AIAttack selectedAttack = allAttacks[0];
            int selectedValue = selectedAttack.value;
            //find the set with the greatest value out of the AIAttack list of possible attacks
            foreach (AIAttack attack in allAttacks)
            {
                if (attack.value > selectedValue)
                {
                    selectedValue = attack.value;
                    selectedAttack = attack;
                }
            }

            // Matches chosen values to cards, using each value once. For a set [3, 3] and a hand
            // of 3, 5, 3, 7, both 3 cards are enlarged, while a set [3] marks only the first 3.
            // Removing from selectedNums is allowed here because the loop walks myNumCards, not
            // that list.
            List<int> selectedNums = selectedAttack.numSet;
            //Enlarge the number cards used by the attack
            foreach (GameObject card in myNumCards)
            {
                Ncard num = card.GetComponent<Ncard>();
                if (selectedNums.Contains(num.value))
                {
                    num.enlarge(false);
                    myActiveNumbers.Add(card);
                    selectedNums.Remove(num.value);
                }
            }
            selectedAttack.card.enlarge(false);
            gameManager.playSound(GameSound.flip);


            myActiveTech.Add(selectedAttack.card);
            // Player 2 is now defending, and player1Attack holds the value that the defense code
            // reduces.
            gameManager.gameEvent = GameEvent.Player2Defense;

            gameManager.player1Attack = selectedAttack.value;
            insertText($"{selectedAttack.formula}", "main");

            StartCoroutine(WaitAndDo(5f, () =>
            {
                if (selectedAttack.card.techType == TechCardType.UnstoppableGreater ||
                             selectedAttack.card.techType == TechCardType.UnstoppableLess)
                {
                    //get the opponent numbers/sum for drawing purposes
                    opponentActiveNumbers.Clear();
                    opponentNums.Clear();
                    foreach (GameObject card in opponentNumCards)
                    {
                        Ncard num = card.GetComponent<Ncard>();
                        num.enlarge(true);
                        opponentActiveNumbers.Add(card);
                        opponentNums.Add(num.value);
                    }

                    // The sums and captions take the first four number cards by index, so the hand
                    // must hold at least four. For example, 3, 5, 2, 7 shows "3 + 5 + 2 + 7 = 17".
                    int nSum = myNums.Take(4).Sum();
                    int oSum = opponentNums.Take(4).Sum();

                    gameManager.player1Event.text = $"{myNums[0]} + {myNums[1]} + {myNums[2]} + {myNums[3]} = {nSum}";
                    gameManager.player2Event.text = $"{opponentNums[0]} + {opponentNums[1]} + {opponentNums[2]} + {opponentNums[3]} = {oSum}";
                    gameManager.gameEvent = GameEvent.Player2Attack;
                    // Only the two sum-comparison types take this branch. Cards whose function is
                    // unstoppableAttack but whose type differs go to the defense path below,
                    // flagged as unstoppable.
                    greaterLessThan(selectedAttack.card, nSum, oSum, true);

                }
                else
                {

                    if (selectedAttack.card.function == CardFunction.unstoppableAttack)
                    {
                     
                        insertText("Unstoppable Attack!", "main");
                    }
                    else
                        insertText("Player 2 Defense", "main");


                        //find defense and calculate it out
                    removeText("player2");
                        // After another 5 seconds the defense runs. The unstoppable flag tells
                        // player2Defense to consider only ultimate defense cards.
                        insertText($"{selectedAttack.formula}", "player1");
                        StartCoroutine(WaitAndDo(5f, () =>
                        {
                            if(selectedAttack.card.function == CardFunction.unstoppableAttack)
                                performDefenseCalculations(true, selectedAttack.value,true);
                            else
                                performDefenseCalculations(true, selectedAttack.value, false);
                        
                        }));
                    }
                }
                )
            );

        }
    }

    /// <summary>
    /// Applies the AI defense for the side under attack: player2 true means player 2 defends. The
    /// event switches at once to the defender's attack. When damage remains, it is taken from the
    /// defender's health and player1Attack is reset. If no defense card existed at all, the
    /// defender also discards a random tech, and the defender attacks about 19 seconds later. When
    /// nothing gets through, the defender attacks after about 23 seconds.
    /// </summary>
    void performDefenseCalculations(bool player2, int attackValue,bool unstoppable)
    {

        if (player2)
        {
            // With player1 set to false, player2Defense searches player 2's cards. It may enlarge
            // a defense card and numbers, which replaceActiveCards later redeals.
            var defenseResult = player2Defense(false, attackValue, unstoppable);
            insertText($"{defenseResult.formula}", "main");
            gameManager.gameEvent = GameEvent.Player2Attack;
            StartCoroutine(WaitAndDo(3f, () =>
            {
                // A defense result of 0 or less means the attack was fully stopped, so health is
                // left unchanged.
                if (defenseResult.value > 0)
                {
                    gameManager.player2Health -= defenseResult.value;
                    if(unstoppable)
                        gameManager.playSound(GameSound.unstoppableAttack);
                    else
                        gameManager.playSound(GameSound.attack);
                    showDamage(false,unstoppable);
                    insertText($"{defenseResult.defenseResult}", "player2");
                    insertText($"Player 2 takes {defenseResult.value} damage!", "main");
                    StartCoroutine(
                        WaitAndDo(3f, () =>
                        {
                            gameManager.player1Attack = 0;
                            if (checkHealth())
                                return;
                            // passing is set only when player2Defense found no defense card at
                            // all. The defender then discards a random tech before the next
                            // attack.
                            if(defenseResult.passing)
                                AIPass(false, false);
                            StartCoroutine(CoroutineUtils.Chain(

                                  CoroutineUtils.WaitForSeconds(6f),
                                CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                                     CoroutineUtils.WaitForSeconds(1f),
                                CoroutineUtils.Do(() => insertText("Player 2 Attack", "main")),
                                    CoroutineUtils.WaitForSeconds(6f),
                                CoroutineUtils.Do(() => player2Attack())

                                    )

                                );
                        }));
                }
                else
                {
                    StartCoroutine(
                        CoroutineUtils.Chain(



                             CoroutineUtils.WaitForSeconds(6f),
                         CoroutineUtils.Do(() => insertText($"{defenseResult.defenseResult}", "player2")),
                            CoroutineUtils.WaitForSeconds(1f),
                            CoroutineUtils.Do(() => insertText("Player 2 takes 0 damage!", "main")),
                            CoroutineUtils.Do(() => particleEffect("defense")),


                            CoroutineUtils.WaitForSeconds(6f),
                            CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                            CoroutineUtils.WaitForSeconds(1f),
                            CoroutineUtils.Do(() => insertText("Player 2 Attack", "main")),
                            CoroutineUtils.WaitForSeconds(6f),
                            CoroutineUtils.Do(() => player2Attack())






                            )
                        );
                }
   
            }));
        }
        else
        {
            
            // With player1 set to true, player2Defense points opponentTechCards at player 1's
            // techs. That holds until replaceActiveCards fetches the arrays again.
            var defenseResult = player2Defense(true, attackValue,unstoppable);
            insertText($"{defenseResult.formula}", "main");
            gameManager.gameEvent = GameEvent.Player1Attack;
            StartCoroutine(WaitAndDo(3f, () =>
            {
                if (defenseResult.value > 0)
                {
                    gameManager.player1Health -= defenseResult.value;
                    if (unstoppable)
                        gameManager.playSound(GameSound.unstoppableAttack);
                    else
                        gameManager.playSound(GameSound.attack);
                    showDamage(true,unstoppable);
                    insertText($"{defenseResult.defenseResult}", "player1");
                    insertText($"Player 1 takes {defenseResult.value} damage!", "main");
                    StartCoroutine(
                        WaitAndDo(3f, () =>
                        {
                            // player1Attack is reset here too, even though this branch resolves
                            // player 2's attack on player 1.
                            gameManager.player1Attack = 0;
                            if (checkHealth())
                                return;

                            if (defenseResult.passing)
                                AIPass(true, false);
                     

                            StartCoroutine(CoroutineUtils.Chain(

                                  CoroutineUtils.WaitForSeconds(6f),
                                CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                                          CoroutineUtils.WaitForSeconds(1f),
                                CoroutineUtils.Do(() => insertText("Player 1 Attack", "main")),
                                CoroutineUtils.WaitForSeconds(6f),
                                 CoroutineUtils.Do(() => player1Attack())

                                )

                                );
                        }));
                }
                else
                {
                    StartCoroutine(
                        CoroutineUtils.Chain(
                            
                               
                                 CoroutineUtils.WaitForSeconds(6f),
                            CoroutineUtils.Do(() => insertText($"{defenseResult.defenseResult}", "player1")),
                                CoroutineUtils.WaitForSeconds(1f),
                                CoroutineUtils.Do(() => insertText("Player 1 takes 0 damage!", "main")),
                                CoroutineUtils.Do(() => particleEffect("defense")),


                                CoroutineUtils.WaitForSeconds(6f),
                                CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                                CoroutineUtils.WaitForSeconds(1f),
                                CoroutineUtils.Do(() => insertText("Player 1 Attack", "main")),
                                CoroutineUtils.WaitForSeconds(6f),
                                CoroutineUtils.Do(() => player1Attack())

                    )
            );
                }

            }));
        }
    }
    /// <summary>
    /// Shows text in one of three caption areas and fades it in. Any other place key is ignored.
    /// Main captions under 30 characters use size 32 and longer ones size 24, so "Player 2 Defense"
    /// (16 characters) is 32 and "goal is to reduce/cancel attack" (31) is 24.
    /// </summary>
    void insertText(string text, string place)
    {
        switch (place)
        {
            case "player1":
                gameManager.player1Event.text = text;
                fadeInText(gameManager.player1Event);
                break;
            case "player2":
                gameManager.player2Event.text = text;
                fadeInText(gameManager.player2Event);
                break;
            case "main":
                if (text.Length < 30)
                    gameManager.mainEvent.fontSize = 32;
                else
                    gameManager.mainEvent.fontSize = 24;
                gameManager.mainEvent.text = text;
                fadeInText(gameManager.mainEvent);
                break;
            default:
                break;

        }
    }
    /// <summary>
    /// Empties the caption and then starts a fade-out, so the fade runs on text that is already
    /// blank.
    /// </summary>
    void removeText(string place)
    {
        switch (place)
        {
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
            default:
                break;

        }
    }
    /// <summary>
    /// Plays player 2's attack automatically, following player1Attack step by step. It differs in
    /// how the prefs difficulty affects the pick within each card, and in leaving every opponent
    /// number card in opponentActiveNumbers. replaceActiveCards then redeals only those whose
    /// opponentSelected flag is set.
    /// </summary>
    void player2Attack()
    {
        unfadeAll();
        gameManager.mainEvent.text = "Player 2 Attack";
        //Start the AIAttack
        //if the AI can't attack, pass and replace both active techs
        opponentActiveNumbers.Clear();
        opponentActiveTech.Clear();


        List<int> theOppenentNumbers = new List<int>();


        //get all the opponent numbers and put them in a list
        foreach (GameObject card in opponentNumCards)
        {
            Ncard num = card.GetComponent<Ncard>();
            theOppenentNumbers.Add(num.value);
            // Unlike player1Attack, this list is not cleared after validation, so every opponent
            // number card stays in it for the rest of the turn.
            opponentActiveNumbers.Add(card);

        }

        //find all the cards that the opponent can actually play right now
        bool valid = false;
        List<GameObject> validTechCards = new List<GameObject>();
        foreach (GameObject card in opponentTechCards)
        {

            TechCard tCard = card.GetComponent<TechCard>();
            valid = validateTechCards(tCard, opponentActiveNumbers,false);

            if (valid)
            {
                validTechCards.Add(card);
            }
        }

        // With no usable card, the event switches to Player1Attack, a random tech is discarded and
        // the cards are replaced. player1Attack then runs after 1+1+2+2+2+1 seconds.
        if (validTechCards.Count == 0)
        {
            //pass and discard
            gameManager.gameEvent = GameEvent.Player1Attack;
            StartCoroutine(

                CoroutineUtils.Chain(
                      CoroutineUtils.WaitForSeconds(1f),
                    CoroutineUtils.Do(() => insertText("passing", "player2")),
                    
                    CoroutineUtils.WaitForSeconds(1f),
                    CoroutineUtils.Do(() => insertText("Player 2 has no viable attack", "main")),
                    CoroutineUtils.WaitForSeconds(2f),
                    CoroutineUtils.Do(() => AIPass(false, true)),
                    CoroutineUtils.WaitForSeconds(2f),
                    CoroutineUtils.Do(() => insertText("Player 2 discards a tech card", "main")),
                    CoroutineUtils.WaitForSeconds(2f),
                    CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                     CoroutineUtils.WaitForSeconds(1f),
                    CoroutineUtils.Do(() => player1Attack())





                    )

                );
            return;
        }
        else
        {
            ///Get all the possible combinations of numbers in the hand
            var powerSet = GetPowerSet(theOppenentNumbers);
            List<IEnumerable<int>> enumerablenumberCombos = powerSet.ToList();
            List<int> calculatedValues = new List<int>();
            List<AIAttack> allAttacks = new List<AIAttack>();

            //foreach valid tech card, calculate the value for the numsets that match the number requirement
            //for example, if the card requires at least 3 cards, then only number sets of 3 numbers or more
            //will be calculated
            foreach (GameObject card in validTechCards)
            {
                calculatedValues.Clear();
                TechCard tCard = card.GetComponent<TechCard>();
                List<List<int>> numSet = new List<List<int>>();
                List<string> formulas = new List<string>();

                int maxNums = tCard.maxNumberCards;
                int minNums = tCard.minNumberCards;
                if (tCard.techType == TechCardType.MultiplyDivide || tCard.techType == TechCardType.AddSubtract)
                    minNums = 2;
                List<IEnumerable<int>> validNumSets = new List<IEnumerable<int>>();
                foreach (IEnumerable<int> set in enumerablenumberCombos)
                {

                    if (set.Count() >= minNums && set.Count() <= maxNums)
                    {
                       
                        validNumSets.Add(set);


                    }

                }
                foreach (IEnumerable<int> set in validNumSets)
                {

                    List<int> numSetList = set.ToList<int>();
                    TechCardOutComes possibleAttack = tCard.calculateAttack(numSetList);
                    if (possibleAttack.isValid)
                    {
                        calculatedValues.Add(possibleAttack.value);
                        numSet.Add(numSetList);
                        formulas.Add(possibleAttack.formula);
                    }
                    else
                    {
                        calculatedValues.Add(0);
                        numSet.Add(new List<int>(0));
                        formulas.Add(string.Empty);
                    }


                }

                // Easy picks any scored subset at random, possibly a 0 placeholder left by a
                // rejected subset. Hard and any other setting keep the largest value. The
                // comparison across cards below still prefers the card whose pick is highest.
                int maxCalcValue = calculatedValues.Max<int>();
                //if the difficulty is set to easy, choose randomly
                if (prefs.difficulty == Difficulty.easy)
                {
                    int randIndex = UnityEngine.Random.Range(0, calculatedValues.Count);
                    maxCalcValue = calculatedValues[randIndex];
                }
                else if (prefs.difficulty == Difficulty.hard)
                {
                    maxCalcValue = calculatedValues.Max<int>();
                }
          
                // The index is the first entry equal to the chosen value. A random 0 may therefore
                // map to an earlier rejected subset with an empty set and formula.
                int index = calculatedValues.IndexOf(maxCalcValue);

                if (index != -1)
                {
                    AIAttack AIChoice = new AIAttack();
                    AIChoice.card = tCard;//card that can be activated by the computer using the correct numbers
                    AIChoice.value = maxCalcValue;//the value calculated
                   AIChoice.formula = formulas[index];
                    AIChoice.numSet = numSet[index];// takes the index of the largest number set and uses it to grab the numbers
                    allAttacks.Add(AIChoice);
                }

            }
            //assigned best card and number combo to the AI
            //remove it from the hand and execute the turn;
            AIAttack selectedAttack = allAttacks[0];
            int selectedValue = selectedAttack.value;
            //find the set with the greatest value out of the AIAttack list of possible attacks
            foreach (AIAttack attack in allAttacks)
            {
                if (attack.value > selectedValue)
                {
                    selectedValue = attack.value;
                    selectedAttack = attack;
                }
            }





            // Enlarges the chosen cards once per value, as in player1Attack. They are not added to
            // opponentActiveNumbers, which already holds every opponent number card.
            List<int> selectedNums = selectedAttack.numSet;
            //Enlarge the number cards used by the attack
            foreach (GameObject card in opponentNumCards)
            {
                Ncard num = card.GetComponent<Ncard>();
                if (selectedNums.Contains(num.value))
                {
                    num.enlarge(true);
                    selectedNums.Remove(num.value);
                }
            }
            selectedAttack.card.enlarge(true);
            gameManager.playSound(GameSound.flip);


            opponentActiveTech.Add(selectedAttack.card);
            insertText($"{selectedAttack.formula}", "main");

            // Player 1 defends next, against the value stored in player2Attack. showDamage also
            // uses that value for the camera shake.
            gameManager.gameEvent = GameEvent.Player1Defense;

            gameManager.player2Attack = selectedAttack.value;
            StartCoroutine(WaitAndDo(5f, () =>
            {
                insertText($"{selectedAttack.formula}", "main");
                if (selectedAttack.card.techType == TechCardType.UnstoppableGreater ||
             selectedAttack.card.techType == TechCardType.UnstoppableLess)
                {
                    //get the opponent numbers/sum for drawing purposes
                    List<int> sharedNums = new List<int>();
                    myActiveNumbers.Clear();
                    foreach (GameObject card in myNumCards)
                    {
                        Ncard num = card.GetComponent<Ncard>();
                        num.enlarge(false);
                        myActiveNumbers.Add(card);
                        sharedNums.Add(num.value);
                    }




                    // nSum is player 1's sum and oSum player 2's, in the order greaterLessThan
                    // expects. Both captions read four cards by index, so each hand needs at least
                    // four.
                    int nSum = sharedNums.Take(4).Sum();
                    // opponentNums now refers to the same list as theOppenentNumbers, not to a
                    // copy.
                    opponentNums = theOppenentNumbers;
                    int oSum = opponentNums.Take(4).Sum();
                    gameManager.player1Event.text = $"{sharedNums[0]} + {sharedNums[1]} + {sharedNums[2]} + {sharedNums[3]} = {nSum}";
                    gameManager.player2Event.text =$"{opponentNums[0]} + {opponentNums[1]} + {opponentNums[2]} + {opponentNums[3]} = {oSum}";
                    // This value is replaced by greaterLessThan, which sets Player1Attack when
                    // player 2 attacked and the game continues.
                    gameManager.gameEvent = GameEvent.Player2Attack;
                    greaterLessThan(selectedAttack.card, nSum, oSum, false);

                }
                else
                {
                    if (selectedAttack.card.function == CardFunction.unstoppableAttack)
                    {

                        insertText("Unstoppable Attack!", "main");
                    }
                    else
                        insertText("Player 1 Defense", "main");
                    insertText($"{selectedAttack.formula}", "player2");


                    // After a further 5 seconds player 1 defends automatically through
                    // player2Defense, flagged as unstoppable when the card's function is
                    // unstoppableAttack.
                    StartCoroutine(WaitAndDo(5f, () =>
                    {
                        if(selectedAttack.card.function == CardFunction.unstoppableAttack)
                            performDefenseCalculations(false, selectedAttack.value,true);
                        else
                            performDefenseCalculations(false, selectedAttack.value, false);
                    }));
                }
            })
                 );





        }
    }

    /// <summary>
    /// Runs the action once after the delay. Like any coroutine started here, it stops if this
    /// component's object is disabled or destroyed before the delay ends.
    /// </summary>
    IEnumerator WaitAndDo(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Resolves player 1's own selected defense, using the first active tech and the numbers in
    /// myActiveNumbers. A counterAttack card does not reduce the hit: player 1 takes the full
    /// player2Attack, and 6 seconds later player 2 loses calculateCounter's value. Other cards let
    /// calculateDefense decide how much damage remains.
    /// </summary>
    void player1Defense()
    {
        TechCard defenseCard = myActiveTech[0];
        bool isCounter = false;
        if (defenseCard.function == CardFunction.counterAttack)
        {
            isCounter = true;
        }

        List<int> myNums = new List<int>();
        foreach (GameObject card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            myNums.Add(num.value);
        }

        if (isCounter)
        {
            TechCardOutComes counter = defenseCard.calculateCounter(myNums, gameManager.player2Attack);
            gameManager.player1Event.text = "Counter Attack Golden Ratio!";
            gameManager.mainEvent.text = $"Player 1 took {gameManager.player2Attack} damage!";
            gameManager.player1Health -= gameManager.player2Attack;
            showDamage(true, false);
            // If player 1 is knocked out by the hit, the counter damage is never applied.
            if (checkHealth())
                return;

            StartCoroutine(
            WaitAndDo(6f, () =>
             {
                 gameManager.player2Health -= counter.value;
                 gameManager.mainEvent.text = $"{gameManager.player2Attack} x 1.6 = {counter.value} counter attack damage!";
                 showDamage(false, false);
                 if (checkHealth())
                     return;
                gameManager.gameEvent = GameEvent.Player1Attack;

                 StartCoroutine(
                     CoroutineUtils.Chain(
                         
                           CoroutineUtils.WaitForSeconds(6f),
                         CoroutineUtils.Do(() => StartCoroutine(replaceActiveCards())),
                              CoroutineUtils.WaitForSeconds(6f),
                         CoroutineUtils.Do(() => StartCoroutine(nextTurn(1)))
                             )
                     );
             }


            ));
        }
        else
        {
            TechCardOutComes defenseResult = defenseCard.calculateDefense(myNums, gameManager.player2Attack);
            gameManager.mainEvent.text = $"{defenseResult.formula}";

            if (defenseCard.function == CardFunction.defense)
                particleEffect("shield");
            else if (defenseCard.function == CardFunction.ultimateDefense)
                particleEffect("ultimateDefense");
            particleEffect("defense");
            gameManager.playSound(GameSound.defense);
            // The remaining damage is applied 3 seconds after the formula appears. Six seconds
            // after that, replaceActiveCards and nextTurn(1) start in the same frame, and nextTurn
            // waits one second before clearing captions.
            StartCoroutine(WaitAndDo(3f, () =>
            {


                gameManager.player1Event.text = $"{defenseResult.defenseResult}";
                if (defenseResult.value > 0)
                {

                    insertText($"player 1 took {defenseResult.value} damage!", "main");
                    gameManager.player1Health -= defenseResult.value;
                    showDamage(true, false);

                }
                else
                {

                    insertText($"0 damage!", "main");

                }

                if (checkHealth())
                    return;
                StartCoroutine(WaitAndDo(6f, () =>
                {
                    gameManager.gameEvent = GameEvent.Player1Attack;
                    StartCoroutine(replaceActiveCards());

                    StartCoroutine(nextTurn(1));
                }));
            }));




        }
    }
    /// <summary>
    /// Picks the defense for the side named by player1: true means player 1 defends. Candidate
    /// cards are gathered, each is scored on the defender's numbers, and one result is chosen by
    /// difficulty. The card and numbers used are enlarged and added to the defender's active lists
    /// so that replaceActiveCards redeals them. The returned outcome carries the damage still to be
    /// taken.
    /// </summary>
    TechCardOutComes player2Defense(bool player1, int attackValue, bool unstoppable)
    {

        List<TechCard> defenseList = new List<TechCard>();
        List<int> myNums = new List<int>();

        TechCardOutComes result = new TechCardOutComes();
        //Get the opponent numbers and put them in a list
        opponentNums = opponentNumbers(player1);

        //get this numbers and put them in a list
        foreach (GameObject card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            myNums.Add(num.value);
        }

        //is there a defense to work with?
        bool validDefense = false;
        // This reuses opponentTechCards for the defender's techs. When player 1 defends, it holds
        // player 1's cards until replaceActiveCards refetches both arrays.
        if (player1)
            opponentTechCards = GameObject.FindGameObjectsWithTag("myTech");
        else
            opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");

        //Check the hand to see if there are any valid defenses
        foreach (GameObject card in opponentTechCards)
        {
            TechCard tCard = card.GetComponent<TechCard>();
            // An ultimate defense needs a 2 among the defender's numbers. Against an unstoppable
            // attack, the first such card becomes the only candidate and the search stops. Against
            // a normal attack it joins any perimeter cards found.
            if (tCard.function == CardFunction.ultimateDefense && opponentNums.Contains(2))
            {
                validDefense = true;
                if (unstoppable)
                {
                    defenseList.Clear();
                    defenseList.Add(tCard);
                    break;
                }
                else
                    defenseList.Add(tCard);

            }
            if (!unstoppable)//unstoppables bypass perimeter
            {
                if (tCard.function == CardFunction.defense || tCard.function == CardFunction.both)
                {
                    validDefense = true;
                    defenseList.Add(tCard);
                }
            }








        }
        // With no candidate, the full attack goes through and passing is set, which makes the
        // caller discard a random tech for the defender.
        if (!validDefense)
        {
            result.value = attackValue;
            result.formula = "No Defense";
            result.defenseResult = $"{attackValue} damage!";
            result.passing = true;
            return result;
        }

        // Numbers are sorted from highest to lowest, so [3, 9, 2, 5] becomes [9, 5, 3, 2]. The
        // ultimate defense below relies on that order to pick the largest companions for the 2.
        List<int> numbers = opponentNums.OrderByDescending(i => i).ToList<int>();
        List<int> result_values = new List<int>();
        List<int> difference = new List<int>();
        List<TechCard> validDefenseCards = new List<TechCard>();
        List<string> formulas = new List<string>();
        List<string> resultStrings = new List<string>();
        List<List<int>> numberSets = new List<List<int>>();


        foreach (TechCard tech in defenseList)
        {

            // A copy of the sorted list, so the Remove(2) further down leaves the 2 for defense
            // cards evaluated later.
            List<int> numbersInvolved = new List<int>(numbers);
            // A MultiplyDivide card with a 0 in the hand is tried with that 0 alone. For example,
            // [9, 5, 3, 0] becomes [0].
            if (tech.techType == TechCardType.MultiplyDivide && numbersInvolved.Contains(0))
            {


                numbersInvolved = new List<int>();
                numbersInvolved.Add(0);


            }

            // An ultimate defense is scored on the whole sorted hand. Its recorded number set is
            // the 2 plus the largest remaining number for UltimateDefenseCircle, or the two
            // largest for the other types. For example, [9, 5, 3, 2] records {2, 9} or {2, 9, 5}.
            if (tech.function == CardFunction.ultimateDefense)
            {
                result = tech.calculateDefense(numbersInvolved, attackValue);
                if (result.isValid)
                {


                    result_values.Add(result.value);

                    difference.Add(result.value);
                    validDefenseCards.Add(tech);
                    formulas.Add(result.formula);
                    resultStrings.Add(result.defenseResult);
                    numbersInvolved.Remove(2);
                    List<int> numberSet = new List<int>();
                    numberSet.Add(2);
                    numberSet.Add(numbersInvolved[0]);
                    if (tech.techType != TechCardType.UltimateDefenseCircle)
                        numberSet.Add(numbersInvolved[1]);
                    numberSets.Add(numberSet);
                }
            }

            else
            {

                // Perimeter cards are tried with each number alone, and every valid single-number
                // defense becomes its own candidate. A hand with two 5s yields two candidates with
                // the same value.
                for (int j = 0; j < numbersInvolved.Count; j++)
                {
                    List<int> cardNum = new List<int>();
                    cardNum.Add(numbersInvolved[j]);
                    result = tech.calculateDefense(cardNum, attackValue);
                    if (result.isValid)
                    {


                        result_values.Add(result.value);

                        difference.Add(result.value);
                        validDefenseCards.Add(tech);
                        formulas.Add(result.formula);
                        resultStrings.Add(result.defenseResult);
                        numberSets.Add(cardNum);
                    }
                }
            }

        }
        // If no candidate produced a valid result, the full attack value goes through and the
        // caption names the defending player.
        if (result_values.Count < 1)
        {
            result.value = attackValue;
            result.formula = "No Defense";
            if (player1)
                result.defenseResult = $"Player 1 takes {attackValue} damage!";
            else
                result.defenseResult = $"Player 2 takes {attackValue} damage!";

            return result;
        }



        // By default the lowest remaining damage is chosen, so [5, -3, 8] picks -3. Easy picks any
        // candidate at random. Hard turns each difference into its absolute value and keeps the
        // result whose magnitude is smallest, so [5, -3, 8] again picks -3, while [6, -2, 1] picks
        // 1 instead of -2.
        int closestValue = result_values.Min();
        if (prefs.difficulty == Difficulty.easy)
        {

            int randIndex = UnityEngine.Random.Range(0, result_values.Count);
            closestValue = result_values[randIndex];
        }
        else if (prefs.difficulty == Difficulty.hard)
        {
            for (int i = 0; i < result_values.Count; i++)
            {
                difference[i] = Math.Abs(difference[i]);

                int newClosest = difference.Min();
                int newIndex = difference.IndexOf(newClosest);
                closestValue = result_values[newIndex];

            }
        }

        // If several candidates have the chosen value, the first one listed supplies the card,
        // formula and number set.
        int index = result_values.IndexOf(closestValue);

        TechCard cardUsed = validDefenseCards[index];
        string formulaUsed = formulas[index];
        string reportUsed = resultStrings[index];
        List<int> nums = numberSets[index];

        if (player1)
            cardUsed.enlarge(false);
        else
            cardUsed.enlarge(true);
        gameManager.playSound(GameSound.flip);
        if (cardUsed.function == CardFunction.defense)
            particleEffect("shield");
        else if (cardUsed.function == CardFunction.ultimateDefense)
            particleEffect("ultimateDefense");
        particleEffect("defense");
        if (player1)
            myActiveTech.Add(cardUsed);
        else
            opponentActiveTech.Add(cardUsed);

        if (player1)
        {
            foreach (GameObject card in myNumCards)
            {
                Ncard num = card.GetComponent<Ncard>();
                bool outter = false;
                // Each number card matches at most one chosen value, and a matched value is
                // removed so duplicates are marked once each. The break right after Remove also
                // ends the enumeration of nums before the modified list is read again.
                foreach (int value in nums)
                {
                    if (num.value == value)
                    {
                        num.enlarge(false);
                        myActiveNumbers.Add(card);
                        nums.Remove(value);
                        outter = true;
                        break;
                    }
                }
                if (outter)
                {
                    continue;
                }
            }
        }
        else
        {
            foreach (GameObject card in opponentNumCards)
            {
                Ncard num = card.GetComponent<Ncard>();
                bool outter = false;
                foreach (int value in nums)
                {
                    if (num.value == value)
                    {
                        num.enlarge(true);
                        opponentActiveNumbers.Add(card);
                        nums.Remove(value);
                        outter = true;
                        break;
                    }
                }
                if (outter)
                {
                    continue;
                }
            }
        }

        result.value = closestValue;
        result.formula = formulaUsed;
        result.defenseResult = reportUsed;

        return result;

    }
    /// <summary>
    /// Redeals every card used this turn. Player techs come first, then player numbers, then
    /// opponent numbers whose opponentSelected flag is set (0.25 s apart), then opponent techs (0.5
    /// s apart). Finally all four active lists are cleared and every card array is fetched again by
    /// tag.
    /// </summary>
    IEnumerator replaceActiveCards()
    {
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;
        gameManager.mainEvent.text = string.Empty;
        //use the just used tech to make a new card and card name
        foreach (TechCard tech in myActiveTech)
        {
            tech.deactivate(false,gameManager.tablet);
            gameManager.playSound(GameSound.flip);
            GameObject card = tech.gameObject;
            // Destroy removes a component only at the end of the frame. The wait below makes sure
            // the old TechCard is gone before the new one is added.
            if (tech != null) Destroy(tech);
            yield return new WaitForEndOfFrame();
            checkTechDeck();

            string newTech = techDeck[0];
            // The same one-time skip of a leading UnstoppableProbability as in dealing applies
            // here. When the player's cards are redealt, the skip is used for them as well.
            if (newTech == "UnstoppableProbability")
            {

                techDeck.RemoveAt(0);
                checkTechDeck();
                newTech = techDeck[0];


            }
            var cardType = System.Type.GetType(newTech);
            var techComponent = (TechCard)card.AddComponent(cardType);
            techDeck.RemoveAt(0);

            var name = $"{ techComponent.cardName}";

            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;

        }



        //use the used numbers, make new cards


        foreach (GameObject theCard in myActiveNumbers)
        {

            Ncard oldNumber = theCard.GetComponent<Ncard>();
            oldNumber.deactivate(false
                ,gameManager.tablet);
            gameManager.playSound(GameSound.flip);
            checkNumberDeck();

            int newNumber = numberDeck[0];
            string name = $"{newNumber}_card";
            numberDeck.RemoveAt(0);
            // The same Ncard keeps its object but takes the new value, and its face sprite is set
            // on the card itself.
            oldNumber.value = newNumber;
            theCard.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;


        }
        //use the numbers and make new numbers
        foreach (GameObject theCard in opponentActiveNumbers)
        {

            Ncard oldNumber = theCard.GetComponent<Ncard>();
            // Only opponent number cards flagged opponentSelected are redealt, because
            // player2Attack leaves every opponent number card in this list.
            if (oldNumber.opponentSelected)
            {
                oldNumber.deactivate(true,
                    gameManager.tablet);
                gameManager.playSound(GameSound.flip);
                yield return new WaitForSeconds(.25f);
                checkNumberDeck();
                int newNumber = numberDeck[0];
                string name = $"{newNumber}_card";
                numberDeck.RemoveAt(0);
                oldNumber.value = newNumber;
                var child = oldNumber.gameObject.transform.Find("front").gameObject;
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            }

        }

        //use the used techs to make new ones


        foreach (TechCard tech in opponentActiveTech)
        {

            var card = tech.gameObject;
            tech.deactivate(true,gameManager.tablet);
            yield return new WaitForSeconds(.5f);
            if (tech != null) Destroy(tech);
            yield return new WaitForEndOfFrame();
            checkTechDeck();

            string newTech = techDeck[0];
            if (newTech == "UnstoppableProbability")
            {

                techDeck.RemoveAt(0);
                checkTechDeck();
                newTech = techDeck[0];


            }

            techDeck.RemoveAt(0);
            var cardType = System.Type.GetType(newTech);
            var techComponent = (TechCard)card.AddComponent(cardType);
            var name = $"{ techComponent.cardName}";
            var child = card.gameObject.transform.Find("front").gameObject;
            if (child != null)
            {
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
                
            }

        }

        // Emptying the lists here ends the turn's shared selection. Fetching the tag arrays again
        // restores opponentTechCards after player2Defense may have pointed it at player 1's techs.
        opponentActiveTech.Clear();
        myActiveTech.Clear();
        myActiveNumbers.Clear();
        opponentActiveNumbers.Clear();

        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
        myTechCards = GameObject.FindGameObjectsWithTag("myTech");
        myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
        opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Waits the given seconds twice, clearing the side captions in between, so nextTurn(1) acts
    /// after 2 seconds. It then resumes whatever gameEvent says. Player 1's turns set the button
    /// sprite, re-enable tapping and restore brightness, Player2Attack starts the AI attack, and
    /// Player2Defense only sets a caption.
    /// </summary>
    IEnumerator nextTurn(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;

        yield return new WaitForSeconds(seconds);
        if (gameManager.gameEvent == GameEvent.Player1Attack)
        {
            insertText("player 1r Turn to Attack", "main");
            insertText("select a tech card", "player1");
            actionButton.image.sprite = Resources.Load<Sprite>("attack");
            canTap = true;
            unfadeAll();
        }
        else if (gameManager.gameEvent == GameEvent.Player2Attack)
        {
            gameManager.mainEvent.text = "Player 2 Attack";
            player2Attack();
        }
        else if (gameManager.gameEvent == GameEvent.Player1Defense)
        {
            gameManager.mainEvent.text = "player 1r Turn to Defend";
            actionButton.image.sprite = Resources.Load<Sprite>("defend");
            canTap = true;
            unfadeAll();
        }
        else if (gameManager.gameEvent == GameEvent.Player2Defense)
        {
            gameManager.mainEvent.text = "Player 2 Defense";
        }
    }

    /// <summary>
    /// Player 1's health is tested first, so when both sides are at 0 or below, the player 2
    /// victory message is the one shown.
    /// </summary>
    bool checkHealth()
    {
        if (gameManager.player1Health <= 0)
        {
            endGame("Game Over, player 2 won!");
            return true;
        }
        else if (gameManager.player2Health <= 0)
        {
            endGame("Game Over, player 1 won!");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets newGame and canTap so that the next tap that lands on a collider reloads the first
    /// scene through checkTouch.
    /// </summary>
    void playAgain()
    {

        gameManager.player1Event.text = "tap screen to play again";
        newGame = true;
        canTap = true;



    }

    void endGame(string message)
    {
        
        gameManager.mainEvent.text = $"{message} ";
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;
        playAgain();
    }

    /// <summary>
    /// Decides whether a tech card can be used now, based on gameEvent and the values of the given
    /// number cards. Prompts are written only when forPlayer is true. The AI calls it with
    /// forPlayer false on whole hands, and activateCard with true. Any event other than the four
    /// attack and defense events returns true.
    /// </summary>
    bool validateTechCards(TechCard activeCard, List<GameObject> numberHand, bool forPlayer)
    {

        List<int> numbers = new List<int>();
        foreach (GameObject card in numberHand)
        {
            Ncard num = card.GetComponent<Ncard>();
            numbers.Add(num.value);
        }
        if (gameManager.gameEvent == GameEvent.Player1Defense || gameManager.gameEvent == GameEvent.Player2Defense)
        {
            if (forPlayer) gameManager.mainEvent.text = "player 1 Turn to Defend";
            if (activeCard.function == CardFunction.attack || activeCard.function == CardFunction.unstoppableAttack)
            {

                if (forPlayer) gameManager.player1Event.text = "player 1 cannot use an attack card to defend";
                return false;
            }
            else if (activeCard.techType == TechCardType.UltimateDefenseCircle ||activeCard.techType == TechCardType.UltimateDefenseTriangle||activeCard.techType == TechCardType.UltimateDefenseParallelogram)
            {
                if (numbers.Contains(2))
                    return true;
                else
                {
                    if (forPlayer) gameManager.player1Event.text = "player 1 need a 2 to activate";
                    return false;
                }
            }else if (gameManager.gameEvent == GameEvent.Player2Defense && activeCard.techType ==TechCardType.Division)
            {
                foreach (GameObject card in numberHand)
                {
                    Ncard num = card.GetComponent<Ncard>();
                    // Zero is skipped before the modulo, which would otherwise divide by zero.
                    // With an attack of 12, a hand of 5, 7, 3 passes because 12 % 3 is 0, while 5,
                    // 7 alone fails.
                    if(num.value !=0 && gameManager.player1Attack % num.value == 0)
                    {
                        if (forPlayer) gameManager.player1Event.text = "select 3 number cards, 2 numbers must be the same";
                        return true;
                    }
                }
                if (forPlayer) gameManager.player1Event.text = "The attack is not evenly divisible by this number";
                return false;
                
            }
            else if (activeCard.function == CardFunction.counterAttack)
            {
                if (numbers.Contains(1))
                {
                    if (forPlayer) gameManager.player1Event.text = "select the 1 card";
                    return true;
                }
                else
                {
                    if (forPlayer) gameManager.player1Event.text = "player 1 need a 1 to activate";
                    return false;
                }
            }
            else if (activeCard.minNumberCards == 1)
            {
                gameManager.player1Event.text = $"Select {activeCard.minNumberCards} number card";

            }
        }
        else if (gameManager.gameEvent == GameEvent.Player1Attack || gameManager.gameEvent == GameEvent.Player2Attack)
        {

            if (forPlayer) gameManager.mainEvent.text = "player 1 Turn to Attack";
            if (activeCard.function == CardFunction.defense
                || activeCard.function == CardFunction.ultimateDefense)
            {

                if (forPlayer) gameManager.player1Event.text = "player 1 cannot use a defense card to attack";
                return false;
            }
            else if (activeCard.function == CardFunction.counterAttack)
            {
                if (forPlayer) gameManager.player1Event.text = "player 1 cannot counter-attack now";
                return false;
            }
            // Needs a value that appears exactly three times. A hand of 4, 4, 4, 1 passes, but 4,
            // 4, 4, 4 does not, because that group counts 4.
            if (activeCard.techType == TechCardType.UnstoppableEquilateral)
            {
                var group = numbers.GroupBy(v => v);
                foreach (var GroupValues in group)
                {

                    if (GroupValues.Count() == 3)
                    {
                        if (forPlayer) gameManager.player1Event.text = activeCard.helpText1;
                        return true;
                    }
                }
                if (forPlayer) gameManager.player1Event.text = "player 1 need 3 of the same number to activate";
                return false;
            }
            else if (activeCard.techType == TechCardType.AttackIsosceles)
            {
                var group = numbers.GroupBy(v => v);
                foreach (var GroupValues in group)
                {

                    // The isosceles card needs a value that appears at least twice. A triple still
                    // holds a pair.
                    if (GroupValues.Count() >= 2)
                    {
                        if (forPlayer) gameManager.player1Event.text = "select 3 numbers, 2 must be the same";
                        return true;
                    }
                }
                if (forPlayer) gameManager.player1Event.text = "player 1 need 2 of the same number to activate";
                return false;
            }
            else if (activeCard.techType == TechCardType.AttackExponent)
            {
                if (numbers.Contains(2))
                {
                    if (forPlayer) gameManager.player1Event.text = "select 2 numbers, player 1 must include a 2 card";
                    return true;
                }
                else
                {
                    if (forPlayer) gameManager.player1Event.text = "player 1 need a 2 card to activate";
                    return false;
                }
            }
            else
            {
                // All other attack cards are accepted, and the prompt only states how many numbers
                // to pick based on maxNumberCards.
                if (forPlayer)
                {
                    if (activeCard.techType == TechCardType.UnstoppableComposite ||
                        activeCard.techType == TechCardType.UnstoppablePrime ||
                        activeCard.techType == TechCardType.AttackEven ||
                        activeCard.techType == TechCardType.AttackOdd)
                    {


                        gameManager.player1Event.text = $"Select up to {activeCard.maxNumberCards} number cards";
                    }
                    else if (activeCard.maxNumberCards == 1)
                    {
                        gameManager.player1Event.text = $"Select {activeCard.maxNumberCards} number card";
                    }
                    else
                        gameManager.player1Event.text = $"Select {activeCard.maxNumberCards} number cards";

                }
            }
        }

        return true;
    }
    /// <summary>
    /// Each mask m from 0 to 2^n − 1 selects list[i] wherever bit i is set, so for [3, 5, 7], mask
    /// 5 (binary 101) gives {3, 7} and mask 0 the empty set. The result is lazy, so inner sequences
    /// are computed again each time they are enumerated. Equal values at different positions
    /// produce separate subsets with the same contents.
    /// </summary>
    public IEnumerable<IEnumerable<T>> GetPowerSet<T>(List<T> list)
    {
        return from m in Enumerable.Range(0, 1 << list.Count)
               select
                   from i in Enumerable.Range(0, list.Count)
                   where (m & (1 << i)) != 0
                   select list[i];
    }

    /// <summary>
    /// Converts pixels to inches using Screen.dpi. For example, 1080 × 2340 at 400 dpi gives 2.7 ×
    /// 5.85 inches and a diagonal of about 6.44, so that device is not treated as a tablet. When
    /// Unity cannot determine the dpi it reports 0, the float divisions give infinity, and the
    /// device counts as a tablet.
    /// </summary>
    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);
        return diagonalInches;
    }
}
