using System;
using System.IO;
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
		while (game.Rpg.State != Rpg.STATE.NORMAL && Time.time < 60f)
		{
			game.Do("key Return", "wait 0.5");
		}
		return game;
	}

	public Rpg Rpg { get { return GameObject.Find("Main").GetComponent<Rpg>(); } }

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

	/// <summary>Clicks the middle of the first label that reads exactly this text.</summary>
	public void ClickLabel(string text)
	{
		Match m = Regex.Match(Look(), @"label \((-?\d+),(-?\d+) (-?\d+)x(\d+)\) """ + Regex.Escape(text) + @"""\n");
		Assert.True(m.Success, "no label \"" + text + "\"");
		int w = Math.Max(int.Parse(m.Groups[3].Value), 20);
		int x = int.Parse(m.Groups[1].Value) + w / 2;
		int y = int.Parse(m.Groups[2].Value) + int.Parse(m.Groups[4].Value) / 2;
		Do("click " + x + " " + y, "wait 0.5");
	}

	/// <summary>The hero stands on map cell (x, y).</summary>
	public void At(int x, int y)
	{
		Assert.Equal(x + "," + y, Rpg.Now.x + "," + Rpg.Now.y);
	}

	public void Dispose()
	{
		if (Directory.Exists(SaveDir))
		{
			Directory.Delete(SaveDir, true);
		}
	}
}
