/*
 * Shows upper-layer cells as sprites cut from a chip sheet, keeping a unit list and a GameObject
 * pool in parallel so slot i of each belongs together. Initialize loads the sheet the map names,
 * destroys old objects and builds LIST_NUM hidden ones. The Check flag supports mark and sweep:
 * ResetUpperCheck clears it, AddUpper sets it, and RemoveNonCheckUpper frees slots still unset.
 * Update repositions every unit through the map.
 */
using	System;
using	System.Collections.Generic;
using	UnityEngine;

public class UpperManager
{
	GameObject					m_Parent;

	Map							m_Map;						// 親マップ

	List<Unit>					m_UpperList;
	List<GameObject>			m_ObjectList;
	/// <summary>
	/// Static, so growth persists across instances, and Initialize rebuilds the pool at the grown
	/// size.
	/// </summary>
	private	static	int LIST_NUM	= 20;					// 要素数

	Sprite[]					m_Cell;
	string						m_strUpperChip;				// 壁紙
	private	int					m_nPartsSize;				// パーツの大きさ

	Color						m_Color = Color.white;		// 色

	public UpperManager( GameObject parent, Map map )
	{
		m_Parent = parent;

		m_Map = map;

		m_UpperList  = new List<Unit>();
		m_ObjectList = new List<GameObject>();
	}

	public Sprite[] Cell
	{
		get{
			return m_Cell;
		}
	}

	public Sprite GetCell( int nID )
	{
		return m_Cell[nID];
	}

	public void Initialize()
	{
		m_nPartsSize   = m_Map.PartsSize;
		m_strUpperChip = "Chip/" + m_Map.MapChip2;
		// Resources paths take no extension, so both are stripped. LoadAll returns the sheet's
		// sub-sprites, which are indexed by cell ID.
		m_strUpperChip = m_strUpperChip.Replace( ".bmp", string.Empty );
        m_strUpperChip = m_strUpperChip.Replace( ".png", string.Empty );
        m_Cell = Resources.LoadAll <Sprite>(m_strUpperChip);

        m_UpperList.Clear();

		for( int i = 0; i < m_ObjectList.Count; i++ ){
			m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
			UnityEngine.Object.Destroy( m_ObjectList[i] );
		}
		// Object.Destroy takes effect later in the frame, so the list is cleared right away to
		// drop the references.
		m_ObjectList.Clear();

		SetList( LIST_NUM );
	}

	public void Enabled( bool flag )
	{
		for( int i = 0; i < m_ObjectList.Count; i++ ){
			// Only slots holding a unit are toggled, so free pooled objects stay hidden.
			if( m_UpperList[i] != null ){
				m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = flag;
			}
		}
	}

	public void SetColor( Color color )
	{
		m_Color = color;

		for( int i = 0; i < m_ObjectList.Count; i++ ){
			C.SetColor( m_ObjectList[i], color );
		}
	}

	public void SetList( int num )
	{
		GameObject obj;
		string str;
		// Naming continues from the current count. Example: with 20 slots, new objects are Upper20
		// to Upper29 under one shared Upper root.
		int     pos= m_UpperList.Count;

		GameObject objRoot;
		Transform trans = m_Parent.transform.FindChild("Upper");
		if( trans == null ){
			objRoot = new GameObject( "Upper" );
			objRoot.transform.parent = m_Parent.transform;
		}else{
			objRoot = trans.gameObject;
		}

		bool bColor = false;
		// A non-white colour is applied to new objects so they match those already set by
		// SetColor.
		if( m_Color != Color.white ){
			bColor = true;
		}

		for( int i = 0; i < num; i++ ){
			m_UpperList.Add( null );

			str = C.sprintf( "Upper%d", pos ++ );
			obj = new GameObject( str );
			obj.transform.parent = objRoot.transform;
			obj.AddComponent<SpriteRenderer>().sprite = null;
			if( bColor ){
				obj.GetComponent<SpriteRenderer>().color = m_Color;
			}
			obj.GetComponent<SpriteRenderer>().sortingOrder = 2;
			// Pooled objects stay hidden at sorting order 2 until a unit takes them.
			obj.GetComponent<SpriteRenderer>().enabled = false;

			m_ObjectList.Add( obj );
		}
	}

	// 全て未チェック状態に
	public void ResetUpperCheck()
	{
		for( int i = 0; i < m_UpperList.Count; i++ ){
			if( m_UpperList[i] != null ){
				m_UpperList[i].Check = false;
			}
		}
	}

	// ユニットを追加する
	public void AddUpper( int x, int y, int nID )
	{
		Unit target = null;


		// 既に登録されている時は移動させる
		for( int i = 0; i < LIST_NUM; i++ ){
			Unit one = m_UpperList[i];
			if( one != null ){
				if( one.X == x && one.Y == y ){
					target = one;
					target.Check = true;

					// 違うユニット画像だったら差し替える
					if( target.ID != nID ){
						target.ID = nID;
						GameObject obj;
						obj = m_ObjectList[i];
						obj.GetComponent<SpriteRenderer>().sprite = m_Cell[nID];
						obj.GetComponent<SpriteRenderer>().enabled = true;
						target.GameObject = obj;
					}
					break;
				}
			}
		}

		if( target == null ){
			target = new Unit( Unit.UPPER, x, y, nID );
			target.Check = true;

			// GetEmptyID may grow both lists, so slot k exists before it is indexed.
			int k = GetEmptyID();
			m_UpperList[k] = target;

			// ゲームオブジェクトを探す
			GameObject obj;
			obj = m_ObjectList[k];
			obj.GetComponent<SpriteRenderer>().sprite = m_Cell[nID];
			obj.GetComponent<SpriteRenderer>().enabled = true;

			target.GameObject = obj;
		}

		// Runs for both new and reused units so the sprite follows the map position.
		target.GameObject.transform.position = m_Map.GetPosition( target );
	}

	// 空いているユニット配列番号を得る
	public int GetEmptyID()
	{
		int i;
		for( i = 0; i < LIST_NUM; i++ ){
			if( m_UpperList[i] == null ){
				return i;
			}
		}

		Debug.Log( string.Format("UpperManager LIST_NUM {0} => {1}", LIST_NUM, LIST_NUM + 10 ) );

		// 見つからない時は増やす
		SetList( 10 );
		LIST_NUM += 10;

		// When the list is full, i equals the old LIST_NUM, which is the first new slot. Example:
		// 20 full slots return 20, and the list now has 30.
		return i;
	}

	// 登録されてない画像を削除する。
	public void RemoveNonCheckUpper()
	{
		for( int i = 0; i < LIST_NUM; i++ ){
			if( m_UpperList[i] != null ){
				if( m_UpperList[i].Check == false ){
					m_UpperList[i] = null;
					// The unit is dropped and its sprite hidden, but the object stays in the pool
					// for reuse.
					m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = false;
				}
			}
		}
	}

	// 更新する
	public void Update()
	{
		for( int i = 0; i < m_UpperList.Count; i++ ){
			if( m_UpperList[i] != null ){
				m_UpperList[i].GameObject.transform.position = m_Map.GetPosition( m_UpperList[i] );
			}
		}
	}
};
