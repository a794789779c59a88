using Xunit;

// Enhancing equipment with a gem from the item menu (MenuEnhance, MenuRunEnhance, CheckEnhance).
public class EnhanceTests
{
	[Fact]
	public void AnArmorGemRaisesTheChosenShieldByOneAndIsUsedUp()
	{
		using (GameSession game = GameSession.NewGame())
		{
			// The code gives one of each gem.
			game.OpenMenu();
			game.EnterCode("ナス与一");
			game.Do("key Return", "wait 0.5");
			game.TopButton(0);

			game.ClickLabel("Armor Gem");
			game.ClickLabel("使用する");
			// The armor gem leaves the bow out: row 0 is the shield, equipment slot 1.
			game.ClickLabel("盾");
			string screen = game.Look();
			Assert.Contains("\"Wood Shield\"", screen);
			Assert.Contains("\"+0  →  +1\"", screen);
			Assert.Contains("\"成功率  100%\"", screen);

			game.ClickLabel("はい");
			game.Do("wait 4");
			Assert.Contains("Wood Shield+1への強化に成功した！", game.Look());

			// Back in the item list the gem is gone and the others are left.
			game.Do("key Return", "wait 0.5");
			string items = game.Look();
			Assert.DoesNotContain("\"Armor Gem\"", items);
			Assert.Contains("\"Bow Gem\"", items);
			Assert.Contains("\"Prism Gem\"", items);

			// The equipment menu: the shield is +1 and the bow is as it was.
			game.Do("key Escape", "wait 0.5");
			game.TopButton(1);
			string equip = game.Look();
			Assert.Contains("\"Wood Shield+1\"", equip);
			Assert.Contains("\"Short Bow\"", equip);
		}
	}
}
