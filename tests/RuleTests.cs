/*
 * Plays whole matches against the computer through Play, with each deck reduced to one number and
 * one tech card so the hands are known, then checks what the game shows or prints. Each test
 * builds its own Play, so it starts with seed 1 and a fresh preferences file.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class RuleTests
{
	[Fact]
	public void refusedCardsForceAPassOnlyUntilTheCardsAreReplaced()
	{
		Play play = new Play();
		play.deal(3, "MultiplyDivide");
		play.match(true);
		// Refused cards force a pass: the defense card in techCard1 can't attack, and
		// MultiplyDivide wants two numbers, not one.
		play.swap("techCard1", "ShieldSquare");

		play.tap("techCard1");
		Assert.Equal("You cannot use a defense card to attack", Play.text("player1Event"));
		foreach (string card in new[] { "techCard2", "number1" }) play.tap(card);
		play.click("action");
		Assert.Equal("Select 2 Number Cards", Play.text("player1Event"));

		foreach (string card in new[] { "techCard1", "techCard1", "techCard2", "number1", "number2" }) play.tap(card);
		play.click("action");
		// Six seconds without the product 3 x 3 = 9 shows the attack never went through.
		play.run(6);
		Assert.False(play.printed("mainEvent: 3 x 3 = 9"));

		play.click("pass");
		// After the pass, techCard1 is asserted to hold a MultiplyDivide again, the only card left
		// in the deck.
		play.tap("techCard1");
		play.until("mainEvent", "Your Turn to Defend");
		Assert.IsType<MultiplyDivide>(Play.find<TechCard>("techCard1"));
		foreach (string card in new[] { "techCard2", "number1" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "You took 3 damage!");
	}

	[Fact]
	public void greaterThanSumsTheComputersCurrentHand()
	{
		Play play = new Play();
		play.deal(3, "MultiplyDivide");
		play.match(true);
		// Set after the deal, so the first replacement drawn is UnstoppableGreater; the test
		// expects it in techCard1, the card used first.
		GameScene.techDeck = new List<string> { "UnstoppableGreater" }.Concat(Enumerable.Repeat("MultiplyDivide", 20)).ToList();
		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "Your Turn to Defend");
		foreach (string card in new[] { "techCard2", "number1" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "Your Turn to Attack");

		// Four nines sum to 36, the damage the backfired attack must report.
		Play.numbers("opponentNumber", 9, 9, 9, 9);
		play.tap("techCard1");
		play.click("action");
		play.until("mainEvent", "Game Over, you lost! ");
		Assert.True(play.printed("mainEvent: Attack Backfired! You take 36 damage!"));
	}

	[Fact]
	public void theComputerTriesItsShieldWithTheTwoAfterAnUltimateDefense()
	{
		Play play = new Play();
		play.deal(4, "AddSubtract");
		play.match(true);
		Play.find<Preferences>("GameStateObject").difficulty = Difficulty.hard;
		play.swap("opponentTech1", "UltimateCircle");
		play.swap("opponentTech2", "ShieldSquare");
		play.swap("opponentTech3", "ShieldSquare");
		// The 2 is in the computer's hand for its ultimate defense; the printed square of side 2
		// has perimeter 8.
		Play.numbers("opponentNumber", 2, 9, 9, 9);

		foreach (string card in new[] { "techCard1", "number1", "number2" }) play.tap(card);
		play.click("action");
		play.until("mainEvent", "Player 2 takes 0 damage!");
		Assert.True(play.printed("mainEvent: 2 + 2 + 2 + 2 = 8"));
	}

	[Fact]
	public void theDemoPlaysAnIsoscelesWithAThreeOfAKind()
	{
		Play play = new Play();
		play.deal(3, "AttackIsosceles");
		play.player.open(0);
		play.click("demo");
		play.run(Play.frame);
		Play.numbers("number", 3, 3, 3, 5);

		// At most 200 one-second runs, so a demo that never attacks ends the loop and the assert
		// fails.
		for (int i = 0; i < 200 && !play.printed("mainEvent: Player 1 Attack"); i++) play.run(1);
		play.run(1);
		// With 3, 3, 3, 5 the sum 11 doubles to 22.
		Assert.True(play.printed("mainEvent: (3 + 3 + 5) x 2 = 22"));
	}
}
