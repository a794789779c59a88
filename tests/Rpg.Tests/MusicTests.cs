/*
 * Tests background-music fades by resetting the static Engine, starting tracks through a
 * SoundPlayer and advancing game time frame by frame while ticking the player. Each test then
 * finds the AudioSource among the engine roots by clip name and checks its volume and playing
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Background music: SoundPlayer keeps the current track and the one fading out, each a BGMPlayer.
public class MusicTests
{
	static SoundPlayer NewPlayer()
	{
		// Engine is static and shared by all tests, so it is reset before each test builds its
		// player.
		Engine.Reset();
		Engine.ResourcesPath = TestGame.Resources;
		return new SoundPlayer();
	}

	// Runs the frames of that much game time, ticking the fades as Rpg.Update does.
	static void Run(SoundPlayer player, float seconds)
	{
		// Float steps of FrameTime can round to one extra frame.
		for (float t = 0f; t < seconds; t += Engine.FrameTime)
		{
			Engine.Frame();
			player.Update();
		}
	}

	static AudioSource Track(string clip)
	{
		foreach (GameObject root in Engine.Roots)
		{
			AudioSource source = root.GetComponent<AudioSource>();
			if (source != null && source.clip != null && source.clip.name == clip)
			{
				return source;
			}
		}
		return null;
	}

	[Fact]
	public void CrossFadeStopsTheOldTrackAndBringsInTheNew()
	{
		SoundPlayer player = NewPlayer();
		player.PlayBGM("bgm019", 0f);
		Run(player, 0.1f);
		AudioSource title = Track("theme14");
		Assert.True(title.isPlaying);
		Assert.Equal(1f, title.volume);

		player.PlayBGM("bgm013", 1f);
		// Halfway through the one-second fade, so both volumes are checked against a loose range.
		Run(player, 0.5f);
		AudioSource village = Track("village09");
		Assert.InRange(title.volume, 0.3f, 0.7f);
		Assert.InRange(village.volume, 0.3f, 0.7f);

		// 0.5 plus 0.6 seconds passes the fade's end.
		Run(player, 0.6f);
		Assert.False(title.isPlaying);
		Assert.True(village.isPlaying);
		Assert.Equal(1f, village.volume);
	}

	[Fact]
	public void PauseAndResumeKeepTheTrackAndItsVolume()
	{
		SoundPlayer player = NewPlayer();
		player.SetVolume(0.5f);
		player.PlayBGM("bgm019", 0f);
		Run(player, 0.1f);
		player.ChangeVolume(0.5f, 0f);
		Run(player, 0.1f);
		AudioSource title = Track("theme14");
		// Expected 0.25 is SetVolume 0.5 times ChangeVolume 0.5.
		Assert.Equal(0.25f, title.volume);

		player.PauseBGM();
		Run(player, 1f);
		Assert.False(title.isPlaying);

		// With no name, PlayBGM resumes the paused track.
		player.PlayBGM();
		Run(player, 0.1f);
		Assert.True(title.isPlaying);
		Assert.Equal(0.25f, title.volume);
	}
}
