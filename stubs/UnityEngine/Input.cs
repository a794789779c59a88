// A stand-in for the Unity engine (not Unity's code): Input (mouse, keys, axes, touches) as the host
// sets it for the following frames, and the on-screen keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Input reads only what the host set through Engine, and InputState.BeginFrame applies it at
	/// the start of each frame. KeyCode lists just a few keys with Unity's numbers, unlike Unity's
	/// full list.
	/// </summary>
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Space = 32,
		F = 102,
		S = 115,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
	}

	/// <summary>
	/// Only Began and Moved exist here, unlike Unity, which also has Stationary, Ended and
	/// Canceled. A touch held past its first frame reports Moved even when it has not moved, and a
	/// lifted touch simply drops out of touchCount.
	/// </summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
	}

	public struct Touch
	{
		internal Touch(Vector2 position, TouchPhase phase)
		{
			this.position = position;
			this.phase = phase;
		}

		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		/// <summary>The mouse in screen pixels, origin bottom-left.</summary>
		public static Vector3 mousePosition { get { return InputState.mouse; } }

		public static bool GetMouseButton(int button) { return InputState.Flag(InputState.mouseHeld, button); }
		public static bool GetMouseButtonDown(int button) { return InputState.Flag(InputState.mouseDown, button); }
		public static bool GetMouseButtonUp(int button) { return InputState.Flag(InputState.mouseUp, button); }

		public static bool GetKeyDown(KeyCode key) { return InputState.keyDown.Contains((int)key); }

		/// <summary>"Horizontal" and "Vertical", -1..1: the held keys (arrows, and S down).</summary>
		public static float GetAxisRaw(string axisName)
		{
			if (axisName == "Horizontal")
			{
				return Held(KeyCode.RightArrow) - Held(KeyCode.LeftArrow);
			}
			if (axisName == "Vertical")
			{
				return Held(KeyCode.UpArrow) - Math.Max(Held(KeyCode.DownArrow), Held(KeyCode.S));
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		static float Held(KeyCode key)
		{
			return InputState.keyHeld.Contains((int)key) ? 1f : 0f;
		}

		public static int touchCount { get { return InputState.touches.Length; } }

		public static Touch GetTouch(int index)
		{
			return InputState.touches[index];
		}
	}

	// What the host asked for, applied at the start of each frame. Events for one button or key
	// take effect one per frame, in order, so a press and a release never fall in the same frame.
	internal static class InputState
	{
		internal const int MouseDown = 0, MouseUp = 1, KeyPress = 2, KeyHold = 3, KeyRelease = 4;

		internal static Vector3 mouse;
		internal static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		internal static readonly HashSet<int> keyDown = new HashSet<int>(), keyHeld = new HashSet<int>();
		internal static Touch[] touches = new Touch[0];

		static readonly List<(int kind, int code)> pending = new List<(int kind, int code)>();
		static Vector3 nextMouse;
		static Vector2[] touchPositions = new Vector2[0];
		static int[] touchAges = new int[0];

		internal static bool Flag(bool[] flags, int button)
		{
			return button >= 0 && button < flags.Length && flags[button];
		}

		internal static void SetMouse(float x, float y) { nextMouse = new Vector3(x, y, 0f); }
		internal static void Queue(int kind, int code) { pending.Add((kind, code)); }

		internal static void SetTouches(Vector2[] positions)
		{
			positions = positions ?? new Vector2[0];
			int[] ages = new int[positions.Length];
			for (int i = 0; i < ages.Length && i < touchAges.Length; i++)
			{
				ages[i] = touchAges[i];
			}
			touchPositions = (Vector2[])positions.Clone();
			touchAges = ages;
		}

		internal static void BeginFrame()
		{
			Array.Clear(mouseDown, 0, mouseDown.Length);
			Array.Clear(mouseUp, 0, mouseUp.Length);
			keyDown.Clear();
			mouse = nextMouse;

			HashSet<(bool, int)> changed = new HashSet<(bool, int)>();
			List<(int kind, int code)> later = new List<(int kind, int code)>();
			foreach ((int kind, int code) e in pending)
			{
				bool isMouse = e.kind == MouseDown || e.kind == MouseUp;
				if (!changed.Add((isMouse, e.code)))
				{
					later.Add(e);
					continue;
				}
				switch (e.kind)
				{
					case MouseDown:
						if (e.code >= 0 && e.code < 3 && !mouseHeld[e.code])
						{
							mouseHeld[e.code] = mouseDown[e.code] = true;
						}
						break;
					case MouseUp:
						if (e.code >= 0 && e.code < 3 && mouseHeld[e.code])
						{
							mouseHeld[e.code] = false;
							mouseUp[e.code] = true;
						}
						break;
					case KeyPress:
						keyDown.Add(e.code);
						break;
					case KeyHold:
						if (keyHeld.Add(e.code))
						{
							keyDown.Add(e.code);
						}
						break;
					case KeyRelease:
						keyHeld.Remove(e.code);
						break;
				}
			}
			pending.Clear();
			pending.AddRange(later);

			touches = new Touch[touchPositions.Length];
			for (int i = 0; i < touches.Length; i++)
			{
				touchAges[i]++;
				touches[i] = new Touch(touchPositions[i], touchAges[i] == 1 ? TouchPhase.Began : TouchPhase.Moved);
			}
		}

		internal static void Clear()
		{
			pending.Clear();
			mouse = nextMouse = new Vector3(0f, 0f, 0f);
			Array.Clear(mouseHeld, 0, 3);
			Array.Clear(mouseDown, 0, 3);
			Array.Clear(mouseUp, 0, 3);
			keyDown.Clear();
			keyHeld.Clear();
			touches = new Touch[0];
			touchPositions = new Vector2[0];
			touchAges = new int[0];
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default = 0,
	}

	/// <summary>An on-screen keyboard; the host types into it with Engine.Type.</summary>
	public class TouchScreenKeyboard
	{
		internal TouchScreenKeyboard()
		{
		}

		public string text { get; set; }
		public bool done { get; internal set; }

		public static bool visible
		{
			get { return Engine.keyboard != null && !Engine.keyboard.done; }
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			TouchScreenKeyboard keyboard = new TouchScreenKeyboard();
			keyboard.text = text ?? "";
			Engine.keyboard = keyboard;
			return keyboard;
		}
	}
}
