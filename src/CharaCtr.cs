/*
 * Holds party-wide game state: play settings, money, warp flags, screen colours, battle grade
 * counters, up to four characters and a cached closed flag for each treasure index. Load and Save
 * move this state between the object and a UserFile. They restore or store only the character in
 * slot 0, and they pick the per-world User record from m_nWorld. The closed-flag table is
 * synchronised with the attached TreasureCtr through GetTreasureInfo and SetTreasureInfo. Because
 * of that, SetTreasureCtr must be called before Init, Load or Save, each of which asserts the
 * link.
 */
using UnityEngine;

public class CharaCtr
{
	public const int MAX_CHARA = 4;
	/// <summary>
	/// Each member is used as a column index into the 20-column rows of m_nGradeTbl; its 19 members
	/// map to columns 0 to 18, so every member fits inside a row.
	/// </summary>
	public enum GRADE {
		BATTLE,
		HARD,
		BOSS,
		LV,
		HIT,
		CRITICAL,
		COUNTER,
		MISS,
		SUPER_HIT,
		SUPER_CRITICAL,
		SUPER_COUNTER,
		LOSE,
		GUARD,
		GUARD_HALF,
		GUARD_MISS,
		WALK,
		HARD_BOSS,
		RUNAWAY,
		ENEMY_RUNAWAY,
	};
	/// <summary>
	/// Each of these three arrays holds three percentage values, set to 130, 70 and 160 by both the
	/// constructor and Init.
	/// </summary>
	public int[]	m_nModeAP = new int[ 3 ];				// パーセント
	public int[]	m_nModeDP = new int[ 3 ];				// パーセント
	public int[]	m_nModeSkill = new int[ 3 ];			// パーセント
	public int		m_nPlayMode;							// 0:標準,1:高速,2:低速
	public int		m_nSmooth;								// 自動戦闘の速度.歩く速度
	public int		m_nSound;								// 出力ボリューム
	public int		m_nTarget;								// 選択対象 ０：指定、１：ランダム
	/// <summary>
	/// Three rows of 20 counters, indexed as [row][(int)GRADE]; TotalGrade adds the same column
	/// across all three rows.
	/// </summary>
	public int[][]	m_nGradeTbl = new int[ 3 ][ ];
	public int		m_nClear;								// クリア回数
	public int		m_nCharge;								// 勇者の勇者復活
	public int		m_nWorld;								// ワールド番号
	public int		m_nNum;									// パーティ人数
	public int		m_nMoney;								// 所持金
	public bool		m_bPartyPlay;							// パーティー戦闘
	/// <summary>
	/// The warp flags, colours and place name are saved to and loaded from the User record chosen
	/// by m_nWorld, not from CharaUser.
	/// </summary>
	public bool[]	m_bWarp = new bool[ 30 ];				// ワープ
	public int		m_nColor;								// 画面モード
	public Color	m_clrGame;								// ゲーム画面
	public Color	m_clrBkgnd;								// 背景画面
	public bool		m_bCounter;								// カウンター有り
	public bool		m_bSkill;								// スキル有り
	public bool		m_bRapid;								// ハヤブサ有り
	public bool		m_bMeld;								// 溶解有り
	public int		m_nHawkeyePer;							// HPが二分の一以下の場合の確立
	public int		m_nCounterPer;							// カウンターの確立
	public string	m_strPlace;								// 地名の表示
	/// <summary>
	/// Slots start null and are filled by SetChara; SetAbility and SetCtr skip null slots, while
	/// Win expects the first m_nNum slots to be filled.
	/// </summary>
	public Chara[] 		m_CharaTbl = new Chara[ MAX_CHARA ];
	public TreasureCtr	m_TreasureCtr;
	/// <summary>
	/// One closed flag for each treasure index from 0 to 999, true by default. GetTreasureInfo
	/// refreshes it from the TreasureCtr, and SetTreasureInfo writes it back.
	/// </summary>
	public bool[]		m_bCloseTbl = new bool[ 1000 ];

	/// <summary>
	/// Sets the same defaults as Init, and also allocates the grade rows, zeroes m_nCharge and
	/// empties the character table; m_TreasureCtr stays null until SetTreasureCtr is called.
	/// </summary>
	public CharaCtr( ) {
		m_nPlayMode = 0;
		m_nSmooth = 4;
		m_nSound  = 4;
		m_nTarget = 0;
		int[] nDefMode  = { 130, 70 , 160 };
		int[] nDefModeD = { 130, 70 , 160 };
		int[] nDefSkill = { 130, 70 , 160 };
		for ( int i = 0; i < 3; i++ ) {
			m_nModeAP[ i ]		= nDefMode[  i ];
			m_nModeDP[ i ]		= nDefModeD[ i ];
			m_nModeSkill[ i ]	= nDefSkill[ i ];
		}
		// ワープポイント
		for ( int i = 0; i < 30; i++ ) {
			m_bWarp[ i ] = false;
		}
		m_nClear	= 0;
		m_nCharge	= 0;
		m_nWorld	= 0;
		// ゲームのグレード
		for ( int i = 0; i < 3; i ++ ) {
			m_nGradeTbl[ i ] = new int[ 20 ];
			for ( int k = 0; k < 20; k ++ ) {
				m_nGradeTbl[ i ][ k ] = 0;
			}
		}
		m_nNum		= 1;
		m_nMoney	= 0;
		m_bPartyPlay = false;
		m_nColor = 0;
		m_clrGame  = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		m_clrBkgnd = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		m_bCounter = false;
		m_bSkill = false;
		m_bRapid = false;
		m_bMeld = false;
		m_nHawkeyePer = 50;
		m_nCounterPer = 30;
		m_strPlace = "";
		for ( int i = 0; i < 4; i++ ) {
			m_CharaTbl[ i ] = null;
		}
		// Every box counts as closed until GetTreasureInfo or Load replaces the flags.
		for ( int i = 0; i < 1000; i ++ ) {
			m_bCloseTbl[ i ] = true;
		}
	}
	// 宝箱情報の接続
	public void SetTreasureCtr( TreasureCtr ctr ) {
		m_TreasureCtr = ctr;
	}
	// キャラクターの全ての人間の能力レベルを置き換えます
	public void SetAbility( Chara chara ) {
		// Passes the same ability source to every filled slot.
		for ( int i = 0; i < 4; i++ ) {
			if ( m_CharaTbl[ i ] != null ) {
				m_CharaTbl[ i ].SetAbility( chara );
			}
		}
	}
	// キャラクターの全ての人間の情報を置き換えます
	public void SetCtr( ItemCtr item, SkillCtr skill ) {
		for ( int i = 0; i < 4; i++ ) {
			if ( m_CharaTbl[ i ] != null ) {
				m_CharaTbl[ i ].SetItem( item );
				m_CharaTbl[ i ].SetSkill( skill );
			}
		}
	}
	// キャラクターの人間を取得
	public Chara GetChara( int nID ) {
		// Out-of-range IDs fall back to slot 0: GetChara(7) and GetChara(-1) both return the slot
		// 0 character, which may itself be null.
		if ( nID < 0 || nID >= MAX_CHARA ) {
			nID = 0;
		}
		return m_CharaTbl[ nID ];
	}
	// キャラクターの人間を指定する
	public void SetChara( int nID, Chara chara ) {
		C.ASSERT( ( nID >= 0 && nID < MAX_CHARA ) );
		m_CharaTbl[ nID ] = chara;
	}
	// 戦闘に勝利した場合
	public void Win( int nExp, int nMoney ) {
		// Only the first m_nNum slots receive experience. With m_nNum at 2, slots 0 and 1 gain
		// nExp and slots 2 and 3 do not.
		for ( int i = 0; i < m_nNum; i++ ) {
			m_CharaTbl[ i ].Win( nExp );
		}
	}
	// 所持金の確認
	public int GetMoney() {
		return m_nMoney;
	}
	// 所持金の設定
	public void SetMoney( int nMoney ) {
		m_nMoney = nMoney;
		// Negative values clamp to zero, so SetMoney(-5) leaves 0.
		if ( m_nMoney < 0 ) {
			m_nMoney = 0;
		}
	}
	// お金を増やします
	public void AddMoney( int nMoney ) {
		// A negative amount acts as a subtraction and is clamped the same way: 100 plus -150 gives
		// -50, which is stored as 0.
		m_nMoney = m_nMoney + nMoney;
		if ( m_nMoney < 0 ) {
			m_nMoney = 0;
		}
	}
	// お金を減らす
	public void MinusMoney( int nMoney ) {
		// Spending more than is held leaves 0 rather than a debt: 30 minus 50 becomes 0.
		m_nMoney = m_nMoney - nMoney;
		if ( m_nMoney < 0 ) {
			m_nMoney = 0;
		}
	}
	// 表示名
	public void SetPlace( string name ) {
		m_strPlace = name;
	}
	// キャラクターの初期化
	public void Init( ) {
		m_nPlayMode = 0;
		m_nSmooth = 4;
		m_nSound  = 4;
		m_nTarget = 0;
		int[] nDefMode  = { 130, 70 , 160 };
		int[] nDefModeD = { 130, 70 , 160 };
		int[] nDefSkill = { 130, 70 , 160 };
		for ( int i = 0; i < 3; i++ ) {
			m_nModeAP[ i ]		= nDefMode[  i ];
			m_nModeDP[ i ]		= nDefModeD[ i ];
			m_nModeSkill[ i ]	= nDefSkill[ i ];
		}
		// ワープポイント
		for ( int i = 0; i < 30; i++ ) {
			m_bWarp[ i ] = false;
		}
		m_nClear	= 0;
		m_nWorld	= 0;
		// ゲームのグレード
		for ( int i = 0; i < 3; i ++ ) {
			for ( int k = 0; k < 20; k ++ ) {
				m_nGradeTbl[ i ][ k ] = 0;
			}
		}
		m_nNum		= 1;
		m_nMoney	= 0;
		m_bPartyPlay = false;
		m_nColor = 0;
		m_clrGame  = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		m_clrBkgnd = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
		m_bCounter = false;
		m_bSkill = false;
		m_bRapid = false;
		m_bMeld = false;
		m_nHawkeyePer = 50;
		m_nCounterPer = 30;
		m_strPlace = "";
		GetTreasureInfo( );
	}
	// キャラクターのロード
	public void Load( UserFile file ) {
		CharaUser user = file.m_CharaUser;
		m_nPlayMode = user.m_nPlayMode;
		m_nSmooth = user.m_nSmooth;
		m_nSound = user.m_nSound;
		m_nTarget = user.m_nTarget;
		for ( int i = 0; i < 3; i++ ) {
			m_nModeAP[ i ] = user.m_nModeAP[ i ];
			m_nModeDP[ i ] = user.m_nModeDP[ i ];
			m_nModeSkill[ i ] = user.m_nModeSkill[ i ];
		}
		m_nClear = user.m_nClear;
		m_nCharge = user.m_nCharge;
		m_nWorld = user.m_nWorld;
		for ( int i = 0; i < 3; i++ ) {
			for ( int n = 0; n < 20; n ++ ) {
				m_nGradeTbl[ i ][ n ] = user.m_nGradeTbl[ i ][ n ];
			}
		}
		m_nNum = user.m_nNum;
		m_nMoney = user.m_nMoney;
		m_bPartyPlay = user.m_bPartyPlay;
		m_bCounter = user.m_bCounter;
		m_bSkill = user.m_bSkill;
		m_bRapid = user.m_bRapid;
		m_bMeld = user.m_bMeld;
		m_nHawkeyePer = user.m_nHawkeyePer;
		m_nCounterPer = user.m_nCounterPer;
		for ( int i = 0; i < 1000; i ++ ) {
			// Any nonzero byte counts as closed, and 0 counts as open.
			m_bCloseTbl[ i ] = (user.m_CloseTbl[ i ] != 0 ? true : false );
		}
		// メイン（初期キャラ設定）
		SetTreasureInfo( );
		// Only slot 0 is restored, and it must already hold a Chara because its fields are
		// overwritten in place.
		Chara chara = m_CharaTbl[ 0 ];
		C.ASSERT( chara != null );
		chara.m_bNormal = user.m_bNormal;
		chara.m_nID     = user.m_nID;
		chara.m_bMale   = user.m_bMale;
		chara.m_strName = user.m_strName;
		chara.m_nLV     = user.m_nLV;
		chara.m_nHP     = user.m_nHP;
		chara.m_nTP     = user.m_nTP;
		chara.m_nSTR    = user.m_nSTR;
		chara.m_nTGH    = user.m_nTGH;
		chara.m_nRES    = user.m_nRES;
		chara.m_nSPD    = user.m_nSPD;
		chara.m_nSPI    = user.m_nSPI;
		chara.m_nExp    = user.m_nExp;
		chara.m_nPoint  = user.m_nPoint;
		for ( int i = 0; i < Chara.MAX_OWN_ITEM; i++ ) {
			// Values are copied field by field into ItemUnit objects the character already owns,
			// so no ItemUnit object is shared with the file.
			chara.m_OwnItemTbl[ i ].nID		= user.m_OwnItemTbl[ i ].nID;
			chara.m_OwnItemTbl[ i ].nNum	= user.m_OwnItemTbl[ i ].nNum;
			chara.m_OwnItemTbl[ i ].nPlus	= user.m_OwnItemTbl[ i ].nPlus;
		}
		for ( int i = 0; i < 6; i++ ) {
			chara.m_Equip[ i ].nID		= user.m_Equip[ i ].nID;
			chara.m_Equip[ i ].nNum	= user.m_Equip[ i ].nNum;
			chara.m_Equip[ i ].nPlus	= user.m_Equip[ i ].nPlus;
		}
		for ( int i = 0; i < SkillCtr.MAX_SKILL; i++ ) {
			chara.m_bGainSkillTbl[ i ] = ( user.m_GainSkillTbl[ i ] != 0 ? true : false);
		}
		for ( int i = 0; i < CharaticCtr.MAX_CHARATIC; i++ ) {
			chara.m_bGainCharaticTbl[ i ] = ( user.m_GainCharaticTbl[ i ] != 0 ? true : false);
		}
		User user2 = file.m_User[ 0 ];
		// m_nWorld, loaded above, selects the record: 1 picks the second User record, and 0 or any
		// other value picks the first.
		if ( m_nWorld == 1 ) {
			user2 = file.m_User[ 1 ];
		}
		for ( int i = 0; i < 30; i++ ) {
			m_bWarp[ i ] = user2.m_bWarp[ i ];
		}
		m_nColor = user2.m_nColor;
		COLOR col = user2.m_clrGame;
		// COLOR channels are stored as 0 to 255 and divided by 255 into Unity's 0 to 1 range: 255
		// becomes 1.0 and 51 becomes 0.2.
		float r = col.r / 255.0f;
		float g = col.g / 255.0f;
		float b = col.b / 255.0f;
		float a = col.a / 255.0f;
		m_clrGame = new Color( r, g, b, a );
		col = user2.m_clrBkgnd;
		r = col.r / 255.0f;
		g = col.g / 255.0f;
		b = col.b / 255.0f;
		a = col.a / 255.0f;
		m_clrBkgnd = new Color( r, g, b, a );
		m_strPlace = user2.m_strPlace;
		chara.ResetAffect( );
	}
	// キャラクターのセーブ
	public void Save( UserFile file ) {
		CharaUser user = file.m_CharaUser;
		user.m_nPlayMode = m_nPlayMode;
		user.m_nSmooth = m_nSmooth;
		user.m_nSound = m_nSound;
		user.m_nTarget = m_nTarget;
		for ( int i = 0; i < 3; i++ ) {
			user.m_nModeAP[ i ] = m_nModeAP[ i ];
			user.m_nModeDP[ i ] = m_nModeDP[ i ];
			user.m_nModeSkill[ i ] = m_nModeSkill[ i ];
		}
		user.m_nClear = m_nClear;
		user.m_nCharge = m_nCharge;
		user.m_nWorld = m_nWorld;
		for ( int i = 0; i < 3; i++ ) {
			for ( int n = 0; n < 20; n ++ ) {
				user.m_nGradeTbl[ i ][ n ] = m_nGradeTbl[ i ][ n ];
			}
		}
		user.m_nNum = m_nNum;
		user.m_nMoney = m_nMoney;
		user.m_bPartyPlay = m_bPartyPlay;
		user.m_bCounter = m_bCounter;
		user.m_bSkill = m_bSkill;
		user.m_bRapid = m_bRapid;
		user.m_bMeld = m_bMeld;
		user.m_nHawkeyePer = m_nHawkeyePer;
		user.m_nCounterPer = m_nCounterPer;
		// Refreshes the snapshot from the live treasures first, so boxes changed since the last
		// sync are written instead of older flags.
		GetTreasureInfo( );
		for ( int i = 0; i < 1000; i ++ ) {
			// Closed is stored as 1 and open as 0, which Load reads back as nonzero and zero.
			user.m_CloseTbl[ i ] = ( m_bCloseTbl[ i ] ? (byte)1 : (byte)0);
		}
		// メイン（初期キャラ設定）
		Chara chara = m_CharaTbl[ 0 ];
		C.ASSERT( chara != null );
		user.m_bNormal = chara.m_bNormal;
		user.m_nID     = chara.m_nID;
		user.m_bMale   = chara.m_bMale;
		user.m_strName = chara.m_strName;
		user.m_nLV     = chara.m_nLV;
		user.m_nHP     = chara.m_nHP;
		user.m_nTP     = chara.m_nTP;
		user.m_nSTR    = chara.m_nSTR;
		user.m_nTGH    = chara.m_nTGH;
		user.m_nRES    = chara.m_nRES;
		user.m_nSPD    = chara.m_nSPD;
		user.m_nSPI    = chara.m_nSPI;
		user.m_nExp    = chara.m_nExp;
		user.m_nPoint  = chara.m_nPoint;
		for ( int i = 0; i < Chara.MAX_OWN_ITEM; i++ ) {
			user.m_OwnItemTbl[ i ].nID	 = chara.m_OwnItemTbl[ i ].nID;
			user.m_OwnItemTbl[ i ].nNum  = chara.m_OwnItemTbl[ i ].nNum;
			user.m_OwnItemTbl[ i ].nPlus = chara.m_OwnItemTbl[ i ].nPlus;
		}
		for ( int i = 0; i < 6; i++ ) {
			user.m_Equip[ i ].nID	= chara.m_Equip[ i ].nID;
			user.m_Equip[ i ].nNum  = chara.m_Equip[ i ].nNum;
			user.m_Equip[ i ].nPlus = chara.m_Equip[ i ].nPlus;
		}
		for ( int i = 0; i < SkillCtr.MAX_SKILL; i++ ) {
			user.m_GainSkillTbl[ i ] = ( chara.m_bGainSkillTbl[ i ] ? (byte)1 : (byte)0 );
		}
		for ( int i = 0; i < CharaticCtr.MAX_CHARATIC; i++ ) {
			user.m_GainCharaticTbl[ i ] = ( chara.m_bGainCharaticTbl[ i ] ? (byte)1 : (byte)0 );
		}
		User user2 = file.m_User[ 0 ];
		// Uses the same choice as Load so that a save and a later load meet in one record: world 1
		// writes User[1], and any other world writes User[0].
		if ( m_nWorld == 1 ) {
			user2 = file.m_User[ 1 ];
		}
		for ( int i = 0; i < 30; i++ ) {
			user2.m_bWarp[ i ] = m_bWarp[ i ];
		}
		user2.m_nColor = m_nColor;
		// Unity channels are scaled by 255 and truncated, not rounded: 1.0 gives 255 and 0.5 gives
		// 127.
		int r = (int)(m_clrGame.r * 255.0f );
		int g = (int)(m_clrGame.g * 255.0f );
		int b = (int)(m_clrGame.b * 255.0f );
		int a = (int)(m_clrGame.a * 255.0f );
		user2.m_clrGame = new COLOR( r, g, b, a );
		r = (int)(m_clrBkgnd.r * 255.0f );
		g = (int)(m_clrBkgnd.g * 255.0f );
		b = (int)(m_clrBkgnd.b * 255.0f );
		a = (int)(m_clrBkgnd.a * 255.0f );
		user2.m_clrBkgnd = new COLOR( r, g, b, a );
		user2.m_strPlace = m_strPlace;
	}
	// 現在の宝箱をコピー
	public void GetTreasureInfo( ) {
		C.ASSERT( m_TreasureCtr != null );
		for ( int i = 0; i < 1000; i ++ ) {
			Treasure treasure = m_TreasureCtr.GetTreasure( i );
			if ( treasure != null ) {
				m_bCloseTbl[ i ] = treasure.m_bClose;
			}
			else {
				m_bCloseTbl[ i ] = true;
			}
		}
	}
	// 現在の宝箱を書き戻す
	public void SetTreasureInfo( ) {
		C.ASSERT( m_TreasureCtr != null );
		for ( int i = 0; i < 1000; i ++ ) {
			Treasure treasure = m_TreasureCtr.GetTreasure( i );
			if ( treasure != null ) {
				treasure.m_bClose = m_bCloseTbl[ i ];
			}
		}
	}
	/// <summary>
	/// Sums one GRADE column across the three rows: with row values 2, 0 and 5 under HIT,
	/// TotalGrade(GRADE.HIT) returns 7.
	/// </summary>
	public int TotalGrade( GRADE grade ) {
		int nGrade = 0;
		for ( int i = 0; i < 3; i++ ) {
			nGrade = nGrade + m_nGradeTbl[ i ][ (int)grade ];
		}
		return nGrade;
	}
}
