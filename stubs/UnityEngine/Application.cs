// A stand-in for the Unity engine (not Unity's code): Application, AsyncOperation, Screen, Time,
// Debug, Random, LayerMask and Physics2D.
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

		/// <summary>Recorded in the journal as "quit"; the host decides what to do.</summary>
		public static void Quit()
		{
			Engine.Log("quit");
		}

		public static void OpenURL(string url)
		{
			Engine.Log("openurl: " + url);
		}

		/// <summary>Loads the scene in place of all loaded objects, over a few frames.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.LoadAsync(levelName, true);
		}

		/// <summary>Loads the scene beside the loaded objects, over a few frames.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.LoadAsync(levelName, false);
		}
	}

	/// <summary>A scene load in progress; a coroutine that yields it resumes once it is done.</summary>
	public class AsyncOperation
	{
		internal string sceneName;
		internal bool single;
		internal int steps;

		internal AsyncOperation()
		{
		}

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Screen
	{
		public static int width { get { return 540; } }
		public static int height { get { return 960; } }
	}

	/// <summary>Game time: a fixed step per frame (Engine.FrameTime).</summary>
	public static class Time
	{
		public static float time { get { return Engine.Time; } }
		public static float deltaTime { get { return Engine.FrameTime; } }
		public static float realtimeSinceStartup { get { return Engine.Time; } }
	}

	public static class Debug
	{
		/// <summary>Recorded in the journal as "log: ...".</summary>
		public static void Log(object message)
		{
			Engine.Log("log: " + (message == null ? "Null" : message.ToString()));
		}

		public static void Break()
		{
		}
	}

	/// <summary>Deterministic: the same sequence after each start and Engine.Reset.</summary>
	public static class Random
	{
		// xorshift32
		static uint Next()
		{
			uint x = Engine.randomState;
			x ^= x << 13;
			x ^= x >> 17;
			x ^= x << 5;
			Engine.randomState = x;
			return x;
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			float t = (Next() & 0xFFFFFF) / (float)0xFFFFFF;
			return min + (max - min) * t;
		}

		/// <summary>An int from min (included) to max (excluded); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)(min + Next() % (uint)((long)max - min));
			}
			if (min > max)
			{
				return (int)(min - Next() % (uint)((long)min - max));
			}
			return min;
		}
	}

	public struct LayerMask
	{
		/// <summary>The name Engine.SetLayerName gave the layer ("Default" for 0), or "".</summary>
		public static string LayerToName(int layer)
		{
			return Engine.layerNames.TryGetValue(layer, out string name) ? name : "";
		}
	}

	public static class Physics2D
	{
		/// <summary>The enabled 2D collider on an active object that contains the point (triggers too); the most recently added when several do.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			for (int i = Engine.colliders.Count - 1; i >= 0; i--)
			{
				Collider2D c = Engine.colliders[i];
				if (!c.destroyed && c.enabled && c.owner.activeInHierarchy && c.Contains(point))
				{
					return c;
				}
			}
			return null;
		}
	}
}
