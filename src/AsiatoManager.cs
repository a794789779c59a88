/*
 * Keeps a pool of sprite objects that mark map cells, with m_AsiatoList and m_ObjectList kept
 * index-aligned so that a null Unit entry marks a free slot whose object is hidden. The
 * constructor leaves both lists empty, so Initialize (or SetList) must run before AddAsiato, which
 * indexes up to LIST_NUM. AddAsiato claims a slot for a cell, RemoveOutRangeAsiato frees slots
 * outside a rectangle, and Update re-places each used slot through Map.GetAsiatoPos. All three do
 * nothing while m_bEnabled is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class AsiatoManager {
	private float m_ALPHA_RATIO = 0.8f;

	private GameObject m_Parent;
	private Map m_Map;
	List<Unit> m_AsiatoList;
	List<GameObject> m_ObjectList;
	private Sprite m_Sprite;
	public bool m_bEnabled;

	public AsiatoManager(GameObject parent, Map map, Sprite sprite) {
		m_Parent = parent;
		m_Map = map;
		m_AsiatoList = new List<Unit>();
		m_ObjectList = new List<GameObject>();
		m_Sprite = sprite;
	}

	/// <summary>
	/// Static, so it is shared by every instance; it grows by 10 each time GetEmptyID finds the
	/// pool full, and a later Initialize rebuilds the pool at the grown size.
	/// </summary>
	static  int LIST_NUM = 30;

	/// <summary>
	/// 表示切替
	/// </summary>
	/// <param name="flag">Flag.</param>
	public void Enabled(bool flag) {
		m_bEnabled = flag;
		// Only slots in use are shown, so free slots stay hidden when the display is turned on.
		for(int i = 0; i < m_ObjectList.Count; i++) {
			if(m_AsiatoList[i] == null)	continue;
			m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = flag;
		}
	}

	public void Initialize() {
		m_AsiatoList.Clear();
		// The sprite is cleared before each object is destroyed; the pool is then rebuilt with
		// LIST_NUM empty, hidden slots.
		for(int i = 0; i < m_ObjectList.Count; i++) {
			m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
			GameObject.Destroy(m_ObjectList[i]);
		}
		m_ObjectList.Clear();
		SetList(LIST_NUM);
	}

	public void SetList(int num) {
		GameObject obj;
		string name;
		// Numbering starts at the current count, so names continue: with 30 slots, the next ten
		// are Asiato30 to Asiato39.
		int n = m_AsiatoList.Count;
		
		GameObject parent;
		
		Transform transformAsiato = m_Parent.transform.FindChild("Asiato");
		if(transformAsiato == null) {
			parent = new GameObject("Asiato");
			parent.transform.parent = m_Parent.transform;
		} else {
			parent = transformAsiato.gameObject;
		}

		for(int i = 0; i < num; i++) {
			// A null entry and a hidden object are appended together to keep both lists at the
			// same index.
			m_AsiatoList.Add(null);
			name = C.sprintf("Asiato%d", n++);
			obj = new GameObject(name);
			obj.transform.parent = parent.transform;
			obj.AddComponent<SpriteRenderer>().sprite = null ;
			obj.GetComponent<SpriteRenderer>().sortingOrder = 3;
			obj.GetComponent<SpriteRenderer>().enabled = false;
			m_ObjectList.Add(obj);
		}
	}
	
	public void AddAsiato(int x, int y) {
		if(!m_bEnabled)	return;
		Unit a = null;

		// A marker already on this cell is reused, so a cell never gets a second marker; only its
		// position is refreshed.
		for(int i = 0; i < LIST_NUM; i++) {
			Unit asiato = m_AsiatoList[i];
			if(asiato != null && asiato.X == x && asiato.Y == y) {
				a = asiato;
				break;
			}
		}
		if(a == null) {
			a = new Unit(
				 2
				 , x
				 , y
				 , 0
			);

			// This may enlarge the pool when every slot is in use.
			int id = GetEmptyID();
			m_AsiatoList[id] = a;
			GameObject obj = m_ObjectList[id];
			obj.GetComponent<SpriteRenderer>().sprite = m_Sprite;
			C.SetAlpha(obj, m_ALPHA_RATIO);
			obj.GetComponent<SpriteRenderer>().enabled = true;
			a.GameObject = obj;
		}
		a.GameObject.transform.position = m_Map.GetAsiatoPos(a);
	}
	
	public int GetEmptyID() {
		int id;
		// Returns the first free index; if there is none, id ends at LIST_NUM (e.g. 30), ten slots
		// 30 to 39 are appended, LIST_NUM becomes 40, and 30 is returned.
		for(id = 0; id < LIST_NUM; id++) {
			if(m_AsiatoList[id] == null)	return id;
		}
		Debug.Log(string.Format("AsiatoManager LIST_NUM {0} => {1}", LIST_NUM, LIST_NUM + 10));
		SetList(10);
		LIST_NUM = LIST_NUM + 10;
		return id;
	}
	
	public void RemoveOutRangeAsiato(RECT rc) {
		if(!m_bEnabled)	return;
		// Extends the right and bottom edges by one before the containment test.
		rc.right++;
		rc.bottom++;
		for(int i = 0; i < LIST_NUM; i++) {
			if(m_AsiatoList[i] != null) {
				if(!rc.PtInRect(m_AsiatoList[i].X, m_AsiatoList[i].Y)) {
					// リストから除外し、表示を戻す
					m_AsiatoList[i] = null;
					// The object keeps its sprite and is only hidden, so AddAsiato can reuse the
					// slot.
					m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = false;
				}
			}
		}
	}

	public void Update() {
		if(!m_bEnabled)	return;
		for(int i = 0; i < m_AsiatoList.Count; i++) {
			if(m_AsiatoList[i] != null) {
				m_AsiatoList[i].GameObject.transform.position = m_Map.GetAsiatoPos(m_AsiatoList[i]);
			}
		}
	}
}
