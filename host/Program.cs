// The start: a console program that does Unity's part for the game in src/. It registers the
// scene builders (Scenes.cs), loads the boot scene (or the scene named as its argument), and reads
// typed commands from standard input, one a line, running frames between them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// One Host drives a run: the constructor resets the engine's shared static state and points its
/// folders, Start loads a scene, Execute runs commands, and Look prints the frame report.
/// </summary>
public class Host
{
	/// <summary>
	/// Numbers are parsed and printed with a '.' decimal point whatever the machine's culture, so
	/// "1.5" always means 1.5.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	readonly TextWriter m_Out;
	/// <summary>
	/// Holds each save file's last write time (by full path) as of the previous SnapshotSaves call.
	/// </summary>
	Dictionary<string, DateTime> m_Saved = new Dictionary<string, DateTime>();

	public static int Main(string[] args)
	{
		string root = FindRoot();
		Host host = new Host(Path.Combine(root, "Resources"), Path.Combine(root, "save"), Console.Out);
		// The first argument, when given, names the scene to load instead of Scenes.Boot.
		host.Start(args.Length > 0 ? args[0] : Scenes.Boot);
		string line;
		// Runs until the input ends (ReadLine gives null) or a command returns false.
		while ((line = Console.ReadLine()) != null)
		{
			if (!host.Execute(line))
			{
				break;
			}
		}
		return 0;
	}

	public Host(string resources, string save, TextWriter output)
	{
		m_Out = output;
		Engine.Reset();
		// A new run starts without the game's sound player (its volume) and the ad calls, as a new process would.
		typeof(Singleton<SoundPlayer>).GetField("obj", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		// Calls is static, so it is cleared here to keep calls from an earlier Host in the same
		// process out of this run's first look.
		IMobileSdkAdsUnityPlugin.Calls.Clear();
		Engine.ResourcesPath = resources;
		Engine.PersistentDataPath = save;
		Directory.CreateDirectory(save);
		Scenes.Register();
		// The returned list is dropped: this only records the files already present, so the first
		// look reports only files written after this point.
		SnapshotSaves();
	}

	public void Start(string scene)
	{
		Engine.LoadScene(scene);
		// The loaded scene gets one frame before the first command is read.
		Engine.Frame();
	}

	/// <summary>Runs one typed command; false when the command ends the session.</summary>
	public bool Execute(string line)
	{
		// A null separator splits on any whitespace, and runs of spaces give no empty parts, so
		// "click  10 20" gives three parts.
		string[] arg = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # are skipped, so a command script can hold
		// comments.
		if (arg.Length == 0 || arg[0].StartsWith("#"))
		{
			return true;
		}
		try
		{
			switch (arg[0])
			{
			case "wait": Engine.Run(F(arg[1])); break;
			case "click": Click(0, arg); break;
			case "rclick": Click(1, arg); break;
			// "down", "move" and "up" each place the mouse and run a frame, so a drag is a down,
			// any number of moves, and an up.
			case "down": Mouse(arg); Engine.PressMouse(0); Engine.Frame(); break;
			case "move": Mouse(arg); Engine.Frame(); break;
			case "up": Mouse(arg); Engine.ReleaseMouse(0); Engine.Frame(); break;
			case "key": Engine.PressKey(Key(arg[1])); Engine.Frame(); break;
			case "hold": Engine.HoldKey(Key(arg[1])); Engine.Frame(); break;
			case "release": Engine.ReleaseKey(Key(arg[1])); Engine.Frame(); break;
			case "touch": Touch(arg); Engine.Frame(); break;
			case "type":
				// The text is everything after the 4-letter command word, inner spaces kept: "type
				// hello world" types "hello world".
				Engine.Type(line.Trim().Substring(4).Trim());
				Engine.Frame();
				break;
			case "look": Look(); break;
			case "quit": return false;
			default: m_Out.WriteLine("? unknown command: " + arg[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			m_Out.WriteLine("? bad command: " + line.Trim());
		}
		return true;
	}

	void Click(int button, string[] arg)
	{
		Mouse(arg);
		Engine.PressMouse(button);
		// The press and the release fall in separate frames, so the game sees the button down in
		// one frame and up in the next.
		Engine.Frame();
		Engine.ReleaseMouse(button);
		Engine.Frame();
	}

	// Command coordinates have (0, 0) at the top left, as GUI rects; the mouse has it at the bottom.
	static void Mouse(string[] arg)
	{
		// For example, a command y of 100 puts the mouse at y 960 - 100 = 860.
		Engine.SetMousePosition(F(arg[1]), Screen.height - F(arg[2]));
	}

	static void Touch(string[] arg)
	{
		List<Vector2> touches = new List<Vector2>();
		// Arguments are read as x y pairs; an odd last number is ignored, and "touch" alone sets
		// no touches.
		for (int i = 1; i + 1 < arg.Length; i += 2)
		{
			touches.Add(new Vector2(F(arg[i]), Screen.height - F(arg[i + 1])));
		}
		Engine.SetTouches(touches.ToArray());
	}

	static float F(string s)
	{
		return float.Parse(s, Inv);
	}

	static KeyCode Key(string name)
	{
		// The name is matched without regard to case, so "space" and "Space" give the same key.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// ---- look ----

	/// <summary>Prints the last frame: texts drawn, visible sprites, colliders that can be
	/// clicked, and what was played, logged, saved, opened or asked of the ad plug-in since the last look.</summary>
	public void Look()
	{
		m_Out.WriteLine("== frame " + Engine.FrameCount + ", time " + Time.time.ToString("0.00", Inv));
		m_Out.WriteLine("-- texts");
		foreach (GuiCall call in Engine.GuiCalls)
		{
			// Buttons with no text are left out; every other kind is printed, even with empty
			// text.
			if (!string.IsNullOrEmpty(call.Text) || call.Kind != "Button")
			{
				m_Out.WriteLine("  " + call.Kind.ToLowerInvariant() + " " + R(call.Rect) + " " + Quote(call.Text));
			}
		}
		List<string> sprites = new List<string>();
		List<string> colliders = new List<string>();
		List<string> playing = new List<string>();
		foreach (GameObject root in Engine.Roots)
		{
			// Each root's path starts with its own name, and Walk appends child names.
			Walk(root.transform, root.name, sprites, colliders, playing);
		}
		m_Out.WriteLine("-- sprites (path, sprite, screen rect, order)");
		foreach (string s in sprites)
		{
			m_Out.WriteLine("  " + s);
		}
		m_Out.WriteLine("-- colliders (path, screen rect to click)");
		foreach (string s in colliders)
		{
			m_Out.WriteLine("  " + s);
		}
		m_Out.WriteLine("-- playing (clip, volume)");
		foreach (string s in playing)
		{
			m_Out.WriteLine("  " + s);
		}
		m_Out.WriteLine("-- since the last look");
		foreach (string s in Engine.TakeJournal())
		{
			m_Out.WriteLine("  " + s);
		}
		// Lists the save files that are new or rewritten since the previous call.
		foreach (string s in SnapshotSaves())
		{
			m_Out.WriteLine("  saved: " + s);
		}
		foreach (string s in IMobileSdkAdsUnityPlugin.Calls)
		{
			m_Out.WriteLine("  ad: " + s);
		}
		// The list is cleared after printing, so each look shows only the ad calls made since the
		// one before.
		IMobileSdkAdsUnityPlugin.Calls.Clear();
	}

	void Walk(Transform t, string path, List<string> sprites, List<string> colliders, List<string> playing)
	{
		GameObject obj = t.gameObject;
		if (!Engine.IsActive(obj))
		{
			// Returning here also skips the object's whole subtree.
			return;
		}
		SpriteRenderer renderer = obj.GetComponent<SpriteRenderer>();
		// A sprite with an alpha of 0 is left out even when its renderer is enabled.
		if (renderer != null && renderer.enabled && renderer.sprite != null && renderer.color.a > 0f)
		{
			Bounds b = renderer.sprite.bounds;
			Vector3 scale = Scale(t);
			// The bounds are scaled by the accumulated scale and added to the world position
			// without rotating them.
			Vector2 center = At(t, b.center.x * scale.x, b.center.y * scale.y);
			// Abs turns a flipped (negative) scale into a positive half size.
			Vector2 half = new Vector2(Math.Abs(b.extents.x * scale.x), Math.Abs(b.extents.y * scale.y));
			sprites.Add(path + " " + renderer.sprite.name + " " + ScreenRect(center, half) + " " + renderer.sortingOrder);
		}
		BoxCollider2D box = obj.GetComponent<BoxCollider2D>();
		if (box != null && box.enabled)
		{
			Vector3 scale = Scale(t);
			Vector2 center = At(t, box.offset.x * scale.x, box.offset.y * scale.y);
			colliders.Add(path + " " + ScreenRect(center, new Vector2(Math.Abs(box.size.x * scale.x) / 2, Math.Abs(box.size.y * scale.y) / 2)));
		}
		CircleCollider2D circle = obj.GetComponent<CircleCollider2D>();
		if (circle != null && circle.enabled)
		{
			Vector3 scale = Scale(t);
			Vector2 center = At(t, circle.offset.x * scale.x, circle.offset.y * scale.y);
			// The radius is scaled by the x scale alone, and the listed rect is the square around
			// the circle.
			float r = circle.radius * Math.Abs(scale.x);
			colliders.Add(path + " " + ScreenRect(center, new Vector2(r, r)));
		}
		AudioSource source = obj.GetComponent<AudioSource>();
		if (source != null && source.isPlaying)
		{
			// isPlaying is false when clip is null, so clip is set here.
			playing.Add(source.clip.name + " " + source.volume.ToString("0.##", Inv) + (source.loop ? " loop" : ""));
		}
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			// The path grows one name per level, for example "Battle/GameBow/Sub".
			Walk(child, path + "/" + child.gameObject.name, sprites, colliders, playing);
		}
	}

	static Vector2 At(Transform t, float dx, float dy)
	{
		return new Vector2(t.position.x + dx, t.position.y + dy);
	}

	static Vector3 Scale(Transform t)
	{
		Vector3 s = new Vector3(1f, 1f, 1f);
		// Multiplies the local scales from the object up to its root, axis by axis: a local 2
		// under a parent of 0.5 gives 1.
		for (; t != null; t = t.parent)
		{
			s = new Vector3(s.x * t.localScale.x, s.y * t.localScale.y, s.z * t.localScale.z);
		}
		return s;
	}

	// A world box as a screen rect with (0, 0) at the top left: x y width height.
	static string ScreenRect(Vector2 center, Vector2 half)
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return "(no camera)";
		}
		// The world corner a is the top left (min x, max y) and b is the bottom right. With the
		// camera Scenes builds (at (3.5, 3), about 77.14 pixels per unit), a 0.7-unit box at (5.9,
		// -1.3) gives a = (428.1, 175.3) and b = (482.1, 121.3), which prints "(428,785 54x54)".
		Vector3 a = camera.WorldToScreenPoint(new Vector3(center.x - half.x, center.y + half.y, 0f));
		Vector3 b = camera.WorldToScreenPoint(new Vector3(center.x + half.x, center.y - half.y, 0f));
		// Screen.height - a.y moves the origin to the top, and a.y - b.y is positive because a is
		// the upper corner.
		return R(new Rect(a.x, Screen.height - a.y, b.x - a.x, a.y - b.y));
	}

	static string R(Rect r)
	{
		// Each value is rounded to a whole pixel, for example 428.14 prints as 428.
		return "(" + r.x.ToString("0", Inv) + "," + r.y.ToString("0", Inv) + " " + r.width.ToString("0", Inv) + "x" + r.height.ToString("0", Inv) + ")";
	}

	static string Quote(string s)
	{
		// A null text prints as "", and a newline becomes \n so each entry stays on one line.
		return "\"" + (s ?? string.Empty).Replace("\n", "\\n") + "\"";
	}

	// The save files written or changed since the last call.
	List<string> SnapshotSaves()
	{
		List<string> changed = new List<string>();
		string dir = Engine.PersistentDataPath;
		if (!Directory.Exists(dir))
		{
			return changed;
		}
		// Ordinal sorting keeps the output order the same whatever order the file system lists
		// files in.
		foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
		{
			DateTime time = File.GetLastWriteTimeUtc(file);
			DateTime before;
			// Deleted files are not reported and stay in m_Saved.
			if (!m_Saved.TryGetValue(file, out before) || before != time)
			{
				changed.Add(Path.GetRelativePath(dir, file));
				m_Saved[file] = time;
			}
		}
		return changed;
	}

	// The project folder: the first folder up from here that holds Resources/Data.
	public static string FindRoot()
	{
		// The current folder and its parents are searched before the program's own folder; if none
		// holds Resources/Data, the current folder is used.
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (Directory.Exists(Path.Combine(dir.FullName, "Resources", "Data")))
				{
					return dir.FullName;
				}
			}
		}
		return Directory.GetCurrentDirectory();
	}
}
