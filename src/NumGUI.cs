/*
 * Draws a number of up to five digits with GUITexture objects under a child named Num of the given
 * parent. Ready loads ten digit textures. SetNum lays out one rectangle per digit, left, right or
 * centre aligned, and shows the matching texture. SetMove then starts a vertical slide that Update
 * advances and that ends with EraseNum hiding the digits. In virtual mode, integer RECT copies of
 * the rectangles go to C.SetGUITexture; otherwise the float Rect values are passed.
 */
using UnityEngine;

public class NumGUI {
	/// <summary>
	/// Field initialisers can use MAX_DIGIT before its declaration because it is a constant.
	/// </summary>
	GameObject[] m_GameObject = new GameObject[MAX_DIGIT];
	const int MAX_DIGIT = 5;
	Texture2D[] m_Texture = new Texture2D[10];
	RECT[] m_rcAREA = new RECT[MAX_DIGIT];
	Rect[] m_rcArea = new Rect[MAX_DIGIT];
	bool m_bVirtual = true;
	int m_nPos;
	Size2 m_sizeNum = default(Size2);
	int m_nDigit = 0;
	bool m_bMove;			// 移動
	float m_fMove;			// 移動範囲
	float m_fTime;			// 移動時間
	float m_fStart;			// 開始時間
	float m_fPre;			// 経過時間
	RECT m_rcTemp;			// Ａ座標テンポラリ
	Rect m_rcTemp2;			// Ｕ座標テンポラリ

	// コンストラクタ
	public NumGUI( GameObject parent ) {
		m_bVirtual = true;

		// 生成
		GameObject num;
		// An existing Num child is reused, so several instances on one parent share that
		// container, each adding its own five digit objects.
		Transform transformNum = parent.transform.FindChild("Num");
		if( transformNum == null ) {
			num = new GameObject( "Num" );
			num.transform.parent = parent.transform;
		} else {
			num = transformNum.gameObject;
		}

		// 数値
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			string name = "Num" + i;
			m_GameObject[i] = new GameObject( name );
			m_GameObject[i].transform.parent = num.transform;
			m_GameObject[i].AddComponent<GUITexture>().texture = null;
			m_GameObject[i].GetComponent<GUITexture>().enabled = false;
			m_rcAREA[i] = new RECT();
			m_rcArea[i] = new Rect();
		}

		m_bMove = false;
		m_fMove = 0;
		m_fTime = 0;
		m_fStart = 0;
		m_rcTemp = new RECT();
		m_rcTemp2 = new Rect();
	}

	//----------------------------------------
	// プロパティ関数
	//----------------------------------------
	public bool Virtual {
		get { return m_bVirtual; }
	}
	public int Pos {
		get { return m_nPos; }
		set { m_nPos = value; }
	}

	// Ｚ設定
	public void SetZ( float z ) {
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			C.SetZ( m_GameObject[i], z );
		}
	}

	// アルファ値設定
	public void SetAlpha( float a ) {
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			C.SetGUIAlpha( m_GameObject[i], a );
		}
	}

	// ロード
	public void Ready( string str ) {
		for( int i = 0 ; i < 10 ; i++ ) {
			// Expects textures named 0 to 9 under Num/<str>; Resources.Load gives null for a
			// missing one.
			string filename = "Num/"+str+"/"+i;
			m_Texture[i] = Resources.Load<Texture2D>( filename );
		}
		// Passing m_Texture copies the array onto itself; callers with their own textures call the
		// overload directly with at least ten entries.
		Ready( m_Texture );
	}

	// ロード（リソースファイル）
	public void Ready( Texture2D[] texture ) {
		for( int i = 0 ; i < 10 ; i++ ) {
			m_Texture[i] = texture[i];
		}
	}

	// 更新
	public void Update() {
		if( !m_bMove ) { return; }

		// 経過時間
		if( Time.time-m_fPre < 0.02f ) { return; }

		// 移動量率
		float rate = (Time.time-m_fStart)/m_fTime;
		if( rate > 1.0f ) { rate = 1.0f; }

		// 移動量
		float move = m_fMove*rate;

		// 経過時間更新
		m_fPre = Time.time;

		// 位置移動
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			if( m_bVirtual ) {
				// Each step offsets the stored base rectangles, so the slide is measured from the
				// SetNum position and does not accumulate.
				m_rcTemp.left = m_rcAREA[i].left;
				m_rcTemp.top = (int)(m_rcAREA[i].top + move);
				m_rcTemp.right = m_rcAREA[i].right;
				m_rcTemp.bottom = (int)(m_rcAREA[i].bottom + move);
				C.SetGUITexture( m_GameObject[i], m_rcTemp );
			} else {
				m_rcTemp2.x = m_rcArea[i].x;
				m_rcTemp2.y = m_rcArea[i].y + move;
				m_rcTemp2.width = m_rcArea[i].width;
				m_rcTemp2.height = m_rcArea[i].height;
				C.SetGUITexture( m_GameObject[i], m_rcTemp2 );
			}
		}

		// 移動完了
		if( rate >= 1.0f ) {
			m_bMove = false;
			EraseNum();
		}
	}

	// 移動設定
	public void SetMove( float move, float time ) {
		// Must follow SetNum, since SetNum clears m_bMove and would cancel the slide.
		m_bMove = true;
		m_fMove = move;
		m_fTime = time;
		m_fStart = Time.time;
		m_fPre = Time.time;
	}

	// 数値設定（バーチャル）
	public void SetNum( int num, Point2 point, Size2 size, int nPos, bool bVirtual ) {
		// セット解除
		m_bVirtual = bVirtual;
		m_bMove = false;

		// 文字列化
		string strNum = num.ToString();

		// The digit count is the length of num's text and must not exceed MAX_DIGIT.
		m_nDigit = strNum.Length;
		C.ASSERT( m_nDigit <= MAX_DIGIT );
		C.ASSERT( m_GameObject != null );

		// 配置
		float width = size.cx * m_nDigit;
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			// Example with num 123, point.x 100, size.cx 10: nPos 0 gives x 100, 110, 120; nPos 1
			// fills from the last digit leftward so the number ends at point.x: 70, 80, 90; nPos 2
			// centres on point.x: 85, 95, 105.
			if( nPos == 0 ) {
				m_rcArea[i].x = point.x + size.cx*i;
				m_rcArea[i].y = point.y;
			}
			if( nPos == 1 ) {
				m_rcArea[m_nDigit-1 - i].x = point.x - size.cx*(i+1);
				m_rcArea[m_nDigit-1 - i].y = point.y;
			}
			if( nPos == 2 ) {
				m_rcArea[i].x = point.x + size.cx*i - width/2.0f;
				m_rcArea[i].y = point.y;
			}
			m_rcArea[i].width = size.cx;
			m_rcArea[i].height = size.cy;
		}

		// 描画停止
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			m_GameObject[i].GetComponent<GUITexture>().enabled = false;
		}

		// 描画開始
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			// Each character is parsed back to its digit to pick the texture.
			int n = int.Parse( string.Empty + strNum[i] );
			C.ASSERT(n >= 0 && n < 10 );
			C.ReadyGUITexture( m_GameObject[i], m_Texture[n] );
			if( m_bVirtual ) {
				// Virtual coordinates are truncated to integers.
				m_rcAREA[i].left = (int)m_rcArea[i].x;
				m_rcAREA[i].top = (int)m_rcArea[i].y;
				m_rcAREA[i].right = (int)(m_rcArea[i].x + m_rcArea[i].width);
				m_rcAREA[i].bottom = (int)(m_rcArea[i].y + m_rcArea[i].height);
				C.SetGUITexture( m_GameObject[i], m_rcAREA[i] );
			} else {
				C.SetGUITexture( m_GameObject[i], m_rcArea[i] );
			}
			m_GameObject[i].GetComponent<GUITexture>().enabled = true;
		}
	}

	// 数値設定（左詰）
	public void SetNum( int num, Point2 point, Size2 size, int nPos ) {
		SetNum( num, point, size, nPos, true );
	}
	public void SetNum( int num, Point2 point, Size2 size ) {
		SetNum( num, point, size, 0, true );
	}
	public void SetNum( int num, Point point, Size size, int nPos ) {
		SetNum( num, new Point2(point.x,point.y), new Size2(size.cx,size.cy), nPos, true );
	}
	public void SetNum( int num, Point point, Size size ) {
		SetNum( num, new Point2(point.x,point.y), new Size2(size.cx,size.cy), 0, true );
	}

	// 数値設定（右詰）
	public void SetNumRight( int num, Point2 point, Size2 size, bool bVirtual ) {
		SetNum( num, point, size, 1, bVirtual );
	}
	public void SetNumRight( int num, Point2 point, Size2 size ) {
		SetNum( num, point, size, 1, true );
	}
	public void SetNumRight( int num, Point point, Size size ) {
		SetNum( num, new Point2(point.x,point.y), new Size2(size.cx,size.cy), 1, true );
	}

	// 数値設定（センタリング）
	public void SetNumCenter( int num, Point2 point, Size2 size, bool bVirtual ) {
		SetNum( num, point, size, 2, bVirtual );
	}
	public void SetNumCenter( int num, Point2 point, Size2 size ) {
		SetNum( num, point, size, 2, true );
	}
	public void SetNumCenter( int num, Point point, Size size ) {
		SetNum( num, new Point2(point.x,point.y), new Size2(size.cx,size.cy), 2, true );
	}

	// 数値削除
	public void EraseNum() {
		// 描画停止
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			m_GameObject[i].GetComponent<GUITexture>().enabled = false;
		}
	}
}
