/*
 * Runs a four-slot kana name entry pad. The constructor builds the pad and cursor sprites and
 * precomputes three grid sheets. Update turns a left click into a world point for Push, and Push
 * uses GetID to map that point to a character cell or a command button. Typed characters go into
 * m_strInput at m_nInputPos; the voicing keys rewrite a slot through GetDaku, and MoveCursor keeps
 * the cursor sprite on the current slot. InputGUI draws the slots, the finish button sets Finish
 * and builds m_strName, and Close destroys the two scene objects.
 */
using UnityEngine;

//--------------------------------
// 名前入力
//--------------------------------
public class NamePad
{
	GameObject	m_GameObject;			// パッド
	GameObject	m_Cursor;				// カーソル
	Sprite		m_Sprite;
	Sprite		m_Sprite2;
	public Point2 m_ptPad = new Point2();// パッド位置
	/// <summary>
	/// Character sheet in reading order, five cells per row, indexed directly by the n that GetID
	/// returns, so its order must match the pad image; blank entries mark empty cells that Push
	/// ignores.
	/// </summary>
	string		m_strKana = "アイウエオカキクケコサシスセソタチツテトナニヌネノハヒフヘホマミムメモヤ ユ ヨラリルレロワ ヲ ンャュョッー゛゜";
	/// <summary>
	/// Hiragana counterpart of m_strKana; every index must hold the same cell, so switching m_nType
	/// keeps GetID indices valid.
	/// </summary>
	string		m_strHira = "あいうえおかきくけこさしすせそたちつてとなにぬねのはひふへほまみむめもや ゆ よらりるれろわ を んゃゅょっー゛゜";
	/// <summary>
	/// Aligned index for index with m_strKana (and m_strDaku2 with m_strHira): a non-blank entry is
	/// the voiced form of the character at the same index, and GetDaku scans only as far as this
	/// string's length.
	/// </summary>
	string		m_strDaku = "     ガギグゲゴザジズゼゾダヂヅデド     バビブベボ";
	string		m_strDaku2 = "     がぎぐげござじずぜぞだぢづでど     ばびぶべぼ";
	/// <summary>
	/// Semi-voiced forms, matched by position to the five-character row held inside GetDaku, not to
	/// m_strKana indices.
	/// </summary>
	string		m_strHan = "パピプペポ";
	string		m_strHan2 = "ぱぴぷぺぽ";
	public string m_strInitName = "ロビン";		// 初期名前
	public string m_strName;			// 名前
	string[] m_strInput = new string[4];// 入力文字
	TextGUI[] m_InputGUI = new TextGUI[4];// 入力文字GUI
	GUIStyle m_InputStyle = new GUIStyle();// 入力文字スタイル
	/// <summary>
	/// Three sheets share these arrays: 0 is the character grid, 1 the column of six command
	/// buttons, 2 the row of four input slots.
	/// </summary>
	Point2[] m_ptLeftup = new Point2[3];	// シート開始位置
	Size2[] m_sizeUnit = new Size2[3];	// シート単位
	Size[] m_sizeNum = new Size[3];		// シート文字数
	Point2[] m_ptInput = new Point2[4];	// 入力連続位置
	int m_nType;				// カタカナ：０　ひらがな：１
	/// <summary>
	/// Kept within 0 to 3; every increment is clamped back, so typing at the last slot overwrites
	/// it.
	/// </summary>
	int m_nInputPos;			// 入力位置
	bool m_bFinish;			// 完了

	// 初期化
	public NamePad() {
		// パッド位置
		m_ptPad.x = 0.4f;
		m_ptPad.y = 8f;

		// パッド
		m_GameObject = new GameObject( "NamePad" );
		m_Sprite = Resources.Load<Sprite>( "System/name" );
		m_Sprite2 = Resources.Load<Sprite>( "System/name2" );
		m_GameObject.AddComponent<SpriteRenderer>().sprite = m_Sprite;
		m_GameObject.GetComponent<SpriteRenderer>().sortingOrder = 25;
		Color color = m_GameObject.GetComponent<SpriteRenderer>().color;
		color.a = 0.8f;
		m_GameObject.GetComponent<SpriteRenderer>().color = color;
		Vector2 pos = m_GameObject.transform.position;
		pos.x = m_ptPad.x;
		pos.y = m_ptPad.y;
		m_GameObject.transform.position = pos;

		// カーソル
		m_Cursor = new GameObject( "Cursor" );
		Sprite sprite = Resources.Load<Sprite>( "System/name_cursor" );
		m_Cursor.AddComponent<SpriteRenderer>().sprite = sprite;
		m_Cursor.GetComponent<SpriteRenderer>().sortingOrder = 26;
		color = m_Cursor.GetComponent<SpriteRenderer>().color;
		color.a = 0.4f;
		m_Cursor.GetComponent<SpriteRenderer>().color = color;

		// シート位置、文字数
		Point2[] point = new Point2[3] {
			new Point2( 0.7f, 6.32f ),
			new Point2( 4.5f, 3.40f ),
			new Point2( 0.75f, 7.7f )			
		};
		// Each sheet is given by its top-left corner in point and its bottom-right corner in
		// right, in world units with y upward; size holds columns and rows.
		Point2[] right = new Point2[3] {
			new Point2( 3.6f,  -0.25f ),
			new Point2( 6.2f,  -0.2f ),
			new Point2( 3.4f,  7f )			
		};
		Size[] size = new Size[3] {
			new Size( 5, 12 ),
			new Size( 1,  6 ),
			new Size( 4,  1 )
		};

		// シート単位の計算
		for( int i = 0 ; i < 3 ; i++ ) {
			m_ptLeftup[i] = new Point2();
			m_sizeUnit[i] = new Size2();
			m_sizeNum[i] = size[i].Clone();

			// Cell size is the span divided by the count; for sheet 0 that is (3.6-0.7)/5 = 0.58
			// wide and (6.32+0.25)/12 = 0.5475 tall.
			m_sizeUnit[i].cx = (right[i].x - point[i].x)/size[i].cx;
			m_sizeUnit[i].cy = (point[i].y - right[i].y)/size[i].cy;

			m_ptLeftup[i].x = point[i].x;
			// m_ptLeftup holds the bottom edge of the first row (6.32-0.5475 = 5.7725 for sheet
			// 0); GetID adds one cell height back to get the top edge.
			m_ptLeftup[i].y = point[i].y - m_sizeUnit[i].cy;
		}

		// 入力連続位置
		int nFontSize = 42;			// 幅
		int nStartX = 66;			// 開始Ｘ
		int nY = 116;		// Ｙ
		int nGap = 51;			// 間隔

		for( int i = 0 ; i < 4 ; i++ ) {
			m_strInput[i] = string.Empty;
			// Slot positions come from sheet 2: x steps by its cell width (0.75, 1.4125, 2.075,
			// 2.7375) at y 7.0, the same points MoveCursor uses.
			m_ptInput[i] = new Point2( m_ptLeftup[2].x + m_sizeUnit[2].cx*i, m_ptLeftup[2].y );
			m_InputGUI[i] = new TextGUI();
			m_InputGUI[i].Text = string.Empty;
			// Screen-space label rectangles for the slots, 51 pixels apart starting at x 66,
			// separate from the world-space sheet 2.
			m_InputGUI[i].SetArea( nStartX+nGap*i, nY, nFontSize, m_InputStyle );
		}
		pos = m_Cursor.transform.position;
		pos.x = m_ptInput[0].x;
		pos.y = m_ptInput[0].y;
		m_Cursor.transform.position = pos;

		// 入力文字スタイル
		m_InputStyle.normal.textColor = Color.white;
	}

	// 完了
	public bool Finish {
		get { return m_bFinish; }
	}

	// 開始
	void Start() {
	}

	// 閉じる
	public void Close() {
		// Removes the two scene objects made by the constructor; MoveCursor and the type toggle
		// use them, so Push must not run after this.
		Object.Destroy( m_GameObject );
		Object.Destroy( m_Cursor );
	}

	// 入力文字描画処理
	public void InputGUI() {
		for( int i = 0 ; i < 4 ; i++ ) {
			// GUI.Label only draws during an OnGUI pass, so the owner must call this from its
			// OnGUI; empty slots draw nothing.
			GUI.Label( m_InputGUI[i].Area, m_strInput[i], m_InputStyle );
		}
	}

	// 更新
	public void Update() {
		// Once finished, clicks are ignored so m_strName stays as built.
		if( m_bFinish ) { return; }

		// クリック
		if( Input.GetMouseButtonDown(0) ) {
			// The main camera converts the mouse position to the world point that GetID compares
			// against the sheet rectangles; z plays no part there.
			Vector3 pos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			Push( pos );
		}
	}

	// 押す
	void Push(Vector3 pos) {
		// 入力部
		int n = GetID( pos, 0 );
		if( n >= 0 && n < m_strKana.Length ) {
			string strWork = string.Empty;
			if( m_nType == 0 ) {
				strWork += m_strKana[n];
			} else {
				strWork += m_strHira[n];
			}
			// Blank cells give neither sound nor input.
			if( strWork == " " ) { return; }

			Singleton<SoundPlayer>.instance.PlaySE( "se015" );

			// Voicing mark: with an empty current slot it rewrites the previous slot in place
			// without moving; with a filled current slot it rewrites that slot and advances. A
			// character with no voiced form is left unchanged.
			if( strWork == "゛" ) {
				if( m_strInput[m_nInputPos].Length == 0 ) {
					if( m_nInputPos-1 >= 0 && m_strInput[m_nInputPos-1].Length != 0 ) {
						char daku = GetDaku(m_nInputPos-1, true );
						if( daku != '0' ) {
							m_strInput[m_nInputPos-1] = string.Empty + daku;
						}
					}
				} else if( m_strInput[m_nInputPos].Length != 0 ) {
					char daku = GetDaku(m_nInputPos, true );
					if( daku != '0' ) {
						m_strInput[m_nInputPos] = string.Empty + daku;
						m_nInputPos++;
						if( m_nInputPos >= 4 ) { m_nInputPos--; }
					}
				}
			} else if( strWork == "゜" ) {
				// Same rules as the voicing mark, using the semi-voiced table.
				if( m_strInput[m_nInputPos].Length == 0 ) {
					if( m_nInputPos-1 >= 0 && m_strInput[m_nInputPos-1].Length != 0 ) {
						char han = GetDaku(m_nInputPos-1, false );
						if( han != '0' ) {
							m_strInput[m_nInputPos-1] = string.Empty + han;
						}
					}
				} else if( m_strInput[m_nInputPos].Length != 0 ) {
					char han = GetDaku(m_nInputPos, false );
					if( han != '0' ) {
						m_strInput[m_nInputPos] = string.Empty + han;
						m_nInputPos++;
						if( m_nInputPos >= 4 ) { m_nInputPos--; }
					}
				}
			} else {
				// Ordinary characters overwrite the slot and advance; at slot 3 the clamp holds
				// the cursor, so a fifth character replaces the fourth.
				m_strInput[m_nInputPos] = strWork;
				m_nInputPos++;
				if( m_nInputPos >= 4 ) { m_nInputPos--; }
			}
			MoveCursor();
		}

		// The button check runs even after a character hit; sheet 0 spans x 0.7 to 3.6 and sheet 1
		// x 4.5 to 6.2, so a click matches at most one of them.
		int nArea = 1;

		// ボタン部
		n = GetID( pos, nArea );
		if( n >= 0 ) {
			Singleton<SoundPlayer>.instance.PlaySE( "se015" );

			// Button 0 toggles between kana and hiragana and swaps the pad sprite; characters
			// already in the slots stay as typed.
			if( n == 0 ) {
				if( m_nType == 0 ) {
					m_nType = 1;
					m_GameObject.GetComponent<SpriteRenderer>().sprite = m_Sprite2;
				} else {
					m_nType = 0;
					m_GameObject.GetComponent<SpriteRenderer>().sprite = m_Sprite;
				}
			}
			if( n == 1 ) {
				m_nInputPos--;
				if( m_nInputPos < 0 ) { m_nInputPos = 0; }
				MoveCursor();
			}
			if( n == 2 ) {
				m_nInputPos++;
				if( m_nInputPos >= 4 ) { m_nInputPos--; }
				MoveCursor();
			}
			// Button 3 clears only the current slot and leaves the cursor where it is.
			if( n == 3 ) {
				m_strInput[m_nInputPos] = string.Empty;
			}
			// Button 4 writes m_strInitName one character per slot and returns to slot 0, so the
			// initial name must be at most four characters.
			if( n == 4 ) {
				for( int i = 0 ; i < 4 ; i++ ) {
					m_strInput[i] = string.Empty;
				}
				for( int i = 0 ; i < m_strInitName.Length ; i++ ) {
					m_strInput[i] += m_strInitName[i];
				}
				m_nInputPos = 0;
				MoveCursor();
			}
			// Button 5 finishes only when CheckInput passes; the name joins filled slots up to the
			// first empty one, so ア, イ, empty, empty gives アイ.
			if( n == 5 ) {
				if( !CheckInput() ) { return; }
				m_bFinish = true;
				m_strName = string.Empty;
				for( int i = 0 ; i < 4 ; i++ ) {
					if( m_strInput[i].Length == 0 ) { break; }

					m_strName += m_strInput[i];
				}
			}
			return;
		}
	}

	// クリック場所特定
	int GetID( Vector3 pos, int nArea ) {
		// Rebuilds the sheet rectangle: y1 is the top edge and y2 the bottom edge; for sheet 0
		// that is x 0.7 to 3.6 and y -0.25 to 6.32.
		float x1 = m_ptLeftup[nArea].x;
		float y1 = m_ptLeftup[nArea].y + m_sizeUnit[nArea].cy;
		float x2 = m_ptLeftup[nArea].x + m_sizeNum[nArea].cx*m_sizeUnit[nArea].cx;
		float y2 = m_ptLeftup[nArea].y - (m_sizeNum[nArea].cy-1)*m_sizeUnit[nArea].cy;
	
		// 範囲外チェック
		if( pos.x < x1 || pos.x >= x2 ) { return -1; }
		if( pos.y < y2 || pos.y >= y1 ) { return -1; }
	
		// X軸ローカライズ
		x2 -= x1; 
		float x = pos.x - x1;
		x1 = 0;
	
		// Y軸ローカライズ
		y1 -= y2;
		float y = pos.y - y2;
		y2 = 0;
	
		// 行列取得
		int cx = (int)(x/m_sizeUnit[nArea].cx);
		// Rows count from the top, so y measured from the bottom edge is flipped. On sheet 0, a
		// click at (1.57, 6.05) gives x 0.87 → column 1, y 6.30/0.5475 = 11 → row 12-11-1 = 0, so
		// n = 1, the second cell.
		int cy = m_sizeNum[nArea].cy-(int)(y/m_sizeUnit[nArea].cy)-1;
	
		// ID取得
		int n = cx + cy*m_sizeNum[nArea].cx;
	
		return n;
	}

	// 濁点・半濁点取得
	char GetDaku(int nPos, bool bDaku ) {
		// Returns the voiced (bDaku) or semi-voiced form of the first character in slot nPos, or
		// '0' when there is none, which both callers test for. The table used follows the current
		// m_nType, not the script the slot was typed in.
		C.ASSERT( nPos >= 0 && nPos < 4 );

		if( bDaku ) {
			if( m_nType == 0 ) {
				for( int i = 0 ; i < m_strDaku.Length ; i++ ) {
					// Tables align by index; a blank in the voiced table means that cell has no
					// voiced form.
					if( m_strKana[i] == m_strInput[nPos][0] && m_strDaku[i] != ' ' ) {
						return m_strDaku[i];
					}
				}
			} else {
				for( int i = 0 ; i < m_strDaku2.Length ; i++ ) {
					if( m_strHira[i] == m_strInput[nPos][0] && m_strDaku2[i] != ' ' ) {
						return m_strDaku2[i];
					}
				}
			}
		} else {
			if( m_nType == 0 ) {
				string strHan = "ハヒフヘホ";
				for( int i = 0 ; i < strHan.Length ; i++ ) {
					if( strHan[i] == m_strInput[nPos][0] ) {
						return m_strHan[i];
					}
				}
			} else {
				string strHan2 = "はひふへほ";
				for( int i = 0 ; i < strHan2.Length ; i++ ) {
					if( strHan2[i] == m_strInput[nPos][0] ) {
						return m_strHan2[i];
					}
				}
			}
		}
		return '0';
	}

	// カーソル移動
	void MoveCursor() {
		// Follows m_nInputPos, which every caller has already clamped to 0 to 3.
		Vector2 pos = m_Cursor.transform.position;
		pos.x = m_ptInput[m_nInputPos].x;
		pos.y = m_ptInput[m_nInputPos].y;
		m_Cursor.transform.position = pos;
	}

	// 入力判定
	bool CheckInput() {
		// A name must start in slot 0 and have no gaps: ア, empty, イ fails because a filled slot
		// follows an empty one.
		if( m_strInput[0].Length == 0 ) {
			return false;
		}

		bool bEmpty = false;
		for( int i = 0 ; i < 4 ; i++ ) {
			if( m_strInput[i].Length == 0 ) {
				bEmpty = true;
			} else if( bEmpty ) {
				return false;
			}
		}
		return true;
	}
}
