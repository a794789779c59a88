/*
 * Shows a number of up to five digits as sprites under a child named Num of the parent, in world
 * units. Ready picks ten digit sprites. SetNum takes either Point and Size converted by C or world
 * vectors directly; it positions, scales and enables one sprite per digit with the current sort
 * order. SetMove starts a vertical slide that Update advances. Update returns true while a slide
 * runs and false once it has ended and the digits are hidden.
 */
using UnityEngine;

public class NumSPT {
	GameObject[] m_GameObject = new GameObject[MAX_DIGIT];
	const int MAX_DIGIT = 5;
	Sprite[] m_Sprite = new Sprite[10];
	Vector2[] m_vtPos = new Vector2[MAX_DIGIT];
	Vector2 m_vtScale;
	int m_nPos;
	int m_nDigit;
	int m_nOrder;
	bool m_bMove;			// 移動
	float m_fMove;			// 移動範囲
	float m_fTime;			// 移動時間
	float m_fStart;			// 開始時間
	float m_fPre;			// 経過時間
	Vector2 m_vtTemp;		// 座標テンポラリ

	// コンストラクタ
	public NumSPT( GameObject parent ) {
		// 生成
		GameObject num;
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
			m_GameObject[i].AddComponent<SpriteRenderer>().sprite = null;
			m_GameObject[i].GetComponent<SpriteRenderer>().enabled = false;
			m_vtPos[i] = new Vector2();
		}

		m_nOrder = 0;
		m_bMove = false;
		m_fMove = 0;
		m_fTime = 0;
		m_fStart = 0;
		m_vtTemp = new Vector2();
	}

	// ソーティング設定
	public void SetOrder( int order ) {
		m_nOrder = order;
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			m_GameObject[i].GetComponent<SpriteRenderer>().sortingOrder = order;
		}
	}

	// アルファ値設定
	public void SetAlpha( float a ) {
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			C.SetAlpha( m_GameObject[i], a );
		}
	}

	// ロード
	public void Ready( string str ) {
		// LoadAll replaces m_Sprite with every sprite in that folder, and the first ten, in the
		// order returned, serve as digits 0 to 9.
		m_Sprite = Resources.LoadAll<Sprite>( "Num/"+str );
		Ready( m_Sprite );
	}

	// ロード（リソース）
	public void Ready( Sprite[] sprite ) {
		// The source needs at least ten entries, indexed by digit.
		for( int i = 0 ; i < 10 ; i++ ) {
			m_Sprite[i] = sprite[i];
		}
	}

	// 更新
	public bool Update() {
		if( !m_bMove ) { return false; }

		// 経過時間
		if( Time.time-m_fPre < 0.02f ) { return true; }

		// 移動量率
		float rate = (Time.time-m_fStart)/m_fTime;
		if( rate > 1.0f ) { rate = 1.0f; }

		// 移動量
		float move = m_fMove*rate;

		// 経過時間更新
		m_fPre = Time.time;

		// 位置移動
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			m_vtTemp.x = m_vtPos[i].x;
			// Each step offsets the base positions from SetNum by m_fMove times the elapsed
			// fraction, so movement does not accumulate.
			m_vtTemp.y = m_vtPos[i].y + move;
			C.SetPosition( m_GameObject[i], m_vtTemp.x, m_vtTemp.y );
		}

		// 移動完了
		if( rate >= 1.0f ) {
			m_bMove = false;
			EraseNum();
			return false;
		}
		return true;
	}

	// 移動設定
	public void SetMove( float move, float time ) {
		m_bMove = true;
		m_fMove = move;
		m_fTime = time;
		m_fStart = Time.time;
		m_fPre = Time.time;
	}

	// 数値設定（左詰）
	public void SetNum( int num, Point point, Size size, int nPos ) {
		Vector2 pos = C.ConvertWorldPos( point.x, point.y );
		Vector2 scl = C.ConvertWorldSize( size );
		SetNum( num, pos, scl, nPos );
	}
	public void SetNum( int num, Point point, Size size ) {
		SetNum( num, point, size, 0 );
	}
	public void SetNum( int num, Vector2 point, Vector2 size, int nPos ) {
		// セット解除
		m_bMove = false;

		// 文字列化
		string strNum = num.ToString();

		m_nDigit = strNum.Length;
		C.ASSERT( m_nDigit <= MAX_DIGIT );

		// 縮尺設定
		Bounds bounds = m_Sprite[0].bounds;
		// Scale makes each digit size world units across: digit 0's bounds set the ratio for every
		// digit, so a sprite 0.5 wide shown at size.x 1 gets x scale 2.
		m_vtScale = new Vector2( size.x/bounds.size.x, size.y/bounds.size.y );

		// 配置
		float width = size.x * m_nDigit;
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			if( nPos == 0 ) {
				m_vtPos[i].x = point.x + size.x*i;
				m_vtPos[i].y = point.y;
			}
			if( nPos == 1 ) {
				// Right alignment fills from the last digit so the number ends at point.x;
				// centring subtracts half of size.x times the digit count.
				m_vtPos[m_nDigit-1 - i].x = point.x - size.x*(i+1);
				m_vtPos[m_nDigit-1 - i].y = point.y;
			}
			if( nPos == 2 ) {
				m_vtPos[i].x = point.x + size.x*i - width/2.0f;
				m_vtPos[i].y = point.y;
			}
		}

		// 描画停止
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			m_GameObject[i].GetComponent<SpriteRenderer>().enabled = false;
		}

		// 描画開始
		for( int i = 0 ; i < m_nDigit ; i++ ) {
			int n = int.Parse( string.Empty + strNum[i] );
			C.ASSERT(n >= 0 && n < 10 );
			// Digits get m_nOrder, so an order set through SetOrder carries over to later SetNum
			// calls.
			C.SetObject( m_GameObject[i], m_Sprite[n], m_vtPos[i].x, m_vtPos[i].y, m_nOrder, true );
			m_GameObject[i].transform.localScale = m_vtScale;
		}
	}

	// 数値設定（左詰）
	public void SetNum( int num, Vector2 point, Vector2 size ) {
		SetNum( num, point, size, 0 );
	}
	public void SetNumRight( int num, Point point, Size size ) {
		SetNum( num, point, size, 1 );
	}
	public void SetNumRight( int num, Vector2 point, Vector2 size ) {
		SetNum( num, point, size, 1 );
	}
	public void SetNumCenter( int num, Point point, Size size ) {
		SetNum( num, point, size, 2 );
	}
	public void SetNumCenter( int num, Vector2 point, Vector2 size ) {
		SetNum( num, point, size, 2 );
	}

	// 数値削除
	public void EraseNum() {
		// Also stops any slide, so Update returns false afterward.
		m_bMove = false;
		for( int i = 0 ; i < MAX_DIGIT ; i++ ) {
			m_GameObject[i].GetComponent<SpriteRenderer>().enabled = false;
		}
	}
}
