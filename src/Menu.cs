/*
 * Builds and runs an on-screen choice menu. Frame, title and cancel sprites are placed as scene
 * objects, while item text, add-on labels, marks and the cursor are drawn as immediate-mode GUI
 * labels from OnGUI. A caller sets it up in order: optionally SetPack, SetSideMenu and SetScroll,
 * then SetMenu or SetMultiMenu, then the per-item feature setters (icons, add-on text, marks,
 * disable, color, hide), then DrawMenu. Each frame, Update returns a selection code and OnGUI
 * paints the rectangles that DrawMenu cached. Scrolling keeps a window of m_nValidNum rows
 * starting at item m_nTop, with m_nNow as the cursor position inside that window; EraseMenu hides
 * everything and clears most feature flags, so a reused menu must be set up again.
 */
using UnityEngine;

/// <summary> Menu/sys の＋－ボタンのセル番号 </summary>
public enum MSSYS { MINUS = 16, PLUS = 17 };

/// <summary> 選択肢メニュー再現 </summary>
public class Menu {
	#region メンバ変数
		
		/// <summary> オブジェクト </summary>
		private GameObject			m_GameObject;
		/// <summary> サブメニュー </summary>
		private Menu				m_SubMenu		=null;
		/// <summary> システムアイコン </summary>
		private GameObject			m_Title;
		/// <summary>
		/// Cancel button sprite object; its screen rectangle m_rcCancel is set in SetMenu and
		/// hit-tested in Update.
		/// </summary>
		private GameObject			m_Cancel;

		/// <summary> メニューが有効か？ </summary>
		private bool				m_bValid		=false;
		/// <summary> 現在指しているアイテム </summary>
		private int					m_nNow			=0;
		/// <summary> 表示している部分 </summary>
		private RECT				m_rc;
		/// <summary> カーソル表示フラグ </summary>
		private	bool				m_bCursor;
		/// <summary> カーソル矩形 </summary>
		private	Rect				m_rcCursor;
		/// <summary> 項目総数 </summary>
		private int					m_nNum		=0;
		/// <summary> 表示される項目数 </summary>
		private int					m_nValidNum	=0;
		/// <summary> 表示位置(相対) </summary>
		private int					m_nTop		=0;
		/// <summary> 項目の高さ </summary>
		private int					m_nHeight	=28;
		/// <summary> 項目の文字サイズ </summary>
		private int					m_nTextFont;
		/// <summary> 付加項目の高さ </summary>
		private int					m_nAddHeight=28*18/28;
		/// <summary> 付加項目の拡大率 </summary>
		private int					m_nAddFont;
		/// <summary> 上矢印 + 数値の高さ </summary>
		private int					m_nMarkHeight=20;
		/// <summary> 上矢印 + 数値の拡大率 </summary>
		private int					m_nMarkFont;
		/// <summary> 枠との余白 </summary>
		private	RECT				m_rcFrameGap = new RECT(20,20,20,20);
		/// <summary> 項目間の余白 </summary>
		private	Size				m_sizeGap	 = new Size(8,8);
		/// <summary> 項目テキスト </summary>
		private string[]			m_strText;
		/// <summary> 項目矩形 </summary>
		private	Rect[]				m_rcItem;
		/// <summary> キャンセルボタンの矩形 </summary>
		private	Rect				m_rcCancel;
		
		/// <summary> サブメニューか？ </summary>
		private	bool				m_bSub			=false;
		/// <summary> システムアイコンを表示？ </summary>
		private bool				m_bSystem		=true;
		/// <summary>  0:通常, 1:半透明, 2:非表示 </summary>
		private int					m_nCancel		=0;
		/// <summary> 0:なし, 1:選択肢 </summary>
		private int					m_nTitle		=1;
		
		/// <summary> スクロールメニューか？</summary>
		private	bool				m_bScroll		=false;
		/// <summary> スクロールスプライト </summary>
		private	GameObject[]		m_Scroll;
		/// <summary> スクロールバータイプ </summary>
		private	Sprite[]			m_sptScroll;
		/// <summary> バーを押しているか？ </summary>
		private	bool				m_bPush			=false;
		/// <summary> 押しているバーの種類(上矢印or面) </summary>
		private	bool				m_bPushFace		=false;
		/// <summary> 押したとき座標 </summary>
		private	Vector2				m_vtScrStart;
		/// <summary> 押したときのトップ管位置 </summary>
		private	int					m_nStartTop;
		/// <summary> スクロールバー表示開始 Y座標 </summary>
		private	int					m_nScrollTop;
		/// <summary> スクロールバー表示部分の高さ </summary>
		private	int					m_nScrollH;
		/// <summary> 押す矩形範囲：上矢印 </summary>
		private	Rect				m_rcScrUp;
		/// <summary> 押す矩形範囲：下矢印 </summary>
		private	Rect				m_rcScrDown;
		/// <summary> 押す矩形範囲：スクロールバー </summary>
		private	Rect				m_rcScrBar;

		/// <summary> アイコンを使用するか？ </summary>
		private	bool				m_bIcon			=false;
		/// <summary> アイコンスプライト </summary>
		private GameObject[]		m_System;
		/// <summary> アイコン画像 </summary>
		private Sprite[]			m_sptIcon;

		/// <summary> 付加項目を表示するか？ </summary>
		private bool				m_bAddItem		=false;
		/// <summary> 付加項目テキスト </summary>
		private string[]			m_strAddText;
		/// <summary> 付加項目矩形 </summary>
		private	Rect[]				m_rcAddItem;
		
		/// <summary> マーク付き項目か？ </summary>
		private	bool				m_bMark			=false;
		/// <summary> マークテーブル </summary>
		private	int[]				m_MarkTbl;

		/// <summary> 内部テキストフラグ </summary>
		private	bool				m_bPackItem		=false;
		/// <summary> アイコン表示位置 </summary>
		private	int					m_nPackIcon		=0;
		/// <summary> 内部テキスト </summary>
		private string[][]			m_strPack;
		/// <summary> 内部テキスト各幅 </summary>
		private	int[]				m_nPackWidth;
		/// <summary> 内部テキスト矩形 </summary>
		private Rect[][]			m_rcPackItem;
		/// <summary> 内部テキストスタイル </summary>
		private GUIStyle[][]		m_stylePack;
		/// <summary> 内部テキスト位置 0:左寄せ 1:右寄せ 2:中央寄せ </summary>
		private int[]				m_nPackPos;

		/// <summary> マーク付き項目矩形 </summary>
		private Rect[]				m_rcMarkItem;
		/// <summary> 指定項目を非活性化できるか？ </summary>
		private bool				m_bDisable 		=false;
		/// <summary> 非活性化テーブル </summary>
		private	bool[]				m_DisableTbl;

		/// <summary> 指定項目の文字色を変えられるか？ </summary>
		private bool				m_bColor		=false;
		/// <summary> 文字色テーブル </summary>
		private	int[]				m_ColorTbl;
		/// <summary>
		/// GUI styles picked per item through m_ColorTbl; SetColor gives each the text font size
		/// current at that moment.
		/// </summary>
		private	GUIStyle[]			m_styleColor;

		/// <summary> 項目を非表示に出来るか？ </summary>
		private bool				m_bHide			=false;
		/// <summary> 非表示テーブル </summary>
		private	bool[]				m_HideTbl;

		/// <summary> メニュー色 </summary>
		private	Color				m_clrMenu 		=new Color(0.3372549f, 0.4509804f, 0.9843137f);
		/// <summary>
		/// Line colors that SetActive swaps between active and inactive values.
		/// </summary>
		private	Color				m_clrLine 		=new Color(0.8784314f, 0.8784314f, 0.8784314f);
		private	Color				m_clrLine2		=new Color(0.23529412f, 0.44705883f, 0.83137256f);
		/// <summary> メニュー文字色 </summary>
		private	Color				m_clrFront		=new Color(1,1,1);
		/// <summary> 非活性時文字色 </summary>
		private Color				m_clrDisable 	=new Color(0.7f, 0.7f, 0.7f, 0.6f);
		/// <summary> 付加項目文字色 </summary>
		private Color				m_clrAddItem	=new Color(0.7529412f, 1, 1);
		/// <summary> 残り人数カウント文字色 </summary>
		private Color				m_clrMarkE		=new Color(0.627451f, 1, 0.627451f);
		/// <summary> 残り人数カウント文字色 </summary>
		private Color				m_clrMarkS;
		/// <summary> メニュー透明度 [%] </summary>
		private	int					m_nTransPer		=80;
		
		/// <summary> アクティブか？ </summary>
		private	bool				m_bActive		=true;
		/// <summary> カーソル表示しない </summary>
		private	bool				m_bNoFocus		=true;

		/// <summary> 多項目選択肢 </summary>
		private	bool				m_bMulti		=false;
		/// <summary> 多項目ぶんの縦横数 </summary>
		private	Size				m_sizeMenu		=new Size(0,0);
		/// <summary> 多項目ぶんの項目の幅 </summary>
		private	int					m_nWidth		=0;

		/// <summary> 縦表示専用メニューか？ </summary>
		private	bool				m_bSideMenu		=false;
		/// <summary> どちらの縦表示専用か？ </summary>
		private	bool				m_bLeftMenu		=false;
		/// <summary> 縦表示専用メニュー画像 </summary>
		private	GameObject			m_Back;
		
		/// <summary> 文字スタイル </summary>
		private GUIStyle			m_styleText		=new GUIStyle();
		/// <summary> 付加項目文字スタイル </summary>
		private GUIStyle			m_styleAddItem;
		/// <summary> 残り人数カウント文字スタイル </summary>
		private	GUIStyle			m_styleMark;
		/// <summary> 非活性時の文字スタイル </summary>
		private	GUIStyle			m_styleDisable;
		/// <summary>
		/// Cursor style whose background is switched among m_texCursor entries by the frame's
		/// width-to-height ratio and by the active state.
		/// </summary>
		private	GUIStyle			m_styleCursor	=new GUIStyle();

		/// <summary> メニュー素材 </summary>
		private	Sprite[]			m_sptMenu;
		/// <summary>
		/// System sprites: SetMenu places entry 0 on the cancel object and entry m_nTitle on the
		/// title object.
		/// </summary>
		private	Sprite[]			m_sptMenuSys;
		/// <summary> 選択肢項目カーソル画像 </summary>
		private	Texture2D[]			m_texCursor;

	#endregion

	#region コンストラクタ

	/// <summary>
	/// Every Menu shares one child object named Menu under parent, reusing it when found, and hangs
	/// its frame, title and cancel objects beneath it with sprite renderers disabled until
	/// DrawMenu. With the default item height of 28, the text font becomes 22 and the add-on height
	/// 18.
	/// </summary>
	public Menu(GameObject parent, Sprite[] menu, Sprite[] menuSys, Texture2D[] cursor) {
		
		// オブジェクトを作成
		// 選択肢全般（原寸画像を画面にあうように縮小して表現する）
		GameObject oMenu;
		Transform tMenu = parent.transform.FindChild("Menu");
		if(tMenu == null) {
			oMenu = new GameObject("Menu");
			oMenu.transform.parent = parent.transform;
		}
		else {
			oMenu = tMenu.gameObject;
		}

		m_GameObject = new GameObject("Menu");
		m_GameObject.transform.parent = oMenu.transform;
		m_GameObject.AddComponent(typeof(SpriteRenderer));
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sprite = null;
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).enabled = false;
		
		// サブメニュー
		m_SubMenu = null;
		
		// システムアイコン（原寸表示）
		// 選択肢タイトル
		m_Title = new GameObject("Title");
		m_Title.transform.parent = oMenu.transform;
		m_Title.AddComponent(typeof(SpriteRenderer));
		((SpriteRenderer)m_Title.GetComponent(typeof(SpriteRenderer))).sprite = null;
		((SpriteRenderer)m_Title.GetComponent(typeof(SpriteRenderer))).enabled = false;
		// 選択肢キャンセル
		m_Cancel = new GameObject("Cancel");
		m_Cancel.transform.parent = oMenu.transform;
		m_Cancel.AddComponent(typeof(SpriteRenderer));
		((SpriteRenderer)m_Cancel.GetComponent(typeof(SpriteRenderer))).sprite = null;
		((SpriteRenderer)m_Cancel.GetComponent(typeof(SpriteRenderer))).enabled = false;


		// A submenu passes null for all three arrays. That works because SubMenu sets m_nTitle to
		// 0, and both CreateMenu and the cancel placement skip submenus.
		m_sptMenu = menu;
		m_sptMenuSys = menuSys;

		m_texCursor = cursor;
		// Without cursor textures, the cursor style keeps no background.
		if(cursor != null) {
			m_styleCursor.normal.background = m_texCursor[0];
		}

		m_styleText.normal.textColor = m_clrFront;
		m_styleAddItem = new GUIStyle();
		m_styleAddItem.normal.textColor = m_clrAddItem;
		m_styleMark = new GUIStyle();
		m_styleMark.normal.textColor = m_clrMarkE;
		m_styleDisable = new GUIStyle();
		m_styleDisable.normal.textColor = m_clrDisable;
		
		// Text font is 80% of item height by integer division, e.g. 28*8/10 = 22.
		m_nTextFont = m_nHeight * 8 / 10;
		m_styleText.fontSize = m_nTextFont;
		m_styleDisable.fontSize = m_styleText.fontSize;
		m_nAddHeight = m_nHeight * 18 / 28;
		m_styleAddItem.fontSize = m_nAddHeight;
		m_styleMark.fontSize = m_nMarkHeight;
	}

	#endregion

	#region 変数取得・設定
	
	/// <summary> メニュー有効 </summary>
	public bool Valid { get { return m_bValid; } set{ m_bValid=value; } }
	/// <summary> 全体からのオフセット位置 </summary>
	public int Now { get { return m_nNow; } set{ m_nNow=value; } }
	/// <summary> 全体からのオフセット位置 </summary>
	public int NowID { get { return m_nNow + m_nTop; } }
	/// <summary> マウスホイールでスクロールする？ </summary>
	public bool Scroll {
		// Setting true re-enables the four scroll sprites that SetScroll stores and disables, so
		// SetScroll must run first.
		get{ return m_bScroll; }
		set{
			m_bScroll = value;
			if(m_bScroll == true) {
				for(int i=0; i<4; i++) {
					((SpriteRenderer)m_Scroll[i].GetComponent(typeof(SpriteRenderer))).enabled = true;
				}
			}
		}
	}
	
	/// <summary> アイコンを表示するか？ </summary>
	public bool Icon { get { return m_bIcon; } set{ m_bIcon=value; } }
	/// <summary> 付加項目をいそれぞれ表示するか？ </summary>
	public bool AddItem { get { return m_bAddItem; } set{ m_bAddItem=value; } }
	/// <summary> 項目の残り人数カウント </summary>
	public bool Mark { get { return m_bMark; } set{ m_bMark=value; } }
	/// <summary> 指定項目を非活性化する </summary>
	public bool Disable { get { return m_bDisable; } set{ m_bDisable=value; } }
	/// <summary> 内部テキストを使用するか？ </summary>
	public bool PackItem { get { return m_bPackItem; } set{ m_bPackItem=value; } }
	/// <summary> メニューカラー </summary>
	public Color TextColor
	{
		get { return m_clrFront; }
		// Also updates the live text style so the next OnGUI uses the color; SetMenu resets
		// m_clrFront to white without touching the style.
		set { m_clrFront = value; m_styleText.normal.textColor = m_clrFront; }
	}
	/// <summary> 付加項目カラー </summary>
	public Color AddItemColor
	{
		get { return m_clrAddItem; }
		set { m_clrAddItem = value; m_styleAddItem.normal.textColor = m_clrAddItem; }
	}
	#endregion
	
	#region 初期化

	// システムの作動を設定
	public void SetSystem(bool bSystem, int nCancel, int nTitle) {
		// Title 0 means no title sprite. Cancel mode 0 makes the button clickable in Update; modes
		// 1 and 2 only change its alpha in SetMenu.
		m_bSystem = bSystem;
		m_nCancel = nCancel;
		m_nTitle = nTitle;
	}
	/// <summary>
	/// Shorter overloads default the cancel mode and title to 0.
	/// </summary>
	public void SetSystem(bool bSystem) { SetSystem(bSystem, 0, 0); }
	public void SetSystem(bool bSystem, int nCancel) { SetSystem(bSystem, nCancel, 0); }
	/// <summary>
	/// Restores the title and a clickable cancel button with the chosen title sprite.
	/// </summary>
	public void ResetSystem(int nTitle) { m_bSystem = true; m_nCancel = 0; m_nTitle = nTitle; }

	// Sorting Order
	public void SetOrder(int order) {
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sortingOrder = order;
		// Title and cancel draw one order above the frame, but only while system icons are
		// enabled.
		if(m_bSystem == true) {
			((SpriteRenderer)m_Title.GetComponent(typeof(SpriteRenderer))).sortingOrder = order + 1;
			((SpriteRenderer)m_Cancel.GetComponent(typeof(SpriteRenderer))).sortingOrder = order + 1;
		}
	}

	#endregion

	#region サブメニュー管理
		
	/// <summary> サブメニュー呼び出し </summary>
	public void SetSubMenu() {
		// The submenu is created once, parented under this menu's frame object with no sprites,
		// and re-flagged as a submenu on every call.
		if(m_SubMenu == null) m_SubMenu = new Menu(m_GameObject, null,null,null);
		m_SubMenu.SubMenu();
	}
	public Menu GetSubMenu() { return m_SubMenu; }
	/// <summary>
	/// Submenus get no title, cancel or frame sprite and start with the cursor hidden.
	/// </summary>
	private void SubMenu() {
		m_bSub = true;
		m_bSystem = false;
		m_bNoFocus = true;
		m_bCursor = false;
		m_nTitle = 0;
	}

	public RECT GetRect() { return m_rc; }
	/// <summary>
	/// Frame rect is the item area grown by the frame gap plus 1 and moved down 3. System menus
	/// gain 39 above for the title, side menus extend 100 toward their side, and scroll menus
	/// extend 30 more for the bar.
	/// </summary>
	public RECT GetFrameRect() {
		RECT rcMenu = m_rc.Clone();
		rcMenu.InflateRect(m_rcFrameGap.left+1, m_rcFrameGap.top+1, m_rcFrameGap.right+1, m_rcFrameGap.bottom+1);
		rcMenu.OffsetRect(0, 3);
		if(m_bSystem) rcMenu.top -= 39;
		if(m_bSideMenu) {
			if(m_bLeftMenu) {
				rcMenu.left -= 100;
				if(m_bScroll) rcMenu.left -= 30;
			}
			else {
				rcMenu.right += 100;
				if(m_bScroll) rcMenu.right += 30;
			}
		}
		else {
			if(m_bScroll) rcMenu.right += 30;
		}
		return rcMenu;
	}
	public void SetFrameGap(RECT rc) { m_rcFrameGap = rc.Clone(); }
	public RECT GetFrameGap() { return m_rcFrameGap; }
	/// <summary>
	/// Rows are spaced by item height plus vertical gap; e.g. height 28, gap 8 and nID 2 give a top
	/// 72 below m_rc.top. In grid mode nID maps to column nID % cx and row nID / cx, so with 3
	/// columns nID 4 is column 1, row 1.
	/// </summary>
	public RECT GetItemRect(int nID) {
		C.ASSERT(0 <= nID && nID < m_nValidNum);
		RECT rc = new RECT();
		if(!m_bMulti) {
			rc.left = m_rc.left;
			rc.top = m_rc.top + nID * m_nHeight + nID * m_sizeGap.cy;
			rc.right = rc.left + m_rc.Width();
			rc.bottom = rc.top + m_nHeight;
		}
		else {
			int x = nID % m_sizeMenu.cx;
			int y = nID / m_sizeMenu.cx;
			rc.left = m_rc.left + m_nWidth * x + m_sizeGap.cx * x + 1;
			rc.right = rc.left + m_nWidth;
			rc.top = m_rc.top + m_nHeight * y + m_sizeGap.cy * y + 1;
			rc.bottom = rc.top + m_nHeight;
		}
		return rc;
	}
	public string GetText(int nSel) {
		C.ASSERT(0 <= nSel && nSel < m_nNum);
		return m_strText[nSel];
	}
	/// <summary>
	/// Returns an empty string instead of throwing when pack mode is off or the row or column is
	/// past the end.
	/// </summary>
	public string GetPackText(int y, int x) {
		if(!m_bPackItem) return string.Empty;
		if(y >= m_strPack.Length) return string.Empty;
		if(x >= m_strPack[y].Length) return string.Empty;
		return m_strPack[y][x];
	}
	#endregion
	
	#region セットアップ

	/// <summary> フォーカスOFF </summary>
	public void SetFocus(bool flag) {
		// Passing true enables focus; either way the cursor stays hidden until DrawRect runs
		// again.
		m_bNoFocus = (flag==true)?false:true;
		m_bCursor = false;
	}
	/// <summary> アクティブ状態時の透明度の設定（0〜100） </summary>
	public void SetTransPer(int nPer) { m_nTransPer = nPer; }
	/// <summary> サイズ設定 </summary>
	public void SetSize(int nHeight, Size sizeFrameGap, Size sizeGap) {
		// Frame gap is applied equally on both sides. Only the text font is recomputed here;
		// add-on and mark sizes follow the new height in SetMenu.
		m_nHeight = nHeight;
		m_rcFrameGap = new RECT(sizeFrameGap.cx, sizeFrameGap.cy, sizeFrameGap.cx, sizeFrameGap.cy);
		m_sizeGap = sizeGap.Clone();
		m_nTextFont = m_nHeight * 8 / 10;
		m_styleText.fontSize = m_nTextFont;
	}
	/// <summary> 単項目選択肢セットアップ </summary>
	public void SetMenu(Point point, int num, string[] str, bool bFirst) {
		// Computes the bounding rect before delegating. Width is the widest text extent (or, in
		// pack mode, the sum of pack column widths) plus both frame gaps; height is num rows plus
		// num-1 gaps, so three rows of 28 with gap 8 give 84 + 16 = 100.
		m_bMulti = false;
		m_bIcon = false;
		m_bAddItem = false;
		m_bMark = false;
		m_bDisable = false;
		m_clrFront = new Color(1, 1, 1);

		int nWidth = 0;
		// Pack mode relies on SetPack having filled m_nPackWidth first.
		if(!m_bPackItem) {
			// メニュー全体サイズ計算
			for(int i=0; i<num; i++) {
				Size sz = C.GetTextExtent(m_nTextFont, str[i]);
				if(sz.cx > nWidth) nWidth = sz.cx;
			}
		}
		else {
			// 内部テキストからサイズ計算
			for(int i=0; i<m_nPackWidth.Length; i++) {
				nWidth += m_nPackWidth[i];
			}
		}
		RECT rc = new RECT();
		rc.left = point.x;
		rc.top = point.y;
		rc.right = rc.left + nWidth + m_rcFrameGap.left + m_rcFrameGap.right;	//余白もつける
		rc.bottom = rc.top + m_nHeight * num + m_sizeGap.cy * (num-1);
		SetMenu(rc, num, str, bFirst);
	}
	/// <summary> 単項目選択肢セットアップ(新規) </summary>
	public void SetMenu(Point point, int num, string[] str) { SetMenu(point, num, str, true); }
	/// <summary> 単項目選択肢セットアップ(矩形) </summary>
	public void SetMenu(RECT rc, int num, string[] str, bool bFirst, int nValidNum, bool bSingle) {
		// Clears old text, then resets every per-item feature flag. SetIcon, SetAddItem, SetMark,
		// SetDisable, SetColor and SetHide must therefore come after this and before DrawMenu;
		// pack and scroll modes are not reset here.
		for(int i=0; i<m_nNum; i++) m_strText[i] = null;
		if(bSingle) m_bMulti = false;
		m_bIcon = false;
		m_bAddItem = false;
		m_bMark = false;
		m_bDisable = false;
		m_bColor = false;
		m_bHide = false;

		m_bActive = true;
		m_bNoFocus = false;

		m_clrFront = new Color(1, 1, 1);
		// bFirst puts the cursor on the first row; otherwise the previous cursor position is kept.
		if(bFirst) m_nNow = 0;
		m_nNum = num;
		// -1 means every item is visible; otherwise only nValidNum rows are laid out and m_nTop
		// scrolls through the rest.
		if(nValidNum == -1) m_nValidNum = m_nNum;
		else m_nValidNum = nValidNum;
		m_nTop = 0;

		// Arrays only grow, so a later, shorter menu reuses the larger buffers.
		if(m_strText==null || m_nNum>m_strText.Length) m_strText = new string[m_nNum];
		if(m_rcItem==null || m_nValidNum>m_rcItem.Length) m_rcItem = new Rect[m_nValidNum];
		for(int i=0; i<m_nNum; i++) m_strText[i] = str[i];

		m_rc = rc.Clone();
		m_nTextFont = m_nHeight * 8 / 10;
		// Add-on and mark heights scale with item height, e.g. 28*18/28 = 18.
		m_nMarkHeight = m_nAddHeight = m_nHeight * 18 / 28;
		m_nAddFont = m_nAddHeight;
		m_nMarkFont = m_nMarkHeight;
		m_styleText.fontSize = C.DeviceFontSize(m_nTextFont);
		m_styleDisable.fontSize = m_styleText.fontSize;
		m_styleAddItem.fontSize = C.DeviceFontSize(m_nAddFont);
		m_styleMark.fontSize = C.DeviceFontSize(m_nMarkFont);

		// Pack cell styles follow the text size; the inner loop takes its column count from row 0
		// for every row.
		if(m_bPackItem && m_stylePack!=null) {
			for(int y=0; y<m_stylePack.Length; y++) {
				for(int x=0; x<m_stylePack[0].Length; x++) {
					m_stylePack[y][x].fontSize = m_styleText.fontSize;
				}
			}
		}
		// カーソル画像決定（比率で）
		if(bSingle && !m_bSub && ((float)m_rc.Width()/(float)m_nHeight) > 8.5f) {
			// システムフレームが横長
			m_styleCursor.normal.background = m_texCursor[1];
		}

		// スクロールバー表示
		if(m_bScroll) {
			// Scroll column layout: 30 wide, reaching 6 above and 8 below the items, and ending 35
			// past the right edge. Side menus instead end 30 left of the left edge or 90 past the
			// right, move down 25, and use sprite set 4..7.
			Vector2 v;

			// スクロールプロパティ
			RECT rcS = m_rc.Clone();
			int temp = 0;
			rcS.top -= 6;				//トップから-6px
			rcS.bottom += 8;			//ボトムから+8px
			if(!m_bSideMenu) rcS.right += 35;	//右端から+35px出す
			else {
				if(m_bLeftMenu)	{		//左端から-30pxの位置に
					rcS.right = rcS.left - 30;
				}
				else {					//右端から+90pxだす
					rcS.right += 90;
				}
				rcS.OffsetRect(0, 25);	//全体を下方向に25px下げる
				temp = 4;
			}
			rcS.left = rcS.right - 30;	//幅30pxに

			// スクロールバーガイド
			v = C.ConvertWorldPos(rcS.left+1, rcS.top+30);
			C.SetObject(m_Scroll[3], m_sptScroll[3+temp], v.x, v.y, 13, true);
			// The guide's vertical scale is the column height minus 60 for the two arrows, divided
			// by the constant 507 that all bar scaling here uses.
			Vector2 v2 = new Vector2(0.9f, (rcS.Height() - 60) / 507f);
			C.SetScale(m_Scroll[3], v2);
				
			// スクロールバー上矢印
			v = C.ConvertWorldPos(rcS.left, rcS.top);
			C.SetObject(m_Scroll[0], m_sptScroll[0+temp], v.x, v.y, 14, true);
			// スクロールバー下矢印
			v = C.ConvertWorldPos(rcS.left, rcS.bottom - 30);
			C.SetObject(m_Scroll[1], m_sptScroll[1+temp], v.x, v.y, 14, true);
			// スクロールバー表示バー
			v = C.ConvertWorldPos(rcS.left, rcS.top + 30);
			C.SetObject(m_Scroll[2], m_sptScroll[2+temp], v.x, v.y, 14, true);
			v2.x = 1f;
			// Thumb scale is the guide scale times the visible fraction, so 6 of 24 items gives a
			// quarter of the guide.
			v2.y = (float)((rcS.Height() - 60) * m_nValidNum) / (float)(507 * m_nNum);
			C.SetScale(m_Scroll[2], v2);

			// Bars show at 0.8 alpha when there is more to scroll and dim to 0.4 when every item
			// fits.
			if(m_nValidNum < m_nNum) {
				for(int i=0; i<4; i++) {
					C.SetAlpha(m_Scroll[i], 0.8f);
				}
			}
			else {
				for(int i=0; i<4; i++) {
					C.SetAlpha(m_Scroll[i], 0.4f);
				}
			}
			// スクロールウィンドウ
			m_nScrollTop = rcS.top + 30;	//矢印サイズ分だけ下げる
			m_nScrollH = rcS.Height() - 60;	//矢印サイズ分だけ高さを減らす

			// 各部の当たり判定用矩形
			RECT rcT = rcS.Clone();
			rcT.left = rcT.right - 30;
			rcT.bottom = rcT.top + 30;
			m_rcScrUp = C.DeviceRect(rcT);					//スクロールバー上矢印

			rcT = rcS.Clone();
			rcT.left = rcT.right - 30;
			rcT.top = rcT.bottom - 30;
			m_rcScrDown = C.DeviceRect(rcT);				//スクロールバー下矢印

			rcT = rcS.Clone();
			rcT.left = rc.right - 30;
			rcT.top += 30;
			rcT.bottom -= 30;
			m_rcScrBar = C.DeviceRect(rcT);
		}
		// The frame sprite is rebuilt only on a first setup. Side menus stop here, since they have
		// no title or cancel button.
		if(bFirst) CreateMenu();
		C.SetAlpha(m_GameObject, m_nTransPer / 100f);
		if(m_bSideMenu) return;
		
		// Title sits 25 right of and 12 below the frame's top-left corner; title index 0 clears
		// the sprite.
		RECT rcM = GetFrameRect();
		Vector2 v3;

		// 選択肢タイトル
		v3 = C.ConvertWorldPos(rcM.left+25, rcM.top+12);
		if(m_nTitle > 0) {
			C.SetObject(m_Title, m_sptMenuSys[m_nTitle],
				 v3.x, v3.y, 
				((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sortingOrder + 1);
		}
		else
			C.SetObject(m_Title, null,
				 v3.x, v3.y, 
				((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sortingOrder + 1);
		C.SetAlpha(m_Title, 0.6f);
		
		// 選択肢キャンセル
		RECT rcTemp = new RECT();
		// Cancel button is a 42-square set 5 in from the frame's right edge and 3 below its top;
		// its rect is stored for the click test in Update.
		rcTemp.left = rcM.right-5 - 42;
		rcTemp.top = rcM.top+3;
		rcTemp.right = rcTemp.left + 42;
		rcTemp.bottom = rcTemp.top + 42;
		v3 = C.ConvertWorldPos(rcTemp.left, rcTemp.top);
		m_rcCancel = C.DeviceRect(rcTemp);
		
		if(!m_bSub)
			C.SetObject(m_Cancel, m_sptMenuSys[0],	v3.x, v3.y, 
				((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sortingOrder + 1);
		
		// Cancel mode only sets alpha: 0.7 normal, 0.2 faded, 0 hidden.
		if(m_nCancel == 0) C.SetAlpha(m_Cancel, 0.7f);	//通常
		if(m_nCancel == 1) C.SetAlpha(m_Cancel, 0.2f);	//半透明
		if(m_nCancel == 2) C.SetAlpha(m_Cancel, 0);		//非表示
	}
	/// <summary>
	/// Overloads default to all items visible and single-column layout.
	/// </summary>
	public void SetMenu(RECT rc, int num, string[] str) { SetMenu(rc, num, str, true, -1, true); }
	public void SetMenu(RECT rc, int num, string[] str, bool bFirst) { SetMenu(rc, num, str, bFirst, -1, true); }
	public void SetMenu(RECT rc, int num, string[] str, bool bFirst, int nValidNum) { SetMenu(rc, num, str, bFirst, nValidNum, true); }

	/// <summary> 多項目選択肢セットアップ </summary>
	public void SetMultiMenu(Point point, int num, string[] str, Size sizeMenu, int nWidth, Size sizeGap, bool bFirst) {
		// Grid width counts nWidth per column, the gaps between columns, and 2 for the frame;
		// height counts rows the same way. When items outnumber cells, only cx*cy cells are laid
		// out: a 3x2 grid with 10 items shows 6 and scrolls by rows of 3.
		RECT rc = new RECT();
		rc.left = point.x;
		rc.top = point.y;
		rc.right = rc.left + sizeMenu.cx * nWidth + (sizeMenu.cx-1) * sizeGap.cx + 2;	//フレーム分も入れる
		rc.bottom = rc.top + m_nHeight * sizeMenu.cy + (sizeMenu.cy-1) * sizeGap.cy;

		m_bMulti = true;
		m_sizeMenu = sizeMenu;
		int nValidNum = -1;
		if(num > sizeMenu.cx * sizeMenu.cy) nValidNum = sizeMenu.cx * sizeMenu.cy;
		SetMenu(rc, num, str, bFirst, nValidNum, false);
		// DrawMenu and GetMultiRect read these cell sizes.
		m_nWidth = nWidth;
		m_sizeGap = sizeGap.Clone();

		// カーソル画像決定（比率で）
		if(!m_bSub && (float)m_nWidth / (float)m_nHeight > 8.5f) {
			// システムフレームが横長
			m_styleCursor.normal.background = m_texCursor[1];
		}
	}
	public void SetMultiMenu(Point point, int num, string[] str, Size sizeMenu, int nWidth, Size sizeGap) { SetMultiMenu(point, num, str, sizeMenu, nWidth, sizeGap, true); }

	/// <summary> アクティブ状態切り替え </summary>
	public void SetActive(bool flag) {
		// Active restores full colors and the cursor texture chosen by width ratio. Inactive greys
		// the frame, fades text to 0.7 alpha, switches to cursor texture 2, and dims title, cancel
		// and icons. With system icons shown, cancel mode is forced to 0 or 1, so the button is
		// clickable only while active; both paths rebuild the frame sprite.
		m_bActive = flag;
		if(m_bActive) {
			C.SetColor(m_GameObject, new Color(1, 1, 1, m_nTransPer / 100f));
			m_clrMenu = new Color(0.3372549f, 0.4509804f, 0.9843137f);
			m_clrLine = new Color(0.8784314f, 0.8784314f, 0.8784314f);
			m_clrLine2 = new Color(0.23529412f, 0.44705883f, 0.83137256f);

			m_styleText.normal.textColor = m_clrFront;						//文字
			m_styleAddItem.normal.textColor = m_clrAddItem;
			m_styleMark.normal.textColor = m_clrMarkE;

			// カーソル画像決定（比率で）
			if(m_texCursor != null)
			if(((float)m_rc.Width() / (float)m_nHeight) < 8.5f) {
				// システムフレームが通常
				m_styleCursor.normal.background = m_texCursor[0];
			}
			else {
				// システムフレームが横長
				m_styleCursor.normal.background = m_texCursor[1];
			}

			if(m_bSystem) {
				C.SetAlpha(m_Title, 0.6f);
				m_nCancel = 0;
				C.SetAlpha(m_Cancel, 0.6f);
			}
			if(m_bIcon) {
				for(int i=0; i<m_nValidNum; i++) C.SetAlpha(m_System[i], 1);
			}
		}
		else {
			C.SetColor(m_GameObject, new Color(0.8f, 0.8f, 0.8f, m_nTransPer / 100f));
			m_clrMenu = new Color(0.25490198f, 0.3372549f, 0.7372549f);
			m_clrLine = new Color(0.65882355f, 0.65882355f, 0.65882355f);
			if(m_texCursor != null) m_styleCursor.normal.background = m_texCursor[2];
			m_clrLine2 = new Color(0, 0, 0);
			
			m_styleText.normal.textColor = new Color(m_clrFront.r, m_clrFront.g, m_clrFront.b, 0.7f);
			m_styleAddItem.normal.textColor = new Color(m_clrAddItem.r, m_clrAddItem.g, m_clrAddItem.b, 0.7f);
			m_styleMark.normal.textColor = new Color(m_clrMarkE.r, m_clrMarkE.g, m_clrMarkE.b, 0.7f);

			if(m_bSystem) {
				C.SetAlpha(m_Title, 0.2f);
				m_nCancel = 1;
				C.SetAlpha(m_Cancel, 0.2f);
			}
			if(m_bIcon) {
				for(int i=0; i<m_nValidNum; i++) C.SetAlpha(m_System[i], 0.5f);
			}
		}
		CreateMenu();
	}
	/// <summary>
	/// Uses entry 14 of system as the side background; call before SetScroll so the side scroll
	/// objects are picked.
	/// </summary>
	public void SetSideMenu(bool bLeft, GameObject[] system) {
		m_bSideMenu = true;
		m_bLeftMenu = bLeft;
		m_Back = system[14];
	}

	/// <summary> 内部テキストを設定 </summary>
	public void SetPack(string[][] str, int[] width, Color[][] color, int[] nPos) {
		// Stores a rows-by-columns table whose column count comes from str[0]; buffers are
		// reallocated only when the shape changes.
		m_bPackItem = true;
		m_nPackIcon = 0;
		m_nPackWidth = new int[width.Length];
		if(m_strPack==null || m_strPack.Length!=str.Length || m_strPack[0].Length!=str[0].Length) {
			m_strPack = new string[str.Length][];	//本文
			for(int i=0; i<str.Length; i++) {
				m_strPack[i] = new string[str[0].Length];
			}
			m_rcPackItem = new Rect[str.Length][];
			for(int i=0; i<str.Length; i++) {
				m_rcPackItem[i] = new Rect[str[0].Length];
			}
			m_nPackPos = new int[width.Length];
		}
		// With no colors, OnGUI draws every cell with the main text style.
		if(color==null) {
			m_stylePack = null;
		}
		else if(m_stylePack==null || m_stylePack.Length!=color.Length || m_stylePack[0].Length!=color[0].Length) {
			m_stylePack = new GUIStyle[color.Length][];	//文字色
			for(int i=0; i<color.Length; i++) {
				m_stylePack[i] = new GUIStyle[color[0].Length];
				for(int j=0; j<color[0].Length; j++) {
					m_stylePack[i][j] = new GUIStyle();
				}
			}
		}
		for(int y=0; y<str.Length; y++) {
			for(int x=0; x<str[0].Length; x++) {
				m_strPack[y][x] = str[y][x];
				if(color!=null) {
					m_stylePack[y][x].normal.textColor = color[y][x];
					// A pure black cell color means the menu text color is used instead.
					if(color[y][x].r==0 && color[y][x].g==0 && color[y][x].b==0) {
						m_stylePack[y][x].normal.textColor = m_clrFront;
					}
					else {
						m_stylePack[y][x].normal.textColor = color[y][x];
					}
				}
			}
		}
		// nPos gives per-column alignment (0 left, 1 right, 2 centered), applied in DrawMenu.
		for(int i=0; i<str[0].Length; i++) {
			m_nPackWidth[i] = width[i];
			if(nPos==null) m_nPackPos[i] = 0;
			else m_nPackPos[i] = nPos[i];
		}
	}
	public void SetPack(string[][] str, int[] width, Color[][] color) { SetPack(str, width, color, null); }
	public void SetPack(string[][] str, int[] width) { SetPack(str, width, null, null); }
	public void SetPackText(int y, int x, string str) { m_strPack[y][x] = str; }
	/// <summary>
	/// Leaves the pack buffers in place for reuse by the next SetPack.
	/// </summary>
	public void ResetPack() { m_bPackItem = false; m_nPackIcon = 0; }

	/// <summary> スクロールバー設定 </summary>
	public void SetScroll(Sprite[] scroll, GameObject[] system) {
		// Sprites 0..3 serve normal menus and 4..7 side menus. The four scroll objects come from
		// system at 30 onward, or at 10 onward for side menus, and stay disabled until Scroll is
		// set true.
		if(m_sptScroll==null) m_sptScroll = new Sprite[8];
		if(m_Scroll==null) m_Scroll = new GameObject[4];
		m_bScroll = true;
		m_bPush = false;
		for(int i=0; i<8; i++) m_sptScroll[i] = scroll[i];
		for(int i=0; i<4; i++) {
			if(!m_bSideMenu) {
				m_Scroll[i] = system[30 + i];	// offset 30
			}
			else {
				m_Scroll[i] = system[10 + i];	// offset 10
			}

			((SpriteRenderer)m_Scroll[i].GetComponent(typeof(SpriteRenderer))).enabled = false;
			C.SetAlpha(m_Scroll[i], 1);
		}
	}
	
	/// <summary> 付加項目表示のアイコン表示 </summary>
	public void SetIcon(Sprite[] icon, GameObject[] system, int nStart, int nPackIcon) {
		// Icons are kept per item and objects per visible row, starting at system[nStart]. Sizes
		// come from the menu just set, so call after SetMenu; nPackIcon picks the pack column that
		// gets the icon.
		if(m_sptIcon==null || m_nNum > m_sptIcon.Length) m_sptIcon = new Sprite[m_nNum];
		if(m_System==null || m_nValidNum>m_System.Length) m_System = new GameObject[m_nValidNum];
		m_bIcon = true;
		m_nPackIcon = nPackIcon;
		
		int i;
		for(i=0; i<m_nNum; i++) m_sptIcon[i] = icon[i];
		for(i=0; i<m_nValidNum; i++) {
			m_System[i] = system[nStart + i];
			((SpriteRenderer)m_System[i].GetComponent(typeof(SpriteRenderer))).enabled = false;
			C.SetAlpha(m_System[i], 1);
		}
	}
	public void SetIcon(Sprite[] icon, GameObject[] system, int nStart) { SetIcon(icon, system, nStart, 0); }
	public void SetIcon(Sprite[] icon, GameObject[] system) { SetIcon(icon, system, 0, 0); }

	/// <summary> 付加項目文字設定 </summary>
	public void SetAddItem(string[] str, Color color) {
		// Per-item add-on text; the color is stored but reaches the style only through SetActive
		// or AddItemColor.
		if(m_strAddText==null || m_nNum > m_strAddText.Length) m_strAddText = new string[m_nNum];
		if(m_rcAddItem==null || m_nValidNum>m_rcAddItem.Length) m_rcAddItem = new Rect[m_nValidNum];
		m_bAddItem = true;
		m_clrAddItem = color;
		for(int i=0; i<m_nNum; i++) m_strAddText[i] = null;
		for(int i=0; i<m_nNum; i++) m_strAddText[i] = str[i];
	}

	/// <summary> マーク表示の設定 </summary>
	public void SetMark(int num, int[] mark) {
		// Only the first num counts are copied; OnGUI shows "+n" for counts above zero.
		if(m_MarkTbl==null || m_nNum > m_MarkTbl.Length) m_MarkTbl = new int[m_nNum];
		if(m_rcMarkItem==null || m_nValidNum>m_rcMarkItem.Length) m_rcMarkItem = new Rect[m_nValidNum];
		m_bMark = true;
		for(int i=0; i<num; i++) m_MarkTbl[i] = 0;
		for(int i=0; i<num; i++) m_MarkTbl[i] = mark[i];
	}

	/// <summary> 指定項目を非活性化する設定</summary>
	public void SetDisable(int num, bool[] disable) {
		// Disabled items draw in the grey style. HelpUpdate and HelpMultiUpdate return -3 instead
		// of selecting them.
		if(m_DisableTbl==null || num > m_DisableTbl.Length)
			m_DisableTbl = new bool[num];
		m_bDisable = true;
		for(int i=0; i<num; i++) m_DisableTbl[i] = disable[i];
	}

	/// <summary> 指定項目の文字色設定 </summary>
	public void SetColor(int[] table, Color[] color) {
		// table maps each item index to an entry of color. Styles take the current font size, so
		// call after SetMenu.
		if(m_ColorTbl==null || table.Length>m_ColorTbl.Length)
			m_ColorTbl = new int[table.Length];
		if(m_styleColor==null || color.Length>m_styleColor.Length) {
			m_styleColor = new GUIStyle[color.Length];
			for(int i=0; i<color.Length; i++) {
				m_styleColor[i] = new GUIStyle();
			}
		}
		m_bColor = true;
		for(int i=0; i<table.Length; i++) m_ColorTbl[i] = table[i];
		for(int i=0; i<color.Length; i++) {
			m_styleColor[i].normal.textColor = color[i];
			m_styleColor[i].fontSize = m_styleText.fontSize;
		}
	}

	/// <summary> 指定項目を非表示にする設定</summary>
	public void SetHide(int[] table) {
		// Hide flags index visible rows, not items. Entries outside 0..m_nValidNum-1 are skipped,
		// and every other row is cleared first.
		m_bHide = true;
		if(m_HideTbl==null || m_HideTbl.Length!=m_nValidNum)
			m_HideTbl = new bool[m_nValidNum];

		for(int i=0; i<m_nValidNum; i++) m_HideTbl[i] = false;
		for(int i=0; i<table.Length; i++) {
			if(table[i]<0 || table[i]>=m_nValidNum) continue;
			m_HideTbl[table[i]] = true;
		}
	}
	/// <summary> 指定項目を非表示にする設定解除</summary>
	public void ResetHide() { m_bHide = false; }
	#endregion
	
	#region OnGUI

	public void OnGUI() {
		// Nothing is drawn until DrawMenu sets m_bValid.
		if(!m_bValid) return;	//有効になっていない
		int nCtl;
		for(int i=0; i<m_nValidNum; i++) {
			// nCtl is the item index for visible row i, so the texts scroll while m_rcItem stays
			// per row.
			nCtl = i + m_nTop;

			// 内部テキストを使用する場合は描画が違う
			if(!m_bPackItem) {

				// 各メっせーじ
				if(!m_bHide) {
					if(m_strText[nCtl] != null) {
						// Disabled takes precedence over per-item color, which takes precedence
						// over the default style.
						if(m_bDisable && m_DisableTbl[nCtl]) {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleDisable);
						}
						else if(m_bColor) {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleColor[m_ColorTbl[nCtl]]);
						}
						else {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleText);
						}
					}
					
					if(m_bAddItem && m_strAddText[nCtl] != null)
						GUI.Label(m_rcAddItem[i], m_strAddText[nCtl], m_styleAddItem);
						
					if(m_bMark && m_MarkTbl[nCtl] > 0)
						GUI.Label(m_rcMarkItem[i], "+" + m_MarkTbl[nCtl], m_styleMark);
				}
				else if(!m_HideTbl[i]) {
					if(m_strText[nCtl] != null) {
						if(m_bDisable && m_DisableTbl[nCtl]) {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleDisable);
						}
						else if(m_bColor) {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleColor[m_ColorTbl[nCtl]]);
						}
						else {
							GUI.Label(m_rcItem[i], m_strText[nCtl], m_styleText);
						}
					}
					if(m_bAddItem && m_strAddText[nCtl]!=null) {
						GUI.Label(m_rcAddItem[i], m_strAddText[nCtl], m_styleAddItem);
					}
					if(m_bMark && m_MarkTbl[nCtl]>0) {
						GUI.Label(m_rcMarkItem[i], "+" + m_MarkTbl[nCtl], m_styleMark);
					}
				}
			}
			else {
				// Pack cells are indexed by visible row, not offset by m_nTop.
				for(int j=0; j<m_nPackWidth.Length; j++) {
					if(m_strPack[i][j]!=null) {
						if(m_stylePack==null) {
							GUI.Label(m_rcPackItem[i][j], m_strPack[i][j], m_styleText);
						}
						else {
							GUI.Label(m_rcPackItem[i][j], m_strPack[i][j], m_stylePack[i][j]);
						}
					}
				}
			}
		}
		// The cursor is a blank GUI button, so it shows the cursor style's background texture.
		if(m_bCursor) {
			GUI.Button(m_rcCursor, "", m_styleCursor);
		}
		// The submenu paints after this menu, so it appears on top.
		if(m_SubMenu != null) m_SubMenu.OnGUI();

	}
	
	#endregion

	#region キー入力
	/// <summary> 押されたキー内容とセレクトインデックスを返す </summary>
	public int Update(int[] key) {
		// Return codes: -3 nothing happened or the menu is off, -1 cancel, -2 the cursor or window
		// moved, 0 or more the chosen item. Checks run in order: cancel button click, scroll bar,
		// then keys and clicks on items.
		if(!m_bValid) return -3;

		// システムを有効化しているか？
		if(m_bSystem) {
			// キャンセルボタンを押したか？
			if(m_nCancel == 0) {
				if(Input.GetMouseButtonDown(0)) {
					Vector2 v = Input.mousePosition;
					// Mouse y is flipped to count from the top, like the stored GUI rects.
					v.y = Screen.height - v.y;
					if(v.x >= m_rcCancel.x && v.x <= m_rcCancel.x + m_rcCancel.width) {
						if(v.y >= m_rcCancel.y && v.y <= m_rcCancel.y+m_rcCancel.height) {
							return -1;
						}
					}
				}
			}
		}
		
		// スクロールしているか？
		if(m_bScroll && m_nValidNum < m_nNum) if(UpdateScroll()) return -2;
		
		// メニューの種類別処理
		if(!m_bMulti) return HelpUpdate(key);
		return HelpMultiUpdate(key);
	}
	#endregion

	#region 汎用メソッド
		
	/// <summary> メニュー描画 </summary>
	public void DrawMenu(bool bFirst) { 
		// Makes the menu live. On a first draw, or whenever pack mode is on, it recomputes every
		// cached label rect that OnGUI reads.
		m_bValid = true;
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).enabled = true;
		if(m_bSystem) {
			((SpriteRenderer)m_Title.GetComponent(typeof(SpriteRenderer))).enabled = true;
			((SpriteRenderer)m_Cancel.GetComponent(typeof(SpriteRenderer))).enabled = true;
		}

		RECT rcTemp = new RECT();
		// メニュー項目
		if(bFirst || m_bPackItem) {
			Vector2 v;
			Vector2 vPos;
			
			Point ofs = new Point();
			Point d = new Point();
			Size dSize = new Size(0,0);

			// 単項目メニューの場合
			if(!m_bMulti) {
				for(int i=0; i<m_nValidNum; i++) {
					ofs.x = m_rc.left + m_rcFrameGap.left;
					// Row i starts i*(height+gap)+3 below the item area, and the text top adds
					// (height-font)/3, e.g. (28-22)/3 = 2.
					ofs.y = m_rc.top + i * m_nHeight + 3;
					if(i!=0) ofs.y += m_sizeGap.cy * i;
					rcTemp.left = ofs.x;
					rcTemp.top = ofs.y + (m_nHeight - m_nTextFont) / 3;
					rcTemp.right = rcTemp.left + m_rc.Width();
					rcTemp.bottom = rcTemp.top + m_nHeight;
					m_rcItem[i] = C.DeviceRect(rcTemp);
					
					// 内部テキストを使用する場合の処理
					if(m_bPackItem) {
						RECT rc;
						int x = rcTemp.left;
						for(int j=0; j<m_nPackWidth.Length; j++) {
							rc = new RECT(x, rcTemp.top, x + m_nPackWidth[j], rcTemp.top + m_nHeight);
							// Right alignment shifts the cell by the spare width and centering by
							// half of it; a left-aligned icon column is pushed 18 to make room for
							// the icon.
							if(m_nPackPos[j]!=0) {
								Size sz = C.GetTextExtent(m_nTextFont, m_strPack[i][j]);
								if(m_nPackPos[j]==1) {
									rc.OffsetRect(m_nPackWidth[j]-sz.cx,0);
								}
								if(m_nPackPos[j]==2) {
									rc.OffsetRect((m_nPackWidth[j]-sz.cx)/2,0);
								}
							}
							else if(m_bIcon && j==m_nPackIcon) {
								rc.OffsetRect(9 * 2,0);
							}
							m_rcPackItem[i][j] = C.DeviceRect(rc);

							// アイコン描画
							if(m_bIcon && j==m_nPackIcon) {
								// The icon goes 13 left of its cell at 40% of the cell height,
								// converted from GUI y to screen y and then to world space.
								vPos.x = m_rcPackItem[i][j].x - C.DeviceW(13);
								vPos.y = m_rcPackItem[i][j].y + m_rcPackItem[i][j].height * 0.4f;
								vPos.y = Screen.height - vPos.y;
								v = Camera.main.ScreenToWorldPoint(vPos);
								if(m_sptIcon[i]!=null) C.SetObject(m_System[i], m_sptIcon[i], v.x, v.y, 13, true);
								else C.SetObject(m_System[i], m_sptIcon[i], v.x, v.y, 13);
							}
							x += m_nPackWidth[j];
						}
					}

					// Add-on text follows the item text by 10 (18 with icons); the mark sits 8
					// left of the row.
					Size sz2 = C.GetTextExtent(m_nTextFont, m_strText[i]);
					int x2 = ofs.x + sz2.cx + 10;
					int y2 = ofs.y + 4;

					if(m_bIcon) x2 += 8;
					if(m_bAddItem) m_rcAddItem[i] = C.DeviceRect(x2, y2, 30, m_nAddHeight);
					if(m_bMark) m_rcMarkItem[i] = C.DeviceRect(ofs.x - 8, y2, 30, m_nMarkHeight);
				}
			}
			
			// 多項目メニューの場合
			else {
				// Grid cell i is column i % cx and row i / cx; its text and icon come from item
				// m_nTop + i.
				for(int i=0; i<m_nValidNum; i++) {	//- number
					d.x = i % m_sizeMenu.cx;
					d.y = i / m_sizeMenu.cx;
					ofs.x = m_rc.left + m_nWidth * d.x + m_sizeGap.cx * d.x + m_rcFrameGap.left;
					ofs.y = m_rc.top + d.y * m_nHeight + m_sizeGap.cy * d.y + 3;
					rcTemp.left = ofs.x;
					rcTemp.top = ofs.y + (m_nHeight - m_nTextFont) / 3;
					rcTemp.right = rcTemp.left + m_nWidth;
					rcTemp.bottom = rcTemp.top + m_nHeight;
					// Icons shift the text cell 12 to the right.
					if(m_bIcon) {
						rcTemp.OffsetRect(12,0);
					}
					m_rcItem[i] = C.DeviceRect(rcTemp);

					dSize = C.GetTextExtent(m_nTextFont,m_strText[m_nTop + i]);	//サイズもらう
					// アイコン描画
					if(m_bIcon) {
						vPos.x = m_rcItem[i].x - C.DeviceW(13);
						vPos.y = m_rcItem[i].y + m_rcItem[i].height * 0.4f;
						vPos.y = Screen.height - vPos.y;
						v = Camera.main.ScreenToWorldPoint(vPos);
						
						if(m_sptIcon[m_nTop + i]!=null)
							C.SetObject(m_System[i], m_sptIcon[m_nTop + i], v.x, v.y, 13, true);
						else
							C.SetObject(m_System[i], m_sptIcon[m_nTop + i], v.x, v.y, 13);
					}

					int x = ofs.x + dSize.cx + 10;
					int y = ofs.y + 4;
					
					if(m_bIcon) x += 8;
					if(m_bAddItem) m_rcAddItem[i] = C.DeviceRect(x, y, 30, m_nAddHeight);
					if(m_bMark) m_rcMarkItem[i] = C.DeviceRect(ofs.x - 8, y, 30, m_nMarkHeight);
				}
			}
		}

		// 縦型専用スクリプト用
		if(m_bSideMenu) {
			// Side menus place their background at a fixed world position on the left or right.
			if(m_bLeftMenu) C.SetObject(m_Back, m_sptMenu[2], 0.1f, 5, 13, true);
			else C.SetObject(m_Back, m_sptMenu[2], 6.4f, 5, 13, true);
			C.SetAlpha(m_Back, 0.6f);
		}

		// Without focus no cursor is placed, and an empty menu skips it too.
		if(m_bNoFocus) return;
		if(m_nNum != 0) DrawRect();
	}
	public void DrawMenu() { DrawMenu(true); }

	/// <summary> メニュー消去 </summary>
	public void EraseMenu() {
		// Hides the submenu first, then every sprite, and restores sorting order 12. It clears the
		// pack, scroll, icon, add-on, mark and disable flags; the color and hide flags are reset
		// by the next SetMenu.
		if(m_SubMenu != null) m_SubMenu.EraseMenu();
		m_bValid = false;
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).enabled = false;

		((SpriteRenderer)m_Title.GetComponent(typeof(SpriteRenderer))).enabled = false;
		((SpriteRenderer)m_Cancel.GetComponent(typeof(SpriteRenderer))).enabled = false;
		((SpriteRenderer)m_GameObject.GetComponent(typeof(SpriteRenderer))).sortingOrder = 12;

		if(m_bSideMenu) {	// 縦型専用スプライト
			((SpriteRenderer)m_Back.GetComponent(typeof(SpriteRenderer))).enabled = false;
		}
		
		if(m_bScroll) {
			for(int i=0; i<4; i++)
				((SpriteRenderer)m_Scroll[i].GetComponent(typeof(SpriteRenderer))).enabled = false;
				
		}
		if(m_bIcon) {
			for(int i=0; i<m_nValidNum; i++) {
				((SpriteRenderer)m_System[i].GetComponent(typeof(SpriteRenderer))).enabled = false;
				C.SetAlpha(m_System[i], 1);
			}
		}
		
		// 各処理初期化
		m_bPackItem	 = false;
		m_nPackIcon	 = 0;
		m_bScroll	 = false;
		m_bPush 	 = false;
		m_bIcon		 = false;
		m_bAddItem	 = false;
		m_bMark		 = false;
		m_bDisable 	 = false;
	}
	
	/// <summary> カーソル再描画（OnGUI内） </summary>
	public void DrawRect() {
		// The cursor rect comes from m_nNow alone, the visible-row position. It is adjusted by
		// InflateRect(0, 3) and shifted down 3 to line up with the row offset used in DrawMenu.
		if(!m_bValid) return;	//有効になっていない
		RECT rc;
		// 単項目メニューの場合
		if(!m_bMulti) {
			rc = new RECT();
			rc.left = m_rc.left;
			rc.top = m_rc.top + m_nNow * m_nHeight + m_nNow * m_sizeGap.cy;
			rc.right = rc.left + m_rc.Width();
			rc.bottom = rc.top + m_nHeight;
		}
			
		// 多項目メニューの場合
		else {
			rc = GetMultiRect(m_nNow);
			rc.OffsetRect(m_rc.left, m_rc.top);
		}

		// カーソル矩形
		rc.InflateRect(0, 3);
		rc.OffsetRect(0, 3);
		m_bCursor = true;
		m_rcCursor = C.DeviceRect(rc);
	}
	#endregion

	#region 非公開メソッド

	// 選択肢枠作成
	private void CreateMenu() {
		// Picks the frame sprite whose size-table entry best matches the frame rect, then
		// stretches it. Each score is the difference of the width+height sums plus 100 times the
		// aspect-ratio difference: a 400x250 frame scores 11 + 2 = 13 against 404x257. System
		// menus choose among the first 14 entries, others among the last 4.
		if(m_bSub) return;
		Size[] tempS = new Size[] {
			new Size(219, 343),
			new Size(522, 541),
			new Size(404, 257),
			new Size(502, 268),
			new Size(207, 151),
			new Size(266, 113),
			new Size(190, 203),
			new Size(326, 169),
			new Size(348, 447),
			new Size(522, 463),
			new Size(424, 220),
			new Size(424, 183),
			new Size(284, 373),
			new Size(442, 586),
			new Size(362, 117),
			new Size(472, 88),
			new Size(190, 64),
			new Size(319, 107)
		};

		Size sideS = new Size(330, 398);
		RECT rc = GetFrameRect();
		Sprite spTemp;
		Size sz;
		int nIndex = 14;
		// 通常選択肢メニュー作成
		if(!m_bSideMenu) {
			int nNum;
			if(m_bSystem)	nNum = nIndex;
			else			nNum = 4;
			int[] nAsp = new int[nNum];
			int l = rc.Width() + rc.Height();
			float f = (float)rc.Width() / (float)rc.Height();
			int n;
			for(int i=0; i<nNum; i++) {
				if(m_bSystem)
					n = i;
				else
					n = i + nIndex;
				nAsp[i] = Mathf.Abs(l - (tempS[n].cx + tempS[n].cy));
				nAsp[i] += (int)(Mathf.Abs(f - ((float)tempS[n].cx / (float)tempS[n].cy)) * 100f);
			}
			// Scores of 10000 or more are never picked.
			int nMin = 10000, nIn=-1;
			for(int i=0; i<nNum; i++) {
				if(nAsp[i] < nMin) {
					nIn = i;
					nMin = nAsp[i];
				}
			}
			//手抜きエラー
			C.ASSERT(nIn != -1);

			if(m_bSystem) {
				sz = tempS[nIn];
				spTemp = m_sptMenu[nIn];
			}
			else {
				sz = tempS[nIn + nIndex];
				spTemp = m_sptMenu[nIn + nIndex];
			}
		}
		// 縦型選択肢メニュー作成
		else {
			sz = sideS;
			if(m_bLeftMenu)
				spTemp = m_sptMenu[0];
			else
				spTemp = m_sptMenu[1];
		}

		// 選択肢全体のサイズを設定
		Vector2 v = C.ConvertWorldPos(rc.left, rc.top);
		// Scale is frame size over the chosen table size, so the sprite fills the frame rect.
		Vector2 v2 = new Vector2((float)rc.Width() / (float)sz.cx, (float)rc.Height() / (float)sz.cy);
		C.SetObject(m_GameObject, spTemp, v.x, v.y, 12);
		C.SetScale(m_GameObject, v2);
	}


	// 単項目選択肢のキー入力処理
	private int HelpUpdate(int[] key) {
		// key[0] moves up and key[2] down within the visible rows without wrapping; key[4]
		// confirms, and key[5] or a right click cancels.
		if(key[0] == 1 && m_nNow != 0) { m_nNow--; return -2; }
		if(key[2] == 1 && m_nNow < m_nValidNum-1 ) { m_nNow++; return -2; }
		if(key[4] == 1) {
			if(m_bDisable && m_DisableTbl[m_nNow]) return -3;
			Singleton<SoundPlayer>.instance.PlaySE("se015");
			return m_nNow;
		}
		if(key[5]==1 || Input.GetMouseButtonDown(1)) return -1;
		// 該当時の処理
		if(Input.GetMouseButtonDown(0)) {
			Rect rc;
			Vector2 v = Input.mousePosition;
			v.y = Screen.height - v.y;
			v.x += m_rcFrameGap.left;
			v.y += (m_nHeight - m_nTextFont) / 3;
			for(int i=0; i<m_nValidNum; i++) {
				rc = m_rcItem[i];
				if(v.x >= rc.x && v.x <= rc.x + rc.width) {
					if(v.y >= rc.y && v.y <= rc.y+rc.height) {
						m_nNow = i;
						if(m_bDisable && m_DisableTbl[m_nNow]) return -3;
						Singleton<SoundPlayer>.instance.PlaySE("se015");
						return m_nNow;
					}
				}
			}
		}
		return -3;
	}
	
	// 多項目選択肢のキー入力処理
	private int HelpMultiUpdate(int[] key) {
		// 矢印キーの種類によって対応した動きに
		Point v = new Point();
		// Cursor column and row within the grid. Moving past the top or bottom row scrolls the
		// window by one row of cx items instead.
		v.x = m_nNow % m_sizeMenu.cx;
		v.y = m_nNow / m_sizeMenu.cx;
		if(key[0] == 1) {
			if(v.y != 0) { m_nNow -= m_sizeMenu.cx; return -2; }
			else if(m_nTop >= m_sizeMenu.cx) {
				m_nTop -= m_sizeMenu.cx;
				DrawMenu(); if(m_bScroll) ChangeBar();
				return -2;
			}
		}
		if(key[2] == 1) {
			if(v.y != m_sizeMenu.cy-1) {
				int nCheck = m_nNow + m_sizeMenu.cx;
				// A move into an unfilled cell of the last row is refused with -3.
				if(nCheck >= m_nValidNum) return -3;
				m_nNow = nCheck; return -2;
			}
			else if(m_nNum > (m_nTop + m_sizeMenu.cy*m_sizeMenu.cx)) {
				m_nTop += m_sizeMenu.cx;
				DrawMenu(); if(m_bScroll) ChangeBar();
				return -2;
			}
		}
		// key[3] and key[1] move left and right within the row without wrapping.
		if(key[3] == 1) if(v.x != 0) { m_nNow --; return -2; }
		if(key[1] == 1) if(v.x != m_sizeMenu.cx-1) {
			int nCheck = m_nNow + 1;
			if(nCheck >= m_nValidNum) return -3;
			m_nNow=nCheck; return -2;
		}
		if(key[4] == 1) {
			// Selection and disable checks use the absolute item index m_nTop + m_nNow.
			if(m_bDisable && m_DisableTbl[m_nTop + m_nNow]) return -3;
			Singleton<SoundPlayer>.instance.PlaySE("se015");
			return m_nTop + m_nNow;
		}
		// メニュー外のときの処理
		if(key[5]==1 || Input.GetMouseButtonDown(1)) return -1;
		bool bCh = false;
		// When the list can scroll, a click counts only on button release, with m_nTop unchanged
		// and the pointer moved under 20 since the press, so a drag that scrolls does not also
		// select.
		if(m_bScroll && m_nValidNum<m_nNum) {
			Vector2 vS = Input.mousePosition;
			vS.y=Screen.height - vS.y;
			if(Input.GetMouseButtonUp(0) && m_nTop==m_nStartTop && Vector2.Distance(m_vtScrStart,vS) < 20f) {
				bCh = true;
			}
		}
		else if(Input.GetMouseButtonDown(0)) {
			bCh = true;
		}
		if(bCh) {
			Rect rc;
			Vector2 vec = Input.mousePosition;
			vec.y = Screen.height - vec.y;
			vec.x += m_rcFrameGap.left;
			if(m_bIcon) vec.x += C.DeviceW(12);
			vec.y += (m_nHeight - m_nTextFont) / 3;
			for(int i=0; i<m_nValidNum; i++) {
				rc = m_rcItem[i];
				if(vec.x >= rc.x && vec.x <= rc.x + rc.width) {
					if(vec.y >= rc.y && vec.y <= rc.y+rc.height) {
						m_nNow = i;
						if(m_bDisable && m_DisableTbl[m_nTop + m_nNow]) return -3;
						Singleton<SoundPlayer>.instance.PlaySE("se015");
						return m_nTop + m_nNow;
					}
				}
			}
		}
		return -3;
	}
	// マウスのスクロールバーにおけるキー入力処理
	private bool UpdateScroll() {
		// A true result makes Update return -2 for this frame.
		Vector2 v = Input.mousePosition;
		v.y = Screen.height - v.y;

		// バードラッグ中処理
		if(m_bPush) {
			// Releasing reports a change only if the drag actually moved m_nTop.
			if(Input.GetMouseButtonUp(0)) {
				m_bPush = false;
				if(m_nTop != m_nStartTop) return true;
				return false;
			}
			if(Input.GetMouseButton(0)) {
				// Drag distance becomes an item offset: m_nNum times the distance over the track
				// height, reversed for drags that began on the items. It is then rounded away from
				// zero to whole rows, so with cx 2, 3 becomes 4 and -3 becomes -4.
				float i = v.y - m_vtScrStart.y;
				int a = (int)(m_nNum * i / m_rcScrBar.height);
				if(!m_bPushFace) a*=-1;
				if((a % m_sizeMenu.cx) != 0) {
					if(a>0)	a += m_sizeMenu.cx - a % m_sizeMenu.cx;
					else	a -= (m_sizeMenu.cx + a % m_sizeMenu.cx);
				}
				m_nTop = m_nStartTop + a;
				
				// Clamped so the window stays between 0 and m_nNum minus one page.
				if(m_nTop < 0) m_nTop=0;
				if(m_nTop + (m_sizeMenu.cx*m_sizeMenu.cy) > m_nNum)
					m_nTop = m_nNum - (m_sizeMenu.cx*m_sizeMenu.cy);
				DrawMenu(); ChangeBar();
			}
		}

		// バードラッグ検知
		if(!Input.GetMouseButtonDown(0)) return false;
		
		// 画面の検知
		Rect rc = C.DeviceRect(m_rc);
		// A press on the item area starts a content drag; the bar checks below still run for the
		// same press.
		if(v.x >= rc.x && v.x <= rc.x + rc.width) {
			if(v.y >= rc.y && v.y <= rc.y+rc.height) {
				m_bPush = true;
				m_bPushFace = false;
				m_vtScrStart = new Vector2(v.x,v.y);
				m_nStartTop = m_nTop;
			}
		}
		
		// バー上矢印検知
		if(v.x < m_rcScrUp.x || v.x > m_rcScrUp.x + m_rcScrUp.width) {
			// Any press outside the arrow column ends scroll handling here.
			return false;
		}
		// l and m are the thumb's top and bottom, mapped as in ChangeBar: track top plus track
		// height times m_nTop / m_nNum, and the same for the window's end.
		float l = C.DeviceY(m_nScrollTop + (int)((float)(m_nScrollH*m_nTop) / (float)m_nNum));
		float m = C.DeviceY(m_nScrollTop + (int)((float)(m_nScrollH*(m_nTop+m_nValidNum)) / (float)m_nNum));

		// バー面検知
		if(v.y >= l && v.y <= m) {
			m_bPush = true;
			m_bPushFace = true;
			m_vtScrStart = new Vector2(v.x, v.y);
			m_nStartTop = m_nTop;
		}

		// Arrow presses step one row; presses between an arrow and the thumb page by a full grid.
		if(v.y >= m_rcScrUp.y && v.y <= m_rcScrUp.y + m_rcScrUp.height) {
			ScrollUp(); return true;
		}
		if(v.y >= m_rcScrDown.y && v.y <= m_rcScrDown.y + m_rcScrDown.height) {
			ScrollDown(); return true;
		}
		if(v.y > m_rcScrUp.y + m_rcScrUp.height && v.y < l) {
			ScrollPageUp(); return true;
		}
		if(v.y > m && v.y < m_rcScrDown.y) {
			ScrollPageDown(); return true;
		}
		return false;
	}
	
	// スクロールバー用サブ
	private void ScrollUp() {
		// m_nNow grows by one row so the same item stays selected, and is pulled back a row if
		// that leaves the grid: with cx 2 and cy 3, m_nNow 5 becomes 7, then 5.
		if(m_nTop >= m_sizeMenu.cx) {
			m_nTop -= m_sizeMenu.cx; m_nNow += m_sizeMenu.cx;
			if(m_nNow > (m_sizeMenu.cx * m_sizeMenu.cy) - 1) m_nNow -= m_sizeMenu.cx;
			DrawMenu(); ChangeBar();
		}
	}
	// スクロールバー用サブ
	private void ScrollDown() {
		// Mirrors ScrollUp: the window moves down one row and the cursor up one row, kept at 0 or
		// more.
		if((m_nNum > m_nTop + m_sizeMenu.cy * m_sizeMenu.cx)) {
			m_nTop += m_sizeMenu.cx; m_nNow -= m_sizeMenu.cx;
			if(m_nNow < 0) m_nNow += m_sizeMenu.cx;
			DrawMenu(); ChangeBar();
		}
	}
	// スクロールバー用サブ
	private void ScrollPageUp() {
		if(m_nTop >= m_sizeMenu.cx) {
			// Moves up a whole page, clamped at 0.
			m_nTop -= m_sizeMenu.cx * m_sizeMenu.cy;
			if(m_nTop < 0) m_nTop=0;
			DrawMenu(); ChangeBar();
		}
	}
	// スクロールバー用サブ
	private void ScrollPageDown() {
		if((m_nNum > m_nTop + m_sizeMenu.cy * m_sizeMenu.cx)) {
			// Moves down a page, then clamps so the last page is full: with 20 items and 6 per
			// page, top 12 goes to 18, then back to 14.
			m_nTop += m_sizeMenu.cx * m_sizeMenu.cy;
			if(m_nTop + m_sizeMenu.cx * m_sizeMenu.cy > m_nNum)
				m_nTop = m_nNum - m_sizeMenu.cx * m_sizeMenu.cy;
			DrawMenu(); ChangeBar();
		}
	}
	
	// 多項目メニュー矩形取得
	private RECT GetMultiRect(int nPos) {
		// Cell rect relative to the item area's origin; DrawRect offsets it by m_rc.
		int x = nPos % m_sizeMenu.cx;
		int y = nPos / m_sizeMenu.cx;
		RECT rc = new RECT();
		rc.left = m_nWidth * x + m_sizeGap.cx * x + 1;
		rc.top = y * m_nHeight + m_sizeGap.cy * y;
		rc.right = rc.left + m_nWidth;
		rc.bottom = rc.top + m_nHeight;
		return rc;
	}
	
	// スクロールバーの位置変更
	private void ChangeBar() {
		// Thumb top follows m_nTop proportionally: track top 100, height 400 and m_nTop 10 of 40
		// items put it at 200. Only its y changes.
		float f = m_nScrollTop + (int)((float)(m_nScrollH*m_nTop) / (float)m_nNum);

		Vector2 v = m_Scroll[2].transform.position;
		v.y = C.ConvertWorldPos(0, (int)f).y;
		m_Scroll[2].transform.position = v;
	}
	#endregion
}
