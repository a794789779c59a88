/*
 * Draws map tile sprites at given cells, using a pool of reusable sprite objects. m_ThroughList
 * and m_ObjectList run in parallel: slot i holds the Unit and the GameObject that draws it, and a
 * null Unit marks a free slot. A refresh pass calls ResetThroughCheck, then AddThrough for each
 * cell to show, then RemoveNonCheckThrough to hide cells that were not added again. The pool grows
 * by ten slots when full, and Update moves every live object to its map position.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThroughManager
{
	private GameObject m_Parent;
	private Map m_Map;
	private List<Unit> m_ThroughList;	// スルーのリスト
	private List<GameObject> m_ObjectList;
	private int m_nPartsSize;
	private Color m_Color = Color.white;
	/// <summary>
	/// Static, so growth made by GetEmptyID is shared by all instances and kept across Initialize,
	/// which rebuilds the pool at the grown size.
	/// </summary>
	private static int LIST_NUM = 30;

	public ThroughManager(GameObject parent, Map map)
	{
		m_Parent = parent;
		m_Map = map;
		m_ThroughList = new List<Unit>();
		m_ObjectList = new List<GameObject>();
	}

	/// <summary>
	/// Destroys all pooled objects and clears every slot before rebuilding, so it can be called
	/// again to start over.
	/// </summary>
	public void Initialize()
	{
		m_nPartsSize = m_Map.PartsSize;
		m_ThroughList.Clear();
		for(int i = 0; i < m_ObjectList.Count; ++i)
		{
			m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
			GameObject.Destroy(m_ObjectList[i]);
		}
		m_ObjectList.Clear();
		SetList(LIST_NUM);
	}

	//スルーを表示
	public void Enabled(bool flag)
	{
		// Only slots holding a Unit are switched, so free slots stay hidden when flag is true.
		for(int i = 0; i < m_ObjectList.Count; ++i)
		{
			if(m_ThroughList[i] != null)
			{
				m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = flag;
			}
		}
	}

	public void SetColor(Color color)
	{
		m_Color = color;
		for(int i = 0; i < m_ObjectList.Count; ++i)
		{
			C.SetColor(m_ObjectList[i], color);
		}
	}

	/// <summary>
	/// Appends num free slots with hidden objects named Through0, Through1 and so on, numbered on
	/// from the current count. All of them go under one "Through" child of the parent, which is
	/// created once and then reused; objects draw at sorting order 7 and take the current color
	/// when it is not white.
	/// </summary>
	public void SetList(int num)
	{
		GameObject through;
		string str;
		int ID = m_ThroughList.Count;
		GameObject throughParent;
		var setthrough = m_Parent.transform.FindChild("Through");
		if(setthrough == null)
		{
			throughParent = new GameObject("Through");
			throughParent.transform.parent = m_Parent.transform;
		}
		else
		{
			throughParent = setthrough.gameObject;
		}
		bool flag = false;
		if(m_Color != Color.white)
			flag = true;
		for(int i = 0; i < num; ++i)
		{
			m_ThroughList.Add(null);
			str = C.sprintf("Through%d", ID++);
			through = new GameObject(str);
			through.transform.parent = throughParent.transform;
			through.AddComponent<SpriteRenderer>().sprite = null;
			if(flag)
			{
				through.GetComponent<SpriteRenderer>().color = m_Color;
			}
			through.GetComponent<SpriteRenderer>().sortingOrder = 7;
			through.GetComponent<SpriteRenderer>().enabled = false;
			m_ObjectList.Add(through);
		}
	}

	// スルー表示チェックをすべて外す
	public void ResetThroughCheck()
	{
		for (int i = 0; i < m_ThroughList.Count; ++i)
		{
			if (m_ThroughList[i] != null)
			{
				m_ThroughList[i].Check = false;
			}
		}
	}

	// スルーを追加する
	public void AddThrough(int nType, int x, int y, int nID)
	{
		// Looks for a slot already at (x, y). For the same type it marks that slot checked and
		// swaps the sprite only if the tile ID changed; for a different type it frees the slot. If
		// no slot was reused, it takes an empty one and sets its sprite from MapSprite for type 0
		// or UpperSprite otherwise.
		int nRemoveID = -1;
		Unit removeUnit = null;
		//スルーチェック
		for(int i = 0; i < LIST_NUM; ++i)
		{
			var unit = m_ThroughList[i];
			if(unit != null)
			{
				if(unit.X == x && unit.Y == y)
				{
					nRemoveID = i;
					removeUnit = unit;
					break;
				}
			}
		}
		//既に見えているなら上書き
		if(nRemoveID >= 0)
		{
			if(nType == removeUnit.Type)
			{
				removeUnit.Check = true;
				if(removeUnit.ID != nID)
				{
					removeUnit.ID = nID;
					var obj = m_ObjectList[nRemoveID];
					if(nType == 0)
					{
						obj.GetComponent<SpriteRenderer>().sprite = m_Map.MapSprite[nID];
					}
					else
					{
						obj.GetComponent<SpriteRenderer>().sprite = m_Map.UpperSprite[nID];
					}
					obj.GetComponent<SpriteRenderer>().enabled = true;
					removeUnit.GameObject = obj;
				}
			}
			else
			{
				m_ThroughList[nRemoveID] = null;
				m_ObjectList[nRemoveID].GetComponent<SpriteRenderer>().enabled = false;
				removeUnit = null;
			}
		}
		//上書き出来ないので追加処理
		if(removeUnit == null)
		{
			removeUnit = new Unit(nType, x, y, nID);
			removeUnit.Check = true;
			int addID = GetEmptyID();
			m_ThroughList[addID] = removeUnit;
			var addObj = m_ObjectList[addID];
			if(nType == 0)
			{
				addObj.GetComponent<SpriteRenderer>().sprite = m_Map.MapSprite[nID];
			}
			else
			{
				addObj.GetComponent<SpriteRenderer>().sprite = m_Map.UpperSprite[nID];
			}
			addObj.GetComponent<SpriteRenderer>().enabled = true;
			removeUnit.GameObject = addObj;
		}
		//オブジェクトの位置を調整する
		removeUnit.GameObject.transform.position = m_Map.GetPosition(removeUnit);
	}

	/// <summary>
	/// Returns the first free slot. When all LIST_NUM slots are taken, it appends ten and returns
	/// the old LIST_NUM, the first new index: with 30 full, slots 30 to 39 are added, LIST_NUM
	/// becomes 40 and 30 is returned.
	/// </summary>
	public int GetEmptyID()
	{
		int i = 0;
		for (; i<LIST_NUM; ++i) {
			if (m_ThroughList[i] == null){
				return i;
			}
		}
		Debug.Log(string.Format("ThroughManager LIST_NUM {0} => {1}", LIST_NUM, LIST_NUM + 10));
		SetList(10);
		LIST_NUM += 10;
		return i;
	}

	/// <summary>
	/// Frees every live slot that AddThrough has not marked since the last ResetThroughCheck, and
	/// hides its object.
	/// </summary>
	public void RemoveNonCheckThrough()
	{
		for(int i = 0; i < LIST_NUM; ++i)
		{
			if(m_ThroughList[i] != null && !m_ThroughList[i].Check)
			{
				m_ThroughList[i] = null;
				m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}

	/// <summary>
	/// Repositions each live object on every call, so the sprites follow what m_Map.GetPosition
	/// returns.
	/// </summary>
	public void Update()
	{
		for(int i = 0; i < m_ThroughList.Count; ++i)
		{
			if (m_ThroughList[i] != null)
			{
				m_ThroughList[i].GameObject.transform.position = m_Map.GetPosition(m_ThroughList[i]);
			}
		}
	}
}
