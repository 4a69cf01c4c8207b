/*
 * Holds the tech card names for the multiplayer deck and hands out shuffled copies. The static
 * constructor builds the list once, before first use, and makeDeck shuffles it with Shuffle before
 * copying it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TechDeck
{
	// multi player tech deck fields
	static public List<string> techCards;

	public static List<string> makeDeck()
	{
		// Shuffle reorders the shared static list in place, so techCards itself changes order on
		// every call; the returned copy can then be changed without touching it.
		List<string> deck = new List<string>(Shuffle(techCards));

		return deck; 
	}

	/// <summary>
	/// shuffle the deck
	/// </summary>
	/// <param name="techList"></param>
	/// <returns></returns>
	public static List<string> Shuffle(List<string> techList)
	{
		for (int i = 0; i < techList.Count; i++)
		{
			string temp = techList[i];
			// Unity's integer Random.Range excludes its upper bound, so randomIndex falls in [i,
			// Count - 1] and a position may keep its own item. This is a Fisher-Yates shuffle.
			int randomIndex = Random.Range(i, techList.Count);
			techList[i] = techList[randomIndex];
			techList[randomIndex] = temp;
		}

		return techList;
	}

	static TechDeck()
	{
		// addSubtract is picked up 6 times
		// multiplyDivide is picked up 6 times
		List<string> techCards = new List<string>();

		// A local list shadows the static field and is assigned to it only at the end, giving 34
		// names: 22 single cards plus the twelve repeated ones below.
		techCards.Add(TechCardType.AttackIsosceles.ToString());
		techCards.Add(TechCardType.AttackExponent.ToString());
		techCards.Add(TechCardType.AttackEven.ToString());
		techCards.Add(TechCardType.AttackScalene.ToString());
		techCards.Add(TechCardType.AttackLCM.ToString());
		techCards.Add(TechCardType.AttackOdd.ToString());
		techCards.Add(TechCardType.UnstoppableComposite.ToString());
		techCards.Add(TechCardType.UnstoppablePrime.ToString());
		techCards.Add(TechCardType.UnstoppableEquilateral.ToString());
		techCards.Add(TechCardType.UnstoppableGreater.ToString());
		techCards.Add(TechCardType.UnstoppableLess.ToString());
		techCards.Add(TechCardType.UnstoppableProbability.ToString());
		techCards.Add(TechCardType.UnstoppablePi.ToString());
		techCards.Add(TechCardType.ShieldTriangle.ToString());
		techCards.Add(TechCardType.ShieldSquare.ToString());
		techCards.Add(TechCardType.ShieldPentagon.ToString());
		techCards.Add(TechCardType.ShieldHexagon.ToString());
		techCards.Add(TechCardType.ShieldOctagon.ToString());
		techCards.Add("UltimateCircle");
		techCards.Add("UltimateParallelogram");
		techCards.Add("UltimateTriangle");
		techCards.Add(TechCardType.CounterGolden.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.AddSubtract.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());
		techCards.Add(TechCardType.MultiplyDivide.ToString());

		TechDeck.techCards = techCards;
	}
}
