using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Battles and the ending, played through the host: random encounters in the field's tall grass,
// the battle start, the bow, the rapid shot, the shield, the side menus, running away, enemy
// skills, results, defeat, the giant rabbit (a scripted battle with the last boss), the elder's
// ending, and the Test and Battle scenes. Screen points are design px (0, 0 top left).
public class BattleTests
{
	// Clips of the sound keys (SoundPlayer.cs) as the journal names them.
	const string BattleStart = "play: A5_06174";   // se000
	const string Victory = "play: A5_06176";       // se001
	const string Fire = "play: A5_04110";          // se004
	const string Hit = "play: A5_04111";           // se005
	const string Critical = "play: A5_04104";      // se006
	const string PerfectGuard = "play: A5_04118";  // se009
	const string MissedGuard = "play: se_battle03"; // se011
	const string Defeat = "play: A5_04138";        // se012
	const string HandLost = "play: A5_03078";      // se028
	const string LevelUp = "play: A5_03093";       // se029
	const string Hawkeye = "play: reflection";     // se025
	const string RunAway = "play: se_escape";      // se044
	const string BossDown = "play: magic-electron4"; // se046

	// ---- the game as the tests drive it ----

	static GameObject Root(string name)
	{
		return Engine.Roots.FirstOrDefault(r => r.name == name);
	}

	static Battle Battle { get { return Root("Battle").GetComponent<Battle>(); } }

	static float BlankAlpha(string game = "Game")
	{
		return Root(game).transform.FindChild("Blank").GetComponent<SpriteRenderer>().color.a;
	}

	// A new game, then down the town's path through the gate to the field's entrance (5, 11).
	static GameSession OnTheField()
	{
		GameSession game = GameSession.NewGame();
		game.ToTheField();
		return game;
	}

	// Steps up and down in the tall grass (rows 5-9 of column 5) until a battle starts.
	static int WalkToBattle(GameSession game)
	{
		int steps = 0;
		while (game.Rpg.State != Rpg.STATE.BATTLE && steps < 30)
		{
			game.Walk(game.Rpg.Now.y > 6 ? "Up" : "Down");
			steps++;
		}
		Assert.Equal(Rpg.STATE.BATTLE, game.Rpg.State);
		return steps;
	}

	// A bow shot: a press on GameBow/Sub, a pull of 79 px down (10 string steps of 7 px make it
	// ready), the aim moved to (x, y), the release. (282, 890) flies straight up to the body,
	// (275, 902) a little left and higher, to the weak point.
	static string Shot(GameSession game, int x, int y)
	{
		return game.Do("down 270 811", "move 270 850", "move 270 890", "move " + x + " " + y, "wait 0.1", "up " + x + " " + y);
	}

	static string Shot(GameSession game)
	{
		return Shot(game, 282, 890);
	}

	// Shoots at (x, y) as soon as an arrow is nocked, until the look shows the text.
	static string ShootUntil(GameSession game, string text, float seconds, int x = 282, int y = 890)
	{
		StringBuilder all = new StringBuilder();
		for (float t = 0f; t < seconds; t += 0.6f)
		{
			string look = Shot(game, x, y) + game.Do("wait 0.5", "look");
			all.Append(look);
			if (look.Contains(text))
			{
				return all.ToString();
			}
		}
		Assert.Fail("not seen in " + seconds + " s: " + text);
		return null;
	}

	// The number the digit sprites of a NumSPT show: the look lines of that path, sheet and order
	// (and screen y, if given), from the last frame the look printed.
	static int Number(string look, string path, string sheet, int order, int y = -1)
	{
		look = look.Substring(look.LastIndexOf("== frame"));
		string digits = "";
		foreach (Match m in Regex.Matches(look, Regex.Escape(path) + @"/Num/Num\d+ " + sheet + @"_(\d) \(-?\d+,(-?\d+) \d+x\d+\) " + order + "\n"))
		{
			if (y < 0 || int.Parse(m.Groups[2].Value) == y)
			{
				digits += m.Groups[1].Value;
			}
		}
		return int.Parse(digits);
	}

	// The hero's TP as the battle gauge's digits show it (right of the HP digits).
	static int TP(string look)
	{
		look = look.Substring(look.LastIndexOf("== frame"));
		string digits = "";
		foreach (Match m in Regex.Matches(look, @"Battle/Num/Num\d+ num0_(\d) \((\d+),6\d\d \d+x\d+\) 7\n"))
		{
			if (int.Parse(m.Groups[2].Value) > 400)
			{
				digits += m.Groups[1].Value;
			}
		}
		return int.Parse(digits);
	}

	// Taps the run-away strip until the battle is over (each try resolves after 3 s, 50 % +- speed).
	static void RunAwayFromBattle(GameSession game)
	{
		for (float t = 0f; t < 60f && game.Rpg.State == Rpg.STATE.BATTLE; t += 0.5f)
		{
			game.Do("click 100 930", "wait 0.5");
		}
		Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
	}

	// ---- random encounters ----

	[Fact]
	public void TallGrassFillsTheEncounterGaugeAndStartsABattle()
	{
		using (GameSession game = OnTheField())
		{
			// The gauge bar grows with each step on an encounter tile, not on the path.
			Assert.Matches(@"Main/Gage gage_2 \(33,83 0x32\)", game.Look());
			game.Walk("Up");
			Assert.Matches(@"Main/Gage gage_2 \(33,83 0x32\)", game.Look());
			game.Walk("Up");
			Assert.Matches(@"Main/Gage gage_[23] \(33,83 [1-9]\d*x32\)", game.Look());

			// Past the group's threshold a 25 % roll starts a battle; beyond 10 steps one is forced.
			int steps = 1 + WalkToBattle(game);
			Assert.InRange(steps, 1, 11);
			string look = game.Until("Wild Rabbitが現れた！", 3f);
			Assert.Contains(BattleStart, look);
			Assert.Contains("Battle/Enemy rabbit_0", look);
			Assert.Contains("battle36 0.75 loop", look);
		}
	}

	// ---- battle start and hawkeye, Game.MODE ----

	[Fact]
	public void BattleStartsOverAHalfTransparentBlankAndRollsTheHawkeye()
	{
		using (GameSession game = OnTheField())
		{
			Assert.Equal(1f, BlankAlpha());
			WalkToBattle(game);
			string look = game.Until("Wild Rabbitが現れた！", 3f);
			// StartBattle switches Main off and Battle on, Game.SetMode(1): the Blank at half.
			Assert.Null(GameObject.Find("Main"));
			Assert.Equal(0.5f, BlankAlpha());
			Assert.Contains("log: ホークアイ発動率: 50％", look);
			Assert.Contains("Battle/System/System battle_6", look);

			// 0.5 s after the message the hawkeye roll: the weak point is shown, or play starts at
			// once; either way the bow charges and the rapid button lights.
			look = game.Until("Battle/Rapid (", 5f);
			if (look.Contains(Hawkeye))
			{
				Assert.Contains("Battle/Message msg_0", look);
				game.Until("Battle/Enemy/Weak (", 3f);
			}
			else
			{
				Assert.DoesNotContain("Battle/Message msg_0", look);
				Assert.DoesNotContain("Battle/Enemy/Weak (", game.Do("wait 3", "look"));
			}

			// Battle.EndBattle: SetMode(Game.MODE.GAME), the Blank opaque again.
			RunAwayFromBattle(game);
			Assert.Equal(1f, BlankAlpha());
		}
	}

	// ---- the bow ----

	// The Battle scene alone: Prefabs/Game, a test hero, the hawkeye always, an enemy of 1000 HP,
	// and Game.MODE.BATTLE set in Battle.Start (the Blank at half).
	[Fact]
	public void BowHitsTheBodyDoublesOnTheWeakPointAndMissesWide()
	{
		using (GameSession game = new GameSession("Battle"))
		{
			string look = game.Until("Battle/Enemy/Weak (", 5f);
			Assert.Contains("Battle/Bkgnd ice", look);
			Assert.Equal(0.5f, BlankAlpha("Game(Clone)"));
			int hp = 1000;
			Assert.Equal(hp, Battle.EnemyHP());
			// Released 5 string steps short of ready: the pull is cancelled, nothing flies.
			look = game.Do("wait 3", "down 270 811", "move 270 846", "up 270 846", "wait 0.5", "look");
			Assert.DoesNotContain(Fire, look);
			Assert.Equal(hp, Battle.EnemyHP());

			look = Shot(game) + game.Do("wait 0.5", "look");
			Assert.Contains(Hit, look);
			Assert.Matches(@"Battle/Hit hit_0 \(2\d\d,3\d\d ", look);
			Assert.DoesNotContain("Battle/HitMsg", look);
			int body = Number(look, "Battle", "num3", 5);
			Assert.Equal(hp - body, Battle.EnemyHP());

			hp = Battle.EnemyHP();
			look = game.Do("wait 4.5") + Shot(game, 275, 902) + game.Do("wait 0.5", "look");
			Assert.Contains(Critical, look);
			Assert.Contains("Battle/HitMsg hit_msg_0", look);
			int critical = Number(look, "Battle", "num3", 5);
			Assert.Equal(0, critical % 2);
			Assert.InRange(critical, 2 * body - 8, 2 * body + 8);
			Assert.Equal(hp - critical, Battle.EnemyHP());

			// Aimed far left (the angle stops at 50 degrees): the arrow passes the enemy.
			hp = Battle.EnemyHP();
			look = game.Do("wait 4.5") + Shot(game, 200, 890) + game.Do("wait 1", "look");
			Assert.Contains(Fire, look);
			Assert.DoesNotContain(Hit, look);
			Assert.DoesNotContain(Critical, look);
			Assert.Equal(hp, Battle.EnemyHP());
			Assert.DoesNotContain("error:", look);
		}
	}

	// ---- rapid shot ----

	[Fact]
	public void RapidButtonShootsAtOnceWhileTheBowCharges()
	{
		using (GameSession game = OnTheField())
		{
			WalkToBattle(game);
			// Play starts with the rapid button lit; the arrow takes 3.46 s to nock.
			string look = game.Until("Battle/Rapid (", 5f);
			int hp = Battle.EnemyHP();
			int tp = TP(look);
			look = game.Do("down 370 904", "move 382 904", "wait 0.1", "up 382 904", "wait 0.5", "look");
			Assert.Contains(Fire, look);
			Assert.Contains(Hit, look);
			Assert.True(Battle.EnemyHP() < hp);
			// A rapid hit gives the hero 8 TP (the seconds of play add 1 each).
			Assert.InRange(TP(look) - tp, 8, 9);

			// Used up: after the shot the button is dark and a tap on it does nothing.
			look = game.Do("wait 1", "look");
			Assert.DoesNotContain("Battle/Rapid (", look);
			look = game.Do("click 370 904", "wait 1", "look");
			Assert.DoesNotContain(Fire, look);
		}
	}

	// ---- shield guard and counter chance ----

	// A press on the shield; moves then drag its shadow, which guards while the press is held.
	const string ShieldDown = "down 100 788";

	[Fact]
	public void ShieldGuardsWhollyOnTheCircleInPartOffItAndACounterHitStopsTheRush()
	{
		using (GameSession game = OnTheField())
		{
			game.Party.m_nCounterPer = 100;
			WalkToBattle(game);
			game.Until("Battle/Rapid (", 5f);
			int hp = Battle.CharaHP();
			// On the guard circle's centre at the rush, (2.95, 3.30) in the world: a perfect guard.
			game.Do(ShieldDown, "move 160 600", "move 228 457");
			string look = game.Until(PerfectGuard, 20f);
			Assert.Contains("Battle/Message msg_4", look);
			Assert.Contains("Battle/Shadow shield_0", look);
			Assert.Equal(hp - Number(look, "Battle", "num3", 10), Battle.CharaHP());
			game.Do("up 228 457");

			// At the next rush the counter chance: its target shows on the enemy while it winds up.
			look = game.Until("Battle/Enemy/Counter (", 15f);
			Assert.Contains("Battle/Message msg_1", look);
			// Left alone, the rush comes: the shadow 0.7 from the guard circle's centre (radius
			// 0.88 at the rush, perfect within 0.50) guards in part, 3/4 of the blow.
			hp = Battle.CharaHP();
			game.Do(ShieldDown, "move 160 600", "move 282 457");
			look = game.Until("play: se_battle15", 5f);
			Assert.Contains("Battle/Message msg_3", look);
			Assert.Equal(hp - Number(look, "Battle", "num3", 10), Battle.CharaHP());
			game.Do("up 282 457");

			// The next rush: an arrow on the counter target calls it off, for 2.5 times the damage.
			game.Until("Battle/Enemy/Counter (", 15f);
			hp = Battle.EnemyHP();
			look = game.Do("wait 0.3") + Shot(game, 275, 909) + game.Do("wait 0.4", "look");
			Assert.Contains("Battle/HitMsg hit_msg2_0", look);
			Assert.Contains(Critical, look);
			Assert.Equal(Math.Max(0, hp - Number(look, "Battle", "num3", 5)), Battle.EnemyHP());
			look = game.Do("wait 3", "look");
			Assert.DoesNotContain("Battle/Balloon", look);
			Assert.DoesNotContain("play: se_battle", look);
			Assert.DoesNotContain(PerfectGuard, look);
		}
	}

	// ---- battle items and skills ----

	[Fact]
	public void LeftStripOpensTheItemsAndAPotionHeals()
	{
		using (GameSession game = OnTheField())
		{
			WalkToBattle(game);
			game.Until("Battle/Rapid (", 5f);
			// A blow first, taken without the shield.
			game.Until(MissedGuard, 15f);
			game.Do("wait 1.5");
			int hp = Battle.CharaHP();
			Assert.True(hp < 35);

			string look = game.Do("click 20 550", "wait 1", "look");
			Assert.Contains("Battle/Menu/Menu left_menu_0", look);
			Assert.Contains("\"Potion\"", look);
			Assert.Contains("\"3 \"", look);
			game.Do("click 200 140");
			game.Until("\"Robin drinks a potion.\"", 3f);
			game.Until("\"HP restored.\"", 5f);
			Assert.Equal(35, Battle.CharaHP());
			// The item wait: 20 s counted down under the strip, which stays shut meanwhile.
			look = game.Until("label (2,640 ", 5f);
			Assert.Matches(@"label \(2,640 \d+x25\) ""1\d(\.\d)?""", look);
			look = game.Do("click 20 550", "wait 1", "look");
			Assert.DoesNotContain("left_menu_0", look);
		}
	}

	[Fact]
	public void SkillNeedsItsTPAndHawkEyeShowsTheWeakPoint()
	{
		using (GameSession game = OnTheField())
		{
			WalkToBattle(game);
			game.Until("Battle/Rapid (", 5f);
			// The right strip: Hawk Eye at TP 30, out of reach at the start.
			string look = game.Do("click 520 550", "wait 1", "look");
			Assert.Contains("Battle/Menu/Menu right_menu_0", look);
			Assert.Contains("\"Hawk Eye\"", look);
			Assert.Contains("\"TP30\"", look);
			look = game.Do("click 300 140", "wait 1", "look");
			Assert.Contains("\"Hawk Eye\"", look);
			Assert.DoesNotContain("takes aim", look);
			// A tap on the panel's edge closes it.
			look = game.Do("click 510 300", "wait 1", "look");
			Assert.DoesNotContain("\"Hawk Eye\"", look);

			// A hit gives TP, the seconds of play 1 each: at 30 the skill can be used.
			game.Do("wait 3.5");
			Shot(game, 275, 902);
			int tp = 0;
			for (int i = 0; i < 40 && tp < 30; i++)
			{
				tp = TP(game.Do("wait 0.5", "look"));
			}
			Assert.True(tp >= 30);
			game.Do("wait 1");
			tp = TP(game.Do("click 520 550", "wait 1", "click 300 140", "wait 0.1", "look"));
			game.Until("\"Robin takes aim...\"", 3f);
			// Its cost paid, the weak point is shown as at a hawkeye start.
			look = game.Until(Hawkeye, 5f);
			Assert.Equal(tp - 30, TP(look));
			Assert.Contains("Battle/Message msg_0", game.Until("Battle/Message msg_0", 1f));
		}
	}

	// Triple Shot at level 2: each arrow on the body takes the damage it shows, once.
	[Fact]
	public void TripleShotTakesEachBodyHitOnce()
	{
		using (GameSession game = OnTheField())
		{
			game.Party.GetChara(0).m_nLV = 2;
			game.Party.GetChara(0).m_nTP = 100;
			WalkToBattle(game);
			game.Until("Battle/Rapid (", 5f);
			int hp = Battle.EnemyHP();
			game.Do("wait 1", "click 520 550", "wait 1", "click 300 190");
			Assert.Contains("\"Robin nocks three arrows!\"", game.Until("three arrows", 3f));
			string look = game.Do("wait 3") + Shot(game) + game.Do("wait 0.5", "look");
			Assert.Single(Regex.Matches(look, "Battle/Hit hit_0 "));
			Assert.Equal(hp - Number(look, "Battle", "num3", 5), Battle.EnemyHP());
		}
	}

	// ---- running away ----

	[Fact]
	public void RunAwayStripTriesEveryFiveSecondsUntilTheHeroGetsAway()
	{
		using (GameSession game = OnTheField())
		{
			WalkToBattle(game);
			game.Until("Battle/Rapid (", 5f);
			string look = game.Do("click 100 930", "wait 0.5", "look");
			for (int i = 0; i < 10 && !look.Contains("Robinは逃げ出した…"); i++)
			{
				// The try: the banner pulses for 3 s, then the roll (50 % + the speed levels).
				Assert.Contains("Battle/System/System runaway_0", look);
				look = game.Until("\"まわりこまれてしまった！\"", 10f, "\"Robinは逃げ出した…\"");
				Assert.Contains("log: 逃げるの成功率 42％", look);
				if (look.Contains("まわりこまれてしまった！"))
				{
					// Cornered: once the message is gone the strip stays off for 5 s of play.
					look = game.Do("wait 3", "click 100 930", "wait 0.5", "look");
					Assert.DoesNotContain("runaway_0", look);
					for (int t = 0; t < 20 && !look.Contains("runaway_0"); t++)
					{
						look = game.Do("click 100 930", "wait 0.5", "look");
					}
				}
			}
			Assert.Contains(RunAway, look);
			game.Until("Main/Event/Event0 chara_", 5f);
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
		}
	}

	// ---- victory results and level-up ----

	// Shoots at the weak point (or near it) until the enemy falls; returns the looks.
	static string Win(GameSession game)
	{
		string look = ShootUntil(game, "を倒した\"", 60f, 275, 902);
		Assert.Contains(Victory, look);
		return look + game.Until("Battle/Result/Result battle_", 5f) + game.Do("wait 1", "look");
	}

	// The result page shows the spoils; back on the map the won fight saves by itself. The title
	// then shows both saves on their panels, the newest marked; each panel starts its own, and a
	// panel whose save is gone says so and starts a new game.
	[Fact]
	public void WinShowsTheSpoilsAndTheTitleLoadsEachSave()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Walk("Right");
			game.Do("key Return", "wait 1.5", "key Return", "wait 1", "key Return", "wait 2");
			Assert.Contains("saved: data/user", game.Do("key Return", "wait 1", "look"));
			game.ToTheField();
			WalkToBattle(game);
			string look = Win(game);
			Assert.Contains("\"Wild Rabbitを倒した\"", look);
			// The result page: 12 EXP, 8 gold, the drops named beside their icons.
			Assert.Equal(12, Number(look, "Battle/Result", "num0", 14, 176));
			Assert.Equal(8, Number(look, "Battle/Result", "num0", 14, 256));
			Assert.Equal(1, Number(look, "Battle/Result", "num2", 14));

			look = game.Do("click 270 480", "wait 2", "look");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			Assert.Contains("saved: data/auto", look);
			UserFile auto = FileController.Load<UserFile>(-2);
			Assert.Equal(208, auto.m_CharaUser.m_nMoney);
			Assert.Equal(12, auto.m_CharaUser.m_nExp);
			Point at = game.Rpg.Now.Clone();

			using (GameSession second = game.SecondSession())
			{
				look = second.Do("wait 3", "click 270 620", "wait 1", "look");
				Assert.Contains("\"オートセーブ\"", look);
				Assert.Contains("\"North Field\"", look);
				Assert.Contains("\"Willow Town\"", look);
				Assert.Matches(@"System load_0 \(100,380 .*\n.*System load_0 \(100,570 .*\n.*System new_0 ", look);
				second.Do("click 270 450", "wait 3");
				Assert.Equal(Rpg.STATE.NORMAL, second.Rpg.State);
				Assert.Contains("log: strMap = Data/field", second.Look());
				second.At(at.x, at.y);
			}
			using (GameSession third = game.SecondSession())
			{
				third.Do("wait 3", "click 270 620", "wait 1", "click 270 640", "wait 3");
				third.At(6, 8);
			}
			File.Delete(Path.Combine(game.SaveDir, "data", "user"));
			using (GameSession fourth = game.SecondSession())
			{
				look = fourth.Do("wait 3", "click 270 620", "wait 1", "click 270 640", "wait 3", "look");
				Assert.Contains("\"ロードに失敗しました\"", look);
				Assert.Contains("You have come to the town of Willow.", look);
				Assert.DoesNotContain("error:", look);
				fourth.ReadUntil(Rpg.STATE.NORMAL);
				fourth.At(5, 8);
			}
		}
	}

	[Fact]
	public void WinPastTheNextLevelShowsTheLevelUpAndItsNewSkill()
	{
		using (GameSession game = OnTheField())
		{
			// As after a first win: 12 EXP.
			game.Party.GetChara(0).m_nExp = 12;
			WalkToBattle(game);
			Win(game);
			// 24 EXP of the 20 that level 2 needs: the level-up page after a tap.
			string look = game.Do("click 270 480", "wait 1", "look");
			Assert.Contains(LevelUp, look);
			Assert.Contains("Battle/Result/Result battle_3", look);
			Assert.Equal(2, Number(look, "Battle/Result", "num2", 14));
			Assert.Contains("\"Triple Shot\"", look);

			game.Do("click 270 480", "wait 2");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			UserFile auto = FileController.Load<UserFile>(-2);
			Assert.Equal(2, auto.m_CharaUser.m_nLV);
			Assert.Equal(24, auto.m_CharaUser.m_nExp);
		}
	}

	// ---- defeat and revival ----

	[Fact]
	public void DefeatShowsTheLossThenRevivesInTownWithFullHP()
	{
		using (GameSession game = OnTheField())
		{
			game.Party.GetChara(0).m_nHP = 1;
			WalkToBattle(game);
			// The rush, unguarded, takes the last HP.
			string look = game.Until(MissedGuard, 20f);
			Assert.Contains("Battle/Message msg_2", look);
			look = game.Until("Battle/Lose lose_0", 5f);
			Assert.Contains(Defeat, look);
			Assert.Contains("Battle/Lose lose_bg_0", look);

			// After 2 s a tap; the loss picture fades and, for the first losses, scene 3 plays.
			look = game.Do("wait 2", "click 270 480", "wait 2", "look");
			Assert.Contains("Game/Topic lose_0", look);
			game.ReadUntil(Rpg.STATE.NORMAL);
			// Revival point 0: the town square, HP full again.
			game.At(5, 8);
			Assert.Equal(35, Battle.CharaHP());
			Assert.Contains("village04 0.75 loop", game.Look());
		}
	}

	// ---- scripted battles, the last boss ----

	// From the field's entrance round the tall grass to (4, 2), beside the giant rabbit at (5, 2),
	// talked to: its growl read, the battle begins.
	static void FaceTheGiant(GameSession game)
	{
		game.Walk("Up");
		game.Walk("Left", 4);
		game.Walk("Up", 8);
		game.Walk("Right", 3);
		game.At(4, 2);
		Assert.Contains("\"Grrrr!\"", game.Do("key Return", "wait 2", "look"));
		game.Do("key Return", "wait 0.5");
		Assert.Equal(Rpg.STATE.BATTLE, game.Rpg.State);
	}

	[Fact]
	public void GiantRabbitFightGoesOnWithTheScriptWhenWon()
	{
		using (GameSession game = OnTheField())
		{
			FaceTheGiant(game);
			string look = game.Until("Battle/LastBoss boss_0", 3f);
			Assert.Contains("lastboss04 0.75 loop", look);
			// The last boss always opens with the hawkeye; the weak point takes the arrows.
			game.Until("Battle/Enemy/Weak (", 8f);
			// No running away from a scripted battle.
			look = game.Do("click 100 930", "wait 1", "look");
			Assert.DoesNotContain("runaway_0", look);

			look = ShootUntil(game, BossDown, 40f, 275, 902);
			Assert.Contains(Critical, look);
			// Beaten, it fades for 5 s and the battle ends without a result page.
			look = game.Until("The giant rabbit runs off into the hills!", 10f);
			Assert.DoesNotContain("Battle/Result", look);
			Assert.DoesNotContain("を倒した", look);
			game.ReadUntil(Rpg.STATE.NORMAL);
			Assert.DoesNotMatch(@"Main/Event/Event\d+ chara_73 ", game.Look());
			Assert.NotNull(FileController.Load<UserFile>(-2));
		}
	}

	[Fact]
	public void GiantRabbitFightLostGoesOnWithTheScriptsOtherBranch()
	{
		using (GameSession game = OnTheField())
		{
			game.Party.GetChara(0).m_nHP = 1;
			FaceTheGiant(game);
			game.Until("Battle/Enemy/Weak (", 11f);
			// Arrows on its body fill its TP (15 a hit); at 100 a paw strikes: the battle is lost.
			string look = ShootUntil(game, "Battle/Lose lose_0", 60f);
			look = game.Do("wait 2", "click 270 480", "wait 2", "look");
			for (int i = 0; i < 10 && !look.Contains("You stagger back, bruised but alive."); i++)
			{
				look = game.Do("key Return", "wait 1", "look");
			}
			// Type 0: no revival, the script's "lost" branch runs where the hero stands.
			Assert.Contains("\"You stagger back, bruised but alive.\"", look);
			game.At(4, 2);
			Assert.Equal(35, Battle.CharaHP());
			Assert.Matches(@"Main/Event/Event\d+ chara_73 ", look);
		}
	}

	[Fact]
	public void LastBossPawsHaveTheirOwnHPAndALostPawGrowsBack()
	{
		using (GameSession game = OnTheField())
		{
			FaceTheGiant(game);
			string look = game.Until("Battle/Enemy/Weak (", 11f);
			Assert.Contains("Battle/Enemy/Left boss_left_0", look);
			Assert.Contains("Battle/Enemy/Right boss_right_0", look);
			// The paw gauges: a third of the 60 HP each.
			Assert.Equal(20, Battle.BossLeftHP());
			Assert.Equal(20, Battle.BossRightHP());

			// Arrows on the left paw (its hit polygon lies right of the body) take its HP only.
			look = ShootUntil(game, HandLost, 30f, 308, 907);
			Assert.Equal(0, Battle.BossLeftHP());
			Assert.Equal(20, Battle.BossRightHP());
			Assert.Equal(60, Battle.EnemyHP());
			look = game.Do("wait 1.5", "look");
			Assert.DoesNotContain("Battle/Enemy/Left boss_left_0", look);

			// Its TP fills with the seconds and the hits (15 each); at 100 its first skill regrows it.
			look = ShootUntil(game, "A paw grows back!", 60f);
			look = game.Until("Battle/Enemy/Left boss_left_0", 5f);
			Assert.Equal(20, Battle.BossLeftHP());
		}
	}

	// ---- enemy skills and status effects ----

	[Fact]
	public void GiantRabbitAtFullTPStrikesWithBothPawsThenPoisons()
	{
		using (GameSession game = OnTheField())
		{
			FaceTheGiant(game);
			game.Until("Battle/Enemy/Weak (", 11f);
			string look = ShootUntil(game, "The right paw swipes!", 60f);
			int hp = Battle.CharaHP();
			look = game.Until("The left paw swipes!", 5f);
			Assert.Contains("play: A5_04109", look);   // se034, the bite
			Assert.True(Battle.CharaHP() < hp);
			hp = Battle.CharaHP();
			look = game.Until("The giant rabbit bites!", 5f);
			Assert.True(Battle.CharaHP() < hp);
			look = game.Until("Robin is poisoned.", 5f);
			// Poisoned: its icon under the gauge, 2 HP lost every 5 s of play.
			Assert.Contains("Battle/Error/Error skill_10", look);
			hp = Battle.CharaHP();
			game.Do("wait 7");
			Assert.InRange(hp - Battle.CharaHP(), 2, 4);
		}
	}

	// ---- the ending ----

	[Fact]
	public void ElderEndsTheJourneyOnTheEndScreenWithItsButtons()
	{
		using (GameSession game = GameSession.NewGame())
		{
			// The giant rabbit marked beaten (switch 2) through the S key's switch list.
			game.Do("key S", "wait 0.5", "key Return", "wait 0.5", "key DownArrow", "wait 0.2", "key DownArrow", "wait 0.2");
			Assert.Contains("\"02: ON   giant rabbit beaten\"", game.Do("key Return", "wait 0.5", "look"));
			game.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
			// Up the path to the elder at (5, 2); his thanks, then the question.
			game.Walk("Up", 5);
			Assert.Contains("You drove the giant rabbit away!", game.Do("key Return", "wait 3", "look"));
			game.ReadUntil(Rpg.STATE.SELECT);
			Assert.Contains("\"Will you end your journey here?\"", game.Look());

			// Yes: the game saved, then the end screen; its clear count goes into the save.
			string look = game.Do("click 230 422", "wait 1", "look");
			Assert.Equal(Rpg.STATE.ENDING, game.Rpg.State);
			Assert.Contains("Main/System/System end_0", look);
			Assert.Contains("Main/System/System end_1 (80,635 160x70)", look);
			Assert.Contains("Main/System/System end_2 (300,635 160x70)", look);
			Assert.Contains("saved: data/user", look);
			Assert.Equal(1, FileController.Load<UserFile>(-1).m_CharaUser.m_nClear);

			look = game.Do("click 160 670", "wait 0.5", "look");
			Assert.Contains("openurl: market://details?id=", look);
			Assert.DoesNotContain("  quit", look);
			look = game.Do("click 380 670", "wait 0.5", "look");
			Assert.Contains("  quit", look);
			Assert.DoesNotContain("openurl", look);
		}
	}

	// ---- the Test component ----

	[Fact]
	public void TestSceneLogsTheArrowKeysThatPushItsBody()
	{
		using (GameSession game = new GameSession("Test"))
		{
			string look = game.Do("key UpArrow", "key RightArrow", "key LeftArrow", "key DownArrow", "look");
			// Up, right and left push it and say so; down does nothing.
			Assert.Contains("log: 上\n  log: 右\n  log: 左\n", look);
			Assert.Equal(3, Regex.Matches(look, "  log: ").Count);
			Assert.DoesNotContain("error:", look);
		}
	}
}
