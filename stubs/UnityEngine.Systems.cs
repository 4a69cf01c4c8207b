// Stand-in for the Unity engine: input, screen, physics for taps, rendering, sound, resources and saved preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, IPhonePlayer, Android }

	public static class Application
	{
		// a desktop with a mouse
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
	}

	public enum KeyCode { Q, E }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	/// <summary>
	/// the host sets a click or a key for one frame
	/// </summary>
	public static class Input
	{
		static bool mouseDown;
		static KeyCode? keyDown;

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount { get { return 0; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
		public static Touch GetTouch(int index) { throw new ArgumentException("no touches on a desktop"); }

		public static void click(Vector3 position)
		{
			mousePosition = position;
			mouseDown = true;
		}

		public static void press(KeyCode key) { keyDown = key; }

		internal static void clear()
		{
			mouseDown = false;
			keyDown = null;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
	}

	/// <summary>
	/// a 1280 x 720 window at 96 dpi
	/// </summary>
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static float dpi { get { return 96; } }
		public static bool fullScreen { get; set; }
		public static Resolution[] resolutions { get { return new[] { new Resolution { width = width, height = height } }; } }
	}

	public static class Handheld
	{
		/// <summary>
		/// Does nothing in this stub, whereas Unity makes a handheld device vibrate.
		/// </summary>
		public static void Vibrate() { }
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { return Engine.components.OfType<Camera>().FirstOrDefault(c => c.enabled); } }

		// screen units are world units here
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal bool holds(Vector2 point)
		{
			Vector3 at = transform.position;
			Vector3 scale = transform.localScale;
			return Math.Abs(point.x - at.x) <= size.x * Math.Abs(scale.x) / 2 && Math.Abs(point.y - at.y) <= size.y * Math.Abs(scale.y) / 2;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Transform transform { get { return collider.transform; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point)
		{
			return Engine.components.OfType<BoxCollider2D>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.holds(point));
		}

		/// <summary>
		/// This stub ignores direction and distance and returns whatever collider holds the origin,
		/// unlike Unity, which casts a ray along the direction.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D { collider = OverlapPoint(origin) }; }
	}

	public class Sprite : Object
	{
	}

	public class Material
	{
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Renderer : Component
	{
		public Material material { get; } = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public bool flipX;
		public string sortingLayerName = "Default";
	}

	public static class Resources
	{
		// the art is missing: a blank sprite named by its path
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Never gives null in this stub, unlike Unity, which gives null for a path with no
			// asset.
			Object asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
			asset.name = path;
			return asset;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
	}

	public class Animator : Behaviour
	{
		// nothing is drawn, so nothing animates
		public void SetBool(string name, bool value) { }
	}

	public class ParticleSystem : Component
	{
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
		}

		bool emitting;
		public bool isPlaying { get; private set; }
		public EmissionModule emission { get { return new EmissionModule { system = this }; } }

		public void Play() { isPlaying = emitting; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Plays nothing in this stub, whereas Unity plays the clip at the given volume.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}

	/// <summary>
	/// integers saved in a file, so they last from one run to the next; the PLAYER_PREFS setting names the file
	/// </summary>
	public static class PlayerPrefs
	{
		static string path { get { return Environment.GetEnvironmentVariable("PLAYER_PREFS") ?? "playerprefs.txt"; } }

		static Dictionary<string, int> read()
		{
			if (!File.Exists(path)) return new Dictionary<string, int>();
			return File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
		}

		public static bool HasKey(string key) { return read().ContainsKey(key); }

		public static int GetInt(string key) { return read().TryGetValue(key, out int value) ? value : 0; }

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> values = read();
			values[key] = value;
			File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
		}
	}
}
