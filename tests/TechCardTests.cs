/*
 * Calls the tech cards' calculate methods directly and checks validity, value and formula text.
 * The last test instead runs a match for each tech name in the deck.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TechCardTests
{
	/// <summary>
	/// Calls Engine.reset before each card; the card is added to a new GameObject named techCard1,
	/// the name of the player's first tech slot.
	/// </summary>
	static T card<T>() where T : TechCard
	{
		Engine.reset();
		return new GameObject("techCard1").AddComponent<T>();
	}

	[Fact]
	public void shieldsTakeTheirPerimeterFromTheAttack()
	{
		// Side 5 gives perimeter 15, leaving 20 - 15 = 5 of the attack of 20.
		TechCardOutComes triangle = card<ShieldTriangle>().calculateDefense(new List<int> { 5 }, 20);
		Assert.True(triangle.isValid);
		Assert.Equal(5, triangle.value);
		Assert.Equal("5 + 5 + 5 = 15", triangle.formula);
		Assert.Equal("20 - 15 = 5", triangle.defenseResult);

		// Side 3 gives perimeter 24, so 20 - 24 leaves a value of -4; the value can go negative.
		Assert.Equal(-4, card<ShieldOctagon>().calculateDefense(new List<int> { 3 }, 20).value);
	}

	[Fact]
	public void ultimateDefensesNeedTheTwoAndUseTheFirstOtherNumbers()
	{
		TechCardOutComes circle = card<UltimateCircle>().calculateDefense(new List<int> { 2, 3 }, 30);
		Assert.True(circle.isValid);
		Assert.Equal(2, circle.value);
		Assert.Equal("30 - 28 = 2", circle.defenseResult);

		// Without a 2 the defense is invalid and its value is the whole attack, 30.
		TechCardOutComes missing = card<UltimateCircle>().calculateDefense(new List<int> { 5, 3 }, 30);
		Assert.False(missing.isValid);
		Assert.Equal(30, missing.value);

		List<int> sorted = new List<int> { 9, 5, 2, 1 };
		// The triangle takes 9 and 5, the numbers other than the 2; 9 x 5 / 2 = 22.5 shows as 23,
		// and 30 - 23 = 7.
		TechCardOutComes triangle = card<UltimateTriangle>().calculateDefense(sorted, 30);
		Assert.Equal("9 x 5 / 2 = 23", triangle.formula);
		Assert.Equal(7, triangle.value);
		// The caller's list must come back unchanged.
		Assert.Equal(new List<int> { 9, 5, 2, 1 }, sorted);

		Assert.Equal("2 x (4 + 3) = 14", card<UltimateParallelogram>().calculateDefense(new List<int> { 2, 4, 3 }, 30).formula);
	}

	[Fact]
	public void theCounterSendsTheAttackBackTimesTheGoldenRatio()
	{
		// 7 x 1.6 = 11.2, which is shown and valued as 11.
		TechCardOutComes counter = card<CounterGolden>().calculateCounter(new List<int> { 1 }, 7);
		Assert.True(counter.isValid);
		Assert.Equal(11, counter.value);
		Assert.Equal("7 x 1.6 = 11", counter.formula);
	}

	[Fact]
	public void unstoppableAttacksCheckTheirHands()
	{
		// Three equal numbers are needed; 12 x 3 = 36. Three zeros are refused as well.
		TechCardOutComes equilateral = card<UnstoppableEquilateral>().calculateAttack(new List<int> { 4, 4, 4 });
		Assert.True(equilateral.isValid);
		Assert.Equal(36, equilateral.value);
		Assert.Equal("(4 + 4 + 4) x 3 = 36", equilateral.formula);
		Assert.False(card<UnstoppableEquilateral>().calculateAttack(new List<int> { 4, 4, 5 }).isValid);
		Assert.False(card<UnstoppableEquilateral>().calculateAttack(new List<int> { 0, 0, 0 }).isValid);

		TechCardOutComes greater = card<UnstoppableGreater>().calculateAttack(new List<int> { 1, 2, 3, 4 });
		Assert.True(greater.isValid);
		Assert.Equal("1 + 2 + 3 + 4 = 10", greater.formula);

		// 3.14 x 5 = 15.7 rounds to 16; a zero is refused, and so is a lone 1 for the composite.
		TechCardOutComes pi = card<UnstoppablePi>().calculateAttack(new List<int> { 5 });
		Assert.Equal("3.14 x 5 = 16", pi.formula);
		Assert.Equal(16, pi.value);
		Assert.False(card<UnstoppablePi>().calculateAttack(new List<int> { 0 }).isValid);
		Assert.False(card<UnstoppableComposite>().calculateAttack(new List<int> { 1 }).isValid);
	}

	[Fact]
	public void theMatchDealsEveryNameInTheDeck()
	{
		// The names are copied before the loop replaces TechDeck.techCards. Each new Play then
		// restores the decks saved when Play was loaded.
		foreach (string name in TechDeck.techCards.Distinct().ToList())
		{
			Play play = new Play();
			// Six copies of one name, so the checked slots, techCard1 and opponentTech3, must both
			// hold that card.
			TechDeck.techCards = Enumerable.Repeat(name, 6).ToList();
			play.player.open(0);
			play.click("play");
			SceneManager.LoadScene(2);
			play.run(2 * Play.frame);

			TechCard dealt = Play.find<TechCard>("techCard1");
			Assert.Equal(name, dealt.GetType().Name);
			Assert.False(string.IsNullOrEmpty(dealt.cardName) || string.IsNullOrEmpty(dealt.publicName));
			Assert.Equal(name, Play.find<TechCard>("opponentTech3").GetType().Name);
		}
	}
}
