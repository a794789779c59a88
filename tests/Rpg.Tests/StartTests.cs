using Xunit;

// The start: loading screen, title, a new game on the first map, the hero walking.
public class StartTests
{
	[Fact]
	public void LoadingNumberThenTitleThenANewGameWhereTheHeroWalks()
	{
		using (GameSession game = new GameSession())
		{
			Assert.Matches(@"StartScene/Num/Num0 num4_\d", game.Do("wait 0.05", "look"));

			string title = game.Do("wait 3", "look");
			Assert.Equal(Rpg.STATE.TITLE, game.Rpg.State);
			Assert.Contains("Main/System/System title2_2", title);
			Assert.Contains("theme14 1 loop", title);

			game.Do("click 270 620", "wait 3");
			Assert.Contains("You have come to the town of Willow.", game.Look());
			game.ReadUntil(Rpg.STATE.NORMAL);
			Assert.Contains("village04 0.75 loop", game.Look());         // the sound setting 4 (SetVolume)
			int x = game.HeroOnScreen().X;

			game.Walk("Right");
			game.At(6, 8);
			Assert.True(game.HeroOnScreen().X > x);
		}
	}
}
