using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The game as a player runs it: the host's scene builders and the real classes, typed commands
// in, what `look` prints out. Each session saves into a folder of its own.
sealed class GameSession : IDisposable
{
	readonly StringWriter m_Out = new StringWriter();
	public readonly string SaveDir = Path.Combine(Path.GetTempPath(), "rpg-test-" + Guid.NewGuid().ToString("N"));
	public readonly Host Host;

	public GameSession(string scene = Scenes.Boot)
	{
		Host = new Host(TestGame.Resources, SaveDir, m_Out);
		Host.Start(scene);
	}

	/// <summary>From the boot scene through the title's start button to the first map, with the
	/// opening event's message read.</summary>
	public static GameSession NewGame()
	{
		GameSession game = new GameSession();
		game.Do("wait 3", "click 270 620", "wait 3");
		game.ReadUntil(Rpg.STATE.NORMAL);
		return game;
	}

	/// <summary>A second session on this one's save files, copied before its boot reads them.</summary>
	public GameSession SecondSession()
	{
		GameSession second = new GameSession();
		string to = Path.Combine(second.SaveDir, "data");
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(Path.Combine(SaveDir, "data")))
		{
			File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
		}
		return second;
	}

	/// <summary>The game's Rpg, also while a battle has switched "Main" off.</summary>
	public Rpg Rpg { get { return Engine.Roots.First(r => r.name == "Main").GetComponent<Rpg>(); } }

	/// <summary>The Rpg's party data, reached from outside the game only to set up what a roll or a
	/// long fight would otherwise decide (the hero's HP and EXP, the counter chance).</summary>
	public CharaCtr Party
	{
		get { return (CharaCtr)typeof(Rpg).GetField("m_CharaCtr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Rpg); }
	}

	/// <summary>Runs the commands; returns what they printed.</summary>
	public string Do(params string[] commands)
	{
		m_Out.GetStringBuilder().Clear();
		foreach (string command in commands)
		{
			Host.Execute(command);
		}
		return m_Out.ToString();
	}

	public string Look()
	{
		return Do("look");
	}

	/// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
	public void WaitFor(Func<bool> done, float seconds = 5f)
	{
		float end = Time.time + seconds;
		while (!done() && Time.time < end)
		{
			Do("wait 0.1");
		}
		Assert.True(done(), "still waiting at " + Time.time);
	}

	/// <summary>Runs the game until a look shows the text, or the other one (at most the given
	/// seconds); returns all the looks.</summary>
	public string Until(string text, float seconds = 5f, string other = null)
	{
		StringBuilder all = new StringBuilder();
		float end = Time.time + seconds;
		string look = "";
		while (!look.Contains(text) && (other == null || !look.Contains(other)))
		{
			Assert.True(Time.time < end, "not seen in " + seconds + " s: " + text);
			look = Do("wait 0.1", "look");
			all.Append(look);
		}
		return all.ToString();
	}

	/// <summary>Waits for a message to be typed out, then the confirm key.</summary>
	public void Read()
	{
		WaitFor(() => Rpg.State == Rpg.STATE.WAIT);
		Do("key Return", "wait 0.1");
	}

	/// <summary>The confirm key every half second, through the messages, until the game is in this
	/// state.</summary>
	public void ReadUntil(Rpg.STATE state)
	{
		float end = Time.time + 30f;
		while (Rpg.State != state && Time.time < end)
		{
			Do("key Return", "wait 0.5");
		}
		Assert.Equal(state, Rpg.State);
	}

	/// <summary>The arrow key of this direction (Up, Down, Left or Right), one step each time.</summary>
	public void Walk(string direction, int steps = 1)
	{
		for (int i = 0; i < steps; i++)
		{
			Do("key " + direction + "Arrow", "wait 0.5");
		}
	}

	/// <summary>From the town's rows 8 to 11: through the south gate at (5, 12) to the field's
	/// entrance (5, 11).</summary>
	public void ToTheField()
	{
		Walk(Rpg.Now.x < 5 ? "Right" : "Left", Math.Abs(Rpg.Now.x - 5));
		Walk("Down", 12 - Rpg.Now.y);
		Assert.Contains("log: strMap = Data/field", Do("wait 1.5", "look"));
		At(5, 11);
	}

	/// <summary>The hero stands on map cell (x, y).</summary>
	public void At(int x, int y)
	{
		Assert.Equal(x + "," + y, Rpg.Now.x + "," + Rpg.Now.y);
	}

	/// <summary>The screen point (left, top) where the hero is drawn: the event sprite at sorting
	/// order 4.</summary>
	public (int X, int Y) HeroOnScreen()
	{
		Match m = Regex.Match(Look(), @"Main/Event/Event\d+ chara_\d+ \((-?\d+),(-?\d+) \d+x\d+\) 4\n");
		Assert.True(m.Success, "the hero is not drawn");
		return (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
	}

	/// <summary>The pad's menu button, then the top menu's button (0 items, 1 equipment, 2 status,
	/// 3 system), if one is given.</summary>
	public void OpenMenu(int button = -1)
	{
		Do("click 270 758", "wait 1");
		if (button >= 0)
		{
			TopButton(button);
		}
	}

	/// <summary>In the top menu: its button (0 items, 1 equipment, 2 status, 3 system).</summary>
	public void TopButton(int button)
	{
		Do("click 400 " + (197 + 66 * button), "wait 1");
	}

	/// <summary>In the top menu: the code icon, then the code typed.</summary>
	public void EnterCode(string code)
	{
		Do("click 70 215", "wait 0.5", "type " + code, "wait 1.5");
	}

	/// <summary>Clicks the middle of the first label that reads exactly this text.</summary>
	public void ClickLabel(string text)
	{
		ClickMiddle(@"label \((-?\d+),(-?\d+) (-?\d+)x(\d+)\) """ + Regex.Escape(text) + @"""\n", "no label \"" + text + "\"");
	}

	/// <summary>Clicks the middle of the first sprite drawn with this name.</summary>
	public void ClickSprite(string sprite)
	{
		ClickMiddle(" " + Regex.Escape(sprite) + @" \((-?\d+),(-?\d+) (\d+)x(\d+)\)", "no sprite " + sprite);
	}

	void ClickMiddle(string rect, string missing)
	{
		Match m = Regex.Match(Look(), rect);
		Assert.True(m.Success, missing);
		int w = Math.Max(int.Parse(m.Groups[3].Value), 20);
		int x = int.Parse(m.Groups[1].Value) + w / 2;
		int y = int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[4].Value) / 2;
		Do("click " + x + " " + y, "wait 0.5");
	}

	public void Dispose()
	{
		if (Directory.Exists(SaveDir))
		{
			Directory.Delete(SaveDir, true);
		}
	}
}
