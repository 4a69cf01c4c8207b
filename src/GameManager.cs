/*
 * Keeps one shared instance that holds both players' health, attack and round values, shows health
 * on UI labels and plays game sound effects. At start it reads the demo flag from a Preferences
 * component. It then turns on either GameScene or DemoGameScene on the GameScene object and hides
 * the quit button for the other mode. playSound refreshes the health labels before every sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager instance = null;
    public int player1Attack;
    public int player2Attack;
    public int player1Health = 10;
    public int player2Health = 10;
    public int currentRound;
    public bool tablet;

    public Text player1HealthLabel;
    public Text player2HealthLabel;
    public Text player1Event;
    public Text player2Event;
    public Text player1Name;
    public Text mainEvent;

    public GameEvent gameEvent;
    public AudioClip flipSound;
    public AudioClip attackSound;
    public AudioClip unstoppableAttackSound;
    public AudioClip defenseSound;
    public AudioClip shieldSound;
    public AudioClip damageSound;
    AudioSource source;

    void Awake()
    {
        // The first instance is kept, and any later object with this component destroys its whole
        // GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        source = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start() {
        player1HealthLabel.text = player1Health.ToString();
        player2HealthLabel.text = player2Health.ToString();

        // GameObject.Find returns only active objects, so these objects must be active and named
        // exactly as written.
        Preferences gameState = GameObject.Find("GameStateObject").GetComponent<Preferences>();

        GameScene gs = GameObject.Find("GameScene").GetComponent<GameScene>();
        // DemoGameScene is optional on the GameScene object, so both branches check it for null.
        DemoGameScene dgs = GameObject.Find("GameScene").GetComponent<DemoGameScene>();

        if (gameState.demo){
            gs.enabled = false;      
            // The button is found while it is still active, since Find can no longer return it
            // once it is hidden.
            GameObject QuitButton = GameObject.Find("quit");
            QuitButton.SetActive(false);
            if(dgs != null){
                dgs.enabled = true;
            }
        } else {
            gs.enabled = true;

            GameObject QuitDemoButton = GameObject.Find("quitDemo");
            QuitDemoButton.SetActive(false);
            if(dgs != null){
                dgs.enabled = false;
            }
        }
    }

    /// <summary>
    /// Replaces the label references with objects looked up by name, so those labels must exist and
    /// be active when this runs. player1Name is not looked up here.
    /// </summary>
    public void prepGameManager(){

        player1HealthLabel = GameObject.Find("player1Health").GetComponent<Text>();
        player2HealthLabel = GameObject.Find("player2Health").GetComponent<Text>();
        player1Event = GameObject.Find("player1Event").GetComponent<Text>();
        player2Event = GameObject.Find("player2Event").GetComponent<Text>();
        mainEvent = GameObject.Find("mainEvent").GetComponent<Text>();

    }
    // Update is called once per frame
    void Update()
    {
        
    }

    public void updateHealth() {
        player1HealthLabel.text = player1Health.ToString();
        player2HealthLabel.text = player2Health.ToString();
    }

    public void playSound(GameSound sound) {
        updateHealth();
        switch (sound)
        {
            case GameSound.attack:

                // PlayOneShot lets the two clips overlap, so the attack and damage sounds start
                // together.
                source.PlayOneShot(attackSound, 1);
                source.PlayOneShot(damageSound, 1);
                break;
            case GameSound.defense:
                source.PlayOneShot(defenseSound, 1);
                break;
            case GameSound.damage:
                source.PlayOneShot(damageSound, 1);
                break;
            case GameSound.unstoppableAttack:
                source.PlayOneShot(unstoppableAttackSound, 1);
                source.PlayOneShot(damageSound, 1);
                break;
            case GameSound.flip:
                source.PlayOneShot(flipSound, 1);
                break;
            case GameSound.shield:
                source.PlayOneShot(shieldSound, 1);
                break;
            // Other values only refresh the health labels.
            default:
                break;
        }
    }
}
