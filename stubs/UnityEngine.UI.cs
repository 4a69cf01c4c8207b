// Stand-in for the Unity engine's UI and scene loading: texts, buttons, images, button events and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		string shown = string.Empty;
		public Color color = new Color(1, 1, 1, 1);
		public int fontSize = 14;

		public string text
		{
			get { return shown; }
			set
			{
				bool changed = value != shown;
				shown = value;
				if (changed) Engine.textChanged?.Invoke(this);
			}
		}
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public bool interactable = true;
		public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
		public Image image { get { return GetComponent<Image>(); } }
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call) { listeners.Add(call); }

		public void Invoke()
		{
			foreach (Action call in listeners)
			{
				Engine.run(call);
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		// loads at the end of the frame
		public static void LoadScene(int sceneBuildIndex) { Engine.sceneToLoad = sceneBuildIndex; }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Engine.sceneToLoad = sceneBuildIndex; }
		public static void LoadScene(string sceneName) { Engine.sceneToLoad = sceneName; }
	}
}
