using Xunit;

// What the game asks of the ad plug-in, as look lists it. m_nCharge stays 0 (unpaid), so the
// gates let the calls through: the registrations in Rpg.Awake (Rpg.cs:720-729), the banner at a
// new game (Rpg.GameLoop.cs:340-343), and the elder's script (make_data.py elder_waiting) hiding and
// showing it and asking for the full-screen ad, at most one per 300 s from -180 s, so not
// before 120 s of game time (Rpg.cs:271, Rpg.EventScenes.cs:1067-1073).
public class AdTests
{
	[Fact]
	public void LookListsTheAdCallsOfTheBootTheNewGameAndTheElder()
	{
		using (GameSession game = new GameSession())
		{
			string look = game.Do("wait 3", "look");
			Assert.Contains("  ad: registerInline(YOUR_PUBLISHER_ID, YOUR_MEDIA_ID, YOUR_BANNER_SPOT_ID)\n"
				+ "  ad: start(YOUR_BANNER_SPOT_ID)\n"
				+ "  ad: registerFullScreen(YOUR_PUBLISHER_ID, YOUR_MEDIA_ID, YOUR_FULLSCREEN_SPOT_ID)\n"
				+ "  ad: addObserver(Main)\n"
				+ "  ad: start(YOUR_FULLSCREEN_SPOT_ID)\n", look);
			Assert.DoesNotContain("show(", look);

			game.Do("click 270 620", "wait 3");
			game.ReadUntil(Rpg.STATE.NORMAL);
			Assert.Contains("  ad: show(YOUR_BANNER_SPOT_ID, IMobileSdkAdsUnityPluginAdTypeBanner, ", game.Look());

			game.Walk("Up", 5);
			game.At(5, 3);
			Assert.DoesNotContain("show(", Talk(game));       // before 120 s: no full-screen ad
			game.Do("wait 120");
			Assert.EndsWith("  ad: show(YOUR_FULLSCREEN_SPOT_ID)\n", Talk(game));
			Assert.DoesNotContain("show(", Talk(game));       // 300 s have not passed
		}
	}

	// Talks to the elder and reads his message; what look then lists, from the banner hidden on.
	static string Talk(GameSession game)
	{
		string look = game.Do("key Return", "wait 3", "look");
		Assert.Contains("Please drive it away", look);
		Assert.Matches(@"  ad: setVisibility\(\d+, False\)\n$", look);
		look = game.Do("key Return", "wait 1", "look");
		Assert.Matches(@"  ad: setVisibility\(\d+, True\)\n", look);
		return look;
	}
}
