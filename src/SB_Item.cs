/*
 * Holds the item and magic tables that are read from a binary stream. ItemCtr owns a fixed array
 * of Item records plus a separate array that maps list positions to item indices, so callers can
 * browse items in a stored order or fetch them by index directly. Each Item reads its embedded
 * Action first and then its own fields. MagicCtr fills its MAGIC table in the same sequential way.
 * Both Load methods depend on the stream holding exactly the fields, in exactly the order, that
 * they read.
 */
using System;
using System.IO;
using UnityEngine;

// アイテムの各パラメータを格納する構造体
public class Item {
	public Action m_Action;

	public string m_strName;
	public int m_nType;
	public int m_nNote;
	public int m_nEquipData;
	public int m_nBuy;
	public int m_nSale;
	public int m_nUse;
	public int m_nPoint;
	public int m_nSPD;
	public int m_nLV;
	public double m_dbMoneyLV1;
	public double m_dbMoneyLV2;
	public int m_nIcon;
	public string m_strComment;

	// 使用区分（m_nUse）：マップでは使えないもの
	public const int USE_NG_MAP_1 = 1;	// 戦闘のみ
	public const int USE_NG_MAP_3 = 3;	// 使用不可

	/// <summary>
	/// Defaults here match Clear, so a new item and a cleared one look the same: type 5 and icon -1
	/// with every other number zero.
	/// </summary>
	public Item() {
		m_Action = new Action();
		m_strName = string.Empty;
		m_nType = 5;
		m_nNote = 0;
		m_nEquipData = 0;
		m_nBuy = 0;
		m_nSale = 0;
		m_nUse = 0;
		m_nPoint = 0;
		m_nSPD = 0;
		m_nLV = 0;
		m_dbMoneyLV1 = 0.0;
		m_dbMoneyLV2 = 0.0;
		m_nIcon = -1;
		m_strComment = string.Empty;
	}

	public Item (Item item) {
		// The Action gets its own new instance so the copy does not share it with the source. The
		// strings can be shared because .NET strings are immutable.
		m_Action      = new Action( item.m_Action );
		m_strName     = item.m_strName;
		m_nType       = item.m_nType;
		m_nNote       = item.m_nNote;
		m_nEquipData  = item.m_nEquipData;
		m_nBuy        = item.m_nBuy;
		m_nSale       = item.m_nSale;
		m_nUse        = item.m_nUse;
		m_nPoint      = item.m_nPoint;
		m_nSPD        = item.m_nSPD;
		m_nLV         = item.m_nLV;
		m_dbMoneyLV1  = item.m_dbMoneyLV1;
		m_dbMoneyLV2  = item.m_dbMoneyLV2;
		m_nIcon       = item.m_nIcon;
		m_strComment  = item.m_strComment;
	}

	public int Target {
		get {return m_Action.m_nTarget;}
	}
	public int Value {
		get {return m_Action.m_nValue;}
	}
	
	public void Clear() {
		m_Action.Clear();
		m_strName = string.Empty;
		m_nType = 5;
		m_nNote = 0;
		m_nEquipData = 0;
		m_nBuy = 0;
		m_nSale = 0;
		m_nUse = 0;
		m_nPoint = 0;
		m_nSPD = 0;
		m_nLV = 0;
		m_dbMoneyLV1 = 0.0;
		m_dbMoneyLV2 = 0.0;
		m_nIcon = -1;
		m_strComment = string.Empty;
	}

	/// <summary>
	/// Returns false only when the embedded Action fails to load, and then no Item fields have been
	/// read. The Item fields are read in declaration order after the Action data.
	/// </summary>
	public bool Load(BinaryReader br) {
		if (!m_Action.Load(br)){
			return false;
		}
		m_strName     = Conv.ReadStr(br);
		m_nType       = Conv.ReadInt(br);
		m_nNote       = Conv.ReadInt(br);
		m_nEquipData  = Conv.ReadInt(br);
		m_nBuy        = Conv.ReadInt(br);
		m_nSale       = Conv.ReadInt(br);
		m_nUse        = Conv.ReadInt(br);
		m_nPoint      = Conv.ReadInt(br);
		m_nSPD        = Conv.ReadInt(br);
		m_nLV         = Conv.ReadInt(br);
		m_dbMoneyLV1  = Conv.ReadDouble(br);
		m_dbMoneyLV2  = Conv.ReadDouble(br);
		m_nIcon       = Conv.ReadInt(br);
		m_strComment  = Conv.ReadStr(br);
		return true;
	}

	/// <summary>
	/// The equip value grows by 15% per nPlus level, and the fraction is truncated. For example, 40
	/// with nPlus 2 gives 40*2*15/100.0 = 12, so the result is 52. With 10 and nPlus 1 the bonus is
	/// 1.5, which truncates to 1, giving 11. An nPlus of zero or less returns the base value
	/// unchanged.
	/// </summary>
	public int EnhancedData( ITEM_UNIT unit ) {
		int nEquipData = m_nEquipData;
		if ( unit.nPlus > 0 ) {
			nEquipData += (int)(nEquipData * unit.nPlus * 15 / 100.0f);
		}
		return nEquipData;
	}
};

// アイテムの効果（Item.Target と比べる Chara.TARGET の値）
public static class Eff {
	/// <summary>
	/// Each constant is the integer value of a Chara.TARGET member, so it can be compared directly
	/// with Item.Target.
	/// </summary>
	public const int INC_HP      = (int)Chara.TARGET.HP;
	public const int INC_ATK     = (int)Chara.TARGET.AP;
	public const int INC_DEF     = (int)Chara.TARGET.DP;
	public const int WARP_MAP    = (int)Chara.TARGET.WARP;
	public const int WARP_FLOAT  = (int)Chara.TARGET.ESCAPE;
	public const int TRE_SEEK    = (int)Chara.TARGET.LEFT_TREASURE;
	public const int STR_TO_BASE = (int)Chara.TARGET.ENHANCE_ARMS;
	public const int STR_TO_LEG  = (int)Chara.TARGET.ENHANCE_ARMOR;
	public const int STR_TO_ADD  = (int)Chara.TARGET.ENHANCE_EQUIP;
}

// アイテムコントローラークラス
public class ItemCtr {
	public const int MAX_ITEM = 512;
	private Item[] m_ItemList = new Item[MAX_ITEM];
	/// <summary>
	/// Maps a list position to an index in m_ItemList. Until Initialize or Load runs, the array is
	/// zero-filled, so every position resolves to item 0.
	/// </summary>
	private int[] m_ItemID = new int[MAX_ITEM];

	public ItemCtr(){
		for (int i=0; i<MAX_ITEM; i++) {
			m_ItemList[i] = new Item();
		}
	}
	public void Initialize() {
		for (int i=0; i<MAX_ITEM; i++) {
			// Sets the identity order, so position i shows item i.
			m_ItemID[i] = i;
			Clear(i);
		}
	}
	/// <summary>
	/// アイテムリストをクリアする(データクリア)
	/// </summary>
	/// <param name="number">アイテムNo.</param>
	public void Clear(int number) {
		C.ASSERT((number >= 0) && (number < MAX_ITEM));
		m_ItemList[number].Clear();
	}
	/// <summary>
	/// アイテムを得る
	/// </summary>
	/// <returns>アイテム構造体.</returns>
	/// <param name="number">アイテムNo.</param>
	public Item GetItem(int number) {
		C.ASSERT((number >= 0) && (number < MAX_ITEM));
		return m_ItemList[number];
	}
	public Item GetListItem(int nPos) {
		C.ASSERT((nPos >= 0) && (nPos < MAX_ITEM));
		int nIndex = m_ItemID[nPos];
		C.ASSERT((nIndex >= 0) && (nIndex < MAX_ITEM));

		return m_ItemList[nIndex];
	}
	public int GetListItemID(int nPos) {
		C.ASSERT((nPos >= 0) && (nPos < MAX_ITEM));
		int nIndex = m_ItemID[nPos];
		C.ASSERT((nIndex >= 0) && (nIndex < MAX_ITEM));

		return nIndex;
	}
	/// <summary>
	/// Linear search over the position map that returns the first matching position. If the ID is
	/// not present, the assert fires and -1 is returned.
	/// </summary>
	public int GetListItemPos(int nID) {
		for (int i=0; i<MAX_ITEM; i++) {
			if (nID == m_ItemID[i]) {
				return i;
			}
		}
		C.ASSERT(false);
		return -1;
	}
	/// <summary>
	/// The stream holds all 512 position-map entries first and then 512 item records. If an item
	/// fails to load, the earlier items stay loaded and the rest are left as they were.
	/// </summary>
	public bool Load(BinaryReader br) {
		for (int i=0; i<MAX_ITEM; i++) {
			m_ItemID[i] = Conv.ReadInt(br);
		}
		for (int i=0; i<MAX_ITEM; i++){
			if (!m_ItemList[i].Load(br)){
				return false;
			}
		}
		return true;
	}
};

// 魔法コントローラークラス
public class MagicCtr{
	public const int MAX_MAGIC = 64;
	private MAGIC[] m_MagicList = new MAGIC[MAX_MAGIC];

	public MagicCtr() {
		Initialize();
	}

	//! 初期化
	public void Initialize() {
		for (int i=0; i<MAX_MAGIC; i++) {
			Clear(i);
		}
	}

	public void Clear(int number) {
		C.ASSERT((number >= 0) && (number < MAX_MAGIC));
		// The slot is edited through a local copy and then stored back, so the array ends up
		// holding the reset values.
		MAGIC m = m_MagicList[number];
		// 魔法名
		m.strName = null;
		// 詠唱メッセージ
		m.strMsg = null;
		// 効果の出始めのメッセージ
		m.strMsg2 = null;
		// 効果の持続中に出るメッセージ
		m.strMsg3 = null;
		// 効果の終わりに出るメッセージ
		m.strMsg4 = null;
		// 種別
		m.nType = 0;
		// 対象
		m.nTarget = 0;
		// 魔法の消費MP
		m.nMP = 0;
		// 詠唱ターン数
		m.nCharge = 0;
		// 確率
		m.nHitPer = 100;
		// 持続ターン数
		m.nContinue = 0;
		// 効果ルーチン番号
		m.nEffectPtn = 0;
		// エフェクト効果値
		m.nEffect = 0;
		// エフェクト効果値のランダム値
		m.nEffectRand = 5;
		// 自動使用(-1=Yes,それ以外=No)
		m.nUse = 1;
		// マナ値(スキル時消費SP値)
		m.nOption = -1;
		// エフェクトアニメパターン
		m.nAnimePtn = 0;
		// エフェクト速度
		m.clrAnime = new COLOR();
		// コメント
		m.strComment = null;
		m_MagicList[number] = m;
	}
	public MAGIC GetMagic(int number) {
		C.ASSERT((number >= 0) && (number < MAX_MAGIC));
		return m_MagicList[number];
	}
	public bool Load(BinaryReader br) {
		for (int i=0; i<MAX_MAGIC; i++) {
			// 魔法名
			m_MagicList[i].strName = Conv.ReadStr(br);
			// 詠唱メッセージ
			m_MagicList[i].strMsg = Conv.ReadStr(br);
			// 効果の出始めのメッセージ
			m_MagicList[i].strMsg2 = Conv.ReadStr(br);
			// 効果の持続中に出るメッセージ
			m_MagicList[i].strMsg3 = Conv.ReadStr(br);
			// 効果の終わりに出るメッセージ
			m_MagicList[i].strMsg4 = Conv.ReadStr(br);
			// 種別
			m_MagicList[i].nType = Conv.ReadInt(br);
			// 対象
			m_MagicList[i].nTarget = Conv.ReadInt(br);
			// 魔法の消費MP
			m_MagicList[i].nMP = Conv.ReadInt(br);
			// 詠唱ターン数
			m_MagicList[i].nCharge = Conv.ReadInt(br);
			// 確率
			m_MagicList[i].nHitPer = Conv.ReadInt(br);
			// 持続ターン数
			m_MagicList[i].nContinue = Conv.ReadInt(br);
			// 効果ルーチン番号
			m_MagicList[i].nEffectPtn = Conv.ReadInt(br);
			// エフェクト効果値
			m_MagicList[i].nEffect = Conv.ReadInt(br);
			// エフェクト効果値のランダム値
			m_MagicList[i].nEffectRand = Conv.ReadInt(br);
			// 自動使用(-1=Yes,それ以外=No)
			m_MagicList[i].nUse = Conv.ReadInt(br);
			// オプション値
			m_MagicList[i].nOption = Conv.ReadInt(br);
			// エフェクトアニメパターン
			m_MagicList[i].nAnimePtn = Conv.ReadInt(br);
			// エフェクト速度
			m_MagicList[i].clrAnime = Conv.ReadColor(br);
			// Five integers are read and discarded here so that the comment that follows is read
			// from the correct place in the stream.
			for (int j=0; j<5; j++) {
				Conv.ReadInt(br);	// readOffse.
			}
			// コメント
			m_MagicList[i].strComment = Conv.ReadStr(br);
		}
		// Always reports success, because there is no failure check in this loop.
		return true;
	}
}
