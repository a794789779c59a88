/*
 * Holds a fixed pool of 256 Enemy objects and a second table that maps each logical enemy ID to a
 * slot in that pool. GetEnemy goes through the mapping, while GetRealEnemy indexes the pool
 * directly. Load fills the mapping and then every enemy from one binary stream.
 */
using UnityEngine;
using System.IO;

public class EnemyCtr {
	public const int MAX_ENEMY = 256;
	
	/// <summary>
	/// Maps a logical ID (index) to a slot in m_Enemy; the constructor sets it to identity (ID 5
	/// maps to slot 5) until Load replaces it.
	/// </summary>
	private int[] m_nEnemyID = new int[MAX_ENEMY];
	private Enemy[] m_Enemy = new Enemy[MAX_ENEMY];
	
	public EnemyCtr () {
		for (int i = 0; i < MAX_ENEMY; i++) {
			m_nEnemyID[i] = i;
			m_Enemy[i] = new Enemy ();
		}
	}
	
	// -------------------------------------------------------------------
	//
	// データ取り出し系
	//
	// -------------------------------------------------------------------
	public Enemy GetEnemy (int nID) {
		C.ASSERT (nID >= 0 && nID < MAX_ENEMY);
		// Both asserts guard the array bounds, because a loaded table entry outside 0..255 would
		// make the second index fail.
		int nRealID = m_nEnemyID[nID];
		C.ASSERT (nRealID >= 0 && nRealID < MAX_ENEMY);
		return m_Enemy[nRealID];
	}
	public Enemy GetRealEnemy (int nRealID) {
		C.ASSERT (nRealID >= 0 && nRealID < MAX_ENEMY);
		return m_Enemy[nRealID];
	}
	// -------------------------------------------------------------------
	//
	// ロード
	//
	// -------------------------------------------------------------------
	public void Load (BinaryReader br) {
		// The stream must hold all 256 mapping ints first and then 256 Enemy records, in this
		// order.
		for (int i = 0; i < MAX_ENEMY; i++) {
			m_nEnemyID[i] = Conv.ReadInt (br);
		}
		for (int i = 0; i < MAX_ENEMY; i++) {
			m_Enemy[i].Load (br);
		}
	}
	// -------------------------------------------------------------------
	//
	// 内部ユーティリティメソッド
	//
	// -------------------------------------------------------------------
	private int GetRealEnemyID (int nID) {
		C.ASSERT (nID >= 0 && nID < MAX_ENEMY);
		int nRealID = m_nEnemyID[nID];
		C.ASSERT (nRealID >= 0 && nRealID < MAX_ENEMY);
		return nRealID;
	}
	/// <summary>
	/// Reverse lookup that returns the first position whose mapped slot equals nRealID. For
	/// example, if m_nEnemyID[3] is 7 and no earlier entry is 7, the result is 3. It logs and
	/// returns -1 when no entry matches.
	/// </summary>
	private int GetEnemyPos (int nRealID) {
		// --------------------------------------------------
		// シーケンシャルサーチで該当するナンバーをさがす…
		// --------------------------------------------------
		for (int i = 0; i < MAX_ENEMY; i++) {
			if (nRealID == m_nEnemyID[i]) {
				return i;
			}
		}
		Debug.Log ("敵番号が見つからなかった！ <EnemyCtr.GetEnemyPos>");
		return -1;
	}
}
