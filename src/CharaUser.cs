/// <summary>
/// Flat save record filled by CharaCtr.Save and read by CharaCtr.Load. Its array sizes cap what
/// those copy loops may index.
/// </summary>
public class CharaUser {
	// ゲーム状態
	public int		m_nPlayMode;							// 0:標準,1:高速,2:低速
	public int		m_nSmooth;								// 自動戦闘の速度.歩く速度
	public int		m_nSound;								// 出力ボリューム
	public int[]	m_nModeAP = new int[ 3 ];				// パーセント
	public int[]	m_nModeDP = new int[ 3 ];				// パーセント
	public int[]	m_nModeSkill = new int[ 3 ];			// パーセント
	public int		m_nTarget;								// 選択対象 ０：指定、１：ランダム
	public int[][]	m_nGradeTbl = new int[ 3 ][ ];
	public int		m_nClear;								// クリア回数
	public int		m_nCharge;								// 勇者の勇者復活
	public int		m_nWorld;								// ワールド番号
	public int		m_nNum;									// パーティ人数
	public int		m_nMoney;								// 所持金
	public bool		m_bPartyPlay;							// パーティー戦闘
	public bool		m_bCounter;								// カウンター有り
	public bool		m_bSkill;								// スキル有り
	public bool		m_bRapid;								// ハヤブサ有り
	public bool		m_bMeld;								// 溶解有り
	public int		m_nHawkeyePer;							// HPが二分の一以下の場合の確立
	public int		m_nCounterPer;							// カウンターの確立
	/// <summary>
	/// One byte per chest, 1 for closed and 0 for open, matching the 1000 entries of
	/// CharaCtr.m_bCloseTbl.
	/// </summary>
	public byte[]	m_CloseTbl = new byte[ 1000 ];			// 宝箱の開閉情報
	// メイン（初期キャラ設定）
	public bool		m_bNormal;								// 通常か、特殊か
	public int		m_nID;									// 選択キャラ番号
	public bool		m_bMale;								// 男ならtrue、女ならfalse
	public string	m_strName;								// ユーザー名
	public int		m_nLV;									// レベル
	public int		m_nHP;									// ＨＰ
	public int		m_nTP;									// ＴＰ
	public int		m_nSTR;									// ちから
	public int		m_nTGH;									// たいりょく
	public int		m_nRES;									// かしこさ
	public int		m_nSPD;									// すばやさ
	public int		m_nSPI;									// みのまもり
	public int		m_nExp;									// 経験地
	public int		m_nPoint;								// ポイント
	public ItemUnit[]	m_OwnItemTbl = new ItemUnit[ 100 ];	// 所持しているアイテム情報
	public ItemUnit[]	m_Equip = new ItemUnit[ 6 ];		// 装備しているアイテム情報
	/// <summary>
	/// Must hold at least SkillCtr.MAX_SKILL and CharaticCtr.MAX_CHARATIC entries. MAX_CHARATIC is
	/// 50.
	/// </summary>
	public byte[]		m_GainSkillTbl = new byte[ 64 ];	// 獲得した技能
	public byte[]		m_GainCharaticTbl = new byte[ 50 ];	// 獲得した特性

	public CharaUser( ) {
		for ( int i = 0; i < 100; i ++ ) {
			// Slots are created up front because Load and Save write fields through them without
			// null checks.
			m_OwnItemTbl[ i ] = new ItemUnit( );
		}
		for ( int i = 0; i < 6; i ++ ) {
			m_Equip[ i ] = new ItemUnit( );
		}
		// ゲームのグレード
		for ( int i = 0; i < 3; i ++ ) {
			// Same 3 by 20 shape as CharaCtr.m_nGradeTbl, which is copied cell by cell.
			m_nGradeTbl[ i ] = new int[ 20 ];
			for ( int k = 0; k < 20; k ++ ) {
				m_nGradeTbl[ i ][ k ] = 0;
			}
		}
	}
}
