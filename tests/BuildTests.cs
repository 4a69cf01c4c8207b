using System.Linq;
using UnityEngine;
using Xunit;

public class BuildTests
{
	[Fact]
	public void theNumberDeckHoldsFourOfEachNumberShuffled()
	{
		new Play(3);
		var deck = NumberDeck.makeDeck();

		// Sorted, the deck must be 0,0,0,0,1,…,9,9,9,9, so ten numbers four times each gives the
		// 40 cards.
		Assert.Equal(Enumerable.Range(0, 10).SelectMany(n => Enumerable.Repeat(n, 4)), deck.OrderBy(n => n));
		// The deck must differ from its sorted order, so a shuffle that left every card in place
		// fails here.
		Assert.NotEqual(deck.OrderBy(n => n), deck);
		deck.RemoveAt(0);
		// Removing a card from one deck must not touch the next, so each call returns its own
		// 40-card list.
		Assert.Equal(40, NumberDeck.makeDeck().Count);
	}

	[Fact]
	public void cardsGrowWhenPlayedAndTurnOverForTheOpponent()
	{
		Engine.reset();
		GameObject card = new GameObject("opponentNumber1");
		Ncard number = card.AddComponent<Ncard>();
		TechCard tech = (TechCard)card.AddComponent(typeof(AttackOdd));
		card.AddComponent<FlipCard>();
		card.AddComponent<SpriteRenderer>();
		foreach (string side in new[] { "front", "back" })
		{
			GameObject face = new GameObject(side);
			face.AddComponent<SpriteRenderer>();
			face.transform.SetParent(card.transform);
		}
		card.transform.localScale = new Vector3(0.95f, 0.95f, 1);

		number.enlarge(true);
		// Thirty steps of 1/30 s make one second, long enough for the flip to pass 90 degrees.
		for (int i = 0; i < 30; i++) Engine.step(1f / 30);
		Assert.True(number.isActive && number.opponentSelected);
		Assert.Equal(1.15f, card.transform.localScale.x, 3);
		Assert.InRange(card.transform.eulerAngles.y, 90, 180);

		number.deactivate(true, false);
		for (int i = 0; i < 30; i++) Engine.step(1f / 30);
		Assert.False(number.isActive || number.opponentSelected);
		Assert.Equal(1.2f, card.transform.localScale.x, 3);
		Assert.InRange(card.transform.eulerAngles.y, 0, 90);

		// A tech card changes scale at once without any steps, and deactivating it goes back to
		// the 0.95 set above.
		tech.enlarge(false);
		Assert.True(tech.isActive);
		Assert.Equal(1.4f, card.transform.localScale.x, 3);
		tech.deactivate(false, true);
		Assert.False(tech.isActive);
		Assert.Equal(0.95f, card.transform.localScale.x, 3);
		Assert.Equal("Odd Number", tech.publicName);
		Assert.Empty(Engine.errors);
	}
}
