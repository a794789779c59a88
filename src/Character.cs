/*
 * Models one playable character: base stats, per-level growth tables, owned items, equipment,
 * learned skills and traits, and per-battle status. InitialLoad builds the per-level tables from
 * the map's ability tables and then reads the saved state through Load, which must follow it on
 * the same stream. SetItem, SetSkill and SetCharatic must attach their controllers before the stat
 * getters, AddItem, LevelUp or SetAdjustStatus run, because those look entries up through them and
 * New clears them to null. Derived stats start from a base value and add bonuses from equipped
 * items, and for some getters from level-assigned traits, whose target code matches a TARGET
 * member. Experience moves through Win, then CheckLevelUp, then LevelUp, which raises the level,
 * copies table stats, unlocks skills and traits and records the gains in m_UpState.
 */
using UnityEngine;

public class Chara {
#region define

/// <summary>
/// Size of the owned-item table; once every slot holds a different id and plus pair, AddItem
/// returns -1.
/// </summary>
public const int    MAX_OWN_ITEM = 100;

/// <summary>
/// Per-level arrays are sized MAX_LV+2 (101), so reading index m_nLV+1 stays in range even at level
/// 99.
/// </summary>
public const int    MAX_LV = 99;

/// <summary>
/// Effect codes compared as ints against Item.Target and Charatic.m_nTarget, so every member must
/// keep its numeric value; each group restarts at an explicit number (HP group runs 20..38, enemy
/// group 40..47). AddItem treats the range ENHANCE_ARMS..EQUIP_PIECE (100..105) as one stacking
/// class.
/// </summary>
public enum TARGET {
    STEALTH = 0,
    MIND_EYE,
    MOVE_SPEED,

    TROUBLE = 10,
    POISON,
    BLIND,
    SLOW,
    PALSY,
    SEAL,

    HP = 20,
    TP,
    AP,
    DP,
    RDP,
    SPD,
    MAX_HP,
    MAX_TP,
    HP_SLIP,
    TP_SLIP,
    GET_MONEY,
    MONEY,
    TREASURE_HUNT,
    ENEMY_GAGE,
    DAMAGE_PLUS,
    HAWK_EYE,
    COUNTER,
    RAPID,
    ITEM_TIME,

    ENEMY_HP = 40,
    ENEMY_TP,
    ENEMY_AP,
    ENEMY_DP,
    ENEMY_RDP,
    ENEMY_SPD,
    ENEMY_HP_SLIP,
    ENEMY_TP_SLIP,

    WARP = 50,
    ESCAPE,
    LEFT_TREASURE,

    ENEMY_RUNAWAY = 60,

    SKILL = 80,
    BOSS_RECOVERY = 90,

    ENHANCE_ARMS = 100,
    ENHANCE_ARMOR,
    ENHANCE_EQUIP,
    ARMS_PIECE,
    ARMOR_PIECE,
    EQUIP_PIECE,
};

#endregion

#region variable

public bool      m_bNormal;               // 通常フラグ

// 主人公テーブルのＩＤ
public int       m_nSelHP;
/// <summary>
/// These selectors, with m_nSelHP above, each pick a row 0..3 (asserted in InitialLoad) of the
/// map's per-level tables; the constructor defaults HP and STR to row 2 and the rest to row 0.
/// </summary>
public int       m_nSelSTR;
public int       m_nSelTGH;
public int       m_nSelRES;
public int       m_nSelSPD;

public int       m_nID;                  // ＩＤ
public bool      m_bMale;                // 男か女か

public string    m_strName;              // 名前
public int       m_nLV;                  // レベル
public int       m_nHP;                  // 体力
public int       m_nTP;                  // 術力
public int       m_nSTR;                 // 戦力
public int       m_nTGH;                 // 障力
public int       m_nRES;                 // 抗力
public int       m_nSPD;                 // 速力
public int       m_nSPI;                 // 直感
public int       m_nExp;                 // 経験値
public int       m_nPoint;               // 抽選ポイント
// キャラの能力値
public ABILITY[] m_Ability = new ABILITY[MAX_LV+2];
/// <summary>
/// m_Ability above, this table and m_nCharaticLV are indexed by level; entries here hold the skill
/// id gained on reaching that level, or -1 for none.
/// </summary>
public int[]     m_nSkillLV = new int[MAX_LV+2];
public int[]     m_nCharaticLV = new int[MAX_LV+2];

/// <summary>
/// A slot is empty when nID is -1; New sets every slot that way.
/// </summary>
public ITEM_UNIT[] m_OwnItemTbl = new ITEM_UNIT[MAX_OWN_ITEM];     // 所有アイテム
/// <summary>
/// Slot 0 counts toward GetAP through EnhancedData, slots 1..3 toward GetDP the same way, and slot
/// 4 only through target bonuses; no getter in this class reads slot 5.
/// </summary>
public ITEM_UNIT[] m_Equip = new ITEM_UNIT[6];             // 装備

/// <summary>
/// Indexed by skill id; LevelUp and SetAdjustStatus set entries from m_nSkillLV.
/// </summary>
public bool[]    m_bGainSkillTbl = new bool[SkillCtr.MAX_SKILL];   // 覚えた技
public bool[]    m_bGainCharaticTbl = new bool[CharaticCtr.MAX_CHARATIC];  // 獲得したクセ

/// <summary>
/// Both battle tables use -1 for an empty entry, as New sets them.
/// </summary>
public int[]    m_SetItemTbl = new int[5];      // 戦闘中セットアイテム
public int[]    m_SetSkillTbl = new int[5];     // 戦闘中セット技

public int       m_nCurseCount;
/// <summary>
/// Status counters; RefreshState clears only indices 10..127, while InitState and ResetAffect clear
/// all 128.
/// </summary>
public int[]    m_nStateTbl = new int[128];     // 状態


/// <summary>
/// In test mode the stat getters return bare base values, MaxHP returns 54, AddItem refuses every
/// item and CheckLevelUp and GetNextExp report no progress.
/// </summary>
public bool      m_bTest;                // テストモード

// テストモード用
public int[]     m_nTestEquip = new int[2];


/// <summary>
/// The controllers are shared references: the copy constructor copies the references rather than
/// the controllers.
/// </summary>
public ItemCtr   m_ItemCtr;              // アイテムデータへのポイント
public SkillCtr  m_SkillCtr;
public CharaticCtr m_CharaticCtr;

/// <summary>
/// Set by LevelUp; Initialize and ResetAffect clear all three flags.
/// </summary>
public bool      m_bLevelUp;             // レベルアップしたか
public bool      m_bGainSkill;           // 技を覚えたか
public bool      m_bGainCharatic;        // クセを獲得したか

public ABILITY   m_UpState;              // 各能力の上昇値

#endregion

#region function


// コンストラクタ

public Chara() {
    m_bTest = false;

    m_nSelHP = 2;
    m_nSelSTR = 2;
    m_nSelTGH = 0;
    m_nSelRES = 0;
    m_nSelSPD = 0;

	// The ability table is zeroed before New runs, so New's copy of the level-1 row gives a new
	// character 0 for every base stat.
	for(int i=0; i<MAX_LV+2; i++) {
        m_Ability[i].nHP = 0;
        m_Ability[i].nTP = 0;
        m_Ability[i].nSTR = 0;
        m_Ability[i].nTGH = 0;
        m_Ability[i].nRES = 0;
        m_Ability[i].nSPD = 0;
        m_Ability[i].nSPI = 0;
        m_Ability[i].nExp = 0;
    }

	// -1 means no skill is gained at that level; LevelUp and SetAdjustStatus skip such levels.
	for(int i=0; i<MAX_LV+2; i++) {
        m_nSkillLV[i] = -1;
	}

	for(int i=0; i<MAX_LV+2; i++) {
        m_nCharaticLV[i] = -1;
	}


    // Resets to level 1 with an empty name, empty inventory and equipment, and null controllers.
    New("");
}


/// <summary>
/// SetAbility runs first to copy the selectors and per-level tables, then each saved and transient
/// field is copied; m_UpState keeps its default value.
/// </summary>
public Chara(Chara chara) {
    SetAbility(chara);

    m_bTest = false;
    m_bNormal         = chara.m_bNormal;
    m_nID             = chara.m_nID;
    m_bMale           = chara.m_bMale;
    m_strName         = chara.m_strName;
    m_nLV             = chara.m_nLV;
    m_nHP             = chara.m_nHP;
    m_nTP             = chara.m_nTP;
    m_nSTR            = chara.m_nSTR;
    m_nTGH            = chara.m_nTGH;
    m_nRES            = chara.m_nRES;
    m_nSPD            = chara.m_nSPD;
    m_nSPI            = chara.m_nSPI;
    m_nExp            = chara.m_nExp;
    m_nPoint          = chara.m_nPoint;

    // 所有アイテム
    for(int i=0; i<MAX_OWN_ITEM; i++) {
        m_OwnItemTbl[i] = chara.m_OwnItemTbl[i];
    }
    // 装備
    for(int i=0; i<6; i++) {
        m_Equip[i] = chara.m_Equip[i];
    }

    for(int i=0; i<SkillCtr.MAX_SKILL; i++) {
        m_bGainSkillTbl[i] = chara.m_bGainSkillTbl[i];
    }
    for(int i=0; i<CharaticCtr.MAX_CHARATIC; i++) {
        m_bGainCharaticTbl[i] = chara.m_bGainCharaticTbl[i];
    }

    for(int i=0; i<5; i++) {
        m_SetItemTbl[i] = chara.m_SetItemTbl[i];
    }
    for(int i=0; i<5; i++) {
        m_SetSkillTbl[i] = chara.m_SetSkillTbl[i];
    }

    for(int i=0; i<128; i++) {
        m_nStateTbl[i] = chara.m_nStateTbl[i];
    }
    m_nCurseCount     = chara.m_nCurseCount;

    for(int i=0; i<2; i++) {
        m_nTestEquip[i] = chara.m_nTestEquip[i];
    }

    m_ItemCtr = chara.m_ItemCtr;
    m_SkillCtr = chara.m_SkillCtr;
    m_CharaticCtr = chara.m_CharaticCtr;

    m_bLevelUp = chara.m_bLevelUp;
    m_bGainSkill = chara.m_bGainSkill;
    m_bGainCharatic = chara.m_bGainCharatic;
}



// 初期化
void New(string strName) {
    m_bTest = false;
    m_bNormal = true;
    m_nID = 0;
    m_bMale = true;
    m_strName = strName;
    m_nLV = 1;
    // Base stats come from the level-1 row; when reached from the constructor that row is all
    // zeros.
    m_nHP = m_Ability[1].nHP;
    m_nTP = m_Ability[1].nTP;
    m_nSTR = m_Ability[1].nSTR;
    m_nTGH = m_Ability[1].nTGH;
    m_nRES = m_Ability[1].nRES;
    m_nSPD = m_Ability[1].nSPD;
    m_nExp = 0;
    m_nPoint = 0;

    for(int i=0; i<MAX_OWN_ITEM; i++) {
        m_OwnItemTbl[i].nID = -1;
        m_OwnItemTbl[i].nNum = 0;
        m_OwnItemTbl[i].nPlus = 0;
    }

    for(int i=0; i<6; i++) {
        m_Equip[i].nID = -1;
        m_Equip[i].nNum = 0;
        m_Equip[i].nPlus = 0;
    }
    
    for(int i=0; i<SkillCtr.MAX_SKILL; i++) {
        m_bGainSkillTbl[i] = false;
    }
    for(int i=0; i<CharaticCtr.MAX_CHARATIC; i++) {
        m_bGainCharaticTbl[i] = false;
    }
    
    for(int i=0; i<5; i++) {
        m_SetItemTbl[i] = -1;
    }
    for(int i=0; i<5; i++) {
        m_SetSkillTbl[i] = -1;
    }

    for(int i=0; i<2; i++) {
        m_nTestEquip[i] = 0;
    }
    
    // Controllers must be attached again before any getter that looks up items, skills or traits.
    m_ItemCtr = null;
    m_SkillCtr = null;
    m_CharaticCtr = null;

    ResetAffect();
}


public void SetItem(ItemCtr ctr) {
    m_ItemCtr = ctr;
}

public void SetSkill(SkillCtr ctr) {
    m_SkillCtr = ctr;
}

public void SetCharatic(CharaticCtr ctr) {
    m_CharaticCtr = ctr;
}


/// <summary>
/// Fixed stats for test mode; MaxHP also returns 54 here, so the character starts at full HP.
/// </summary>
public void TestMode() {
    m_bTest = true;

    m_nLV = 1;
    m_nHP = 54;
    m_nTP = 100;
    m_nSTR = 29;
    m_nTGH = 21;
    m_nSPD = 23;
}


/// <summary>
/// Reads fields in a fixed order that must match whatever wrote them: header values, 100 items and
/// 6 equipment slots as three ints each, the skill and trait flags, then the 5 set items and 5 set
/// skills. Per-level tables and status are not read; status and flags are cleared afterwards.
/// </summary>
public void Load(System.IO.BinaryReader br) {
    m_bNormal         = Conv.ReadBool(br);
    m_nID             = Conv.ReadInt(br);
    m_bMale           = Conv.ReadBool(br);
    m_strName         = Conv.ReadStr(br);
    m_nLV             = Conv.ReadInt(br);
    m_nHP             = Conv.ReadInt(br);
    m_nTP             = Conv.ReadInt(br);
    m_nSTR            = Conv.ReadInt(br);
    m_nTGH            = Conv.ReadInt(br);
    m_nRES            = Conv.ReadInt(br);
    m_nSPD            = Conv.ReadInt(br);
    m_nSPI            = Conv.ReadInt(br);
    m_nExp            = Conv.ReadInt(br);
    m_nPoint          = Conv.ReadInt(br);

    // 所有アイテム
    for(int i=0; i<MAX_OWN_ITEM; i++) {
        m_OwnItemTbl[i].nID     = Conv.ReadInt(br);
        m_OwnItemTbl[i].nNum    = Conv.ReadInt(br);
        m_OwnItemTbl[i].nPlus    = Conv.ReadInt(br);
    }

    // 装備
    for(int i=0; i<6; i++) {
        m_Equip[i].nID  = Conv.ReadInt(br);
        m_Equip[i].nNum = Conv.ReadInt(br);
        m_Equip[i].nPlus = Conv.ReadInt(br);
    }

    for(int i=0; i<SkillCtr.MAX_SKILL; i++) {
        m_bGainSkillTbl[i] = Conv.ReadBool(br);
    }
    for(int i=0; i<CharaticCtr.MAX_CHARATIC; i++) {
        m_bGainCharaticTbl[i] = Conv.ReadBool(br);
    }

    for(int i=0; i<5; i++) {
        m_SetItemTbl[i] = Conv.ReadInt(br);
    }
    for(int i=0; i<5; i++) {
        m_SetSkillTbl[i] = Conv.ReadInt(br);
    }

    // 以下セーブに不要
    ResetAffect();
}


/// <summary>
/// Clears only transient battle state: every status counter, the curse count and the three gain
/// flags.
/// </summary>
public void ResetAffect() {
    for(int i=0; i<128; i++) {
        m_nStateTbl[i] = 0;
    }
    m_nCurseCount     = 0;

    m_bLevelUp              = false;
    m_bGainSkill            = false;
    m_bGainCharatic         = false;
}


/// <summary>
/// Stream order is five selectors, 101 skill ids, 101 trait ids, then the Load layout; the ability
/// rows come from the map, not the stream.
/// </summary>
public void InitialLoad(System.IO.BinaryReader br, Map map) {
    m_nSelHP  = Conv.ReadInt(br);
    m_nSelSTR = Conv.ReadInt(br);
    m_nSelTGH = Conv.ReadInt(br);
    m_nSelRES = Conv.ReadInt(br);
    m_nSelSPD = Conv.ReadInt(br);
    
    C.ASSERT(m_nSelHP >= 0  && m_nSelHP < 4);
    C.ASSERT(m_nSelSTR >= 0 && m_nSelSTR < 4);
    C.ASSERT(m_nSelTGH >= 0 && m_nSelTGH < 4);
    C.ASSERT(m_nSelRES >= 0 && m_nSelRES < 4);
    C.ASSERT(m_nSelSPD >= 0 && m_nSelSPD < 4);

    // Only levels 1..99 are filled; HP, STR, TGH, RES and SPD follow the chosen rows, while TP and
    // EXP always use row 0.
    for(int i=1; i<=MAX_LV; i++) {
        m_Ability[i].nHP = map.m_nAbilityHP[m_nSelHP, i];
        m_Ability[i].nTP = map.m_nAbilityTP[0, i];
        m_Ability[i].nSTR = map.m_nAbilitySTR[m_nSelSTR, i];
        m_Ability[i].nTGH = map.m_nAbilityTGH[m_nSelTGH, i];
        m_Ability[i].nRES = map.m_nAbilityRES[m_nSelRES, i];
        m_Ability[i].nSPD = map.m_nAbilitySPD[m_nSelSPD, i];
        m_Ability[i].nExp = map.m_nAbilityEXP[0, i];
    }

	for(int i=0; i<MAX_LV+2; i++) {
        m_nSkillLV[i] = Conv.ReadInt(br);
	}

	for(int i=0; i<MAX_LV+2; i++) {
        m_nCharaticLV[i] = Conv.ReadInt(br);
	}



	// Load must come last, because the stream continues with the saved character state.
	Load(br);
}

public void SetAbility(Chara chara) {
    m_nSelHP = chara.m_nSelHP;
    m_nSelSTR = chara.m_nSelSTR;
    m_nSelTGH = chara.m_nSelTGH;
    m_nSelRES = chara.m_nSelRES;
    m_nSelSPD = chara.m_nSelSPD;
    
    // Copies indices 0..MAX_LV only, one fewer than the arrays hold.
    for(int i=0; i<MAX_LV+1; i++) {
        m_Ability[i] = chara.m_Ability[i];
        m_nSkillLV[i] = chara.m_nSkillLV[i];
        m_nCharaticLV[i] = chara.m_nCharaticLV[i];
    }
}

// 最大ＨＰ
public int MaxHP() {

    if(m_bTest) {
        return 54;
    }

    // Level-row HP plus MAX_HP bonuses in slots 0..4; for example a row value of 120 plus one +30
    // item gives 150.
    int nMaxHP = m_Ability[m_nLV].nHP;

    C.ASSERT(m_ItemCtr != null);

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.MAX_HP) {
                nMaxHP += item.Value;
            }
        }
    }

    return nMaxHP;
}


public int MaxTP() {
	// Constant cap used by ChangeTP and SetTP to clamp TP into 0..200.
	return 200;
}


/// <summary>
/// Adds and clamps to 0..MaxHP; HP 40 with max 54 and value +20 ends at 54. MaxHP needs m_ItemCtr
/// unless test mode is on.
/// </summary>
public void ChangeHP(int value) {
    m_nHP += value;

    if(m_nHP > MaxHP()) {
        m_nHP = MaxHP();
    }

    if(m_nHP < 0) {
        m_nHP = 0;
    }
}

public void ChangeTP(int value) {
    m_nTP += value;
    
    if(m_nTP > MaxTP()) {
        m_nTP = MaxTP();
    }

    if(m_nTP < 0) {
        m_nTP = 0;
    }
}

/// <summary>
/// Sets TP to zero with no clamping needed.
/// </summary>
public void ResetTP() {
    m_nTP = 0;
}

public void SetTP(int value) {
    m_nTP = value;

    if(m_nTP > MaxTP()) {
        m_nTP = MaxTP();
    }

    if(m_nTP < 0) {
        m_nTP = 0;
    }
}


// ＡＰ取得
public int GetAP() {

    // STR plus EnhancedData of the slot-0 unit, plus Value of items in slots 1..4 whose target is
    // AP; the slot-0 item's own AP Value is not added.
    int nAP = m_nSTR;

    if(m_bTest) {
        return nAP;
    }

    // 武器強化
	C.ASSERT(m_ItemCtr != null);

    if(m_Equip[0].nID != -1) {
        int nID = m_Equip[0].nID;

        Item item = m_ItemCtr.GetItem(nID);

		nAP += item.EnhancedData(this.m_Equip[0]);
    }

    for(int i=1; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.AP) {
                nAP += item.Value;
            }
        }
    }

    return nAP;
}


// ＤＰ取得
public int GetDP() {

    // TGH plus EnhancedData of slots 1..3, plus slot 4's Value only when its target is DP; slot 0
    // adds nothing here.
    int nDP = m_nTGH;

    if(m_bTest) {
        return nDP;
    }

    C.ASSERT(m_ItemCtr != null);

    // 防具強化
    for(int i=1; i<=3; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
			nDP += item.EnhancedData(this.m_Equip[i]);
        }
    }

    if(m_Equip[4].nID != -1) {
        int nID = m_Equip[4].nID;

        Item item = m_ItemCtr.GetItem(nID);
        if(item.Target == (int)TARGET.DP) {
            nDP += item.Value;
        }
    }

    return nDP;
}


// 魔抗取得
public int GetRDP() {

    // RES plus Value of every item in slots 0..4 whose target is RDP.
    int nRDP = m_nRES;

    if(m_bTest) {
        return nRDP;
    }

    // 防具強化
	C.ASSERT(m_ItemCtr != null);

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.RDP) {
                nRDP += item.Value;
            }
        }
    }

    return nRDP;
}


// ＳＰＤ取得
public int GetSPD() {

    // Unlike the other getters, every equipped item's m_nSPD is added with no target check.
    int nSPD = m_nSPD;

    if(m_bTest) {
        return nSPD;
    }

	C.ASSERT(m_ItemCtr != null);

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            nSPD += item.m_nSPD;
        }
    }

    return nSPD;
}

// 必中作の取得
public int GetHawkeyePlus() {
    int nPlus = 0;

    // Counts traits assigned to levels 1..m_nLV in m_nCharaticLV, not m_bGainCharaticTbl, skipping
    // entries with an empty name. There is no test-mode exit, so m_CharaticCtr must be set. A +5
    // trait at level 3 on a level-5 character plus a +10 item gives 15.
    for(int i=1; i<=m_nLV; i++) {
		int id = m_nCharaticLV[i];
		if(id != -1) {
		    C.ASSERT(id >= 0 && id < CharaticCtr.MAX_CHARATIC);
	        Charatic charatic = m_CharaticCtr.GetCharatic(id);
	        if(charatic.m_strName.Length > 0) {
                if(charatic.m_nTarget == (int)TARGET.HAWK_EYE) {
                    nPlus += charatic.m_nValue;
                }
            }
        }
    }

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.HAWK_EYE) {
                nPlus += item.Value;
            }
        }
    }

    return nPlus;
}

// 追撃作の取得
public int GetCounterPlus() {
    int nPlus = 0;

    // Same rule as GetHawkeyePlus, summing COUNTER targets from level-assigned traits and equipped
    // items.
    for(int i=1; i<=m_nLV; i++) {
		int id = m_nCharaticLV[i];
		if(id != -1) {
		    C.ASSERT(id >= 0 && id < CharaticCtr.MAX_CHARATIC);
	        Charatic charatic = m_CharaticCtr.GetCharatic(id);
	        if(charatic.m_strName.Length > 0) {
                if(charatic.m_nTarget == (int)TARGET.COUNTER) {
                    nPlus += charatic.m_nValue;
                }
            }
        }
    }

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.COUNTER) {
                nPlus += item.Value;
            }
        }
    }

    return nPlus;
}


// アイテムドロップ率
public float GetItemPer() {
    // Returns a percentage with 100 as the base; a single +20 TREASURE_HUNT item gives 120. Each
    // call also writes the value to the Unity log.
    int nPer = 0;
    
    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.TREASURE_HUNT) {
                nPer += item.Value;
            }
        }
    }

    Debug.Log("アイテム取得率 = " + (100 + nPer) + "％");
    
    return (100 + nPer);
}



// お金取得率
public int GetMoneyPer() {
    // Same scheme as GetItemPer for GET_MONEY targets; two +10 items give 120.
    int nPer = 0;
    
    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.GET_MONEY) {
                nPer += item.Value;
            }
        }
    }

    Debug.Log("取得金 = " + (100 + nPer) + "％");
    
    return (100 + nPer);
}


// 空き枠の取得
public int GetFreePlus() {
    // Sums Value of equipped items whose target is STEALTH; with nothing equipped the result is 0.
    int nPlus = 0;

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.STEALTH) {
                nPlus += item.Value;
            }
        }
    }
    
    return nPlus;
}


// アイテムの再使用時間のマイナス
public int GetMinusItemTime() {
    // Sum of ITEM_TIME Values; the log line reports it in seconds.
    int nPlus = 0;

    for(int i=0; i<=4; i++) {
        if(m_Equip[i].nID != -1) {
            int nID = m_Equip[i].nID;

            Item item = m_ItemCtr.GetItem(nID);
            if(item.Target == (int)TARGET.ITEM_TIME) {
                nPlus += item.Value;
            }
        }
    }
    
    Debug.Log("短縮されるアイテム再使用時間 = " + nPlus + "秒");

    return nPlus;
}



// アイテム取得
// 戻り値は更新したインデックス、失敗した場合は－１
public int AddItem(ITEM_UNIT unit) {

    if(m_bTest) {
        return -1;
    }

    C.ASSERT(m_ItemCtr != null);

    // The item is looked up once so its target can decide the stack cap below.
    Item item = m_ItemCtr.GetItem(unit.nID);

    // 既存のもの発見
    for(int i=0; i<MAX_OWN_ITEM; i++) {
        // A stack must match both id and plus level; the same id with a different plus takes its
        // own slot.
        if((m_OwnItemTbl[i].nID == unit.nID) &&
           (m_OwnItemTbl[i].nPlus == unit.nPlus)) {
            // 強化アイテムは９９、防具などは１０まで
            if(item.Target >= (int)TARGET.ENHANCE_ARMS && item.Target <= (int)TARGET.EQUIP_PIECE) {
				// Enhancement materials (ENHANCE_ARMS..EQUIP_PIECE) stack to 99, and
				// everything else stacks to 10. A full stack returns -1 and does not spill into a
				// new slot.
				if(m_OwnItemTbl[i].nNum >= 99) {
					return -1;
				}
            }
			else if(this.m_OwnItemTbl[i].nNum >= 10) { 
                // 上限
                return -1;
            }
			
            // Adds exactly one regardless of unit.nNum, and returns the slot index that changed.
            m_OwnItemTbl[i].nNum++;
            return i;
        }
    }

    // 新規
    for(int i=0; i<MAX_OWN_ITEM; i++) {
        // With no matching stack, the first empty slot gets a new stack of one.
        if(m_OwnItemTbl[i].nID == -1) {
            m_OwnItemTbl[i].nID = unit.nID;
            m_OwnItemTbl[i].nNum = 1;
            m_OwnItemTbl[i].nPlus = unit.nPlus;
            return i;
        }
    }

    // Every slot holds some other item.
    return -1;
}



/// <summary>
/// Indices 0..9 survive this call.
/// </summary>
public void RefreshState() {
    // 元に戻すのは状態異常、バステのみ
    for(int i=10; i<128; i++) {
        m_nStateTbl[i] = 0;
    }
}


/// <summary>
/// Clears every counter but, unlike ResetAffect, keeps the curse count and gain flags.
/// </summary>
public void InitState() {
    for(int i=0; i<128; i++) {
        m_nStateTbl[i] = 0;
    }
}



/// <summary>
/// Clears only the gain flags, leaving status counters as they are.
/// </summary>
public void Initialize()
{
    m_bLevelUp = false;
    m_bGainSkill = false;
    m_bGainCharatic = false;
}



public void Win(int nExp) {
    // Experience is added only while the total is below 2147400600, which is 83,047 under
    // int.MaxValue; once that is reached, further wins add nothing.
    if(m_nExp < 2147400600) {
        m_nExp += nExp;
    }
}

public bool CheckLevelUp() {
    if(m_bTest) {
        return false;
    }

    if(m_nLV >= MAX_LV) {
        return false;
    }

    // At level 4 with a level-5 threshold of 300, experience 310 returns true.
    if(m_nExp >= m_Ability[m_nLV+1].nExp) {
        return true;
    }
    
    return false;
}

/// <summary>
/// Call only after CheckLevelUp returns true; otherwise the loop never runs, m_bLevelUp is still
/// set and every gain is 0.
/// </summary>
public void LevelUp() {
    // ABILITY array elements are written field by field without allocation, so ABILITY is a value
    // type and befAb is a snapshot of the starting row.
    ABILITY befAb = m_Ability[m_nLV];
    ABILITY afterAb = m_Ability[m_nLV];    

    m_bLevelUp = true;
    m_bGainSkill = false;
    m_bGainCharatic = false;

    // Can climb several levels in one call; at level 99 it reads index 100 (still in range) and
    // the break stops there.
    while(m_nExp >= m_Ability[m_nLV+1].nExp) {
        if(m_nLV >= MAX_LV) {
            break;
        }

        m_nLV = m_nLV + 1;
        afterAb = m_Ability[m_nLV];
        
        // HP and TP are not raised here; only the reported gain in m_UpState covers HP.
        m_nSTR = afterAb.nSTR;
        m_nTGH = afterAb.nTGH;
        m_nRES = afterAb.nRES;
        m_nSPD = afterAb.nSPD;
        m_nSPI = afterAb.nSPI;
        

        C.ASSERT(m_SkillCtr != null);

        int nGain = m_nSkillLV[ m_nLV ];
        if(nGain != -1) {
            C.ASSERT(nGain >= 0 && nGain < SkillCtr.MAX_SKILL);

            Skill gainSkill = m_SkillCtr.GetSkill(nGain);
            // A skill whose name is empty is treated as no skill and is not unlocked.
            if(gainSkill.m_strName.Length > 0) {
                m_bGainSkillTbl[nGain] = true;
                m_bGainSkill = true;
            }
        }

        C.ASSERT(m_CharaticCtr != null);

        nGain = m_nCharaticLV[ m_nLV ];
        if(nGain != -1) {
            C.ASSERT(nGain >= 0 && nGain < CharaticCtr.MAX_CHARATIC);

            Charatic gainCharatic = m_CharaticCtr.GetCharatic(nGain);
            if(gainCharatic.m_strName.Length > 0) {
                m_bGainCharaticTbl[nGain] = true;
                m_bGainCharatic = true;
            }
        }
    }


    // Gains span the whole call: going from level 3 to 5 with STR 20 and 26 records +6. nSPI and
    // nExp in m_UpState are left unchanged.
    m_UpState.nHP = afterAb.nHP - befAb.nHP;
    m_UpState.nTP = afterAb.nTP - befAb.nTP;
    m_UpState.nSTR = afterAb.nSTR - befAb.nSTR;
    m_UpState.nTGH = afterAb.nTGH - befAb.nTGH;
    m_UpState.nRES = afterAb.nRES - befAb.nRES;
    m_UpState.nSPD = afterAb.nSPD - befAb.nSPD;

}


public bool IsGainSkill() {
    return m_bGainSkill;
}


public bool IsGainCharatic() {
    return m_bGainCharatic;
}


/// <summary>
/// Returns the gains from the most recent LevelUp.
/// </summary>
public ABILITY GetUpState() {
    return m_UpState;
}



public int GetNextExp() {

    if(m_bTest) {
        return 0;
    }

    if(m_nLV >= MAX_LV) {
        return 0;
    }

    // Level-5 threshold 300 with 250 experience gives 50; the result is negative when experience
    // already passes the threshold before LevelUp runs.
    return m_Ability[m_nLV+1].nExp - m_nExp;
}


public bool IsDanger() {
    // Integer percentage, so MaxHP must be nonzero; with max 54, HP 16 gives 29 (danger) and HP 17
    // gives 31 (not).
    int nPer = m_nHP * 100 / MaxHP();

    if(nPer < 30) { 
        return true;
    }

    return false;
}


/// <summary>
/// Rebuilds the character to its current level row: full table HP, TP 0, and experience equal to
/// this level's threshold. Skill and trait flags are then rebuilt only from levels 1..m_nLV,
/// dropping anything gained another way, so both controllers must be attached.
/// </summary>
public void SetAdjustStatus() {

        m_nHP = m_Ability[m_nLV].nHP;
        m_nTP = 0;
        m_nSTR = m_Ability[m_nLV].nSTR;
        m_nTGH = m_Ability[m_nLV].nTGH;
        m_nRES = m_Ability[m_nLV].nRES;
        m_nSPD = m_Ability[m_nLV].nSPD;
        m_nSPI = m_Ability[m_nLV].nSPI;
        m_nExp = m_Ability[m_nLV].nExp;

        for(int i=0; i<SkillCtr.MAX_SKILL; i++) {
            m_bGainSkillTbl[i] = false;
        }
        C.ASSERT(m_SkillCtr != null);
        for(int i=1; i<=m_nLV; i++) {
            int nGain = m_nSkillLV[ i ];
            if(nGain != -1) {
                C.ASSERT(nGain >= 0 && nGain < SkillCtr.MAX_SKILL);
                Skill gainSkill = m_SkillCtr.GetSkill(nGain);
                if(gainSkill.m_strName.Length > 0) {
                    m_bGainSkillTbl[nGain] = true;
                }
            }
        }


        for(int i=0; i<CharaticCtr.MAX_CHARATIC; i++) {
            m_bGainCharaticTbl[i] = false;
        }
        C.ASSERT(m_CharaticCtr != null);
        for(int i=1; i<=m_nLV; i++) {
            int nGain = m_nCharaticLV[ i ];
            if(nGain != -1) {
                C.ASSERT(nGain >= 0 && nGain < CharaticCtr.MAX_CHARATIC);
                Charatic gainCharatic = m_CharaticCtr.GetCharatic(nGain);
                if(gainCharatic.m_strName.Length > 0) {
                    m_bGainCharaticTbl[nGain] = true;
                }
            }
        }
}

#endregion
}
