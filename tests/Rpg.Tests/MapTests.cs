using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The jobs on the map, played from a new game in the town (11 x 13 cells, the hero at (5, 8), the
// view's left-up corner at (2, 4)): tapping to walk, talking, text, choices, treasure, warps, the
// mini map, emotions, footprints, the topic slideshow, name entry, images, toggle, radio, party.
public class MapTests
{
	// A tap walks the hero by the route finder, around what blocks the straight line; a tap on a
	// cell no route reaches leaves him where he is; the back key stops the walk; a tap on an
	// adjacent event faces it and starts it.
	[Fact]
	public void TapWalksAroundWhatBlocksTheLineAndStartsAnAdjacentEvent()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.At(5, 8);
			// (8, 8): the save crystal at (7, 8) stands in the straight line.
			string look = game.Do(Tap(game, 8, 8), "wait 0.2", "look");
			Match mark = Regex.Match(look, @"Main/System/Tap Effect_p034s_\d+ \((\d+),(\d+) (\d+)x(\d+)\)");
			Assert.True(mark.Success, "no marker");
			int[] m = new int[4];
			for (int i = 0; i < 4; i++)
			{
				m[i] = int.Parse(mark.Groups[i + 1].Value);
			}
			Assert.InRange(m[0] + m[2] / 2, 500, 502);          // on cell (6, 4) of the view
			Assert.InRange(m[1] + m[3] / 2, 363, 365);
			bool round = false;
			game.WaitFor(() =>
			{
				round |= game.Rpg.Now.y != 8;
				return game.Rpg.Now.x == 8 && game.Rpg.Move == 8;
			});
			game.At(8, 8);
			Assert.True(round, "the hero walked through the crystal");
			Assert.DoesNotContain("Main/System/Tap", game.Look());

			// A tree (no event beside it to walk to): no route, no marker.
			look = game.Do(Tap(game, 10, 6), "wait 1", "look");
			game.At(8, 8);
			Assert.DoesNotContain("Main/System/Tap", look);

			// The back key stops a walk after the step under way.
			game.Do(Tap(game, 8, 11), "wait 0.1", "key Escape", "wait 1.5");
			game.At(8, 9);
			Assert.DoesNotContain("Main/System/Tap", game.Look());
			game.Do(Tap(game, 8, 8));
			game.WaitFor(() => game.Rpg.Now.y == 8 && game.Rpg.Move == 8);

			// The crystal, next to him: he turns to it and its script starts.
			game.Do(Tap(game, 7, 8), "wait 1.5");
			Assert.Contains("A save crystal glows.", game.Look());
			game.At(8, 8);
		}
	}

	// A pinch out opens the mini map, a pinch in closes it; on it, a tap on a cell no route reaches
	// (the islet in the pond at (1, 4)) shows a cross for a second and leaves the hero still; a tap
	// on a reachable cell closes the map and walks him there.
	[Fact]
	public void MiniMapOpensByPinchAndWalksToATappedCellItCanReach()
	{
		using (GameSession game = GameSession.NewGame())
		{
			string[] pinchOut = { "touch 200 300 340 300", "touch 100 300 440 300", "touch", "wait 0.5" };
			string[] pinchIn = { "touch 100 300 440 300", "touch 200 300 340 300", "touch", "wait 0.5" };
			game.Do(pinchOut);
			Assert.Contains("Main/MiniMap/MiniMap", game.Look());

			string look = game.Do(MiniTap(game, 1, 4), "wait 0.1", "look");
			Assert.Contains("Main/MiniMap/Cross", look);
			Assert.Contains("Main/MiniMap/MiniMap", look);
			Assert.DoesNotContain("Main/MiniMap/Cross", game.Do("wait 1.1", "look"));
			game.At(5, 8);

			game.Do(pinchIn);
			Assert.DoesNotContain("Main/MiniMap/MiniMap", game.Look());
			game.At(5, 8);

			game.Do(pinchOut);
			look = game.Do(MiniTap(game, 9, 2), "wait 0.1", "look");
			Assert.DoesNotContain("Main/MiniMap/MiniMap", look);
			game.WaitFor(() => game.Rpg.Now.x == 9 && game.Rpg.Now.y == 2 && game.Rpg.Move == 8, 8f);
		}
	}

	// The confirm key starts the talk event in front of the hero (RETURN_BOOT, the direction he
	// faces); Mira turns to him; her text shows her name apart and two lines with her face; the name
	// pad refuses an empty name, takes kana and a voicing mark, passes over the blank cells at the end
	// of its last row, and the name replaces %n; her emotion holds the script; a choice picks its
	// branch; talking again takes the branch her switch now gives; six steps later she faces down
	// again. The opening's switch page, empty and without a sprite (RA_REPLACE, NORMAL), makes that
	// event vanish, while Mira's page shown without a switch (NOT_EMERGE) stays.
	[Fact]
	public void TalkReadChooseAndNameTheHero()
	{
		using (GameSession game = GameSession.NewGame())
		{
			EventCtr events = game.Rpg.EventCtr;
			Assert.Null(game.Rpg.GetRealEvent(events.GetEventRoot(events.GetNumber(5, 8))));
			Assert.NotNull(game.Rpg.GetRealEvent(events.GetEventRoot(events.GetNumber(3, 6))));

			game.Walk("Left");
			game.Walk("Up", 2);
			game.Walk("Left");
			game.At(4, 6);
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			game.Do("key Return");
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			string look = game.Look();
			Assert.Matches(@"label \(30,550 \d+x\d+\) "" Mira""", look);
			Assert.Matches(@"label \(30,586 \d+x\d+\) ""Welcome to Willow, traveller!""", look);
			Assert.Matches(@"label \(30,622 \d+x\d+\) ""May I ask your name\?""", look);
			Assert.Contains("Main/Common/Face faces_0", look);
			Assert.Matches("^chara_1[5-7]$", SpriteOn(game, look, 3, 6));   // Mira faces right

			game.Read();
			string pad = "NamePad name_0";
			string confirm = "click 413 704";
			Assert.Contains(pad, game.Do(confirm, "look"));                 // nothing typed yet
			look = game.Do("click 76 245", "click 121 287", "click 76 709", "click 166 709", "look");   // ア キ ゛ blank
			Assert.Contains("\"ア\"", look);
			Assert.Contains("\"ギ\"", look);
			Assert.DoesNotContain("error:", look);
			game.Do(confirm);
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			look = game.Look();
			Assert.DoesNotContain(pad, look);
			Assert.Contains("\"アギ... what a fine name!\"", look);

			game.Read();
			look = game.Do("wait 0.5", "look");
			Match mira = Regex.Match(look, @"Main/Event/Event\d+ chara_1[5-7] \((\d+),(\d+) ");
			Match emotion = Regex.Match(look, @"Main/System/Emotion emotion_\d+ \((\d+),(\d+) ");
			Assert.True(mira.Success && emotion.Success, "no emotion over Mira");
			Assert.Equal(mira.Groups[1].Value, emotion.Groups[1].Value);
			Assert.InRange(int.Parse(mira.Groups[2].Value) - int.Parse(emotion.Groups[2].Value), 92, 94);
			Assert.Contains("アギ... what a fine name!", look);           // the script waits
			game.Until("Shall I tell you about the field?");

			game.Read();
			Assert.Equal(Rpg.STATE.SELECT, game.Rpg.State);
			look = game.Look();
			Assert.Contains("\"Yes\"", look);
			game.ClickLabel("No");
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			look = game.Look();
			Assert.Contains("Come back any time.", look);
			Assert.DoesNotContain("Wild rabbits", look);
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL);

			game.Do("key Return");
			game.Until("Good luck, アギ!");

			game.Read();
			game.Walk("Right", 4);
			game.Walk("Down");
			Assert.Matches("^chara_1[5-7]$", SpriteOn(game, game.Look(), 3, 6));   // five steps away
			game.Walk("Down");
			Assert.Matches("^chara_2[7-9]$", SpriteOn(game, game.Look(), 3, 6));   // the sixth: down again
		}
	}

	// A tap on a chest away from the hero walks him to its free side, turns him to it and opens it,
	// though its page has no sprite (RA_REPLACE) and no commands; the chest shows open and gives
	// its money; an open chest gives nothing more.
	[Fact]
	public void TappedChestOpensOnceAndGivesItsMoney()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Walk("Up", 5);
			game.Walk("Right", 3);
			game.At(8, 3);
			game.Do(Tap(game, 9, 1));
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			game.At(9, 2);
			string look = game.Look();
			Assert.Contains("Robinは宝箱をあけた。", look);
			Assert.Equal("tiles_up_0", SpriteOn(game, look, 9, 1));

			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			look = game.Look();
			Assert.Contains("100Ｇを手にいれた。", look);
			Assert.Equal("tiles_up_1", SpriteOn(game, look, 9, 1));
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL);

			look = game.Do("key Return", "wait 1", "look");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			Assert.DoesNotContain("label", look);
			Assert.Equal("tiles_up_1", SpriteOn(game, look, 9, 1));
		}
	}

	// A chest holding equipment the hero can wear offers to equip it after the loot text; yes puts
	// it on and tells the gain.
	[Fact]
	public void ChestWithEquipmentOffersToEquipIt()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.ToTheField();
			game.Walk("Right", 4);
			game.Walk("Up", 10);
			game.At(9, 2);
			game.Do("key Return");
			game.Read();
			game.Until("Leather Capを手にいれた。");
			game.Read();
			game.Until("手に入れたアイテムを装備しますか？");
			game.Read();
			game.Until("\"はい\"");
			game.ClickLabel("はい");
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			string look = game.Look();
			Assert.Contains("Leather Capを装備した。", look);
			Assert.Contains("防御力が2上がった", look);
		}
	}

	// The town's exit, a step-on event, does not start by the confirm key (only RETURN_BOOT pages
	// do); stepping on it moves the hero to the field, the field's exit brings him back, and the
	// pad at (1, 11) teleports him within the town to (9, 2).
	[Fact]
	public void StepOnWarpsToTheFieldAndBackAndThePadTeleports()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Walk("Down", 3);
			game.At(5, 11);
			game.Do("key Return", "wait 1");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			game.At(5, 11);
			Assert.DoesNotContain("Data/field", game.Look());

			Assert.Contains("log: strMap = Data/field", game.Do("key DownArrow", "wait 2", "look"));
			game.At(5, 11);
			Assert.Contains("log: strMap = Data/town", game.Do("key DownArrow", "wait 2", "look"));
			game.At(5, 11);

			game.Walk("Left", 4);
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL && game.Rpg.Move == 8);
			game.At(9, 2);
		}
	}

	// The town has no encounter range, so no footprint button; on the field each step leaves a
	// footprint, which a tap on the button shows and a second tap hides.
	[Fact]
	public void FootprintsOfTheFieldShowAndHideByTheirButton()
	{
		using (GameSession game = GameSession.NewGame())
		{
			Assert.DoesNotContain("Main/Asiato", game.Look());
			game.ToTheField();
			game.Walk("Left", 2);
			game.Walk("Up");
			string look = game.Look();
			Assert.Contains("Main/Asiato gage_4", look);
			Assert.DoesNotContain("Main/Asiato/Asiato", look);

			look = game.Do("click 479 120", "wait 0.2", "look");
			Assert.Contains("Main/Asiato gage_5", look);
			Assert.Equal(3, Regex.Matches(look, "Main/Asiato/Asiato\\d+ gage_6").Count);

			look = game.Do("click 479 120", "wait 0.2", "look");
			Assert.Contains("Main/Asiato gage_4", look);
			Assert.DoesNotContain("Main/Asiato/Asiato", look);
		}
	}

	// The sage's topic slideshow holds the game and waits for a click on each picture (the topic is
	// idle in BEFORE, so the game runs before and after); his script shows, fades and erases an
	// image, then gives the toggle, which makes a map step faster while on, and the radio, whose
	// other button runs common event 9 and hands the walk to his twin.
	[Fact]
	public void TopicImagesToggleAndRadioFromTheSage()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Walk("Up", 3);
			game.Walk("Right", 4);
			game.At(8, 5);
			game.Do("key Return");
			game.Until("Listen to the tale of our town.");
			game.Read();
			string look = game.Do("wait 2", "key UpArrow", "wait 1", "look");
			Assert.Contains("Game/Topic story0", look);
			game.At(8, 5);
			look = game.Do("click 270 300", "wait 1.5", "look");
			Assert.Contains("Game/Topic story1", look);
			Assert.DoesNotContain("Game/Topic story0", look);
			look = game.Do("click 270 300", "wait 1.5", "look");
			Assert.DoesNotContain("Game/Topic", look);
			Assert.Contains("Main/Image crest_0", look);

			game.Until("This crest guards Willow.");
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			look = game.Look();
			Assert.DoesNotContain("Main/Image", look);
			Assert.Contains("Take this charm", look);
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL);
			look = game.Look();
			Assert.Contains("Main/Toggle toggle_0", look);
			Assert.Contains("Main/Radio0 radio_2", look);
			Assert.Contains("Main/Radio1 radio_1", look);

			// A step up scrolls the map (the view's top row goes from 2 to 1, then to 0).
			Func<float> step = () =>
			{
				int top = game.Rpg.Leftup.y;
				float start = Time.time;
				game.Do("key UpArrow", "wait 0.05");
				game.WaitFor(() => game.Rpg.Move == 8);
				Assert.Equal(top - 1, game.Rpg.Leftup.y);
				return Time.time - start;
			};
			float slow = step();
			Assert.Contains("Main/Toggle toggle_1", game.Do("click 490 110", "look"));
			float fast = step();
			Assert.True(fast < slow, "a step took " + fast + " s with the toggle on, " + slow + " s off");
			game.At(8, 3);

			look = game.Do("click 410 110", "wait 1", "look");
			Assert.Contains("Main/Radio0 radio_0", look);
			Assert.Contains("Main/Radio1 radio_3", look);
			game.At(8, 2);
		}
	}

	// Rob joins by a choice (which no back key, cancel icon or right click closes) and follows,
	// each step taking the cell the hero left (the follower's direction read as
	// Rpg.UP/RIGHT/DOWN/LEFT); his event's switch page (picked by its switch, a step-on page
	// without a sprite) takes his place, and stepping on it makes him leave and stand there again.
	[Fact]
	public void RobJoinsFollowsAndLeavesTheParty()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Walk("Up", 4);
			game.Walk("Right", 2);
			game.At(6, 4);
			Assert.Matches("^chara_7[5-7]$", SpriteOn(game, game.Look(), 7, 4));
			game.Do("key Return");
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			game.Read();
			Assert.Equal(Rpg.STATE.SELECT, game.Rpg.State);
			game.Do("key Escape", "wait 0.2", "click 255 365", "wait 0.2", "rclick 300 600", "wait 0.2");
			Assert.Equal(Rpg.STATE.SELECT, game.Rpg.State);                 // a choice cannot be cancelled
			game.ClickLabel("Yes");
			game.Until("Rob joined the party!");
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL);

			// Rob is character 5 of Chip/chara: cells 51-53 face up, 63-65 right, 75-77 down, 87-89
			// left.
			game.Walk("Down");
			game.Walk("Right");
			game.At(7, 5);
			string look = game.Look();
			Assert.Equal("none", SpriteOn(game, look, 7, 4));
			Assert.Matches("^chara_7[5-7]$", SpriteOn(game, look, 6, 5));

			game.Do("key UpArrow");
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.WAIT);
			game.At(7, 4);
			look = game.Look();
			Assert.Contains("I'll wait here for you.", look);
			Assert.Matches("^chara_6[3-5]$", SpriteOn(game, look, 7, 5));
			game.Read();
			game.WaitFor(() => game.Rpg.State == Rpg.STATE.NORMAL);
			game.Walk("Down");
			look = game.Look();
			Assert.Matches("^chara_(5[1-3]|6[3-5]|7[5-7]|8[7-9])$", SpriteOn(game, look, 7, 4));
			Assert.Single(Regex.Matches(look, "chara_(5[1-3]|6[3-5]|7[5-7]|8[7-9]) "));
		}
	}

	// ---- helpers ----

	// A click on map cell (x, y) of the 7 x 9 view: cell (c, r) is centred at screen
	// (38.57 + 77.14c, 55.71 + 77.14r).
	static string Tap(GameSession game, int x, int y)
	{
		Point lu = game.Rpg.Leftup;
		return Click(38.57 + 77.14 * (x - lu.x), 55.71 + 77.14 * (y - lu.y));
	}

	// A click on map cell (x, y) of the open mini map: three mini cells a world unit, the mini
	// grid (21 x 27) centred on the view (RefreshMiniMap).
	static string MiniTap(GameSession game, int x, int y)
	{
		Point lu = game.Rpg.Leftup;
		return Click(77.14 / 3 * (x - lu.x + 7.5), 17.14 + 77.14 / 3 * (y - lu.y + 9.5));
	}

	static string Click(double x, double y)
	{
		return string.Format(CultureInfo.InvariantCulture, "click {0:0} {1:0}", x, y);
	}

	// The event sprite drawn on map cell (x, y) of the view, if any.
	static string SpriteOn(GameSession game, string look, int x, int y)
	{
		Point lu = game.Rpg.Leftup;
		string rect = string.Format(CultureInfo.InvariantCulture, "({0:0},{1:0} 77x77)",
			77.14 * (x - lu.x), 17.14 + 77.14 * (y - lu.y));
		Match m = Regex.Match(look, @"  Main/Event/Event\d+ (\S+) " + Regex.Escape(rect));
		return m.Success ? m.Groups[1].Value : "none";
	}
}
