using System.Text.RegularExpressions;
using Xunit;

// The start: loading screen, title, a new game on the first map, the hero walking.
public class StartTests
{
	// The hero is the event sprite drawn at sorting order 4: its screen x.
	static int HeroX(string look)
	{
		Match m = Regex.Match(look, @"Main/Event/Event\d+ chara_\d+ \((-?\d+),-?\d+ \d+x\d+\) 4\n");
		Assert.True(m.Success, "the hero is not drawn");
		return int.Parse(m.Groups[1].Value);
	}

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
			while (game.Rpg.State != Rpg.STATE.NORMAL && UnityEngine.Time.time < 60f)
			{
				game.Do("key Return", "wait 0.5");
			}
			Point before = game.Rpg.Now.Clone();
			int x = HeroX(game.Look());

			game.Do("key RightArrow", "wait 1");
			Assert.Equal(before.x + 1, game.Rpg.Now.x);
			Assert.Equal(before.y, game.Rpg.Now.y);
			Assert.True(HeroX(game.Look()) > x);
		}
	}
}
