/*
 * Holds one enemy's battle stats, drops, AI settings and special skills, filled either from a
 * binary stream by Load or by copying another Enemy. Load reads every field in a fixed order, so
 * the order of its reads is the record format. ChangeHP, ChangeTP and ChangeBossHP apply damage or
 * recovery with clamping. Kind exposes the monster type, and the nested TYPE and SA enums name
 * type and effect codes.
 */
using System.IO;
using UnityEngine;



//======================================================
// 敵キャラ管理クラス
public class Enemy
{
	/// <summary>
	/// The name, file name and command strings, and the reserved strings, stay null from the
	/// default constructor until Load or the copy constructor fills them.
	/// </summary>
	public string		m_strName;			//名前
	public string		m_strFileName;		//画像ファイル名
	public string		m_strCmd;			//コマンド内容
	public string[]		m_strReserved = new string[5];	//予約(5)
	public int			m_nScale;			//縮尺
	public int			m_nHP;				//生命力
	/// <summary>
	/// Set equal to the HP read by Load, and ChangeHP never raises m_nHP above it.
	/// </summary>
	public int			m_nMaxHP;			//最大ＨＰ（柔軟性：戦闘終了後に元に戻すため）
	public int			m_nTP;				//超技ポイント
	public int			m_nAP;				//攻撃力
	public int			m_nDP;				//防御力
	public int			m_nRDP;				//魔法防御力
	public int			m_nSPD;				//素早さ
	public int			m_nExp;				//経験値
	public int			m_nMoney;			//金
	public int			m_nItem;			//アイテムＩＤ
	public float		m_fItemPer;			//アイテム比率
	public int			m_nItem2;			//アイテムＩＤ2
	public float		m_fItemPer2;		//アイテム比率2
	public Point		m_ptPos;			//ポジション
	/// <summary>
	/// Two boss HP slots, indexed 0 and 1, and ChangeBossHP asserts the index is in that range.
	/// </summary>
	public int[]		m_nMaxBossHP = new int[2];			//ボスＨＰ（最大値）
	public int[]		m_nBossHP = new int[2];				//ボスのＨＰ
	public int[]		m_nReserved = new int[10];			//予約(10)
	public TYPE			m_Kind;				//モンスタータイプ
	public int			m_nLV;				//遭遇レベル
	public int			m_nFormer;			//前衛ＯＫ
	public int			m_nSelDP;			//防御になる確率
	public int			m_nValueDP;			//防御力
	public int			m_nSelHP;			//ジリ貧探索行動確率
	public int			m_nValueHP;			//ジリ貧ＨＰ値
	public int			m_nTurnNum;			//前衛/後衛入替えターン数
	public int			m_nRushTime;		//ラッシュ時間
	public int			m_nDamageType;		//強大ダメージ種別
	public float		m_fDamagePer;		//強大ダメージ比率
	public int			m_nStatusDiff;		//ステータス異常の発生しやすさ
	public int			m_nEquipDiff;		//装備ダウンの発生しやすさ
	public int			m_nChrEquip1;		//装備状態なし許可フラグ1
	public int			m_nChrEquip2;		//装備状態なし許可フラグ2
	/// <summary>
	/// Up to five skills, and slots past the count read by Load stay null, so each entry must be
	/// checked before use.
	/// </summary>
	public EnemySkill[]	m_EnemySkillTbl = new EnemySkill[5];	//特殊技
	
	Size	m_sizeEnemyMove;		//敵キャラ移動量
	Size	m_sizeEffectMove;		//エフェクト移動量
	Size	m_sizeDamageMove;		//ダメージ表示移動量

	Size	m_sizeShadowMove;		//影の移動量


	
	//======================================
	//Enemyクラスのコンストラクタ
	public Enemy()
	{
		// These are defaults for an enemy built without Load, and Load overwrites every one of
		// these fields.
		m_nScale = 100;
		m_nHP = 0;
		m_nMaxHP = 0;
		m_nTP = 0;
		m_nAP = 0;
		m_nDP = 0;
		m_nRDP = 0;
		m_nSPD = 0;
		m_nExp = 0;
		m_nMoney = 0;
		m_nItem = -1;
		m_fItemPer = 0;
		m_nItem2 = -1;
		m_fItemPer2 = 0;
		m_ptPos = new Point(0, 0);
		for (int i = 0; i < 2; i++) {
			m_nMaxBossHP[i] = 0;
			m_nBossHP[i] = 0;
		}
		for (int i = 0; i < 10; i++) {
			m_nReserved[i] = 0;
		}

		m_Kind = TYPE.NORMAL;
		m_nLV = 0;
		m_nFormer = 0;
		m_nSelDP = 3;
		m_nValueDP = 0;
		m_nSelHP = 3;
		m_nValueHP = 0;
		m_nTurnNum = 6;		//戦闘バランス調整:前衛/後衛入替指示ターン数 （従来値４）
		m_nRushTime = 20;
		m_nDamageType = 0;
		m_fDamagePer = 15;
		m_nStatusDiff = 3;
		m_nEquipDiff = 4;
		m_nChrEquip1 = 1;
		m_nChrEquip2 = 1;
		for (int i = 0; i < 5; i++) {
			m_EnemySkillTbl[i] = null;
		}

		m_sizeEnemyMove = new Size(0, 0);		//敵キャラ移動量
		m_sizeEffectMove = new Size(0, 0);		//エフェクト移動量
		m_sizeDamageMove = new Size(0, 0);		//ダメージ表示移動量
		
		m_sizeShadowMove = new Size(0, 0);		//影の移動量
	}

	/// <summary>
	/// The skills are rebuilt as new EnemySkill objects, so the skill table is not shared with the
	/// source, while the position and move sizes are taken through Clone.
	/// </summary>
	public Enemy(Enemy enemy)
	{
		m_strName = enemy.m_strName;
		m_strFileName = enemy.m_strFileName;
		m_strCmd = enemy.m_strCmd;
		int i;
		for (i = 0; i < 5; i++) {
			m_strReserved[i] = enemy.m_strReserved[i];
		}
		m_nScale = enemy.m_nScale;
		m_nHP = enemy.m_nHP;
		m_nMaxHP = enemy.m_nMaxHP;
		m_nTP = enemy.m_nTP;
		m_nAP = enemy.m_nAP;
		m_nDP = enemy.m_nDP;
		m_nRDP = enemy.m_nRDP;
		m_nSPD = enemy.m_nSPD;
		m_nExp = enemy.m_nExp;
		m_nMoney = enemy.m_nMoney;
		m_nItem = enemy.m_nItem;
		m_fItemPer = enemy.m_fItemPer;
		m_nItem2 = enemy.m_nItem2;
		m_fItemPer2 = enemy.m_fItemPer2;
		m_ptPos = enemy.m_ptPos.Clone();
		for (i = 0; i < 2; i++) {
			m_nMaxBossHP[i] = enemy.m_nMaxBossHP[i];
			m_nBossHP[i] = enemy.m_nBossHP[i];
		}
		for (i = 0; i < 10; i++) {
			m_nReserved[i] = enemy.m_nReserved[i];
		}
		m_Kind = enemy.m_Kind;
		m_nLV = enemy.m_nLV;
		m_nFormer = enemy.m_nFormer;
		m_nSelDP = enemy.m_nSelDP;
		m_nValueDP = enemy.m_nValueDP;
		m_nSelHP = enemy.m_nSelHP;
		m_nValueHP = enemy.m_nValueHP;
		m_nTurnNum = enemy.m_nTurnNum;
		m_nRushTime = enemy.m_nRushTime;
		m_nDamageType = enemy.m_nDamageType;
		m_fDamagePer = enemy.m_fDamagePer;
		m_nStatusDiff = enemy.m_nStatusDiff;
		m_nEquipDiff = enemy.m_nEquipDiff;
		m_nChrEquip1 = enemy.m_nChrEquip1;
		m_nChrEquip2 = enemy.m_nChrEquip2;
		for (i = 0; i < 5; i++) {
			m_EnemySkillTbl[i] = null;
			if (enemy.m_EnemySkillTbl[i] != null) {
				m_EnemySkillTbl[i] = new EnemySkill(enemy.m_EnemySkillTbl[i]);
			}
		}
		m_sizeEnemyMove = enemy.m_sizeEnemyMove.Clone();
		m_sizeEffectMove = enemy.m_sizeEffectMove.Clone();
		m_sizeDamageMove = enemy.m_sizeDamageMove.Clone();
		m_sizeShadowMove = enemy.m_sizeShadowMove.Clone();
	}

	//Kindの読み込み
	public TYPE Kind
	{
	    get { return m_Kind; }
	}

	/// <summary>
	/// Fields are read in exactly this order, so adding, removing or reordering a read shifts every
	/// later field and misreads the rest of the record.
	/// </summary>
	public void Load(BinaryReader br)
	{
		int nTemp;

		m_strName = Conv.ReadStr(br);
		m_strFileName = Conv.ReadStr(br);
		m_strCmd = Conv.ReadStr(br);
		for (int i = 0; i < 5; i++) {
			m_strReserved[i] = Conv.ReadStr(br);
		}
		m_nScale = Conv.ReadInt(br);
		m_nHP = Conv.ReadInt(br);

	    // The HP stored in the file becomes the maximum, so a freshly loaded enemy starts at full
	    // HP.
	    m_nMaxHP = m_nHP;

		m_nTP = Conv.ReadInt(br);
		m_nAP = Conv.ReadInt(br);
		m_nDP = Conv.ReadInt(br);
		m_nRDP = Conv.ReadInt(br);
		m_nSPD = Conv.ReadInt(br);
		m_nExp = Conv.ReadInt(br);
		m_nMoney = Conv.ReadInt(br);
		m_nItem = Conv.ReadInt(br);
		// Stored as a double in the stream and narrowed to float.
		m_fItemPer = (float)Conv.ReadDouble(br);					//アイテム比率
		m_nItem2 = Conv.ReadInt(br);
		m_fItemPer2 = (float)Conv.ReadDouble(br);
		m_ptPos = Conv.ReadPoint(br);
		for (int i = 0; i < 10; i++) {
			m_nReserved[i] = Conv.ReadInt(br);
		}

		//モンスタータイプ
		m_Kind = (TYPE)Conv.ReadInt(br);
		//遭遇レベル
		m_nLV = Conv.ReadInt(br);
		//前衛ＯＫ
		m_nFormer = Conv.ReadInt(br);
		//防御力
		m_nSelDP = Conv.ReadInt(br);
		m_nValueDP = Conv.ReadInt(br);
		m_nSelHP = Conv.ReadInt(br);
		m_nValueHP = Conv.ReadInt(br);
		m_nTurnNum = Conv.ReadInt(br);
		m_nRushTime = Conv.ReadInt(br);
		m_nDamageType = Conv.ReadInt(br);
		m_fDamagePer = (float)Conv.ReadDouble(br);
		m_nStatusDiff = Conv.ReadInt(br);
		m_nEquipDiff = Conv.ReadInt(br);
		m_nChrEquip1 = Conv.ReadInt(br);
		m_nChrEquip2 = Conv.ReadInt(br);
		for (int i = 0; i < 5; i++) {
			m_EnemySkillTbl[i] = null;
		}
		// The skill count is asserted to be 0 to 5, then that many skills are read in order into
		// the first slots, and the rest stay null from the loop above.
		nTemp = Conv.ReadInt(br);
		C.ASSERT((nTemp >= 0) && (nTemp <= 5));
		for (int i = 0; i < nTemp; i++) {
			m_EnemySkillTbl[i] = new EnemySkill();
			m_EnemySkillTbl[i].Load(br);
		}

		m_sizeEnemyMove = Conv.ReadSize(br);		//敵キャラ移動量
		m_sizeEffectMove = Conv.ReadSize(br);		//エフェクト移動量
		m_sizeDamageMove = Conv.ReadSize(br);		//ダメージ表示移動量
		
		m_sizeShadowMove = Conv.ReadSize(br);		//影の移動量
	}

	public void ChangeHP(int value)
	{
		// Clamps to 0..m_nMaxHP; with HP 30 and max 50, a value of +40 gives 70, cut to 50, and a
		// value of -45 gives -15, raised to 0.
		m_nHP += value;
		if (m_nHP > m_nMaxHP) m_nHP = m_nMaxHP;
		if (m_nHP < 0) m_nHP = 0;
	}

	public void ChangeTP(int value)
	{
		// TP is kept within 0 to 100 whatever the enemy's data says.
		m_nTP += value;
		if (m_nTP > 100) m_nTP = 100;
		if (m_nTP < 0) m_nTP = 0;
	}

	public void ChangeBossHP(int nID, int value)
	{
		C.ASSERT((nID >= 0) && (nID < 2));

		// Only the lower bound is enforced, so boss HP may rise above m_nMaxBossHP here.
		m_nBossHP[nID] += value;
		if (m_nBossHP[nID] < 0) m_nBossHP[nID] = 0;
	}


	// タイプ
	public enum TYPE
	{
		NORMAL = 0,		//通常種
		BOSS = 1,		//ボス種
		LAST_BOSS = 2,	//ラスボス
	}

	// 効果種別
	public enum SA
	{
		POISON = 0,			//毒
		PALSY = 1,			//麻痺
		AP_DOWN = 2,		//攻撃低下
		DP_DOWN = 3,		//防御低下
		FIRE = 10,			//灼熱
		ICE = 11,			//凍結
	}
}
