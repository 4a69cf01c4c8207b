using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// a game run through the host's scenes at a fixed frame step, with the stand-in's Random seeded and preferences in a fresh file
/// </summary>
public class Play
{
	public const float frame = 1f / 30;
	public readonly Player player;
	public readonly List<string> lines = new List<string>();

	static readonly List<int> numberCards = NumberDeck.numberCards;
	static readonly List<string> techCards = TechDeck.techCards;

	public Play(int seed = 1)
	{
		NumberDeck.numberCards = numberCards;
		TechDeck.techCards = techCards;
		Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		UnityEngine.Random.InitState(seed);
		player = new Player("tester") { output = lines.Add };
	}

	// the decks hold only this number and this tech card from now on
	public void deal(int number, string tech)
	{
		NumberDeck.numberCards = Enumerable.Repeat(number, 40).ToList();
		TechDeck.techCards = Enumerable.Repeat(tech, 34).ToList();
	}

	// a match against the computer, started as rock-paper-scissors leaves it
	public void match(bool startFirst)
	{
		player.open(0);
		find<Preferences>("GameStateObject").startFirst = startFirst;
		SceneManager.LoadScene(2);
		run(2 * frame);
	}

	// another tech card in this place, put there as the game replaces a used one
	public void swap(string place, string tech)
	{
		GameObject card = GameObject.Find(place);
		UnityEngine.Object.Destroy(card.GetComponent<TechCard>());
		run(frame);
		card.AddComponent(typeof(TechCard).Assembly.GetType(tech));
	}

	// sets the numbers of the cards named prefix1, prefix2, ...
	public static void numbers(string prefix, params int[] values)
	{
		for (int i = 0; i < values.Length; i++)
		{
			find<Ncard>(prefix + (i + 1)).value = values[i];
		}
	}

	public bool printed(string line) { return lines.Contains(line); }

	public void run(float seconds)
	{
		for (float t = 0; t < seconds; t += frame)
		{
			player.step(frame);
		}
	}

	// runs frames until the text shows what is asked, or fails after the time given
	public void until(string name, string shown, float seconds = 60)
	{
		for (float t = 0; t < seconds && text(name) != shown; t += frame)
		{
			player.step(frame);
		}
		Assert.Equal(shown, text(name));
	}

	public void tap(string name)
	{
		player.command("tap " + name);
		player.step(frame);
	}

	public void click(string name)
	{
		player.command("click " + name);
		player.step(frame);
	}

	public static T find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	public static string text(string name) { return find<Text>(name).text; }
}
