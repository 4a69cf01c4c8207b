using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

public class MultiTests
{
	/// <summary>
	/// Reads the four number cards or three tech cards with the given prefix, in slot order.
	/// </summary>
	static int[] values(string prefix) { return Enumerable.Range(1, 4).Select(i => Play.find<Ncard>(prefix + i).value).ToArray(); }

	static string[] techs(string prefix) { return Enumerable.Range(1, 3).Select(i => Play.find<TechCard>(prefix + i).GetType().Name).ToArray(); }

	[Fact]
	public void aMatchOverTheLinkAgreesOnBothSides()
	{
		Play play = new Play();
		// With true this side deals and sends both hands; with false the peer sends them, as in
		// the later tests.
		Peer peer = Peer.link(play, true);
		JsonElement[] numbers = peer.expect(play, "remoteNumbers");
		JsonElement[] cards = peer.expect(play, "remoteTechs");
		// The peer's hand comes first and this side's hand second.
		Assert.Equal(values("opponentNumber"), numbers[0].Deserialize<int[]>());
		Assert.Equal(values("number"), numbers[1].Deserialize<int[]>());
		Assert.Equal(techs("opponentTech"), cards[0].Deserialize<string[]>());
		Assert.Equal(techs("techCard"), cards[1].Deserialize<string[]>());
		Assert.Equal("peer", Play.text("player2Name"));
		// A linked match costs one credit: 10 becomes 9.
		Assert.Equal(9, PlayerPrefs.GetInt("credits"));

		foreach (string place in new[] { "techCard1", "techCard2", "opponentTech1", "opponentTech2" }) play.swap(place, "MultiplyDivide");
		play.swap("techCard3", "ShieldSquare");
		Play.numbers("number", 3, 3, 3, 3);
		Play.numbers("opponentNumber", 3, 3, 3, 3);
		// The shield is refused twice as an attack before techCard1 plays numbers 1 and 2.
		foreach (string card in new[] { "techCard3", "techCard3", "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		// The attack carries the card name, the number indices and a flag.
		Assert.Equal("[\"techCard1\",[0,1],false]", JsonSerializer.Serialize(peer.expect(play, "remoteAttack")));

		peer.send("remoteDefense", "techCard1", new[] { 0 }, 3, false);
		JsonElement[] replaced = peer.expect(play, "remoteReplaceCards");
		// The defense lets 3 through: 10 - 3 = 7.
		Assert.Equal("7", Play.text("player2Health"));
		// Replacement keys are named as the receiver sees them, so this side's number1 arrives as
		// opponentNumber1.
		Assert.Equal(values("number")[0], replaced[3].GetProperty("opponentNumber1").GetInt32());
		Assert.Equal(values("opponentNumber")[0], replaced[2].GetProperty("number1").GetInt32());
		Assert.Equal(Play.find<TechCard>("techCard1").GetType().Name, replaced[1].GetProperty("opponentTech1").GetString());
		play.until("mainEvent", "Waiting to Defend");

		Play.numbers("opponentNumber", 3, 3, 3, 3);
		peer.send("remoteAttack", "techCard2", new[] { 0, 1 }, false);
		play.until("mainEvent", "Your Turn to Defend");
		foreach (string card in new[] { "techCard2", "number3" }) play.tap(card);
		play.click("action");
		Assert.Equal("[\"techCard2\",[2],3,false]", JsonSerializer.Serialize(peer.expect(play, "remoteDefense")));
		play.until("mainEvent", "You took 3 damage!");
		peer.send("masterReplaceActive");
		peer.expect(play, "remoteReplaceCards");
		play.until("mainEvent", "Your Turn to Attack");
		// Only one replacement may follow the turn; a second must not arrive within the limit of
		// 10.
		Assert.Throws<Xunit.Sdk.XunitException>(() => peer.expect(play, "remoteReplaceCards", 10));
		Assert.Equal("7", Play.text("player1Health"));

		// two refusals in the first turn and one now don't force a pass
		play.swap("techCard1", "MultiplyDivide");
		foreach (string card in new[] { "techCard3", "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		peer.expect(play, "remoteAttack");
		peer.close();
	}

	[Fact]
	public void passesBackfiresAndAFatalComparisonReachTheOtherSide()
	{
		Play play = new Play();
		play.deal(1, "AttackOdd");
		Peer peer = Peer.link(play, true);
		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		// The backfire carries its damage of 2, taking player 1 from 10 to 8.
		Assert.Equal(2, peer.expect(play, "remoteBackFired")[2].GetInt32());
		play.until("player1Health", "8");
		peer.send("masterReplaceActive");
		peer.expect(play, "remoteReplaceCards");
		play.until("mainEvent", "Waiting to Defend");

		peer.send("remotePass", "opponentTech1", 0, true);
		Assert.True(peer.expect(play, "remoteReplaceCards")[0].TryGetProperty("techCard1", out _));
		play.until("mainEvent", "Your Turn to Attack");
		play.click("pass");
		play.tap("techCard2");
		// This side's techCard2 is named opponentTech2, as the peer sees it.
		Assert.Equal("[\"opponentTech2\",0,true]", JsonSerializer.Serialize(peer.expect(play, "remotePass")));

		peer.send("remoteGreaterLess", true, 4, 20, "techCard1");
		play.until("mainEvent", "Game Over, you lost! ");
		play.run(7);
		// Seven more seconds must not change the game-over message.
		Assert.Equal("Game Over, you lost! ", Play.text("mainEvent"));
		Assert.Equal(1, PlayerPrefs.GetInt("losses"));
		peer.close();
	}

	[Fact]
	public void unstoppableAttacksAndTheCounterReachTheOtherSide()
	{
		Play play = new Play();
		play.deal(2, "UnstoppablePi");
		Peer peer = Peer.link(play, true);
		foreach (string card in new[] { "techCard1", "number1" }) play.tap(card);
		play.click("action");
		Assert.Equal("[\"techCard1\",[0],true]", JsonSerializer.Serialize(peer.expect(play, "remoteUnstoppableAttack")));
		// 3.14 x 2 = 6.28, rounded to 6, leaves 10 - 6 = 4.
		play.until("player2Health", "4");
		peer.send("masterReplaceActive");
		peer.send("remotePass", "opponentTech2", 0, true);
		play.until("mainEvent", "Your Turn to Attack");

		// The peer defends with its techCard3, which this side holds as opponentTech3.
		play.swap("opponentTech3", "UltimateCircle");
		foreach (string card in new[] { "techCard2", "number2" }) play.tap(card);
		play.click("action");
		Assert.Equal("[\"techCard2\",[1],true]", JsonSerializer.Serialize(peer.expect(play, "remoteAttack")));
		// A negative result of -7 must yield 0 damage.
		peer.send("remoteDefense", "techCard3", new[] { 0, 1 }, -7, true);
		play.until("mainEvent", "0 damage!");
		peer.expect(play, "remoteReplaceCards");
		peer.send("remotePass", "opponentTech1", 0, true);
		play.until("mainEvent", "Your Turn to Attack");

		play.swap("techCard3", "MultiplyDivide");
		Play.numbers("number", 1, 1, 1, 1);
		foreach (string card in new[] { "techCard3", "number1", "number2" }) play.tap(card);
		play.click("action");
		peer.expect(play, "remoteAttack");
		peer.send("remoteCounter", "techCard1", new[] { 0 }, 1, 2);
		// The counter takes 1 from player 2 (4 to 3) and sends back 2 (10 to 8).
		play.until("mainEvent", "You take 1 x 1.6 = 2 counter attack damage!");
		Assert.Equal("3", Play.text("player2Health"));
		Assert.Equal("8", Play.text("player1Health"));
		peer.close();
	}

	[Fact]
	public void theSecondPlayerSumsTheCurrentHandAfterReplacedCards()
	{
		Play play = new Play();
		Peer peer = Peer.link(play, false);
		play.until("mainEvent", "Waiting to Defend");
		peer.send("remoteNumbers", new[] { 1, 1, 1, 1 }, new[] { 1, 1, 1, 2 });
		peer.send("remoteTechs", new[] { "UnstoppableGreater", "MultiplyDivide", "MultiplyDivide" }, new[] { "MultiplyDivide", "MultiplyDivide", "MultiplyDivide" });
		peer.send("remotePass", "opponentTech1", 0, true);
		peer.expect(play, "masterReplaceActive");
		peer.send("remoteReplaceCards", new Dictionary<string, string>(), new Dictionary<string, string> { { "opponentTech1", "MultiplyDivide" } }, new Dictionary<string, int>(), new Dictionary<string, int>());
		play.until("mainEvent", "Your Turn to Attack");

		play.tap("techCard1");
		play.click("action");
		// The sums are 1 + 1 + 1 + 2 = 5 against 1 + 1 + 1 + 1 = 4.
		Assert.Equal("[true,5,4,\"techCard1\"]", JsonSerializer.Serialize(peer.expect(play, "remoteGreaterLess")));
		Dictionary<string, int> fresh = Enumerable.Range(1, 4).ToDictionary(i => "opponentNumber" + i, i => 3);
		peer.send("remoteReplaceCards", new Dictionary<string, string> { { "techCard1", "UnstoppableGreater" } }, new Dictionary<string, string>(), new Dictionary<string, int>(), fresh);
		play.until("mainEvent", "Waiting to Defend");
		peer.send("remotePass", "opponentTech2", 0, true);
		peer.expect(play, "masterReplaceActive");
		peer.send("remoteReplaceCards", new Dictionary<string, string>(), new Dictionary<string, string> { { "opponentTech2", "MultiplyDivide" } }, new Dictionary<string, int>(), new Dictionary<string, int>());
		play.until("mainEvent", "Your Turn to Attack");

		play.tap("techCard1");
		play.click("action");
		// 12 is four 3s, so the sum uses the hand sent in the replacement, not the one first
		// dealt.
		Assert.Equal("[true,12,4,\"techCard1\"]", JsonSerializer.Serialize(peer.expect(play, "remoteGreaterLess")));
		peer.close();
	}

	[Fact]
	public void leavingCountsALossForTheLeaverAndOpensTheMenu()
	{
		Play play = new Play();
		Peer peer = Peer.link(play, true);
		play.click("leave");
		peer.expect(play, "notifyForfeit");
		Assert.Equal(1, PlayerPrefs.GetInt("losses"));
		// The credit spent on linking stays spent, so the menu shows 9.
		play.until("credits", "9 credits");
		peer.close();
	}

	[Fact]
	public void aFatalPassEndsTheGameOnBothSides()
	{
		// the game defends, passes and dies of it: the other side hears of the pass before the game over
		Play play = new Play();
		Peer peer = Peer.link(play, false);
		play.until("mainEvent", "Waiting to Defend");
		peer.send("remoteNumbers", new[] { 9, 9, 9, 9 }, new[] { 9, 9, 9, 9 });
		string[] multiply = { "MultiplyDivide", "MultiplyDivide", "MultiplyDivide" };
		peer.send("remoteTechs", multiply, multiply);
		peer.send("remoteAttack", "techCard1", new[] { 0, 1 }, false);
		play.until("mainEvent", "Your Turn to Defend");
		play.click("pass");
		play.tap("number1");
		peer.expect(play, "remotePass");
		peer.expect(play, "remotePlayAgain");
		peer.close();

		// the game attacks: the other side's fatal pass shows its damage, counts the win and replaces no cards
		play = new Play();
		play.deal(9, "MultiplyDivide");
		peer = Peer.link(play, true);
		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		peer.expect(play, "remoteAttack");
		peer.send("remotePass", "opponentNumber1", 1, false);
		peer.send("remotePlayAgain", false);
		play.until("mainEvent", "Game Over, you won! ");
		// A fatal pass takes the full 9 x 9 = 81. No replacement follows the game over.
		Assert.True(play.printed("mainEvent: peer took 81 damage!"));
		Assert.Equal(1, PlayerPrefs.GetInt("wins"));
		Assert.Throws<Xunit.Sdk.XunitException>(() => peer.expect(play, "masterReplaceActive", 6));
		peer.close();
	}
}
