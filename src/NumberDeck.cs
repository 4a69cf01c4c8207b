using System.Collections.Generic;
using UnityEngine;

public class NumberDeck
{
	// number deck fields
	static public List<int> numberCards;

	/// <summary>
	/// a shuffled copy of the deck
	/// </summary>
	/// <returns></returns>
	public static List<int> makeDeck()
	{
		List<int> deck = new List<int>(numberCards);

		for (int i = 0; i < deck.Count; i++)
		{
			int temp = deck[i];
			int randomIndex = Random.Range(i, deck.Count);
			deck[i] = deck[randomIndex];
			deck[randomIndex] = temp;
		}

		return deck;
	}

	static NumberDeck()
	{
		// the numbers 0 to 9, four of each, so a hand can hold pairs and triples
		List<int> numberCards = new List<int>();

		for (int number = 0; number < 10; number++)
		{
			for (int i = 0; i < 4; i++)
			{
				numberCards.Add(number);
			}
		}

		NumberDeck.numberCards = numberCards;
	}
}
