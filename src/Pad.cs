/*
 * Handles one on-screen pad button. Start finds the Rpg component on the object named Main and
 * picks a key ID from the object's own name. Check takes the collider under the touch, or null. It
 * swaps between the normal and focus sprite and reports the key to Rpg.PushKey when the button
 * becomes pressed.
 */
using UnityEngine;

public class Pad : MonoBehaviour {
	public Sprite m_Normal;
	public Sprite m_Focus;
	Rpg m_Rpg;

	int		m_nID = -1;
	bool	m_bPush;

	void Start() {
		GameObject obj = GameObject.Find( "Main" );
		m_Rpg = obj.GetComponent<Rpg>();
		// Pad_Button and Pad_A share ID 4; any other name keeps -1.
		if( gameObject.name == "Pad_Up" )		{ m_nID = 0; }
		if( gameObject.name == "Pad_Right" )	{ m_nID = 1; }
		if( gameObject.name == "Pad_Down" )		{ m_nID = 2; }
		if( gameObject.name == "Pad_Left" )		{ m_nID = 3; }
		if( gameObject.name == "Pad_Button" )	{ m_nID = 4; }
		if( gameObject.name == "Pad_A" )		{ m_nID = 4; }
		if( gameObject.name == "Pad_B" )		{ m_nID = 5; }
		if( gameObject.name == "Pad_Menu" )		{ m_nID = 6; }
	}

	void Update() {
	}

	// 入力チェック
	public void Check( Collider2D collider ) {
		bool bSave = m_bPush;
		if( collider ) {
			if( gameObject == collider.transform.gameObject ) {
				m_bPush = true;
			} else {
				m_bPush = false;
			}
		} else {
			m_bPush = false;
		}
		// Only a change of state acts, so holding a button sends PushKey once.
		if( m_bPush != bSave ) {
			if( m_bPush ) {
				gameObject.GetComponent<SpriteRenderer>().sprite = m_Focus;
				m_Rpg.PushKey( m_nID );
			} else {
				gameObject.GetComponent<SpriteRenderer>().sprite = m_Normal;
			}
		}

		// 子供にいるパッド
		int n = transform.childCount;
		for( int i = 0 ; i < n ; i++ ) {
			Transform trans = transform.GetChild(i);
			GameObject obj = trans.gameObject;
			if( obj.name != "Backup" ) {
				Pad pad = obj.GetComponent<Pad>();
				pad.Check(collider);
			}
		}
	}
}
