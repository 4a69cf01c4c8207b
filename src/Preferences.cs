using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Preferences : MonoBehaviour
{
    public Difficulty difficulty;
    // playr 0 or playr 1 will start first
    public bool startFirst = false;
    // singleplayer name
    public string myName = null;
    // other player's name
    public string otherName = null;
    // if the game is a display only
    public bool demo = false;
    // plays a message to players that their options are limited
    public GameObject message;
    // that the starting button game button is active
    public Button multiButton;
    public GameObject purchase;


	public Text creditText;
	public Text winText;
	public Text rankText;

    // one copy lives through scene loads: the newest, which the menu has just made
    static Preferences current;

    /// <summary>
    /// The older copy is destroyed and this one takes its place. DontDestroyOnLoad keeps it, and
    /// the startFirst it carries, across scene loads.
    /// </summary>
    void Awake()
    {
        if (current != null) Destroy(current.gameObject);
        current = this;
        DontDestroyOnLoad(gameObject);
    }

	// Start is called before the first frame update
	void Start()
    {
		checkPreferences();
		checkCredits();

	}

	private void checkCredits()
	{
		// A first launch starts the player with 10 credits.
		if (!PlayerPrefs.HasKey("credits"))
		{
			PlayerPrefs.SetInt("credits", 10);
		}

		// At zero or fewer credits, the multiplayer button is disabled and the purchase panel and
		// message are shown.
		if (PlayerPrefs.GetInt("credits") > 0)
		{
            creditText.text = PlayerPrefs.GetInt("credits").ToString()  + " credits";
            message.SetActive(false);
            purchase.SetActive(false);
            multiButton.interactable = true;
        }
		else
		{
            creditText.text = "Buy Game";
            multiButton.interactable = false;
            purchase.SetActive(true);
            message.SetActive(true);
		}
	}

    public void showPurchaser()
    {
        purchase.SetActive(true);
    }

    public void hidePurchaser()
    {
        purchase.SetActive(false);
    }

    public void completePurchase()
    {
        // Adds 100 to the stored credits, then refreshes the credit text and button state through
        // checkCredits.
        int credits = PlayerPrefs.GetInt("credits");
        credits += 100;

        PlayerPrefs.SetInt("credits", credits);
        checkCredits();
        hidePurchaser();
    }


    private void checkPreferences()
	{
		// A missing "wins" key reads as 0, which gives "Wins: 0" and the rank rookie.
		winText.text = string.Format("Wins: {0}", PlayerPrefs.GetInt("wins"));
        rankText.text = determineRank();

	}

    /// <summary>
    /// The checks run in ascending order and each overwrites the last, so the highest threshold
    /// reached wins; e.g. 25 wins gives agent. Moving a check out of order changes the result.
    /// </summary>
    private string determineRank()
    {
        int wins = PlayerPrefs.GetInt("wins");
        string rank = "rookie";

        //add 6
        if (wins > 5){
            // Strictly greater than 5, so cadet starts at 6 wins.
            rank = "cadet";
        }
        //add 10
        if (wins >= 10){
            rank = "deputy";
        }
        // add 20
        if (wins >= 20){
            rank = "agent";
        }
        // add 50
        if (wins >= 50){
            rank = "special agent";
        }
        // add 100
        if (wins >= 100){
            rank = "master agent";
        }
        // add 200
        if (wins >= 200){
            rank = "math agent";
        }

        return rank;
    }
}
