using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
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

	public Play(int seed = 1)
	{
		Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs"));
		UnityEngine.Random.InitState(seed);
		player = new Player("tester") { output = lines.Add };
	}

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
