using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The menus, the shops and saving, played from a new game in the town (the hero at (5, 8), the
// item shop's merchant at (2, 10), the smith at (8, 10), the save crystal at (7, 8)): the top menu
// on the pad's menu button, items, equipment, status and skills, the code input, the system menu
// and the sound volume, yes/no confirmations, buying and selling, saving at the crystal and loading
// from the title, and the debug menus on F and S.
public class MenuTests
{
	static List<string> Labels(string look)
	{
		return Regex.Matches(look, @"  label \([^)]*\) ""(.*)""\n").Select(m => m.Groups[1].Value).ToList();
	}

	// All labels, trimmed, joined by spaces.
	static string Joined(string look)
	{
		return string.Join(" ", Labels(look).Select(s => s.Trim()));
	}

	// The label after the first one that reads `name`, and the `count` after that, joined by spaces:
	// a row of a packed menu, e.g. "攻撃力" then "20 → 26".
	static string Row(string look, string name, int count)
	{
		List<string> labels = Labels(look);
		int i = labels.IndexOf(name);
		Assert.True(i >= 0, "no label \"" + name + "\"");
		return string.Join(" ", labels.Skip(i + 1).Take(count).Select(s => s.Trim()));
	}

	// From (5, 8) one step up: how many places the hero's sprite is drawn at, frame by frame,
	// until it stands on (5, 7).
	static int StepFrames(GameSession game)
	{
		HashSet<int> places = new HashSet<int>();
		game.Do("key UpArrow");
		for (int y = game.HeroOnScreen().Y; y != 249 && places.Count < 100; y = game.HeroOnScreen().Y)
		{
			places.Add(y);
			game.Do("wait 0.016");
		}
		return places.Count;
	}

	// From the start, the talk with the merchant read: the store menu is open.
	static void OpenShop(GameSession game, bool weapons)
	{
		game.Walk("Down", 2);
		game.Walk(weapons ? "Right" : "Left", 2);
		game.Do("key Return", "wait 1.5", "key Return", "wait 1");
		Assert.Contains("素材売り", Labels(game.Look()));
	}

	// At the store menu: buys one of a tool and reads the two messages back to the store menu.
	static void BuyOne(GameSession game, string name)
	{
		game.ClickLabel("買う");
		game.ClickLabel(name);
		game.Do("wait 1.5");
		Assert.Contains("「はい、" + name + "のお買い上げ！」", Labels(game.Look()));
		game.Do("key Return", "wait 1", "key Return", "wait 1");
	}

	// In the item list: picks the item, then 使用する in its popup; returns what the next second drew.
	static string Use(GameSession game, string name)
	{
		game.ClickLabel(name);
		return game.Do("key Return", "wait 2", "look");
	}

	// From the field's entrance: left to the chest at (1, 11), opened; the hero stays at (2, 11).
	static void TakeTheFur(GameSession game)
	{
		game.Walk("Left", 4);
		game.Do("key Return", "wait 1", "key Return", "wait 4");
		Assert.Contains(" Rabbit Furを手にいれた。", Labels(game.Look()));
		game.Do("key Return", "wait 1");
	}

	// The pad's menu button opens the top menu (four buttons, the purpose), which holds the hero;
	// cancel closes it and he walks again.
	[Fact]
	public void TopMenuOpensOnThePadMenuButtonAndCancelGoesBackToWalking()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu();
			string look = game.Look();
			Assert.Equal(Rpg.STATE.MENU, game.Rpg.State);
			Assert.Equal(4, Regex.Matches(look, @"Main/Button/Button button_\d ").Count);
			Assert.Contains("Drive the giant rabbit out of the north field.", Labels(look));

			game.Walk("Left");
			game.At(5, 8);

			look = game.Do("key Escape", "wait 1", "look");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			Assert.DoesNotContain("Main/Button/Button button_", look);
			game.Walk("Left");
			game.At(4, 8);
		}
	}

	// What an item does on the map follows its effect code (Eff, Item.USE_NG_MAP_1 and 3). The hurt
	// hero's potion heals what is missing (the next one nothing); the smoke ball, a battle-only
	// item, and the fur, a material usable nowhere, do nothing and stay; the seek lens lists this
	// map's chests still closed and is used up; the warp wing does nothing where an escape point is
	// set (the field) and stays; the escape rope leads back to the town and is used up.
	[Fact]
	public void ItemsDoOnTheMapWhatTheirEffectSays()
	{
		using (GameSession game = GameSession.NewGame())
		{
			OpenShop(game, false);
			BuyOne(game, "Smoke Ball");
			BuyOne(game, "Warp Wing");
			BuyOne(game, "Escape Rope");
			BuyOne(game, "Seek Lens");
			game.Do("key Escape", "wait 1");
			game.ToTheField();
			TakeTheFur(game);
			// Hurt, as after a fight.
			game.Party.GetChara(0).m_nHP = 20;

			game.OpenMenu(0);
			string text = string.Join("\n", Labels(Use(game, "Potion")));
			Assert.Contains("Potionを食べた。\n  HPが15回復した！", text);
			Assert.Contains("2 ", Labels(game.Do("key Return", "wait 1", "look")));
			Assert.Contains("  HPが0回復した！", Labels(Use(game, "Potion")));
			game.Do("key Return", "wait 1");

			List<string> labels = Labels(Use(game, "Smoke Ball"));
			Assert.Contains("  Smoke Ballを使ってみたが", labels);
			Assert.Contains(" 何も起きなかった。", labels);
			Assert.Contains("Smoke Ball", Labels(game.Do("key Return", "wait 1", "look")));
			labels = Labels(Use(game, "Rabbit Fur"));
			Assert.Contains("  Rabbit Furを使ってみたが", labels);
			Assert.Contains("Rabbit Fur", Labels(game.Do("key Return", "wait 1", "look")));

			Assert.Contains("「ヒソヒソ……。", Labels(Use(game, "Seek Lens")));
			labels = Labels(game.Do("key Return", "wait 2", "look"));
			Assert.Contains("「Leather Cap……」", labels);
			Assert.DoesNotContain("Rabbit Fur", string.Join("", labels));
			Assert.DoesNotContain("Seek Lens", Labels(game.Do("key Return", "wait 1", "look")));

			Assert.Contains("  ここでは何も起こらなかった。", Labels(Use(game, "Warp Wing")));
			Assert.Contains("Warp Wing", Labels(game.Do("key Return", "wait 1", "look")));

			string look = Use(game, "Escape Rope") + game.Do("wait 3", "look");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			Assert.Contains("log: strMap = Data/town", look);
			game.At(5, 11);
			game.OpenMenu(0);
			labels = Labels(game.Look());
			Assert.Contains("Warp Wing", labels);
			Assert.DoesNotContain("Escape Rope", labels);
		}
	}

	// A yes/no question stops the menu until it is answered; cancel answers no. Throwing an item
	// away asks first: cancel keeps it, yes throws one away.
	[Fact]
	public void ThrowingAwayAsksFirstAndCancelAnswersNo()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu(0);
			game.ClickLabel("Potion");
			List<string> labels = Labels(game.Do("key DownArrow", "key Return", "wait 1", "look"));
			Assert.Equal(Rpg.STATE.MENU_SELECT, game.Rpg.State);
			Assert.Contains("本当に捨てていいですか？", labels);
			Assert.Contains("はい", labels);
			Assert.Contains("いいえ", labels);

			labels = Labels(game.Do("key Escape", "wait 1", "look"));
			Assert.Equal(Rpg.STATE.MENU, game.Rpg.State);
			Assert.DoesNotContain("本当に捨てていいですか？", labels);
			Assert.Contains("3 ", labels);

			game.ClickLabel("Potion");
			game.Do("key DownArrow", "key Return", "wait 1", "key Return", "wait 1.5");
			Assert.Contains("  Potionを投げ捨てた。", Labels(game.Look()));
			labels = Labels(game.Do("key Return", "wait 1", "look"));
			Assert.Contains("Potion", labels);
			Assert.Contains("2 ", labels);
		}
	}

	// In the item shop the quantity is set by the minus and plus buttons (MSSYS.MINUS, PLUS:
	// Menu/sys cells 16 and 17) or left and right, from 1 up to 10 owned; the price follows; the
	// purchase takes the money. Selling quotes the sale price (5 G a potion); no keeps the item,
	// yes pays.
	[Fact]
	public void ItemShopSellsByTheQuantityButtonsAndBuysBack()
	{
		using (GameSession game = GameSession.NewGame())
		{
			OpenShop(game, false);
			game.ClickLabel("買う");
			string look = game.Look();
			Assert.Contains("Main/Minus sys_16 ", look);
			Assert.Contains("Main/Plus sys_17 ", look);
			Assert.DoesNotContain("  Main/Minus (", look);
			Assert.Equal("10", Row(look, "Potion", 1));
			Assert.Equal("1個", Row(look, "購入数", 1));
			Assert.Equal("3個", Row(look, "所持数", 1));

			game.ClickSprite("sys_17");
			game.ClickSprite("sys_17");
			game.ClickSprite("sys_17");
			look = game.Look();
			Assert.Equal("4個", Row(look, "購入数", 1));
			Assert.Equal("40", Row(look, "Potion", 1));
			game.ClickSprite("sys_16");
			Assert.Equal("3個", Row(game.Look(), "購入数", 1));
			// 3 owned: at 7 the plus button goes out and right does no more.
			look = game.Do("key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow", "wait 0.5", "look");
			Assert.Equal("7個", Row(look, "購入数", 1));
			Assert.DoesNotContain("  Main/Plus (", look);
			look = game.Do("key LeftArrow", "key LeftArrow", "key LeftArrow", "key LeftArrow", "wait 0.5", "look");
			Assert.Equal("3個", Row(look, "購入数", 1));
			Assert.Equal("30", Row(look, "Potion", 1));

			game.ClickLabel("Potion");
			game.Do("wait 1.5");
			Assert.Contains("「はい、Potionを3個お買い上げ！」", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			Assert.Contains("「他に何かご用は？」", Labels(game.Look()));
			game.Do("key Return", "wait 1");

			game.ClickLabel("売る");
			look = game.Look();
			Assert.Equal("170", Row(look, "6 ", 1));
			game.ClickLabel("Potion");
			game.Do("wait 2", "key Return", "wait 1");
			List<string> labels = Labels(game.Look());
			Assert.Contains("  それなら5Ｇで買い取ります。", labels);
			Assert.Contains("本当に売りますか？", labels);
			game.Do("key Escape", "wait 1");
			Assert.Contains("「売ってくれないのですね。」", Labels(game.Look()));
			game.Do("key Return", "wait 1", "key Return", "wait 1");

			game.ClickLabel("売る");
			game.ClickLabel("Potion");
			game.Do("wait 2", "key Return", "wait 1", "key Return", "wait 1");
			Assert.Contains("「確かに買い取りました。」", Labels(game.Look()));
			game.Do("key Return", "wait 1", "key Return", "wait 1");
			game.ClickLabel("売る");
			Assert.Equal("175", Row(game.Look(), "5 ", 1));
		}
	}

	// Sell-all buys the material items only (type 6), all at once, after a quote; with none it says
	// so. The one material found without a fight lies in a chest on the field at (1, 11).
	[Fact]
	public void SellAllBuysTheMaterialsOnly()
	{
		using (GameSession game = GameSession.NewGame())
		{
			OpenShop(game, false);
			game.ClickLabel("素材売り");
			game.Do("wait 1.5", "key Return", "wait 1.5");
			Assert.Contains("  素材アイテムはないようですね。」", Labels(game.Look()));
			game.Do("key Return", "wait 1", "key Return", "wait 1", "key Escape", "wait 1");

			// The fur from the field, and back to the merchant.
			game.ToTheField();
			TakeTheFur(game);
			game.Walk("Right", 3);
			game.Walk("Down");
			game.Do("wait 2");
			game.Walk("Up");
			game.Walk("Left", 3);
			game.Do("key Return", "wait 1.5", "key Return", "wait 1");

			game.ClickLabel("素材売り");
			game.Do("wait 1.5", "key Return", "wait 2");
			List<string> labels = Labels(game.Look());
			Assert.Contains("「素材アイテムは1種類、1個ですね。", labels);
			Assert.Contains("  全部合わせて8Ｇで引き取ります。", labels);
			game.Do("key Return", "wait 1");
			Assert.Contains("素材まとめ売り", Labels(game.Look()));
			game.Do("key Return", "wait 1.5");
			Assert.Contains("「はい、素材アイテムを全部", Labels(game.Look()));
			game.Do("key Return", "wait 1", "key Return", "wait 1");
			game.ClickLabel("売る");
			string look = game.Look();
			Assert.DoesNotContain("Rabbit Fur", Labels(look));
			Assert.Equal("208", Row(look, "3 ", 1));
		}
	}

	// The smith's list (Eff.INC_ATK, INC_DEF, SKILL_TARGET.SEL_STATUS1, SEL_STATUS2) compares
	// attack and defence now and with the piece on (an accessory by its effect); a piece bought can
	// be put on at once, with what it changed (an accessory by its effect); without the money there
	// is no sale.
	[Fact]
	public void WeaponShopComparesAndEquipsWhatItSells()
	{
		using (GameSession game = GameSession.NewGame())
		{
			OpenShop(game, true);
			game.ClickLabel("買う");
			Assert.Equal("20 → 26", Row(game.Look(), "攻撃力", 3));
			Assert.Equal("9 → 12", Row(game.Do("key DownArrow", "wait 0.5", "look"), "防御力", 3));
			string look = game.Do("key DownArrow", "key DownArrow", "key DownArrow", "wait 0.5", "look");
			Assert.Equal("20 → 20", Row(look, "攻撃力", 3));
			Assert.Equal("9 → 11", Row(look, "防御力", 3));
			look = game.Do("key DownArrow", "wait 0.5", "look");
			Assert.Equal("20 → 22", Row(look, "攻撃力", 3));
			Assert.Equal("9 → 9", Row(look, "防御力", 3));

			game.ClickLabel("Lucky Charm");
			game.Do("wait 1.5", "key Return", "wait 1.5");
			Assert.Contains("「さっそく装備するかい？」", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			Assert.Equal("9 → 11", Row(game.Look(), "防御力", 3));
			game.Do("key Return", "wait 1.5");
			List<string> labels = Labels(game.Look());
			Assert.Contains("  Lucky Charmを装備した。", labels);
			Assert.Contains("  防御力が2上がった！", labels);
			game.Do("key Return", "wait 1", "key Return", "wait 1");

			// The ring takes the charm's place.
			game.ClickLabel("買う");
			game.ClickLabel("Power Ring");
			game.Do("wait 1.5", "key Return", "wait 1.5", "key Return", "wait 1");
			look = game.Look();
			Assert.Equal("20 → 22", Row(look, "攻撃力", 3));
			Assert.Equal("11 → 9", Row(look, "防御力", 3));
			game.Do("key Return", "wait 1.5");
			labels = Labels(game.Look());
			Assert.Contains("  Power Ringを装備した。", labels);
			Assert.Contains("  攻撃力が2上がった！", labels);
			game.Do("key Return", "wait 1", "key Return", "wait 1");

			game.ClickLabel("買う");
			game.ClickLabel("Long Bow");
			game.Do("wait 1.5");
			Assert.Contains("「それを買うにはお金が", Labels(game.Look()));
		}
	}

	// The equipment menu lists the slots, previews a piece from the bag against what is on, and
	// puts it on; the bow cannot be taken off.
	[Fact]
	public void EquipmentMenuPreviewsAndPutsOnButKeepsTheBow()
	{
		using (GameSession game = GameSession.NewGame())
		{
			OpenShop(game, true);
			game.ClickLabel("買う");
			game.ClickLabel("Leather Cap");
			game.Do("wait 1.5", "key Return", "wait 1.5", "key Return", "wait 1", "key Escape", "wait 1",
				"key Return", "wait 1", "key Return", "wait 1", "key Escape", "wait 1");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);

			game.OpenMenu(1);
			string look = game.Look();
			Assert.Equal("Short Bow", Row(look, "武器", 1));
			Assert.Equal("Wood Shield", Row(look, "盾", 1));
			Assert.Equal("", Row(look, "頭装備", 1));
			game.ClickLabel("頭装備");
			Assert.Equal("11", Row(game.Look(), "防御力  9  →", 1));
			game.ClickLabel("Leather Cap");
			Assert.Equal("Leather Cap", Row(game.Look(), "頭装備", 1));

			game.ClickLabel("武器");
			game.Do("click 150 435", "wait 1.5");
			Assert.Contains("  弓を装備からはずすことはできません。", Labels(game.Look()));
			game.Do("key Return", "wait 1", "key Escape", "wait 1");
			game.TopButton(2);
			// Status: attack 20 (12 + 8), defence 11 (6 + 3 + 2).
			Assert.Contains("20 ( 12 + 8 ) 11 ( 6 + 5 )", Joined(game.Look()));
		}
	}

	// The status screen has three pages, turned by left and right or by a tap on their tabs: the
	// numbers (attack 20 = 12 + 8 from the bow, money, EXP to the next level), the skills learnt so
	// far (at level 1 only Hawk Eye; skills are used in battle only), and the traits (none yet).
	// Cancel goes back to the top menu.
	[Fact]
	public void StatusShowsItsThreePagesByKeysAndTabs()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu(2);
			string look = game.Look();
			Assert.StartsWith("20 ( 12 + 8 ) 9 ( 6 + 3 )", Joined(look));
			Assert.EndsWith("200 20", Joined(look));

			List<string> labels = Labels(game.Do("key RightArrow", "wait 0.5", "look"));
			Assert.Equal(new[] { "Hawk Eye", "Shows the weak point." }, labels);

			game.ClickSprite("tab_2");
			Assert.Empty(Labels(game.Look()));
			Assert.Contains("tab_2 (320,102 120x40) 15", game.Look());
			game.ClickSprite("tab_0");
			Assert.StartsWith("20 ( 12 + 8 )", Joined(game.Look()));
			game.Do("key LeftArrow", "wait 0.5");
			Assert.StartsWith("20 ( 12 + 8 )", Joined(game.Look()));

			look = game.Do("key Escape", "wait 1", "look");
			Assert.Equal(Rpg.STATE.MENU, game.Rpg.State);
			Assert.Equal(4, Regex.Matches(look, @"Main/Button/Button button_\d ").Count);
		}
	}

	// The code icon in the top menu opens the keyboard; the one known code gives the gem set once;
	// again, or another text, only says so.
	[Fact]
	public void CodeInputGivesTheGemSetOnce()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu();
			game.EnterCode("ナス与一");
			Assert.Contains("  強化ジェムセットを入手しました！", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			game.EnterCode("ナス与一");
			Assert.Contains("  すでに実行されています。", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			game.EnterCode("なす");
			Assert.Contains("  コードを認識できません。", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			Assert.Equal(4, Regex.Matches(game.Look(), @"Main/Button/Button button_\d ").Count);
		}
	}

	// The system menu's rows are set by taps: the play mode after a yes/no (cancel keeps it), the
	// walking speed; quitting asks, and yes saves the game as 中断データ and quits.
	[Fact]
	public void SystemMenuSetsModeAndSpeedAndQuitSaves()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu(3);
			// The marker under the play mode: ノーマル on the left.
			Assert.Contains("sys_19 (137,191 ", game.Look());
			game.Do("click 280 198", "wait 1");
			Assert.Contains("ハードモードに変更しますか？", Labels(game.Look()));
			game.Do("key Escape", "wait 1");
			Assert.Contains("sys_19 (137,191 ", game.Look());
			game.Do("click 280 198", "wait 1", "key Return", "wait 1");
			Assert.Contains("sys_19 (270,191 ", game.Look());

			// Walking (m_nSmooth): the lit button moves from 4 to 1, and a step is drawn in fewer,
			// longer moves (SetSlip: a quarter of a cell at 1).
			game.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
			int smooth = StepFrames(game);
			game.Walk("Down");
			game.OpenMenu(3);
			game.Do("click 120 316", "wait 0.5");
			string look = game.Look();
			Assert.Contains("sys_23 (85,301 ", look);
			Assert.DoesNotContain("sys_23 (310,301 ", look);
			game.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
			int coarse = StepFrames(game);
			Assert.True(coarse < smooth && coarse <= 5, coarse + " places at 1, " + smooth + " at 4");

			game.OpenMenu(3);
			game.Do("click 385 620", "wait 1");
			Assert.Contains("ゲームを中断しますか？", Labels(game.Look()));
			game.Do("key Return", "wait 1");
			look = game.Look();
			Assert.Contains("  quit\n", look);
			Assert.Contains("saved: data/auto", look);
			Assert.Contains("中断データ", File.ReadAllText(Path.Combine(game.SaveDir, "data", "info")));
		}
	}

	// The volume row sets the volume of the music playing and of the sounds (1 = silent, 3 = half).
	[Fact]
	public void VolumeSettingReachesTheMusic()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.OpenMenu(3);
			game.Do("click 120 452", "wait 0.5");
			Assert.Contains("  village04 0 loop", game.Look());
			game.Do("click 270 452", "wait 0.5");
			string look = game.Look();
			Assert.Contains("  village04 0.5 loop", look);
			// The button's own sound still played at the old volume; the next one at the new.
			Assert.Matches(@"play: \S+ volume 0\n", look);
			Assert.Matches(@"play: \S+ volume 0.5\n", game.Do("click 270 452", "wait 0.5", "look"));
		}
	}

	// Yes at the crystal saves the game ("user"); a second session on the same save folder starts
	// it from the title's button: the hero beside the crystal, the potions and money he had, and
	// his sound setting applied to the music.
	[Fact]
	public void CrystalSaveLoadsFromTheTitleInASecondSession()
	{
		using (GameSession first = GameSession.NewGame())
		{
			OpenShop(first, false);
			first.ClickLabel("買う");
			first.Do("key RightArrow", "key RightArrow", "wait 0.5");
			first.ClickLabel("Potion");
			first.Do("wait 1.5", "key Return", "wait 1", "key Return", "wait 1", "key Escape", "wait 1");
			first.Walk("Right", 3);
			first.Walk("Up", 2);
			first.Walk("Right");
			first.At(6, 8);
			first.Do("key Return", "wait 1.5", "key Return", "wait 1");
			Assert.Equal(Rpg.STATE.SELECT, first.Rpg.State);
			string look = first.Do("key Return", "wait 2", "look");
			Assert.Contains("Your journey was recorded.", Labels(look));
			Assert.Contains("saved: data/user", look);

			using (GameSession second = first.SecondSession())
			{
				second.Do("wait 3", "click 270 620", "wait 3");
				Assert.Equal(Rpg.STATE.NORMAL, second.Rpg.State);
				second.At(6, 8);
				Assert.Contains("  village04 0.75 loop", second.Look());
				second.OpenMenu(0);
				Assert.Equal("6", Row(second.Look(), "Potion", 1));
				second.Do("key Escape", "wait 1");
				second.TopButton(2);
				Assert.EndsWith("170 20", Joined(second.Look()));
			}
		}
	}

	// F opens the debug save menu: a test slot saved shows its date, level and place, and loading
	// it puts the hero back; the area list counts in the page's 20 slots; an empty slot does not
	// load, and its list stays to be left.
	[Fact]
	public void DebugMenuOnFSavesAndLoadsTestSlots()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Do("key F", "wait 1");
			Assert.Equal(Rpg.STATE.MENU_TEST, game.Rpg.State);
			Assert.Equal(new[] { "ロード", "セーブ", "削除", "エリア選択", "キャンセル" }, Labels(game.Look()));
			game.ClickLabel("セーブ");
			game.ClickLabel("00:");
			string look = game.Look();
			Assert.Matches(@"""00: \d\d/\d\d/\d\d \d\d:\d\d  LV01 next00020  Willow Town""", look);
			Assert.Contains("saved: data/test0", look);
			Assert.Equal("19:", Labels(look)[19]);

			game.Do("key Escape", "wait 0.5");
			game.ClickLabel("エリア選択");
			Assert.Contains("エリア 1:    20 ～ 39", Labels(game.Look()));
			game.Do("key Escape", "wait 0.5");
			game.ClickLabel("キャンセル");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);

			game.Walk("Right");
			game.At(6, 8);
			game.Do("key F", "wait 1");
			game.ClickLabel("ロード");
			game.ClickLabel(Labels(game.Look())[0]);
			game.Do("wait 2");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
			game.At(5, 8);

			game.Do("key F", "wait 1");
			game.ClickLabel("ロード");
			game.ClickLabel("01:");
			List<string> labels = Labels(game.Look());
			Assert.Contains("ロードに失敗しました", labels);
			Assert.Contains("01:", labels);                                  // the list drawn again
			game.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);
		}
	}

	// S opens the debug switch menu: each switch with its name, on or off; picking one turns it
	// over, and the events see it (Mira greets one she has met).
	[Fact]
	public void DebugMenuOnSTurnsSwitches()
	{
		using (GameSession game = GameSession.NewGame())
		{
			game.Do("key S", "wait 1");
			Assert.Equal(Rpg.STATE.MENU_SWITCH, game.Rpg.State);
			game.ClickLabel("スイッチ操作");
			List<string> labels = Labels(game.Look());
			Assert.Equal("00: ON   opening done", labels[0]);
			Assert.Equal("01: OFF  talked to Mira", labels[1]);
			game.ClickLabel("01: OFF  talked to Mira");
			Assert.Equal("01: ON   talked to Mira", Labels(game.Look())[1]);
			game.Do("key Escape", "wait 0.5", "key Escape", "wait 0.5");
			Assert.Equal(Rpg.STATE.NORMAL, game.Rpg.State);

			// Mira at (3, 6).
			game.Walk("Up", 2);
			game.Walk("Left", 2);
			game.At(4, 6);
			game.Do("key Return", "wait 1.5");
			Assert.Contains("Good luck, Robin!", Labels(game.Look()));
		}
	}
}
