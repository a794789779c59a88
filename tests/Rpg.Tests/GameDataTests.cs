// The data files in Resources/ (written by Resources/make_data.py) read through Map's own readers
// to their last byte, with the values the sample content put there.
using System.IO;
using Xunit;

public class GameDataTests
{
	// A Map outside any scene: Map.Awake needs the "Game" object, so the two tables it creates
	// are made here, and the protected fields are opened for the asserts.
	class DataMap : Map
	{
		public DataMap()
		{
			for (int i = 0; i < MAX_SCENE; i++) { m_Scene[i] = new Scene(); }
			for (int i = 0; i < MAX_EFFECT_STOCK; i++) { m_EffectStock[i] = new Action(); }
		}

		public string StartMap { get { return m_strStartMap; } }
		public Point StartPos { get { return m_ptStart; } }
		public int StartID { get { return m_nStartID; } }
		public ItemCtr Items { get { return m_ItemCtr; } }
		public EnemyCtr Enemies { get { return m_EnemyCtr; } }
		public SkillCtr Skills { get { return m_SkillCtr; } }
		public TreasureCtr Treasures { get { return m_TreasureCtr; } }
		public EmergeCtr Emerges { get { return m_EmergeCtr; } }
		public RevivalPointCtr Revivals { get { return m_RevivalPointCtr; } }
		public SavePointCtr SavePoints { get { return m_SavePointCtr; } }
		public WarpCtr Warps { get { return m_WarpCtr; } }
		public CommonEventCtr CommonEvents { get { return m_CommonEventCtr; } }
		public Chara StartChara { get { return m_StartChara; } }
		public Scene[] Scenes { get { return m_Scene; } }
		public string SwitchName(int n) { return m_SwitchText.GetText(n); }
		public int Exp(int lv) { return m_nAbilityEXP[0, lv]; }

		public string AreaName { get { return m_strAreaName; } }
		public string Bgm { get { return m_strBgm; } }
		public Size Size { get { return m_sizeMap; } }
		public int Chip(int x, int y) { return GetCellID(x, y); }
		public int Emerge(int x, int y) { return m_EmergeData[y, x]; }
		public int MinFree { get { return m_nMinFree; } }
		public int MaxFree { get { return m_nMaxFree; } }
		public int BkgndNum { get { return m_nBkgndNum; } }
		public string Bkgnd(int n) { return m_strBkgnd[n]; }
		public bool Walkable(int chip) { return m_bMoveTbl[chip]; }

		// Map.Load(BinaryReader, bool) tests the name set by Load(string, bool) before the Move
		// files are read.
		public bool LoadMap(string name, BinaryReader br)
		{
			m_strMapName = name;
			return Load(br, true);
		}
	}

	static DataMap LoadGame()
	{
		UnityEngine.Engine.ResourcesPath = TestGame.Resources;
		DataMap map = new DataMap();
		byte[] bytes = File.ReadAllBytes(Path.Combine(TestGame.Resources, "Data", "game.bytes"));
		using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
		{
			Assert.True(map.LoadWorkFile(br));
			Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
		}
		return map;
	}

	static DataMap LoadMap(string name)
	{
		DataMap map = LoadGame();
		byte[] bytes = File.ReadAllBytes(Path.Combine(TestGame.Resources, "Data", name + ".bytes"));
		using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
		{
			Assert.True(map.LoadMap(name, br));
			Assert.Equal(br.BaseStream.Length, br.BaseStream.Position);
		}
		return map;
	}

	static Node FirstCommand(EventCtr events, int number, int page)
	{
		return events.GetEventRoot(number).GetEvent(page).First.Next;
	}

	[Fact]
	public void GameFileLoadsToItsEnd()
	{
		DataMap game = LoadGame();

		Assert.Equal("town", game.StartMap);
		Assert.Equal(5, game.StartPos.x);
		Assert.Equal(8, game.StartPos.y);
		Assert.Equal(0, game.StartID);
		Assert.Equal(20, game.Exp(2));

		Item potion = game.Items.GetItem(0);
		Assert.Equal("Potion", potion.m_strName);
		Assert.Equal(10, potion.m_nBuy);
		Assert.Equal(0, potion.m_nIcon);
		Assert.Equal(Eff.INC_HP, potion.Target);
		Assert.Equal(Eff.STR_TO_ADD, game.Items.GetItem(502).Target);
		Assert.Equal(0, game.Items.GetItem(7).m_nType);

		Enemy giant = game.Enemies.GetRealEnemy(1);
		Assert.Equal("Giant Rabbit", giant.m_strName);
		Assert.Equal("boss.png", giant.m_strFileName);
		Assert.Equal(Enemy.TYPE.LAST_BOSS, giant.Kind);
		Assert.Equal("Regrow", giant.m_EnemySkillTbl[2].m_strName);
		Assert.Equal(1, game.Emerges.GetRealEmerge(0, 0).nEnemy);
		Assert.Equal("First Aid", game.Skills.GetSkill(2).m_strName);

		Assert.Equal(-3, game.Treasures.GetTreasure(1).m_nID);
		Assert.Equal(100, game.Treasures.GetTreasure(1).m_nData);
		Assert.Equal("town", game.Revivals.GetRevivalPoint(0).strMapName);
		Assert.Equal("town", game.SavePoints.GetSavePoint(0).strMapName);
		Assert.Equal("field", game.Warps.GetRealWarp(game.Warps.GetRealWarpID(1)).strMapName);

		Assert.Equal(ID.EV_REVIVAL, FirstCommand(game.CommonEvents, 5, 0).Next.Exec());
		Assert.Equal(ID.EV_SWITCH_PT, FirstCommand(game.CommonEvents, 9, 0).Next.Exec());

		Assert.Equal("Robin", game.StartChara.m_strName);
		Assert.Equal(6, game.StartChara.m_Equip[0].nID);
		Assert.Equal(0, game.StartChara.m_nSkillLV[1]);
		Assert.Equal(0, game.Scenes[0].Type);
		Assert.Equal("giant rabbit beaten", game.SwitchName(2));
	}

	[Fact]
	public void MapFilesLoadToTheirEnd()
	{
		DataMap town = LoadMap("town");
		Assert.Equal("Willow Town", town.AreaName);
		Assert.Equal("bgm000", town.Bgm);
		Assert.Equal(11, town.Size.cx);
		Assert.Equal(13, town.Size.cy);
		Assert.Equal(0, town.MinFree + town.MaxFree);

		// The opening: an auto page that gives the hero his sprite.
		Event opening = town.EventCtr.GetEventRoot(0).GetEvent(0);
		Assert.Equal(5, opening.GetPos().x);
		Assert.Equal(8, opening.GetPos().y);
		Assert.Equal(Event.BOOT.AUTO_BOOT, opening.Boot);
		Assert.Equal(ID.EV_CHANGE_CHARA_ID, opening.First.Next.Exec());
		Assert.Equal(-2, opening.First.Next.Data());

		// The gate to the field: a step-on page whose EV_MOVE names the other map.
		Event gate = town.EventCtr.GetEventRoot(12).GetEvent(0);
		Assert.Equal(12, gate.GetPos().y);
		Assert.Equal(Event.BOOT.ON_BOOT, gate.Boot);
		Node move = gate.First.Next.Next;
		Assert.Equal(ID.EV_MOVE, move.Exec());
		Assert.Equal("field", move.Text());

		DataMap field = LoadMap("field");
		Assert.Equal(4, field.MinFree);
		Assert.Equal(10, field.MaxFree);
		Assert.Equal(2, field.Chip(4, 6));
		Assert.Equal(0, field.Emerge(4, 6));
		Assert.Equal(255, field.Emerge(5, 11));
		Assert.Equal(ID.EV_TEXT, FirstCommand(field.EventCtr, 1, 0).Exec());
		Assert.Equal(ID.EV_BATTLE, FirstCommand(field.EventCtr, 1, 0).Next.Exec());
	}

	[Fact]
	public void MoveFilesLoad()
	{
		// Map.Load read both Move files; LoadMapChipInfo reads them again from Resources.
		DataMap town = LoadMap("town");
		Assert.True(town.LoadMapChipInfo());
		Assert.True(town.LoadMapChipInfo2());
		Assert.Equal(1, town.BkgndNum);
		Assert.Equal("plain.png", town.Bkgnd(0));
		Assert.True(town.Walkable(0));
		Assert.False(town.Walkable(1));

		// Nothing the reader skips may be missing: 1024 ints, the background count, five names,
		// five ints, 1024 bytes and the 4096-byte block.
		long length = File.ReadAllBytes(Path.Combine(TestGame.Resources, "Move", "tiles.bytes")).Length;
		Assert.Equal(4096 + 4 + (4 + "plain.png".Length + 1) + 4 * 4 + 5 * 4 + 1024 + 4096, length);
		Assert.Equal(256 * 4, File.ReadAllBytes(Path.Combine(TestGame.Resources, "Move", "tiles_up.bytes")).Length);
	}
}
