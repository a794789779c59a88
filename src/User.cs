/*
 * Holds one save slot's player state: the save point, current map and position, party, BGM,
 * counters, switches and local switches, route strings, revival and escape points, radio state,
 * per-warp visited flags, colours and place name. The constructor gives every string, Point, Size
 * and COLOR member a fresh value, including array elements. Strings start empty and the counter,
 * switch and warp arrays start at zero or false.
 */
using	System;
using	UnityEngine;

// ユーザーファイルの下方構造
public class User
{
	public int				m_nSavePoint;						// セーブポイントの数（メニュー）
	public	Point			m_ptSave;							// セーブされたX,Y位置（メニュー）

	public string			m_strMapName;							// MAPのファイル名（MAP）

	public	Point			m_ptNow;							// 現在位置（自動）
	public	Point			m_ptLeftup;							// 左上の位置（自動）

	public	System.DateTime	m_DateTime;							// 日付（メニュー）

	public	int				m_nChrID;							// キャラクタID（メニュー）
	public	int				m_nDir;								// 向いている方向（メニュー）

	public int				m_nPartyNum;						// パーティーの人数（メニュー）
	/// <summary>
	/// The party is fixed at three slots, and m_nPartyNum counts how many are used.
	/// </summary>
	public int[]			m_nPartyID	= new int[3];			// パーティーのキャラクタID（メニュー）

	public string			m_strNowBgm;						// 現在流しているBGM（メニュー）

	public	bool			m_bStopScroll;						// スクロールを止めているかどうか（メニュー）

	public	int				m_nTopicID;							// 話題のＩＤ（メニュー）

	public	int[]			m_Count		= new int[10];			// 保存用変数（メニュー）
	/// <summary>
	/// The 1000 switches and 50 local switches are stored one byte each.
	/// </summary>
	public	byte[]			m_Switch	= new byte[1000];		// 保存用スイッチ（メニュー）
	public	byte[]			m_LocalSwitch = new byte[50];		// 保存用ローカルスイッチ（メニュー）

	public	Size			m_sizeRoute;						// ルートの大きさ（メニュー）
	public	string[]		m_strRoute	= new string[256];			// ルート保存用（メニュー）

	public	int				m_nRevivalType;						// 復活する種類（メニュー）
	public	int				m_nRevivalID;						// 復活するＩＤ（メニュー）
	public	int				m_nRevivalDIR;						// 復活する向き（メニュー）
	public	Point			m_ptRevivalDiff;					// 復活する座標（メニュー）

	public	string			m_strPurpose;						// 目的（メニュー）
	public	int				m_nEscapeID;						// 脱出場所のＩＤ（メニュー）
	public	int				m_nEscapeDIR;						// 脱出場所の向き（メニュー）

	public	bool			m_bLimitWarp;						// ワープ制限（メニュー）

	public	int				m_nNullCell;						// Groundの00セルを書いているかどうか（メニュー）

	public	string			m_strUnderImage;					// アンダーレイヤーの画像名（メニュー）

	public	int				m_nLastSave;						// 最後のセーブ（メニュー）

	public	int				m_nBGID;							// バックグラウンド画像ＩＤ（メニュー）

	public	bool			m_bRadio;							// ラジオ（メニュー）
	public	string			m_strRadio;							// ラジオで鳴らしていた曲（メニュー）
	/// <summary>
	/// The two radio points pair with m_nSelRadio, which selects one.
	/// </summary>
	public	Point[]			m_ptRadio	= new Point[2];			// ラジオの座標（メニュー）
	public	int				m_nSelRadio;						// どっちのラジオ（メニュー）

	public	int[]			m_nElseID	= new int[2];			// のっとられている人のＩＤ（メニュー）
	public	int[]			m_nElseDir	= new int[2];			// のっとられている人の向き（メニュー）

	public	Point[]			m_ptElsePT	= new Point[2];			// のっとられている人の移動した座標（メニュー）

	/// <summary>
	/// Thirty flags, the same as WarpCtr.MAX_WARP.
	/// </summary>
	public	bool[]			m_bWarp		= new bool[30];			// すでに飛んだことあるポイントかどうか（メニュー）

	public	int				m_nColor;							// 色（メニュー）

	public	COLOR			m_clrGame;							// 現在のゲームカラー（メニュー）
	public	COLOR			m_clrBkgnd;							// 現在の背景の色（メニュー）

	public	string			m_strPlace;							// 立っている場所の名前（メニュー）

	// コンストラクタ
	public User()
	{
		m_ptSave          = new Point();
		m_ptNow           = new Point();
		m_ptLeftup        = new Point();
		m_sizeRoute       = new Size();
		m_ptRevivalDiff   = new Point();
		m_ptRadio[0]      = new Point();
		m_ptRadio[1]      = new Point();
		m_ptElsePT[0]     = new Point();
		m_ptElsePT[1]     = new Point();

		m_clrGame             = new COLOR();
		m_clrBkgnd            = new COLOR();

		m_strMapName = string.Empty;
		m_strNowBgm  = string.Empty;

		for( int i = 0; i < 10; i++ )	m_Count[i]  = 0;
		for( int i = 0; i < 1000; i++ )	m_Switch[i] = 0;
		for( int i = 0; i < 50; i++ )	m_LocalSwitch[i] = 0;
		// Route lines start empty rather than null.
		for( int i = 0; i < 256; i++ )	m_strRoute[i] = string.Empty;

		m_strPurpose     = string.Empty;
		m_strUnderImage  = string.Empty;
		m_strRadio       = string.Empty;

		for( int i = 0; i < 30; i++ )	m_bWarp[i] = false;

		m_strPlace = string.Empty;
	}
}
