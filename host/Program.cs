using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// the start: opens the menu, then runs about 30 frames a second and reads a command a line from standard input
/// </summary>
public static class Program
{
	const float frameTime = 1f / 30;

	public static void Main(string[] args)
	{
		Player player = new Player(args.Length > 0 ? args[0] : "player");
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				commands.Add(line);
			}
			commands.Add("quit");
		}) { IsBackground = true }.Start();

		player.open(0);
		Stopwatch clock = Stopwatch.StartNew();
		while (true)
		{
			while (commands.TryTake(out string line))
			{
				if (line.Trim() == "quit") return;
				if (line.Trim().Length > 0) player.command(line);
			}
			player.step(frameTime);
			int rest = (int)(frameTime * 1000 - clock.ElapsedMilliseconds);
			if (rest > 0) Thread.Sleep(rest);
			clock.Restart();
		}
	}
}
