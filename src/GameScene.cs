/*
 * Runs one match of a card battle between the local player and a computer opponent, using number
 * cards and tech cards already placed in the scene and found by tag. Taps and clicks go through
 * Update into checkTouch, which builds the player's selection in myActiveTech and myActiveNumbers;
 * the action and pass buttons then resolve that selection through player1Attack, player1Defense or
 * completePass. The opponent's turns run in player2Attack and player2Defense, which search subsets
 * of its number values for the best outcome. gameManager.gameEvent records whose phase it is, and
 * canTap blocks input while a turn plays out. Each outcome is a timed chain of coroutines that
 * changes the health in gameManager, calls checkHealth to stop on a finished game, redraws used
 * cards with replaceActiveCards, and then hands over to nextTurn or player2Attack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The public fields gameManager, actionButton and passButton are not assigned here, so they must
/// be set before Start runs, because Start reads their components right away.
/// </summary>
public class GameScene : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Panel shown by showPanel and hidden by closePanel.
    /// </summary>
    public GameObject quitPanel;

    

    RaycastHit2D hit;
    /// <summary>
    /// Card objects collected by tag. replaceActiveCards collects them again at its end, so these
    /// arrays stay in sync with the scene after cards are swapped.
    /// </summary>
    GameObject[] myNumCards,
                 opponentNumCards,
                 myTechCards,
                 opponentTechCards,
                 opponentTechFaces;
    
    /// <summary>
    /// Static, so the deck is shared by every instance. Draws always take index 0 and remove it,
    /// and checkNumberDeck replaces the whole list with a fresh deck when it runs out.
    /// </summary>
    public static List<int> numberDeck;
    /// <summary>
    /// Each entry is a type name. Type.GetType resolves it, and the resulting component is added to
    /// a card object, so every entry must name a type derived from TechCard.
    /// </summary>
    public static List<string> techDeck;
    /// <summary>
    /// activateCard copies these from the selected tech card. maxNumberCards caps how many number
    /// cards checkTouch lets the player select at once.
    /// </summary>
    int maxNumberCards = 0;
    int minNumberCards = 0;

    int? activationValue;
    /// <summary>
    /// Counts tech cards the player tried to activate and validation rejected. At 3, enforcePass
    /// runs. replaceActiveCards resets it to 0.
    /// </summary>
    int inactiveCards = 0;

    public float speed = 10;
    /// <summary>
    /// Gates card taps and both buttons. It is cleared while a turn resolves and set again by
    /// nextTurn, AIPass(true), the defend prompts and playAgain.
    /// </summary>
    private bool canTap = true;

    public GameManager gameManager;

    public Preferences prefs;

    public GameObject player1Box;
    public GameObject player2Box;
    /// <summary>
    /// When set, action() returns at once, so only the pass button can move the turn on.
    /// replaceActiveCards clears it.
    /// </summary>
    bool mustPass = false;
    /// <summary>
    /// Toggled by pass(). While true, the next tap on one of the player's own tech or number cards
    /// counts as the discard and goes to completePass.
    /// </summary>
    bool isPassing = false;
    /// <summary>
    /// True between startProbabilityTime and endProbablityTime. During that time a tap on an
    /// opponent number is read as the guess, and taps on the player's own numbers are ignored.
    /// </summary>
    bool probabilityTime = false;
    /// <summary>
    /// Set by playAgain after the game ends, so the next permitted tap reloads scene index 1
    /// instead of playing a card.
    /// </summary>
    bool newGame = false;
    /// <summary>
    /// Number card objects in the order the player selected them. deactivateNumber always drops
    /// index 0, the oldest selection.
    /// </summary>
    public List<GameObject> myActiveNumbers = new List<GameObject>();
    public List<GameObject> opponentActiveNumbers = new List<GameObject>();
    public List<TechCard> opponentActiveTech = new List<TechCard>();
    public List<TechCard> myActiveTech = new List<TechCard>();
    /// <summary>
    /// Opponent number values, in opponentNumCards order, used for the sum displays and for
    /// player2Defense.
    /// </summary>
    public List<int> opponentNums = new List<int>();
    /// <summary>
    /// bigCard, shownCard and oldPosition describe the enlarged tech-card preview: whether it is
    /// open, which card it is, and where the card sat before it was moved to the centre.
    /// </summary>
    bool bigCard = false;
    GameObject shownCard;
    Vector3 oldPosition;
    public Button actionButton;
    public Button passButton;
    /// <summary>
    /// In order, these animators belong to the action button, the pass button, the player 1 box and
    /// the player 2 box.
    /// </summary>
    private Animator anim;
    private Animator anim2;
    private Animator anim3;
    private Animator anim4;

    #endregion Variables

    #region MonoBehaviors
    /// <summary>
    /// The animators are taken from the player boxes found by name, and the cards are dealt before
    /// the first turn is decided. When prefs.startFirst is false, input stays locked and the
    /// opponent attacks after 3 seconds. Otherwise the player is prompted to attack.
    /// </summary>
    void Start()
    {
        player1Box = GameObject.Find("player1box");
        player2Box = GameObject.Find("player2box");

        anim = actionButton.GetComponent<Animator>();
        anim2 = passButton.GetComponent<Animator>();
        anim3 = player1Box.GetComponent<Animator>();
        anim4 = player2Box.GetComponent<Animator>();

        dealNumbers();
        dealTechs();

        // prefs must be found here, before startFirst is read below. player2Attack also reads
        // prefs.difficulty later.
        prefs = GameObject.Find("GameStateObject").GetComponent<Preferences>();
        gameManager.prepGameManager();

        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;

        if (!prefs.startFirst)
        {
            canTap = false;
            gameManager.gameEvent = GameEvent.Player2Attack;
            gameManager.mainEvent.text = "Waiting to Defend";

            StartCoroutine(WaitAndDo(3 ,delegate ()
            {
                player2Attack();
            }));
        }
        else
        {
            gameManager.mainEvent.text = "Your Turn To Attack";
            gameManager.player1Event.text = "Select a Tech Card";
        }

        // Screens with a diagonal above 6.5 inches get the tighter tablet layout.
        // gameManager.tablet is read later by reposition, startProbabilityTime and the deactivate
        // calls to choose matching scales and offsets.
        if (DeviceDiagonalSizeInInches() > 6.5f)
        {
            resizeCards();
            gameManager.tablet = true;
        }
    }

    /// <summary>
    /// Lays out four number slots per side at x = 0, 1.9, 3.8 and 5.7, and three tech slots at x =
    /// -1.9, -3.8 and -5.7, with the player at y = -3 and the opponent at y = 3. Every card is
    /// scaled to 0.95. For example, i = 1 gives a number card at x 0 and a tech card at x -1.9.
    /// </summary>
    private void resizeCards()
    {
        for (int i = 1; i < 5; i++)
        {
            GameObject card = GameObject.Find("number" + i);
            int x = i - 1;
            card.transform.position = new Vector3(1.9f * x, -3f, 0f);
            card.transform.localScale = new Vector3(0.95f, 0.95f, 1);

            GameObject card2 = GameObject.Find("opponentNumber" + i);
            card2.transform.position = new Vector3(1.9f * x, 3f, 0f);
            card2.transform.localScale = new Vector3(0.95f, 0.95f, 1);
        }

        for (int i = 1; i < 4; i++)
        {
            GameObject card = GameObject.Find("techCard" + i);
            card.transform.position = new Vector3(-1.9f * i, -3f, 0f);
            card.transform.localScale = new Vector3(0.95f, 0.95f, 1);

            GameObject card2 = GameObject.Find("opponentTech" + i);
            card2.transform.position = new Vector3(-1.9f * i, 3f, 0f);
            card2.transform.localScale = new Vector3(0.95f, 0.95f, 1);
        }


    }


    #endregion MonoBehaviors

    private void flip(GameObject card)
    {
        FlipCard flip = card.GetComponent<FlipCard>();
        flip.turnCard();
    }

    /// <summary>
    /// showCard1, showCard2 and showCard3 are parameterless entry points for the preview.
    /// checkTouch calls them for the tags show1 to show3.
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
    /// Works as a toggle. An open preview is restored first, and if one was open the call ends
    /// there, so the same tap closes it. Otherwise techCardN is enlarged: its position is stored in
    /// oldPosition, its sprite is swapped for the large image named by bcardName, and it is moved
    /// to the centre at scale 3.5 on the BigCard sorting layer.
    /// </summary>
    private void showCard(int value)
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


        shownCard = GameObject.Find(string.Format("techCard{0}", value));
        unfadeObject(shownCard);
        // The position must be stored before the card moves, because reposition restores exactly
        // this value.
        oldPosition = shownCard.transform.position;
        TechCard card = shownCard.GetComponent<TechCard>();
        string name = string.Format("{0}", card.bcardName);
        shownCard.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
        shownCard.GetComponent<SpriteRenderer>().sortingLayerName = "BigCard";
        shownCard.transform.position = new Vector3(0, 0, 10);
        shownCard.transform.localScale = new Vector3(3.5f, 3.5f, 10);


        bigCard = !bigCard;
    }

    /// <summary>
    /// Undoes showCard. It loads the small sprite named by cardName, puts the card back on the
    /// Object sorting layer at oldPosition, and uses scale 0.95 on tablets or 1.2 otherwise.
    /// </summary>
    private void reposition(GameObject card)
    {
        TechCard techcard = card.GetComponent<TechCard>();
        string name = string.Format("{0}", techcard.cardName);
        card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
        card.GetComponent<SpriteRenderer>().sortingLayerName = "Object";
        card.transform.position = oldPosition;

        if(gameManager.tablet)
            card.transform.localScale = new Vector3(0.95f, 0.95f, 0.0f);
        else
            card.transform.localScale = new Vector3(1.2f, 1.2f, 0.0f);
    }

    

    /// <summary>
    /// player1 true means the local player is hit. That plays the player 1 box animation, vibrates
    /// the device and shakes the camera with a strength based on gameManager.player2Attack.
    /// Otherwise only the player 2 box animates. unstoppable adds a second particle burst.
    /// </summary>
    private void showDamage(bool player1, bool unstoppable)
    {
        GameObject camera = GameObject.Find("Main Camera");


        if(unstoppable)
        {
            particleEffect("unstoppable");
        }
        particleEffect("attack");
        gameManager.playSound(GameSound.damage);

        if (player1)
        {
            
            anim3.SetBool("takeDamage", true);
            Handheld.Vibrate();
            camera.GetComponent<CameraShake>().shakecamera(gameManager.player2Attack / 10, .5f);
        }
        else
        {
            
            anim4.SetBool("takeDamage", true);
        }


        // The takeDamage flag is cleared after 3 seconds, so the animator can start the hit
        // animation again the next time the flag turns true.
        StartCoroutine(WaitAndDo(3, delegate ()
        {
            if (player1)
            {
                anim3.SetBool("takeDamage", false);
            }
            else
            {
                anim4.SetBool("takeDamage", false);
            }
        }));
    }

    /// <summary>
    /// The particle object is looked up by name each time, so a missing scene object named like the
    /// argument makes the GetComponent call fail.
    /// </summary>
    private void particleEffect(string named)
    {
        GameObject particleObject = GameObject.Find(named);
        ParticleSystem ps = particleObject.GetComponent<ParticleSystem>();
        var emission = ps.emission;
        emission.enabled = true;
        ps.Play();

    }

    /// <summary>
    /// Delays an action by a number of seconds. It only takes effect when passed to StartCoroutine,
    /// and the action then runs on this MonoBehaviour's coroutine.
    /// </summary>
    private System.Collections.IEnumerator WaitAndDo(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }

    /// <summary>
    /// Gives each player tech slot a fresh TechCard component made from the front deck entry, and
    /// sets its sprite from cardName. Opponent slots get the same treatment, but an
    /// UnstoppableProbability at the front is discarded and the next entry used. Their image goes
    /// on the child named front.
    /// </summary>
    private void dealTechs()
    {
        myTechCards = GameObject.FindGameObjectsWithTag("myTech");
        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
        techDeck = TechDeck.makeDeck();

        foreach (var card in myTechCards)
        {
            checkTechDeck();
            string newTech = techDeck[0];
            Type cardType = Type.GetType(newTech);

            // Only safe on an object with no TechCard yet. replaceActiveCards destroys the old
            // component before it calls AddComponent on a card.
            TechCard techComponent = (TechCard)card.AddComponent(cardType);
            techDeck.RemoveAt(0);

            string name = string.Format("{0}", techComponent.cardName);
            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
        }

        foreach (var card in opponentTechCards)
        {
            string newTech = techDeck[0];
            if (newTech == "UnstoppableProbability")
            {
                techDeck.RemoveAt(0);
                checkTechDeck();
                newTech = techDeck[0];
            }
            techDeck.RemoveAt(0);
            Type cardType = Type.GetType(newTech);

            TechCard techComponent = (TechCard)card.AddComponent(cardType);
            string name = string.Format("{0}", techComponent.cardName);
            // The opponent's face image is on a child named front. The parent object keeps its own
            // renderer.
            GameObject child = card.gameObject.transform.Find("front").gameObject;

            if (child != null)
            {
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            }
        }

    }

    /// <summary>
    /// Draws one value per number slot. The value sets both Ncard.value and the sprite name, so a 7
    /// loads 7_card. Opponent sprites go on child 0, while the player's go on the card itself.
    /// </summary>
    private void dealNumbers()
    {
        myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
        opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");

        numberDeck = NumberDeck.makeDeck();


        foreach (var card in myNumCards)
        {
            checkNumberDeck();
            int value = numberDeck[0];
            string name = string.Format("{0}_card", value);
            numberDeck.RemoveAt(0);
            
            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            card.GetComponent<Ncard>().value = value;
        }

        foreach (var card in opponentNumCards)
        {
            checkNumberDeck();
            int value = numberDeck[0];
            string name = string.Format("{0}_card", value);
            numberDeck.RemoveAt(0);

            Transform child = card.gameObject.transform.GetChild(0);
            child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            card.GetComponent<Ncard>().value = value;
        }
    }

    /// <summary>
    /// A snapshot of the opponent's current values in opponentNumCards order. It does not reflect
    /// later changes.
    /// </summary>
    private List<int> opponentNumbers()
    {
        List<int> tempNumbers = new List<int>();

        foreach (var card in opponentNumCards)
        {
            var ncard = card.GetComponent<Ncard>();
            tempNumbers.Add(ncard.value);
        }

        return tempNumbers;
    }

    /// <summary>
    /// Called before every draw, so numberDeck[0] exists afterwards. It refills only when the deck
    /// is empty, never partway through.
    /// </summary>
    private void checkNumberDeck()
    {
        if (numberDeck.Count == 0)
        {
            numberDeck = NumberDeck.makeDeck();
        }
    }

    private void checkTechDeck()
    {
        if (techDeck.Count == 0)
        {
            techDeck = TechDeck.makeDeck();
        }
    }

    /// <summary>
    /// After this call no player tech card is active. deactivateCard also clears both selection
    /// lists, so any selected numbers are dropped too.
    /// </summary>
    private void deactivateAllTechs()
    {
        foreach (var card in myTechCards)
        {
            TechCard tech = card.GetComponent<TechCard>();


            if (tech.isActive)
            {
                deactivateCard(tech);
            }
        }
    }

    /// <summary>
    /// Deselecting a tech card also deselects all the player's numbers, because a number selection
    /// only makes sense for one tech card. Both selection lists are emptied, whichever card is
    /// passed in.
    /// </summary>
    private void deactivateCard(TechCard card)
    {
        card.deactivate(false, gameManager.tablet);
        gameManager.playSound(GameSound.flip);
        myActiveTech.Clear();
        myActiveNumbers.Clear();
        

        foreach (var number in myNumCards)
        {
            Ncard num = number.GetComponent<Ncard>();
            if (num.isActive)
            {
                num.deactivate(false, gameManager.tablet);
                gameManager.playSound(GameSound.flip);
            }
        }
    }

    /// <summary>
    /// The card is validated against the whole hand, all number objects, because the player has not
    /// picked numbers yet. On success it is enlarged and recorded, its number limits are copied and
    /// the action button grows. On failure it is faded, and the third failure in the same turn
    /// forces a pass.
    /// </summary>
    private void activateCard(TechCard card)
    {
        List<GameObject> numbersInHand = new List<GameObject>();

        foreach (var number in myNumCards)
        {

            numbersInHand.Add(number);
        }

        bool valid = validateTechCards(card, numbersInHand, true);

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
            GameObject card1 = card.gameObject;

            fadeObject(card1);

            if (inactiveCards == 3)
            {
                enforcePass();
            }

            return;
        }
    }

    /// <summary>
    /// Dims an object to alpha 0.75 through its material colour. unfadeObject sets the alpha back
    /// to 1.
    /// </summary>
    private void fadeObject(GameObject obj)
    {
        Renderer obj_renderer = obj.GetComponent<Renderer>();
        Color color = obj_renderer.material.color;
        color.a = 0.75f;
        obj_renderer.material.color = color;
    }

    private void unfadeAll()
    {
        foreach (var card in myTechCards)
        {
            unfadeObject(card);
        }
        

        foreach (var card in myNumCards)
        {
            unfadeObject(card);
        }


    }

    /// <summary>
    /// Locks input and dims every card that is not selected. The chosen tech and number cards stay
    /// fully visible while the turn resolves.
    /// </summary>
    private void fadeAll()
    {
        canTap = false;
        foreach (var obj in myTechCards)
        {
            TechCard tech = obj.GetComponent<TechCard>();
            if (!tech.isActive)
            {
                fadeObject(obj);
            }
        }

        

        foreach (var card in myNumCards)
        {
            Ncard num = card.GetComponent<Ncard>();
            if(!num.isActive)
            {
                fadeObject(card);
            }
        }
    }

    private void unfadeObject(GameObject obj)
    {
        Renderer obj_renderer = obj.GetComponent<Renderer>();
        Color color = obj_renderer.material.color;
        color.a = 1f;
        obj_renderer.material.color = color;
    }

    private void enforcePass()
    {
        mustPass = true;
    }

    /// <summary>
    /// The opponent gives up one of its tech cards at random. Random.Range with int bounds returns
    /// 0, 1 or 2, so at least three opponentTech objects must exist. Adding the card to
    /// opponentActiveTech is what makes replaceActiveCards swap it out. With attack true the
    /// opponent skipped its attack, so control goes back to the player.
    /// </summary>
    private void AIPass(bool attack)
    {
        int randomCard = UnityEngine.Random.Range(0, 3);
        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");

        GameObject card = opponentTechCards[randomCard];

        TechCard tcard = card.GetComponent<TechCard>();

        opponentActiveTech.Add(tcard);

        tcard.enlarge(true);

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

    /// <summary>
    /// Deselects the oldest selected number. checkTouch calls it when the selection is full. For
    /// example, with a maximum of 2 and selection [A, B], a tap on C leaves [B, C].
    /// </summary>
    private void deactivateNumber()
    {
        GameObject obj = myActiveNumbers[0];
        Ncard number = obj.GetComponent<Ncard>();
        number.deactivate(false, gameManager.tablet);
        gameManager.playSound(GameSound.flip);
        myActiveNumbers.RemoveAt(0);
    }

    /// <summary>
    /// Runs after the discard tap has added one card to myActiveTech or myActiveNumbers. The first
    /// replaceActiveCards swaps that card and both buttons shrink. What happens next depends on the
    /// phase: in an attack phase the opponent attacks next, and in a defense phase the player takes
    /// the full pending attack and then gets the next attack.
    /// </summary>
    private void completePass()
    {
        isPassing = false;
        StartCoroutine(replaceActiveCards());

        shrinkButton(false);
        shrinkButton(true);

        if (gameManager.gameEvent == GameEvent.Player1Attack)
        {
            StartCoroutine(CoroutineUtils.Chain(
            
            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                 // Runs 3 seconds after the pass and replaces whatever is still listed as active
                 // at that moment.
                 StartCoroutine(replaceActiveCards());
            }),

            CoroutineUtils.WaitForSeconds(1),

            // New (called once):
            CoroutineUtils.Do(() =>  {
                 insertText("Player 2 Attack", "main");
            }),

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                 player2Attack();
            })
            ));

        }
        else if (gameManager.gameEvent == GameEvent.Player1Defense)
        {
            gameManager.player1Event.text = "you passed";
            // gameManager.player2Attack holds the value stored by player2Attack when the
            // opponent's attack was chosen.
            insertText(string.Format("You took {0} damage!", gameManager.player2Attack), "main");
            gameManager.player1Health -= gameManager.player2Attack;

            showDamage(true, false);
            // When checkHealth reports the game over, the method stops here. The turn does not
            // change and no further coroutines start.
            if (checkHealth())
                return;
            gameManager.gameEvent = GameEvent.Player1Attack;
            

            StartCoroutine(CoroutineUtils.Chain(

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(replaceActiveCards());
            }),

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(nextTurn(1));
            })
            ));
            
        }
    }

    /// <summary>
    /// The fade runs on the text's own FadeScript over 1 second, so the text object must carry that
    /// component.
    /// </summary>
    private void fadeInText(Text text)
    {
        FadeScript fader = text.GetComponent<FadeScript>();
        fader.StartCoroutine(fader.FadeTextToFullAlpha(1f, text));
    }

    private void fadeOutText(Text text)
    {
        FadeScript fader = text.GetComponent<FadeScript>();
        fader.StartCoroutine(fader.FadeTextToZeroAlpha(1f, text));
    }

    /// <summary>
    /// Sets the Activate animator flag to true for the action button or the pass button.
    /// shrinkButton sets the same flag to false.
    /// </summary>
    private void growButton(bool action)
    {
        if (action)
        {
            //action button

            anim.SetBool("Activate", true);
        }
        else
        {
            //pass button
            anim2.SetBool("Activate", true);
        }

    }

    private void shrinkButton(bool action)
    {
        if (action)
        {
            //action button

            anim.SetBool("Activate", false);
        }
        else
        {
            //pass button
            anim2.SetBool("Activate", false);
        }
    }

    #region Button Methods
    /// <summary>
    /// Resolves the player's current selection. When a pass is forced the tap is ignored. In
    /// passing mode the button cancels the pass. Otherwise the number of selected numbers is
    /// checked, and then the attack or the defense runs for the current phase.
    /// </summary>
    public void action()
    {
        if(canTap)
        {
            shrinkButton(true);
            // The action button has already shrunk at this point, which leaves the pass button as
            // the only way forward.
            if (mustPass)
            {
                return;
            }
            // Calling pass() toggles isPassing back to false, so the action button works as a
            // cancel while passing.
            if (isPassing)
            {
                pass();
                return;
            }
            if (myActiveTech.Count > 0)
            {
                TechCard card = myActiveTech[0];
                minNumberCards = card.minNumberCards;

                //if the attack card is multiply or add/subtract, require only 2 cards
                if (card.techType == TechCardType.MultiplyDivide && gameManager.gameEvent == GameEvent.Player1Attack
                    || card.techType == TechCardType.AddSubtract && gameManager.gameEvent == GameEvent.Player1Attack)
                {
                    minNumberCards = 2;
                }

                // For example, an AddSubtract card in an attack with one number selected gives 1 <
                // 2. The card's cardCount hint is shown, and the method returns without fading or
                // locking anything.
                if (myActiveNumbers.Count < minNumberCards)
                {
                    gameManager.player1Event.text = card.cardCount(card, gameManager.gameEvent);
                    return;
                }

                //prepares for attack
                fadeAll();
                gameManager.player1Event.text = string.Empty;

                if (gameManager.gameEvent == GameEvent.Player1Attack)
                {
                    player1Attack();
                }
                else if (gameManager.gameEvent == GameEvent.Player1Defense)
                {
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
    /// Toggles passing mode. Entering it swaps the buttons, prompts for a discard and clears the
    /// current selection. Leaving it restores the action button and the prompt for the current
    /// phase.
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
                    gameManager.mainEvent.text = "Your turn to attack";
                    gameManager.player1Event.text = "select a tech card";
                }
                else if (gameManager.gameEvent == GameEvent.Player1Defense)
                {
                    gameManager.mainEvent.text = "Your turn to defend";
                    gameManager.player1Event.text = "select a tech card";
                }
            }

        }
    }
    #endregion Button Methods

    public void exit()
    {
    }

    /// <summary>
    /// On Android and iOS only a single touch in its Began phase counts, and multi-touch is
    /// ignored. On Windows and macOS players and the macOS editor a left click counts. Only these
    /// platforms are checked, so on any other platform this method reads no input.
    /// </summary>
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.touchCount > 0 && Input.touchCount < 2)
            {
                //View the details of the current touch
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    checkTouch(Input.GetTouch(0).position);
                }
            }
            else if (Input.touchCount > 1)
            {
                //Do nothing if we're multi fingered tapping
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
    /// The order of checks matters. An open preview takes any tap and closes. The show tags open
    /// previews even when canTap is false. Everything after that needs canTap. Within that, a
    /// finished game reloads first, then a probability guess, then the player's own tech and number
    /// cards.
    /// </summary>
    private void checkTouch(Vector3 pos)
    {
        if(bigCard)
        {
            bigCard = !bigCard;
            reposition(shownCard);
            return;
        }
        // Only x and y of the world point are used, which is all Physics2D.OverlapPoint needs.
        Vector3 wp = Camera.main.ScreenToWorldPoint(pos);
        Vector2 touchPos = new Vector2(wp.x, wp.y);
        Collider2D hit = Physics2D.OverlapPoint(touchPos);
        if (hit == null)
        {

            return;
        }
        string tag = hit.transform.tag;
        if (tag == "show1")
        {
            showCard1();
            
        }
        else if (tag == "show2")
        {
            showCard2();
            
        }
        else if (tag == "show3")
        {
            showCard3();
        }
        //can only tap a card if its your turn
        if (hit && canTap)
        {
            if (newGame)
            {
                SceneManager.LoadScene(1);
                return;
            }

            // During probability time, tapping an opponent number is the player's guess and ends
            // the tap.
            if (probabilityTime && tag == "opponentNumber")
            {
                Ncard number = hit.transform.gameObject.GetComponent<Ncard>();
                determineProbability(number);
                return;
            }
            if (tag == "myTech")
            {
                TechCard tCard = hit.transform.gameObject.GetComponent<TechCard>();

                // Tapping an own tech card during probability time restores the opponent layout
                // before the tap is handled as a normal selection.
                if (probabilityTime)
                {
                    endProbablityTime();
                }

                //if passing, discard the selected card (it is then added to the player's list)
                if (isPassing)
                {
                    // Input is locked at once, and the tapped card is added to myActiveTech so
                    // that replaceActiveCards treats it as the discard.
                    canTap = false;
                    myActiveTech.Add(tCard);
                    completePass();
                    return;
                }


                // Tapping the already active card deselects it, which also clears the selected
                // numbers through deactivateCard.
                if (tCard.isActive)
                {
                    deactivateCard(tCard);
                    shrinkButton(true);
                    gameManager.player1Event.text = string.Empty;
                    if (gameManager.gameEvent == GameEvent.Player1Attack)
                    {
                        gameManager.mainEvent.text = "Select an Attack Card";
                    }
                    else
                    {
                        gameManager.mainEvent.text = "Select a Defense";
                    }

                }
                else
                {
                    // Any previous selection is cleared before activation. activateCard can fail,
                    // in which case tCard is left inactive and faded.
                    deactivateAllTechs();
                    activateCard(tCard);
                    if (tCard.isActive)
                    {
                        // These card types always use all four numbers. They are selected
                        // automatically here, and the branch at the number tap below keeps the
                        // player from deselecting them.
                        if (tCard.techType == TechCardType.UnstoppableGreater || tCard.techType == TechCardType.UnstoppableLess)
                        {
                            foreach (var card in myNumCards)
                            {
                                Ncard number = card.GetComponent<Ncard>();
                                number.enlarge(false);
                                myActiveNumbers.Add(card);
                            }
                            insertText("press attack", "player1");
                            return;
                        }
                    }

                    //probability time
                    if (tCard.techType == TechCardType.UnstoppableProbability)
                    {
                        if (gameManager.gameEvent == GameEvent.Player1Attack)
                        {
                            startProbabilityTime();
                            return;
                        }
                    }

                }
            }
            else if (tag == "myNumber")
            {
                Ncard oldCard = hit.transform.gameObject.GetComponent<Ncard>();

                //if discarding, add to the list of discards
                if (isPassing)
                {
                    canTap = false;
                    myActiveNumbers.Add(oldCard.gameObject);
                    completePass();
                    return;
                }

                if (probabilityTime)
                {
                    return;
                }


                // Numbers can only be chosen with exactly one tech card selected. With none
                // selected, number taps do nothing.
                if (myActiveTech.Count == 1)
                { 
                    if (!oldCard.isActive)
                    {
                        // When the selection is full, the oldest choice is dropped so the new one
                        // fits.
                        if (myActiveNumbers.Count == maxNumberCards)
                        {
                            deactivateNumber();
                        }
                        oldCard.enlarge(false);
                        gameManager.playSound(GameSound.flip);
                        myActiveNumbers.Add(hit.transform.gameObject);
                    }
                    else
                    {
                        TechCard card = myActiveTech[0];

                        if(card.techType == TechCardType.UnstoppableGreater || card.techType == TechCardType.UnstoppableLess)
                        {
                            return;
                        }

                        oldCard.deactivate(false, gameManager.tablet);
                        gameManager.playSound(GameSound.flip);
                        myActiveNumbers.Remove(hit.transform.gameObject); 
                    }
                }
            }
        }
    }

    #region ProbablityTime

    /// <summary>
    /// Slides the opponent's numbers left, by 2.75 on tablets or 3.75 otherwise, hides its tech
    /// cards, and shows the odds of tapping a highest card. For example, values 3, 7, 7, 1 give max
    /// 7 and count 2, shown as "probability 2 in 4". The 4 in the message is fixed text.
    /// </summary>
    private void startProbabilityTime()
    {
        probabilityTime = true;

        foreach (var card in opponentNumCards)
        {
            if(gameManager.tablet)
                card.transform.position = card.transform.position + new Vector3(-2.75f, 0f, 0);
            else
                card.transform.position = card.transform.position + new Vector3(-3.75f, 0f, 0);
        }

        foreach (var card in opponentTechCards)
        {
            card.SetActive(false);
        }

        insertText("Probability Time", "main");
        gameManager.player2Event.text = "try to tap the highest number card";


        List<int> tempList = new List<int>();

        foreach (var card in opponentNumCards)
        {
            Ncard number = card.GetComponent<Ncard>();
            tempList.Add(number.value);
        }

        // Max needs at least one opponent number card, which the four dealt slots provide.
        int max = tempList.Max();
        int count = 0;
        foreach (var number in tempList)
        {
            if (number == max)
            {
                count++;
            }
        }

        insertText(string.Format("probability {0} in 4", count), "player1");

    }

    /// <summary>
    /// Reverses startProbabilityTime by applying the same offsets with the sign flipped. Calls must
    /// pair up one to one, or the opponent's cards drift across the board. The numbers are also
    /// unfaded, because a wrong guess fades the tapped card.
    /// </summary>
    private void endProbablityTime()
    {
        probabilityTime = false;

        foreach (var card in opponentNumCards)
        {
            if (gameManager.tablet)
                card.transform.position = card.transform.position + new Vector3(2.75f, 0f, 0);
            else
                card.transform.position = card.transform.position + new Vector3(3.75f, 0f, 0);
        }

        foreach (var card in opponentTechCards)
        {
            card.SetActive(true);
        }

        gameManager.player2Event.text = string.Empty;

        foreach (var card in opponentNumCards)
        {
            unfadeObject(card);
        }
    }

    /// <summary>
    /// The tapped card is the guess. A card holding the highest value wins, otherwise the attack
    /// backfires. Either way, after the result the chain ends probability time, replaces the used
    /// cards and starts the opponent's attack.
    /// </summary>
    private void determineProbability(Ncard card)
    {
        canTap = false;
        opponentActiveNumbers.Add(card.gameObject);

        card.enlarge(true);

        List<int> tempList = new List<int>();

        foreach (var c in opponentNumCards)
        {
            Ncard number = c.GetComponent<Ncard>();
            tempList.Add(number.value);
        }

        int max = tempList.Max();
        int count = 0;
        foreach (var number in tempList)
        {
            if (number == max)
            {
                count++;
            }
        }

        //win
        if (card.value == max)
        {
            
            // 4 / count is integer division. For example, with max 7: count 1 gives 28 damage,
            // count 2 gives 14, and count 3 gives 4 / 3 = 1 and so 7 damage.
            int damage = max * (4 / count);
            gameManager.player2Health -= damage;
            gameManager.playSound(GameSound.unstoppableAttack);
            showDamage(false, true);
            insertText(string.Format("Player 2 takes {0} damage!", damage), "main");
            insertText("You guessed correctly!", "player1");
            removeText("player2");
            StartCoroutine(WaitAndDo(3, delegate ()
            {
                // checkHealth runs after the 3-second delay. A finished game stops before the turn
                // passes to the opponent.
                if (checkHealth())
                {
                    return;
                }
                gameManager.gameEvent = GameEvent.Player2Attack;

                StartCoroutine(CoroutineUtils.Chain(

                CoroutineUtils.WaitForSeconds(3),

                CoroutineUtils.Do(() => {
                    endProbablityTime();
                }),

                CoroutineUtils.WaitForSeconds(1),

                CoroutineUtils.Do(() => {
                    StartCoroutine(replaceActiveCards());
                }),

                CoroutineUtils.WaitForSeconds(1),

                // New (called once):
                CoroutineUtils.Do(() => {
                    insertText("Player 2 Attack", "main");
                }),

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    player2Attack();
                })
                ));
            }));
        }
        //lose
        else
        {
            // The wrong guess is dimmed, and the first card holding the highest value is revealed.
            // The break makes sure only one of several equal highest cards is shown.
            fadeObject(card.gameObject);

            foreach (var c in opponentNumCards)
            {
                Ncard number = c.GetComponent<Ncard>();

                if (number.value == max)
                {
                    number.enlarge(true);
                    opponentActiveNumbers.Add(c);
                    break;
                }
            }

            insertText("Attack Backfired!", "main");
            insertText("You guessed incorrectly!", "player1");
            removeText("player2");
            StartCoroutine(WaitAndDo(3, delegate ()
            {
                // On a wrong guess the player takes the highest value as damage, for example 7 for
                // the hand 3, 7, 7, 1.
                gameManager.player1Health -= max;
               
                showDamage(true, false);
                insertText(string.Format("You take {0} damage!", max), "main");
                if (checkHealth())
                {
                    return;
                }
                gameManager.gameEvent = GameEvent.Player2Attack;

                StartCoroutine(CoroutineUtils.Chain(

                CoroutineUtils.WaitForSeconds(3),

                CoroutineUtils.Do(() => {
                    endProbablityTime();
                }),

                CoroutineUtils.WaitForSeconds(1),

                CoroutineUtils.Do(() => {
                    StartCoroutine(replaceActiveCards());
                }),

                CoroutineUtils.WaitForSeconds(1),

                // New (called once):
                CoroutineUtils.Do(() => {
                    insertText("Player 2 Attack", "main");
                }),

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    player2Attack();
                })
                ));

            }));
        }

    }
    #endregion probablity time

    #region UnstoppaleGreaterLess
    /// <summary>
    /// Settles an unstoppable greater or less card. In every branch the damage equals the larger of
    /// the two sums, and the card type decides which side takes it. player tells whether the local
    /// player played the card. mySum is always the local player's sum. For example, a player
    /// Greater card with 20 against 14 costs player 2 20 points, and with 12 against 14 costs the
    /// player 14. Equal sums deal no damage.
    /// </summary>
    private void greaterLessThan(TechCard tcard, int mySum, int opponentSum, bool player)
    {
        //player1
        if (player == true)
        {
            if (tcard.techType == TechCardType.UnstoppableGreater)
            {
                if (mySum > opponentSum)
                {
                    gameManager.player2Health -= mySum;
                    gameManager.mainEvent.text = string.Format("Player 2 takes {0} damage!", mySum);
                    showDamage(false, true);
                    gameManager.playSound(GameSound.unstoppableAttack);
                }
                else if (mySum < opponentSum)
                {
                    gameManager.player1Health -= opponentSum;
                    gameManager.mainEvent.text = string.Format("Attack Backfired! You take {0} damage!", opponentSum);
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
                    gameManager.mainEvent.text = string.Format("Player 2 takes {0} damage!", opponentSum);
                    gameManager.playSound(GameSound.unstoppableAttack);
                    showDamage(false, true);
                }
                else if (mySum > opponentSum)
                {
                    gameManager.player1Health -= mySum;
                    gameManager.mainEvent.text = string.Format("Attack Backfired! You take {0} damage!", mySum);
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
                    gameManager.mainEvent.text = string.Format("You takes {0} damage!", opponentSum);
                    showDamage(true, true);
                }
                else if (mySum > opponentSum)
                {
                    gameManager.player2Health -= mySum;
                    gameManager.mainEvent.text = string.Format("Attack Backfired! Opponent takes {0} damage!", mySum);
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
                    gameManager.mainEvent.text = string.Format("You takes {0} damage!", mySum);
                    showDamage(true, true);
                }
                else if (mySum < opponentSum)
                {
                    gameManager.player2Health -= opponentSum;
                    gameManager.mainEvent.text = string.Format("Attack Backfired! Opponent takes {0} damage!", opponentSum);
                    showDamage(false, true);
                }
                else
                {
                    gameManager.mainEvent.text = "Both sums are equal. No Damage.";
                }
            }
        }

        // A finished game stops here. Otherwise the next phase goes to the side that did not play
        // the card.
        if (checkHealth())
        {
            return;
        }

        if (player == true)
        {
            gameManager.gameEvent = GameEvent.Player2Attack;

            StartCoroutine(CoroutineUtils.Chain(

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(replaceActiveCards());
            }),


            CoroutineUtils.WaitForSeconds(1),

            // New (called once):
            CoroutineUtils.Do(() => {
                insertText("Player 2 Attack", "main");
            }),

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                player2Attack();
            })
            ));

        }
        else
        {
            gameManager.gameEvent = GameEvent.Player1Attack;

            StartCoroutine(CoroutineUtils.Chain(

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(replaceActiveCards());
            }),

            CoroutineUtils.WaitForSeconds(3),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(nextTurn(1));
            })
            ));

        }
    }
    #endregion greater less than

    #region Attack/Defense
    /// <summary>
    /// Reads the selected numbers in the order they were selected and asks the active tech card for
    /// the attack. A valid attack shows its formula and is resolved after 5 seconds, either by
    /// comparing sums or by letting the opponent defend. An invalid attack backfires onto the
    /// player after 3 seconds.
    /// </summary>
    private void player1Attack()
    {
        List<int> myNums = new List<int>();

        foreach (var card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            myNums.Add(num.value);
        }

        TechCard tcard = myActiveTech[0];

        TechCardOutComes attack = tcard.calculateAttack(myNums);

        if (attack.isValid)
        {
            insertText(string.Format("{0}", attack.formula), "main");

            StartCoroutine(WaitAndDo(5, delegate ()
            {
                gameManager.player1Event.text = string.Format("{0}", attack.formula);

                //special case for unstoppable greater and unstopppable less
                if (tcard.techType == TechCardType.UnstoppableGreater || tcard.techType == TechCardType.UnstoppableLess)
                {
                    // Every opponent number is revealed and listed, so replaceActiveCards later
                    // redraws the ones it marks as opponent selected.
                    opponentActiveNumbers.Clear();
                    opponentNums.Clear();
                    foreach (var card in opponentNumCards)
                    {
                        Ncard number = card.GetComponent<Ncard>();
                        number.enlarge(true);
                        opponentActiveNumbers.Add(card);
                        opponentNums.Add(number.value);
                        
                    }

                    // Take(4) limits the sums to the first four values.
                    int sum1 = myNums.Take(4).Sum();
                    // The format strings below read indices 0 to 3 of both lists. That relies on
                    // checkTouch having selected all four player numbers for these card types.
                    int sum2 = opponentNums.Take(4).Sum();


                    gameManager.player1Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", myNums[0], myNums[1], myNums[2], myNums[3], sum1);
                    gameManager.player2Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", opponentNums[0], opponentNums[1], opponentNums[2], opponentNums[3], sum2);
                    gameManager.gameEvent = GameEvent.Player2Attack;
                    greaterLessThan(tcard, sum1, sum2, true);
                }
                else
                {
                    if(tcard.function == CardFunction.unstoppableAttack)
                        insertText("Unstoppable Attack!", "main");
                    else
                        insertText("Player 2 Defense","main");

                    removeText("player2");

                    // unstoppable is passed through to player2Defense, which then considers only
                    // ultimate defense cards.
                    StartCoroutine(WaitAndDo(5, delegate ()
                    {
                        if(tcard.function == CardFunction.unstoppableAttack)
                            performDefenseCalculations(attack.value, true);
                        else
                            performDefenseCalculations(attack.value, false);
                        
                    }));
                }

            }));

        }
        else
        {
            StartCoroutine(WaitAndDo(3, delegate ()
            {
                // The backfire damage is the attack's own value, charged to the player.
                gameManager.player1Health -= attack.value;
                insertText(string.Format("Attack Backfired! You take {0} damage!", attack.value), "main");
                showDamage(true, false);
                
                gameManager.player2Event.text = string.Empty;
                gameManager.player1Event.text = string.Format("{0}", attack.formula);
                if (checkHealth())
                {
                    return;
                }
                gameManager.gameEvent = GameEvent.Player2Attack;

                StartCoroutine(CoroutineUtils.Chain(

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    StartCoroutine(replaceActiveCards());
                }),

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    insertText("Player 2 Attack", "main");
                }),

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    player2Attack();
                })
                ));
                
            }));

        }
    }

    /// <summary>
    /// Lets the opponent choose its defense and shows that defense's formula. After 3 seconds any
    /// remaining positive damage hits player 2. A defense that brings the damage to 0 or below
    /// deals none. In both cases the opponent attacks next. When passing is set, meaning the
    /// opponent had no defense card, it also discards a random tech card.
    /// </summary>
    private void performDefenseCalculations(int attackValue, bool unstoppable)
    {
        TechCardOutComes defense = player2Defense(attackValue, unstoppable);

        insertText(string.Format("{0}", defense.formula), "main");

    

        StartCoroutine(WaitAndDo(3, delegate ()
        {
            if (defense.value > 0)
            {
                gameManager.player2Health -= defense.value;

                if (unstoppable)
                    gameManager.playSound(GameSound.unstoppableAttack);
                else
                    gameManager.playSound(GameSound.attack);

                showDamage(false, unstoppable);
                insertText(string.Format("{0}", defense.defenseResult), "player2");
                insertText(string.Format("Player 2 takes {0} damage!", defense.value), "main");

                StartCoroutine(WaitAndDo(3, delegate ()
                {
                    // The stored player attack is reset only in the branch where damage landed.
                    gameManager.player1Attack = 0;
                    if (checkHealth())
                    {
                        return;
                    }
                    gameManager.gameEvent = GameEvent.Player2Attack;

                    if(defense.passing)
                    {
                        AIPass(false);
                    }

                    StartCoroutine(CoroutineUtils.Chain(

                    CoroutineUtils.WaitForSeconds(3),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        StartCoroutine(replaceActiveCards());
                    }),

                    CoroutineUtils.WaitForSeconds(1),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        insertText("Player 2 Attack", "main");
                    }),

                    CoroutineUtils.WaitForSeconds(3),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        player2Attack();
                    })
                    ));
                }));
            }
            else
            {

                StartCoroutine(CoroutineUtils.Chain(

                    CoroutineUtils.WaitForSeconds(3),

                    CoroutineUtils.Do(() => {
                        insertText(string.Format("{0}", defense.defenseResult), "player2");
                  }),
        
                    CoroutineUtils.WaitForSeconds(1),

                    CoroutineUtils.Do(() => {
                        insertText("Player 2 takes 0 damage!", "main");
                    }),

                    CoroutineUtils.Do(() => {
                        particleEffect("defense");
                    }),

                    CoroutineUtils.WaitForSeconds(3),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        StartCoroutine(replaceActiveCards());
                    }),

                    CoroutineUtils.WaitForSeconds(1),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        insertText("Player 2 Attack", "main");
                    }),

                    CoroutineUtils.WaitForSeconds(3),

                    // New (called once):
                    CoroutineUtils.Do(() => {
                        player2Attack();
                    })
                    ));

            }
        }));
    }

    /// <summary>
    /// Sets one of the three event texts and fades it in. The places are "player1", "player2" and
    /// "main"; any other string does nothing.
    /// </summary>
    private void insertText(string text, string place)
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
                gameManager.mainEvent.text = text;
                fadeInText(gameManager.mainEvent);
                break;
        }
    }

    /// <summary>
    /// Empties one of the three event texts and fades it out, using the same place strings as
    /// insertText.
    /// </summary>
    private void removeText(string place)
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
        }
    }

    /// <summary>
    /// Runs the opponent's attack. All four of its numbers are marked active, and every tech card
    /// that validates against them is tried on each subset of the numbers. For each card the chosen
    /// damage is kept, and the strongest card overall is played. With no valid card the opponent
    /// passes and the player attacks next.
    /// </summary>
    private void player2Attack()
    {
        unfadeAll();
        gameManager.mainEvent.text = "Player 2 Attack";

        opponentActiveNumbers.Clear();
        opponentActiveTech.Clear();

        List<int> nums = new List<int>();

        foreach (var card in opponentNumCards)
        {
            Ncard number = card.GetComponent<Ncard>();
            
            nums.Add(number.value);
            opponentActiveNumbers.Add(card);
        }

        bool valid = false;
        List<GameObject> validTechCards = new List<GameObject>();
        foreach (var card in opponentTechCards)
        {
            TechCard tech = card.GetComponent<TechCard>();

            // With forPlayer false, validateTechCards writes no player prompts about this card,
            // but it still sets mainEvent to the card's public name when it accepts it.
            valid = validateTechCards(tech, opponentActiveNumbers, false);

            if (valid)
            {
                validTechCards.Add(card);
            }
        }

        if (validTechCards.Count == 0)
        {
            gameManager.gameEvent = GameEvent.Player1Attack;
            // The pass sequence hands input back early through AIPass(true), then the discarded
            // card is replaced and nextTurn(1) starts the player's attack phase, which was set
            // just above.
            StartCoroutine(CoroutineUtils.Chain(


            CoroutineUtils.WaitForSeconds(1),

            // New (called once):
            CoroutineUtils.Do(() => {
                insertText("passing", "player2");
            }),

            CoroutineUtils.WaitForSeconds(1),

            // New (called once):
            CoroutineUtils.Do(() => {
                insertText("Player 2 has no viable attack", "main");
            }),

            CoroutineUtils.WaitForSeconds(2),

            // New (called once):
            CoroutineUtils.Do(() => {
                AIPass(true);
            }),

            CoroutineUtils.WaitForSeconds(2),

            // New (called once):
            CoroutineUtils.Do(() => {
                insertText("Player 2 discards a tech card", "main");
            }),

            CoroutineUtils.WaitForSeconds(2),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(replaceActiveCards());
            }),

            CoroutineUtils.WaitForSeconds(1),

            // New (called once):
            CoroutineUtils.Do(() => {
                StartCoroutine(nextTurn(1));
            })
            ));

            return;
        }

        // With four numbers this gives 16 subsets, including the empty one. Only subsets whose
        // size lies between the card's minimum and maximum are tried.
        IEnumerable<IEnumerable<int>> sets = GetPowerSet(nums);
        List<IEnumerable<int>> listSets = sets.ToList();

        List<int> numberValues = new List<int>();

        List<AIAttack> attacks = new List<AIAttack>();

        foreach (var tcard in validTechCards)
        {
            numberValues.Clear();
            TechCard techCard = tcard.GetComponent<TechCard>();

            //get possible calculations
            List<List<int>> possibleCalculations = new List<List<int>>();
            List<string> forms = new List<string>();
            int maxLength = techCard.maxNumberCards;
            int minLength = techCard.minNumberCards;

            // Same rule as action(): in an attack, these two card types need only 2 numbers.
            if (techCard.techType == TechCardType.MultiplyDivide || techCard.techType == TechCardType.AddSubtract)
            {
                minLength = 2;
            }

            List<IEnumerable<int>> validNumSets = new List<IEnumerable<int>>();

            foreach (var set in listSets)
            {
                if (set.Count() >= minLength && set.Count() <= maxLength)
                {
                    validNumSets.Add(set);
                }
            }

            // numberValues, possibleCalculations and forms are parallel lists. An invalid outcome
            // still adds 0, an empty list and an empty formula, so that an index found in
            // numberValues matches the other two.
            foreach (var set in validNumSets)
            {
                List<int> list = set.ToList();
                TechCardOutComes outcome = techCard.calculateAttack(list);
                if (outcome.isValid)
                {
                    numberValues.Add(outcome.value);
                    possibleCalculations.Add(list);
                    forms.Add(outcome.formula);

                }
                else
                {
                    numberValues.Add(0);
                    possibleCalculations.Add(new List<int>(0));
                    forms.Add(string.Empty);
                }

            }


            //actual AI code starts here, this is just setting up for it.
            int value = numberValues.Max();

            // Easy picks any candidate at random, including possible 0 placeholders. Hard and any
            // other difficulty keep the maximum.
            if (prefs.difficulty == Difficulty.easy)
            {
                int randomNum = UnityEngine.Random.Range(0, numberValues.Count);
                value = numberValues[randomNum];
            }
            else if (prefs.difficulty == Difficulty.hard)
            {
                value = numberValues.Max(); 
            } 


            // IndexOf returns the first match, so equal values resolve to the earliest subset in
            // power-set order.
            int index = numberValues.IndexOf(value);

            if (index != -1)
            {
                AIAttack attack = new AIAttack();
                attack.card = techCard;
                attack.value = value;
                attack.formula = forms[index];
                attack.numSet = possibleCalculations[index];

                attacks.Add(attack);
            }
        }

        //get highest attack
        AIAttack selectedAttack = attacks[0];
        // The comparison is strictly greater, so of two cards with equal damage the earlier one in
        // validTechCards is kept.
        int max = selectedAttack.value;

        foreach (var atk in attacks)
        {
            if (atk.value > max)
            {
                max = atk.value;
                selectedAttack = atk;
            }
        }

        // attackValues is the same list object stored in the struct. Removing each matched value
        // makes repeated values mark separate cards. For example, numSet [5, 5] against hand 5, 2,
        // 5, 9 enlarges both 5s.
        List<int> attackValues = selectedAttack.numSet;

        //enlarge cards
        foreach (var card in opponentNumCards)
        {
            Ncard number = card.GetComponent<Ncard>();

            if (attackValues.Contains(number.value))
            {
                number.enlarge(true);
                attackValues.Remove(number.value);
            }
        }

        selectedAttack.card.enlarge(true);
        gameManager.playSound(GameSound.flip);
        opponentActiveTech.Add(selectedAttack.card);

        insertText(string.Format("{0}", selectedAttack.formula), "main");
        gameManager.gameEvent = GameEvent.Player1Defense;
        // The chosen damage is stored for completePass, player1Defense, the ultimate defense check
        // and the camera shake strength.
        gameManager.player2Attack = selectedAttack.value;

        //force yourself to defend

        StartCoroutine(WaitAndDo(3, delegate ()
        {
            // An unstoppable greater or less attack settles at once by comparing sums. Any other
            // unstoppable attack can only be answered by an ultimate defense the player can
            // actually play. Without one, the player takes full damage and attacks next.
            if(selectedAttack.card.function == CardFunction.unstoppableAttack)
            {
                bool ultimatePlayable = false;
                if (selectedAttack.card.techType == TechCardType.UnstoppableGreater || selectedAttack.card.techType == TechCardType.UnstoppableLess)
                {
                    List<int> myNums = new List<int>();


                    foreach (var card in myNumCards)
                    {
                        Ncard number = card.GetComponent<Ncard>();
                        myNums.Add(number.value);
                        number.enlarge(false);
                        myActiveNumbers.Add(card);
                    }

                    // These sums cover every value, without the Take(4) limit used in
                    // player1Attack.
                    int sum1 = myNums.Sum();
                    opponentNums = opponentNumbers();
                    int sum2 = opponentNums.Sum();


                    gameManager.player1Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", myNums[0], myNums[1], myNums[2], myNums[3], sum1);
                    gameManager.player2Event.text = string.Format("{0} + {1} + {2} + {3} = {4}", opponentNums[0], opponentNums[1], opponentNums[2], opponentNums[3], sum2);
                    gameManager.gameEvent = GameEvent.Player1Attack;
                    greaterLessThan(selectedAttack.card, sum1, sum2, false);
                }
                else
                {
                    //check number limits and check for ult defense
                    
                    foreach (var card in myTechCards)
                    {
                        TechCard tCard = card.GetComponent<TechCard>();

                        if(tCard.function == CardFunction.ultimateDefense)
                        {
                            List<GameObject> numbersInHand = new List<GameObject>();

                            foreach (var number in myNumCards)
                            {

                                numbersInHand.Add(number);
                            }

                            // ultimatePlayable becomes true when some ultimate defense can be played.
                            // Later cards in the loop can overwrite it.
                            ultimatePlayable = validateTechCards(tCard, numbersInHand, true);
                            if(ultimatePlayable)
                            {
                                // Each playable ultimate defense schedules its own prompt after 3
                                // seconds. The prompt unlocks input in the defense phase.
                                StartCoroutine(WaitAndDo(3, delegate ()
                                {
                                    gameManager.gameEvent = GameEvent.Player1Defense;
                                    insertText(string.Format("{0}", selectedAttack.formula), "player2");
                                    insertText("You can play an ultimate defense", "main");
                                    actionButton.image.sprite = Resources.Load<Sprite>("defend");
                                    gameManager.player1Event.text = "Select a Tech Card";
                                    canTap = true;
                                    unfadeAll();
                                }));
                            }
                        }
                    }

                    // With no playable ultimate defense, the damage lands right away. The next
                    // attack turn is set up here directly instead of through nextTurn.
                    if(!ultimatePlayable)
                    {
                        gameManager.player1Event.text = "Unstoppable Attack";
                        gameManager.mainEvent.text = string.Format("You took {0} damage!", selectedAttack.value);
                        gameManager.player1Health -= selectedAttack.value;
                        showDamage(true, true);
                        if (checkHealth())
                            return;
                        gameManager.gameEvent = GameEvent.Player1Attack;
                        StartCoroutine(WaitAndDo(3, delegate ()
                        {
                            StartCoroutine(replaceActiveCards());
                            canTap = true;
                            unfadeAll();
                            gameManager.mainEvent.text = "Player 1 attack";
                        }));
                    }

                } 

            }
            else
            {
                // An ordinary attack: after 3 more seconds the player is prompted to defend, and
                // the defend sprite is put on the action button.
                gameManager.gameEvent = GameEvent.Player1Defense;
                StartCoroutine(WaitAndDo(3, delegate ()
                {
                    insertText(string.Format("{0}", selectedAttack.formula), "player2");
                    insertText("Your Turn to Defend", "main");
               
                    actionButton.image.sprite = Resources.Load<Sprite>("defend");
             
                    gameManager.player1Event.text = "Select a Tech Card";
                    canTap = true;
                    unfadeAll();
                }));
            }

        }));
    }


    /// <summary>
    /// Settles the player's defense against gameManager.player2Attack. A counter attack card first
    /// lets the full attack land and, after 6 seconds, deals counter.value back to player 2. Any
    /// other card's calculateDefense returns the damage that still gets through. After either path
    /// the player attacks next.
    /// </summary>
    private void player1Defense()
    {
        TechCard defensiveCard = myActiveTech[0];
        bool counterAttack = false;

        if (defensiveCard.function == CardFunction.counterAttack)
        {
            counterAttack = true;
        }

        List<int> myNums = new List<int>();

        foreach (var card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            myNums.Add(num.value);
        }

        if(counterAttack)
        {
            TechCardOutComes counter = defensiveCard.calculateCounter(myNums, gameManager.player2Attack);

            gameManager.player1Event.text = "Counter Attack Golden Ratio!";

            gameManager.mainEvent.text = string.Format("You took {0} damage!", gameManager.player2Attack);

            gameManager.player1Health -= gameManager.player2Attack;


            showDamage(true, false);

            // The game can end from the incoming attack before the counter is applied.
            if (checkHealth())
                return;

            StartCoroutine(WaitAndDo(6, delegate ()
            {
                gameManager.player2Health -= counter.value;

                gameManager.mainEvent.text = string.Format("{0} x 1.6 = {1} counter attack damage!", gameManager.player2Attack, counter.value);
 
                showDamage(false, false);
                if (checkHealth()) return;
                gameManager.gameEvent = GameEvent.Player1Attack;
                StartCoroutine(CoroutineUtils.Chain(

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    StartCoroutine(replaceActiveCards());
                }),

                CoroutineUtils.WaitForSeconds(3),

                // New (called once):
                CoroutineUtils.Do(() => {
                    StartCoroutine(nextTurn(1));
                })
                ));
            }));

        }
        else   //if NOT a counter Attack
        {
            // calculateDefense receives the selected values and the attack, and returns the damage
            // still to take. Only a value above 0 is applied.
            TechCardOutComes defenseResult = defensiveCard.calculateDefense(myNums, gameManager.player2Attack);

            gameManager.mainEvent.text = string.Format("{0}", defenseResult.formula);

            if (defensiveCard.function == CardFunction.defense)
            {
                particleEffect("shield");
            }
            else if (defensiveCard.function == CardFunction.ultimateDefense)
            {
                particleEffect("ultimateDefense");
            }
            particleEffect("defense");
            gameManager.playSound(GameSound.defense);
 
            StartCoroutine(WaitAndDo(3, delegate ()
            {
                gameManager.player1Event.text = string.Format("{0}", defenseResult.defenseResult);

                if (defenseResult.value > 0)
                {
                    insertText(string.Format("You took {0} damage!", defenseResult.value), "main");
                    gameManager.player1Health -= defenseResult.value;
                    showDamage(true, false);

                }
                else
                {
                    insertText(string.Format("0 damage!", defenseResult.value), "main");
                }
                if (checkHealth())
                {
                    return;
                }

                // replaceActiveCards and nextTurn(1) start together. nextTurn waits a total of 2
                // seconds before it prompts the player.
                StartCoroutine(WaitAndDo(6, delegate ()
                {
                    gameManager.gameEvent = GameEvent.Player1Attack;

                    StartCoroutine(replaceActiveCards());

                    StartCoroutine(nextTurn(1));
                }));
            }));
        }

    }

    /// <summary>
    /// Picks the opponent's defense. Ultimate defense cards count only if the opponent holds a 2.
    /// Against an unstoppable attack only one of them is kept; otherwise defense and both cards are
    /// added too. Each card is tried on candidate numbers, and the result with the lowest remaining
    /// damage is chosen, or another result depending on difficulty. The matching cards are
    /// revealed.
    /// </summary>
    private TechCardOutComes player2Defense(int attackValue, bool unstoppable)
    {
        List<TechCard> validTechCards = new List<TechCard>();
        List<int> defenseValues = new List<int>();
        TechCardOutComes outcome = new TechCardOutComes();


        opponentNums = opponentNumbers();

        foreach (var card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            defenseValues.Add(num.value);
        }

        bool validCards = false;

        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");

        foreach (var card in opponentTechCards)
        {
            TechCard tCard = card.GetComponent<TechCard>();

            if (tCard.function == CardFunction.ultimateDefense && opponentNums.Contains(2))
            {
                validCards = true;

                //when defending against an unstoppable attack, only the ultimate defense is used
                if(unstoppable)
                {
                    validTechCards.Clear();
                    validTechCards.Add(tCard);
                    break;
                }
                validTechCards.Add(tCard);
            }

            //can't use cards with no defense
            if (!unstoppable)
            {
                if (tCard.function == CardFunction.defense || tCard.function == CardFunction.both)
                {
                    validCards = true;
                    validTechCards.Add(tCard);
                }
            }
        }

        // With no usable card the full attack gets through, and passing makes
        // performDefenseCalculations have the opponent discard a random tech card.
        if (!validCards)
        {
            outcome.value = attackValue;
            outcome.formula = "No Defense";
            outcome.defenseResult = string.Format("{0} damage!", attackValue);
            outcome.passing = true;
            return outcome;
        }

        // Sorting from high to low means an ultimate defense uses the largest values after its 2.
        // For example, 9, 2, 5, 2 becomes 9, 5, 2, 2, Remove(2) leaves 9, 5, 2, and the numbers
        // used become {2, 9, 5}, or {2, 9} for the circle.
        List<int> tempList = opponentNums.OrderByDescending(i => i).ToList();


        List<int> defenseResults = new List<int>();

        List<int> opponentDefenseValue = new List<int>();

        List<TechCard> validDefenseCards = new List<TechCard>();
        List<string> validFormula = new List<string>();
        List<string> validDefenseResult = new List<string>();
        List<List<int>> validNumbers = new List<List<int>>();

        foreach (var tech in validTechCards)
        {
            // A copy of tempList, so numbers.Remove(2) further down leaves the 2 for every later
            // card in this loop.
            List<int> numbers = new List<int>(tempList);

            // A MultiplyDivide card only tries 0 when the opponent holds one.
            if (tech.techType == TechCardType.MultiplyDivide && numbers.Contains(0))
            {
                numbers = new List<int>();
                numbers.Add(0);
            }

            if (tech.function == CardFunction.ultimateDefense)  //handles equillateral, isosceles, and scalene cards
            {
                outcome = tech.calculateDefense(numbers, attackValue);
                if(outcome.isValid)
                {
                    defenseResults.Add(outcome.value);
                    opponentDefenseValue.Add(outcome.value);

                    validDefenseCards.Add(tech);

                    validFormula.Add(outcome.formula);
                    validDefenseResult.Add(outcome.defenseResult);
                    numbers.Remove(2);

                    List<int> defenseNumbers = new List<int>() { 2, numbers[0] };

                    if (tech.techType != TechCardType.UltimateDefenseCircle)
                    {
                        defenseNumbers.Add(numbers[1]);   //circle only uses 2
                    }

                    validNumbers.Add(defenseNumbers);
                }
            }
            else
            {
                // Each single value is tried on its own, and each valid try adds one entry to all
                // the parallel lists.
                foreach (int num in numbers)  //handles cards with 1 number in the set
                {
                    List<int> temp = new List<int>();
                    temp.Add(num);
                    outcome = tech.calculateDefense(temp, attackValue);
                    if(outcome.isValid)
                    {
                        defenseResults.Add(outcome.value);
                        opponentDefenseValue.Add(outcome.value);

                        validDefenseCards.Add(tech);
                        validFormula.Add(outcome.formula);
                        validDefenseResult.Add(outcome.defenseResult);
                        validNumbers.Add(temp);
                    }
                }
            }


        }

        // When no try was valid, the full attack value gets through.
        if (defenseResults.Count < 1)
        {
            outcome.value = attackValue;
            outcome.formula = "No Defense";
            outcome.defenseResult = string.Format("Player 2 takes {0} damage!", attackValue);
            return outcome;
        }

        // The default is the lowest remaining damage. On hard, the values are compared by their
        // absolute size and only the pick made on the last pass of the loop counts, once every
        // entry has been made absolute. For example, results [-4, 3, 6] give absolute values [4,
        // 3, 6], so the pick is 3, whereas the default would pick -4.
        int defenseSelection = defenseResults.Min();

        if (prefs.difficulty == Difficulty.easy)
        {
            int random = UnityEngine.Random.Range(0, defenseResults.Count);
            defenseSelection = defenseResults[random];
        }
        else if (prefs.difficulty == Difficulty.hard)
        {
            for (int i = 0; i < defenseResults.Count; i++)
            {
                opponentDefenseValue[i] = System.Math.Abs(opponentDefenseValue[i]);

                int minDefenseValue = opponentDefenseValue.Min();
                int index = opponentDefenseValue.IndexOf(minDefenseValue);

                defenseSelection = defenseResults[index];
            }
        }

        // The first index holding the chosen value, so equal results resolve to the earliest try.
        int index2 = defenseResults.IndexOf(defenseSelection);

        TechCard validCard = validDefenseCards[index2];
        string formulaUsed = validFormula[index2];
        string validDefResult = validDefenseResult[index2];
        List<int> validNum = validNumbers[index2];

        validCard.enlarge(true);
        gameManager.playSound(GameSound.flip);

        if (validCard.function == CardFunction.defense)
        {
            particleEffect("shield");
        }
        else if (validCard.function == CardFunction.ultimateDefense)
        {
            particleEffect("ultimateDefense");
        }
        particleEffect("defense");
        opponentActiveTech.Add(validCard);

        // Each matched value is removed from validNum, so repeated values reveal separate cards.
        // Revealed cards join opponentActiveNumbers for replacement.
        foreach (var card in opponentNumCards)
        {
            Ncard num = card.GetComponent<Ncard>();
            bool found = false;
            for(int i = 0; i < validNum.Count; i++)
            {
                if (num.value == validNum[i])
                {
                    num.enlarge(true);
                    opponentActiveNumbers.Add(card);
                    validNum.Remove(validNum[i]);
                    found = true;
                    break;
                }                    
            }
            if (found)
                continue;
        }

        outcome.value = defenseSelection;
        outcome.formula = formulaUsed;
        outcome.defenseResult = validDefResult;
        return outcome;

    }

    /// <summary>
    /// Coroutine that redraws every card listed as used. The player's tech cards get new components
    /// and sprites, the player's numbers get new values, opponent numbers get new values if their
    /// opponentSelected flag is set, and opponent tech cards are redrawn while skipping
    /// UnstoppableProbability. At the end all selection lists, inactiveCards and mustPass are reset
    /// and the card arrays are collected again. Other code must not add to these lists while it
    /// runs, because a List throws if it changes during a foreach across the yields.
    /// </summary>
    private System.Collections.IEnumerator replaceActiveCards()
    {
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;
        gameManager.mainEvent.text = string.Empty;

        foreach (var obj in myActiveTech)
        {
            //replace the used cards, replacements flip
            obj.deactivate(false, gameManager.tablet);
            gameManager.playSound(GameSound.flip);
            // The GameObject is taken before the component is destroyed, so the new card component
            // goes onto the same slot object.
            GameObject card = obj.gameObject;
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj);
            }

            // Destroy takes effect at the end of the frame, so waiting here means the old TechCard
            // is gone before the new one is added.
            yield return new WaitForEndOfFrame();

            checkTechDeck();
            string newTech = techDeck[0];
            Type cardType = Type.GetType(newTech);

            TechCard techComponent = (TechCard)card.AddComponent(cardType);
            techDeck.RemoveAt(0);

            string name = string.Format("{0}", techComponent.cardName);
            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;

        }


        foreach (var card in myActiveNumbers)
        {
            Ncard num = card.GetComponent<Ncard>();
            num.deactivate(false, gameManager.tablet);
            gameManager.playSound(GameSound.flip);
            checkNumberDeck();
            int value = numberDeck[0];
            string name = string.Format("{0}_card", value);
            numberDeck.RemoveAt(0);

            num.value = value;

            card.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
        }

        foreach (GameObject ncard in opponentActiveNumbers)
        {
            Ncard oldNumber = ncard.GetComponent<Ncard>();

            if (oldNumber.opponentSelected)
            {
                oldNumber.deactivate(true, gameManager.tablet);
                gameManager.playSound(GameSound.flip);
                // The quarter-second pause flips the opponent's cards one after another instead of
                // all at once.
                yield return new WaitForSeconds(.25f);

                checkNumberDeck();

                int num = numberDeck[0];
                string name = string.Format("{0}_card", num);
                numberDeck.RemoveAt(0);
                oldNumber.value = num;

                GameObject child = oldNumber.gameObject.transform.Find("front").gameObject;
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            }
        }


        foreach (var obj in opponentActiveTech)
        {
            GameObject card = obj.gameObject;
            obj.deactivate(true, gameManager.tablet);
            // Lets the flip back play out before the old component is removed.
            yield return new WaitForSeconds(.5f);
            if(obj != null)
            {
                UnityEngine.Object.Destroy(obj);
            }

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
            Type cardType = Type.GetType(newTech);

            TechCard techComponent = (TechCard)card.AddComponent(cardType);

            string name = string.Format("{0}", techComponent.cardName);
            GameObject child = card.gameObject.transform.Find("front").gameObject;

            if (child != null)
            {
                child.GetComponent<SpriteRenderer>().sprite = Resources.Load(name, typeof(Sprite)) as Sprite;
            }
        }

        // From here on no card counts as selected, and the rejection counter and the forced pass
        // start fresh for the next turn.
        opponentActiveTech.Clear();
        myActiveTech.Clear();
        myActiveNumbers.Clear();
        opponentActiveNumbers.Clear();
        inactiveCards = 0;
        mustPass = false;


        opponentTechCards = GameObject.FindGameObjectsWithTag("opponentTech");
        myTechCards = GameObject.FindGameObjectsWithTag("myTech");
        myNumCards = GameObject.FindGameObjectsWithTag("myNumber");
        opponentNumCards = GameObject.FindGameObjectsWithTag("opponentNumber");

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Waits the given seconds, clears the player texts, waits the same time again, and then sets
    /// up the phase stored in gameEvent. nextTurn(1) therefore takes 2 seconds. Player2Defense only
    /// updates the main text.
    /// </summary>
    private System.Collections.IEnumerator nextTurn(int seconds)
    {
        yield return new WaitForSeconds(seconds);
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;
        yield return new WaitForSeconds(seconds);

        if (gameManager.gameEvent == GameEvent.Player1Attack)
        {
            insertText("Your Turn to Attack", "main");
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
            gameManager.mainEvent.text = "Your Turn to Defend";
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
    /// Player 1 is checked first, so if both healths are 0 or less the game counts as a loss. The
    /// stored win or loss count goes up by one, starting from 0 when nothing is stored yet.
    /// Returning true tells every caller to stop its sequence.
    /// </summary>
    private bool checkHealth()
    {
        if (gameManager.player1Health <= 0)
        {
            int losses = PlayerPrefs.GetInt("losses");
            losses++;
            PlayerPrefs.SetInt("losses", losses);
            endGame("Game Over, you lost!", false);
            return true;
        }
        else if (gameManager.player2Health <= 0)
        {
            int wins = PlayerPrefs.GetInt("wins");
            wins++;
            PlayerPrefs.SetInt("wins", wins);
            endGame("Game Over, you won!", true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Leaves input enabled so that the next tap, through newGame in checkTouch, reloads scene
    /// index 1.
    /// </summary>
    private void playAgain()
    {
        gameManager.player1Event.text = "tap screen to play again";
        newGame = true;
        canTap = true;
    }

    private void endGame(string message, bool win)
    {
        gameManager.mainEvent.text = string.Format("{0} ", message);
        gameManager.player1Event.text = string.Empty;
        gameManager.player2Event.text = string.Empty;
        playAgain();
    }

    //controlls if you can play the selected cards
    private bool validateTechCards(TechCard activeCard, List<GameObject> numberHand, bool forPlayer)
    {
        // The numeric values of the hand passed in. The checks below run against these values, not
        // against the player's current selection.
        List<int> numbersInHand = new List<int>();

        foreach (var number in numberHand)
        {
            Ncard num = number.GetComponent<Ncard>();
            numbersInHand.Add(num.value);
        }



        // In a defense phase, attack cards are rejected. Ultimate defenses need a 2 and counter
        // attacks need a 1. During Player2Defense a Division card needs a hand value that divides
        // player1Attack evenly. Cards that pass all these checks fall through and are accepted at
        // the end.
        if (gameManager.gameEvent == GameEvent.Player1Defense || gameManager.gameEvent == GameEvent.Player2Defense)
        {
            if (forPlayer)
            {
                gameManager.mainEvent.text = "Your Turn to Defend";
            }

            if (activeCard.function == CardFunction.attack || activeCard.function == CardFunction.unstoppableAttack)
            {
                if (forPlayer)
                {
                    gameManager.player1Event.text = "You cannot use an attack card to defend";
                }
                return false;
            }

            //validation for the three ++ ultimate defenses  (and correct debugging when you don't have the 2 card)
            if (activeCard.techType == TechCardType.UltimateDefenseCircle || activeCard.techType == TechCardType.UltimateDefenseTriangle || activeCard.techType == TechCardType.UltimateDefenseParallelogram)
            {
                // One 2 anywhere in the hand is enough. For example, 2, 7, 7, 4 passes.
                if (numbersInHand.Contains(2))
                {
                    return true;
                }

                if (forPlayer)
                {
                    gameManager.player1Event.text = "You need a 2 to activate";
                }
                return false;
            }

            //special case for division defense:  the number must be divisible by the attack value
            if (gameManager.gameEvent == GameEvent.Player2Defense && activeCard.techType == TechCardType.Division)
            {
                foreach (var card in numberHand)
                {
                    Ncard num = card.GetComponent<Ncard>();

                    // Zero values are skipped, so the remainder is never taken with 0. For
                    // example, an attack of 12 against the hand 5, 7, 3, 9 passes on 3.
                    if ((num.value != 0))
                    {
                        if ((gameManager.player1Attack % num.value) == 0)
                        {
                            if (forPlayer)
                            {
                                gameManager.player1Event.text = "select 3 number cards, 2 numbers must be the same";
                            }
                            return true;
                        }
                    }
                }

                if (forPlayer)
                {
                    gameManager.player1Event.text = "The attack is not evenly divisible by this number";
                }
                return false;
            }


            //special case for cardCounterAttack
            if (activeCard.function == CardFunction.counterAttack)
            {
                if (numbersInHand.Contains(1))
                {
                    if (forPlayer)
                    {
                        gameManager.player1Event.text = "select the 1 card";
                    }
                    return true;
                }

                if (forPlayer)
                    gameManager.player1Event.text = "You need a 1 to activate";
                
                return false;
            }


            if (activeCard.minNumberCards == 1)
            {
                gameManager.player1Event.text = string.Format("Select {0} number card", activeCard.minNumberCards);
            }


        }
        else if (gameManager.gameEvent == GameEvent.Player1Attack || gameManager.gameEvent == GameEvent.Player2Attack)
        {
            // In an attack phase, defense, ultimate defense and counter attack cards are rejected,
            // and some card types need a particular hand pattern. Any other card is accepted after
            // its prompt.
            if (forPlayer)
            {
                gameManager.mainEvent.text = "Your Turn to Attack";
            }
            if (activeCard.function == CardFunction.defense || activeCard.function == CardFunction.ultimateDefense)
            {
                if (forPlayer)
                {
                    gameManager.player1Event.text = "You cannot use a defense card to attack";
                }
                return false;
            }

            if (activeCard.function == CardFunction.counterAttack)
            {
                if (forPlayer)
                {
                    gameManager.player1Event.text = "You cannot counter-attack now";
                }
                return false;
            }

            //validation for the three + set attack cards
            if (activeCard.techType == TechCardType.UnstoppableEquilateral)
            {
                var grouped = numbersInHand.GroupBy(v => v); //gets the repeats

                foreach (var group in grouped)
                {
                    int numberCount = group.Count();

                    // The count must be exactly 3. Four equal values form one group of 4 and do
                    // not pass this check.
                    if (numberCount == 3)
                    {
                        if (forPlayer)
                        {
                            gameManager.player1Event.text = "select 3 identical numbers";
                        }
                        return true;
                    }
                }
                if (forPlayer)
                {
                    gameManager.player1Event.text = "You need 3 of the same number to activate";
                }
                return false;
            }
            else if (activeCard.techType == TechCardType.AttackIsosceles)
            {
                var grouped = numbersInHand.GroupBy(v => v); //gets the repeats

                foreach (var group in grouped)
                {
                    int numberCount = group.Count();

                    // Any value appearing at least twice is enough. For example, 6, 6, 1, 9
                    // passes.
                    if (numberCount >= 2)
                    {
                        if (forPlayer)
                        {
                            gameManager.player1Event.text = "select 3 numbers, 2 must be the same";
                        }
                        return true;
                    }
                }

                if (forPlayer)
                {
                    gameManager.player1Event.text = "You need 2 of the same number to activate";
                }
                return false;

            }
            else if (activeCard.techType == TechCardType.AttackExponent)
            {
                if (numbersInHand.Contains(2))
                {
                    if (forPlayer)
                    {
                        gameManager.player1Event.text = "select 2 numbers, you must include a 2 card";
                    }
                    return true;
                }

                if (forPlayer)
                {
                    gameManager.player1Event.text = "You need a 2 card to activate";
                }
                return false;
            }


            //otherwise, return the displayed number of cards needed for the other attack types
            if (forPlayer)
            {
                if (activeCard.techType == TechCardType.UnstoppableComposite || activeCard.techType == TechCardType.UnstoppablePrime || activeCard.techType == TechCardType.AttackEven || activeCard.techType == TechCardType.AttackOdd)
                {
                    gameManager.player1Event.text = string.Format("Select up to {0} number cards", activeCard.maxNumberCards);
                }
                else if (activeCard.maxNumberCards == 1)
                {
                    gameManager.player1Event.text = string.Format("Select {0} number card", activeCard.maxNumberCards);
                }
                else
                {
                    gameManager.player1Event.text = string.Format("Select {0} number cards", activeCard.maxNumberCards);
                }
            }
        }

        // Every card that reaches this point is accepted, and its public name replaces the main
        // text, even when forPlayer is false.
        gameManager.mainEvent.text = string.Format("{0}", activeCard.publicName);

        return true;
    }

    public void showPanel()
    {
        quitPanel.SetActive(true);
    }
    public void closePanel()
    {
        quitPanel.SetActive(false);
    }

    /// <summary>
    /// Quitting from the panel counts as a loss before the game returns to the main menu.
    /// </summary>
    public void quitGame()
    {
        var losses = PlayerPrefs.GetInt("losses");
        losses ++;
        PlayerPrefs.SetInt("losses", losses);
        LoadSceneOnClick.ReturnMainMenu();
    }

    //Starting with a set, this function will return a list of all subsets of that set.  
    public IEnumerable<IEnumerable<T>> GetPowerSet<T>(List<T> list)
    {
        // Each mask m from 0 to 2^n - 1 picks the elements whose bit is set. For example, for [3,
        // 5, 8], m = 5 (binary 101) gives {3, 8}, and m = 0 gives the empty set. The result is
        // lazy, and the shift limits the list to fewer than 31 elements.
        return from m in Enumerable.Range(0, 1 << list.Count)
               select
                   from i in Enumerable.Range(0, list.Count)
                   where (m & (1 << i)) != 0
                   select list[i];
    }

    public static float DeviceDiagonalSizeInInches()
    {
        // Pixels divided by dots per inch gives inches on each side, and the diagonal follows from
        // Pythagoras. For example, 1080 × 1920 at 440 dpi gives 2.45 and 4.36 inches and a
        // diagonal of about 5.0, which is not a tablet. If Screen.dpi reports 0, the divisions
        // give infinity and Start picks the tablet layout.
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }
    #endregion


}

/// <summary>
/// One candidate attack per opponent tech card: the card, the damage it would deal, its formula
/// text and the numbers it uses. numSet is a reference, so player2Attack empties the stored list
/// when it consumes it to mark the cards.
/// </summary>
public struct AIAttack
{
    public TechCard card;
    public int value;
    public string formula;
    public List<int> numSet;
}
