using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

/// <summary>
/// the other player, played by the test over the same link as a second host would
/// </summary>
public class Peer
{
	readonly TcpClient client;
	readonly StreamWriter writer;
	readonly List<JsonElement> received = new List<JsonElement>();
	int next;

	Peer(TcpClient client)
	{
		this.client = client;
		writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
		StreamReader reader = new StreamReader(client.GetStream());
		writer.WriteLine(JsonSerializer.Serialize("peer"));
		reader.ReadLine();
		new Thread(() =>
		{
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					lock (received) received.Add(JsonDocument.Parse(line).RootElement);
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
		}) { IsBackground = true }.Start();
	}

	// clicks multi in the menu; the game is the master when it links first
	public static Peer link(Play play, bool gameIsMaster)
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		Environment.SetEnvironmentVariable("PHOTON_PORT", port.ToString());
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		if (!gameIsMaster) listener.Start();
		Task<Peer> peer = Task.Run(() => new Peer(gameIsMaster ? connect(port) : listener.AcceptTcpClient()));
		play.player.open(0);
		play.click("multi");
		play.run(2 * Play.frame);
		listener.Stop();
		return peer.Result;
	}

	static TcpClient connect(int port)
	{
		while (true)
		{
			try
			{
				return new TcpClient("127.0.0.1", port);
			}
			catch (SocketException)
			{
				Thread.Sleep(10);
			}
		}
	}

	public void send(string method, params object[] args)
	{
		writer.WriteLine(JsonSerializer.Serialize(new Dictionary<string, object> { { "rpc", method }, { "args", args } }));
		// the game reads it on its own thread before the frames go on
		Thread.Sleep(50);
	}

	// runs the game's frames until it sends this RPC, and gives its arguments
	public JsonElement[] expect(Play play, string method, float seconds = 20)
	{
		for (float t = 0; t < seconds; t += Play.frame)
		{
			lock (received)
			{
				int found = received.FindIndex(next, m => m.GetProperty("rpc").GetString() == method);
				if (found >= 0)
				{
					next = found + 1;
					return received[found].GetProperty("args").EnumerateArray().ToArray();
				}
			}
			play.run(Play.frame);
			Thread.Sleep(1);
		}
		throw new Xunit.Sdk.XunitException("the game did not send " + method);
	}

	public void close()
	{
		PhotonNetwork.LeaveRoom(true);
		client.Close();
	}
}
