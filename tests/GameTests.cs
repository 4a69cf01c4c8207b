using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
	[Fact]
	public void theMenuShowsCreditsWinsAndRank()
	{
		Play play = new Play();
		// The menu texts are filled only after one frame has run.
		play.player.open(0);
		play.run(Play.frame);

		Assert.Equal("10 credits", Play.text("credits"));
		Assert.Equal("Wins: 0", Play.text("wins"));
		Assert.Equal("rookie", Play.text("rank"));
		Assert.True(Play.find<Button>("multi").interactable);
		Assert.Null(GameObject.Find("purchase"));
	}

	[Fact]
	public void theRankRisesAtItsThresholds()
	{
		// Each pair sits on one side of a boundary (5/6, 199/200). A fresh Play per case, with
		// wins set before the menu opens.
		foreach ((int wins, string rank) in new[] { (5, "rookie"), (6, "cadet"), (10, "deputy"), (199, "master agent"), (200, "math agent") })
		{
			Play play = new Play();
			PlayerPrefs.SetInt("wins", wins);
			play.player.open(0);
			play.run(Play.frame);
			Assert.Equal(rank, Play.text("rank"));
		}
	}

	[Fact]
	public void withNoCreditsLeftTheMenuOffersToBuyTheGame()
	{
		Play play = new Play();
		PlayerPrefs.SetInt("credits", 0);
		play.player.open(0);
		play.run(Play.frame);

		Assert.Equal("Buy Game", Play.text("credits"));
		Assert.False(Play.find<Button>("multi").interactable);
		Assert.NotNull(GameObject.Find("message"));
		// Closing the message must not open the purchase. Only "buy" does, and buying leaves the
		// credits at 0.
		play.click("close");
		Assert.Null(GameObject.Find("purchase"));
		play.click("buy");
		Assert.NotNull(GameObject.Find("purchase"));
		Assert.Equal(0, PlayerPrefs.GetInt("credits"));
	}

	[Fact]
	public void rockPaperScissorsDecidesWhoAttacksFirst()
	{
		Play play = new Play(1);
		play.player.open(0);
		play.click("play");
		// Tapping the opponent's card must leave the prompt unchanged.
		play.tap("theirRock");
		Assert.Equal("rock, paper, scissors?", Play.text("mainEvent"));

		play.tap("myPaper");
		Assert.Equal(1.15f, GameObject.Find("myPaper").transform.localScale.x, 3);
		play.run(1);
		// After one second the opponent's choice has turned over.
		Assert.True(GameObject.Find("theirRock").transform.eulerAngles.y > 90);
		play.until("mainEvent", "You will attack first");
		play.run(2.1f);

		Assert.True(Play.find<Preferences>("GameStateObject").startFirst);
		Assert.Equal("Your Turn To Attack", Play.text("mainEvent"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void aDrawInRockPaperScissorsDealsAgain()
	{
		Play play = new Play(1);
		play.player.open(0);
		play.click("play");
		play.tap("myRock");
		play.until("mainEvent", "draw, try again");
		// After a draw the choices reset: my card is back at 0.95 and theirs is face down again.
		play.run(1.5f);

		Assert.Equal("rock, paper, scissors?", Play.text("mainEvent"));
		Assert.Equal(0.95f, GameObject.Find("myRock").transform.localScale.x, 3);
		Assert.True(GameObject.Find("theirRock").transform.eulerAngles.y < 90);
		play.tap("myScissors");
		// A new choice clears the prompt.
		Assert.Equal(string.Empty, Play.text("mainEvent"));
	}

	[Fact]
	public void aRoundAgainstTheComputerWithItsEffects()
	{
		Play play = new Play();
		play.deal(9, "MultiplyDivide");
		play.match(true);
		TechCard used = Play.find<TechCard>("techCard1");

		play.tap("techCard1");
		play.tap("number1");
		play.tap("number2");
		play.click("action");
		play.until("mainEvent", "Player 2 takes 9 damage!");
		// 9 damage leaves 1, so health starts at 10.
		Assert.Equal("1", Play.text("player2Health"));

		play.until("mainEvent", "Your Turn to Defend");
		// A played tech card is replaced by a new object, not reused.
		Assert.NotSame(used, Play.find<TechCard>("techCard1"));
		play.tap("techCard2");
		play.tap("number1");
		play.click("action");
		play.until("mainEvent", "You took 9 damage!");
		Assert.Equal("1", Play.text("player1Health"));
		play.run(0.1f);
		// The camera is shaken off 0 and back at 0 within a second, while the attack particles
		// play.
		Assert.NotEqual(0f, GameObject.Find("Main Camera").transform.position.x);
		Assert.True(Play.find<ParticleSystem>("attack").isPlaying);
		play.run(1);
		Assert.Equal(0f, GameObject.Find("Main Camera").transform.position.x);
		play.until("mainEvent", "Your Turn to Attack");

		play.player.command("key E");
		play.run(0.25f);
		// The key command fades the main text: partly transparent after 0.25 s, fully after 0.75
		// s.
		Assert.InRange(Play.find<Text>("mainEvent").color.a, 0.1f, 0.9f);
		play.run(0.5f);
		Assert.True(Play.find<Text>("mainEvent").color.a <= 0);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void theGameEndsWhenEitherSideHasNoHealthLeft()
	{
		Play play = new Play();
		play.deal(9, "UnstoppableEquilateral");
		play.match(true);
		// Three 9s give (9 + 9 + 9) x 3 = 81, far above the 10 health.
		Play.numbers("number", 9, 9, 9, 1);
		foreach (string card in new[] { "techCard1", "number1", "number2", "number3" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "Game Over, you won! ");
		Assert.Equal(1, PlayerPrefs.GetInt("wins"));
		// After a game over, a tap starts a new rock-paper-scissors round.
		play.tap("number1");
		Assert.NotNull(GameObject.Find("RpsScene"));

		play = new Play();
		play.deal(9, "AttackOdd");
		play.match(true);
		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "Game Over, you lost! ");
		Assert.Equal(1, PlayerPrefs.GetInt("losses"));
	}

	[Fact]
	public void probabilityTimeGuessesTheLargestCard()
	{
		Play play = new Play();
		play.deal(5, "UnstoppableProbability");
		play.match(true);
		play.tap("techCard1");
		// All four numbers are 5, so any guess is the largest. The opponent's tech cards stay
		// hidden meanwhile.
		Assert.Equal("probability 4 in 4", Play.text("player1Event"));
		Assert.Null(GameObject.Find("opponentTech1"));

		play.tap("opponentNumber1");
		play.tap("opponentNumber2");
		play.run(3.5f);
		Assert.True(play.printed("mainEvent: Player 2 takes 5 damage!"));
		Assert.Equal("5", Play.text("player2Health"));

		play = new Play();
		play.deal(5, "UnstoppableProbability");
		play.match(true);
		// Guessing the 1 when a 9 is on the table costs 9: 10 - 9 = 1.
		Play.numbers("opponentNumber", 1, 9, 1, 1);
		play.tap("techCard1");
		play.tap("opponentNumber1");
		play.until("mainEvent", "You take 9 damage!");
		Assert.Equal("1", Play.text("player1Health"));
	}

	[Fact]
	public void greaterThanComparesTheWholeHands()
	{
		Play play = new Play();
		play.deal(3, "UnstoppableGreater");
		play.match(true);
		Play.numbers("opponentNumber", 1, 1, 1, 1);
		play.tap("techCard1");
		play.click("action");
		// The own 3s sum to 12 against 4, and 10 - 12 shows as -2, so health can go below zero.
		play.until("player2Health", "-2");
		Assert.True(play.printed("mainEvent: Player 2 takes 12 damage!"));
		Assert.True(play.printed("player2Event: 1 + 1 + 1 + 1 = 4"));
	}

	[Fact]
	public void theCounterAndTheUltimateDefenseAnswerTheComputer()
	{
		Play play = new Play();
		play.deal(1, "MultiplyDivide");
		play.match(false);
		play.swap("techCard1", "CounterGolden");
		play.until("mainEvent", "Your Turn to Defend");
		foreach (string card in new[] { "techCard1", "number1" }) play.tap(card);
		play.click("action");
		// A 1-point attack is countered with 1 x 1.6 = 1.6, rounded to 2. That makes 10 - 1 = 9
		// and 10 - 2 = 8.
		play.until("mainEvent", "1 x 1.6 = 2 counter attack damage!");
		Assert.Equal("9", Play.text("player1Health"));
		Assert.Equal("8", Play.text("player2Health"));

		play = new Play();
		play.deal(2, "UnstoppablePi");
		play.match(false);
		play.swap("techCard1", "UltimateCircle");
		play.until("mainEvent", "You can play an ultimate defense");
		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		// 3.14 x 2^2 = 12.56, shown as 13, which exceeds the attack, so no damage is taken.
		Assert.Equal("3.14 x 2^2 = 13", Play.text("mainEvent"));
		play.until("mainEvent", "0 damage!");
		Assert.Equal("10", Play.text("player1Health"));
	}

	[Fact]
	public void anExpandButtonShowsATechCardLargeUntilTheNextTap()
	{
		Play play = new Play();
		play.match(true);
		TechCard card = Play.find<TechCard>("techCard1");

		play.tap("show1");
		// The expanded card shows its back sprite. The next tap only shrinks it back into place
		// and does not select the number card.
		Assert.Equal(3.5f, card.transform.localScale.x);
		Assert.Equal(card.bcardName, card.GetComponent<SpriteRenderer>().sprite.name);
		play.tap("number1");
		Assert.Equal(0.95f, card.transform.localScale.x);
		Assert.Equal(-1.9f, card.transform.position.x, 3);
		Assert.False(Play.find<Ncard>("number1").isActive);
	}

	[Fact]
	public void quittingAMatchCountsALossAndOpensTheMenu()
	{
		Play play = new Play();
		play.match(true);
		play.click("quit");
		Assert.NotNull(GameObject.Find("yes"));
		play.click("no");
		Assert.Null(GameObject.Find("yes"));

		PlayerPrefs.SetInt("wins", 6);
		play.click("quit");
		play.click("yes");
		play.run(Play.frame);
		Assert.Equal(1, PlayerPrefs.GetInt("losses"));
		Assert.Equal("Wins: 6", Play.text("wins"));
		Assert.Equal("cadet", Play.text("rank"));
		// Returning to the menu must leave exactly one Preferences object.
		Assert.Single(Object.FindObjectsOfType<Preferences>());
	}

	[Fact]
	public void theDemoPlaysBothSidesUntilOneWins()
	{
		Play play = new Play();
		play.player.open(0);
		play.click("demo");
		play.run(1);
		Assert.Null(GameObject.Find("quit"));
		Assert.Equal("Demo Mode", Play.text("player2Event"));

		// Bounded to 600 seconds, so a demo that never ends fails rather than hangs.
		for (int i = 0; i < 600 && !Play.text("mainEvent").StartsWith("Game Over"); i++) play.run(1);
		Assert.Matches("Game Over, player [12] won! ", Play.text("mainEvent"));
		play.tap("number1");
		play.run(Play.frame);
		Assert.NotNull(GameObject.Find("play"));
		// The demo flag is cleared once the demo game ends.
		Assert.False(Play.find<Preferences>("GameStateObject").demo);

		play.click("demo");
		play.run(1);
		play.click("quitDemo");
		Assert.NotNull(GameObject.Find("play"));
		Assert.Empty(Engine.errors);
	}
}
