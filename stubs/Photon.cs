// Stand-in for Photon (PUN): two host programs on this machine link over TCP on 127.0.0.1 and call each other's [PunRPC] methods.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon
{
	public class PunBehaviour : MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets { All, Others }

public class PhotonView : MonoBehaviour
{
	// one line to the other player: the method's name and its arguments; All also calls it here at once
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.send(JsonSerializer.Serialize(new Dictionary<string, object> { { "rpc", methodName }, { "args", parameters } }));
		if (target == PhotonTargets.All) call(methodName, parameters);
	}

	// calls the [PunRPC] method of that name on this object's scripts, each argument turned into its parameter's type
	internal void call(string methodName, object[] parameters)
	{
		Photon.PunBehaviour script = GetComponent<Photon.PunBehaviour>();
		MethodInfo method = Engine.find(script.GetType(), methodName);
		if (method?.GetCustomAttribute<PunRPC>() == null) return;
		ParameterInfo[] types = method.GetParameters();
		object[] arguments = parameters.Select((p, i) => p is JsonElement e ? e.Deserialize(types[i].ParameterType) : p).ToArray();
		Engine.run(() => method.Invoke(script, arguments));
	}
}

public static class PhotonNetwork
{
	class PhotonHandler : MonoBehaviour
	{
		void Update() { dispatch(); }
	}

	static TcpClient client;
	static StreamWriter writer;
	static readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
	static PhotonView leftView;
	static bool levelLoading;

	public static bool isMasterClient { get; private set; }

	/// <summary>
	/// links to the other player on 127.0.0.1, at the port the PHOTON_PORT setting gives: the first to link listens
	/// and is the master client. Gives the other player's name.
	/// </summary>
	public static string link(string playerName)
	{
		IPEndPoint at = new IPEndPoint(IPAddress.Loopback, int.Parse(Environment.GetEnvironmentVariable("PHOTON_PORT") ?? "5055"));
		client = new TcpClient();
		try
		{
			client.Connect(at);
			isMasterClient = false;
		}
		catch (SocketException)
		{
			client.Dispose();
			TcpListener listener = new TcpListener(at);
			listener.Start();
			client = listener.AcceptTcpClient();
			listener.Stop();
			isMasterClient = true;
		}
		NetworkStream stream = client.GetStream();
		writer = new StreamWriter(stream) { AutoFlush = true };
		StreamReader reader = new StreamReader(stream);
		send(JsonSerializer.Serialize(playerName));
		string otherName = JsonSerializer.Deserialize<string>(reader.ReadLine());
		received.Clear();
		new Thread(() => read(reader)) { IsBackground = true }.Start();
		// a link after a leave keeps the handler the first one made
		if (GameObject.Find("PhotonHandler") != null) return otherName;
		GameObject handler = new GameObject("PhotonHandler");
		handler.AddComponent<PhotonHandler>();
		UnityEngine.Object.DontDestroyOnLoad(handler);
		return otherName;
	}

	static void read(StreamReader reader)
	{
		try
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				received.Enqueue(line);
			}
		}
		catch (IOException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	internal static void send(string line)
	{
		lock (received)
		{
			writer?.WriteLine(line);
		}
	}

	// the master's level is loaded on the other side too
	public static void LoadLevel(string levelName)
	{
		if (writer != null && isMasterClient) send(JsonSerializer.Serialize(new Dictionary<string, string> { { "level", levelName } }));
		if (writer == null || isMasterClient) SceneManager.LoadScene(levelName);
	}

	public static void LeaveRoom(bool becomeInactive)
	{
		writer = null;
		client?.Close();
		isMasterClient = false;
	}

	static PhotonView sceneView()
	{
		return Engine.components.OfType<PhotonView>().FirstOrDefault(v => v.gameObject.activeInHierarchy);
	}

	// handles the lines received, in order, once the scene's scripts have started; lines after a level wait for its load
	static void dispatch()
	{
		while (received.TryPeek(out string line))
		{
			JsonElement message = JsonDocument.Parse(line).RootElement;
			PhotonView view = sceneView();
			if (message.TryGetProperty("level", out JsonElement level))
			{
				leftView = view;
				levelLoading = true;
				SceneManager.LoadScene(level.GetString());
			}
			else
			{
				Photon.PunBehaviour script = view?.GetComponent<Photon.PunBehaviour>();
				if (script == null || !script.started || (levelLoading && ReferenceEquals(view, leftView))) return;
				levelLoading = false;
				view.call(message.GetProperty("rpc").GetString(), message.GetProperty("args").EnumerateArray().Cast<object>().ToArray());
			}
			received.TryDequeue(out line);
		}
	}
}
