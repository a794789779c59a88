/*
 * Holds one enemy skill: an Action, a name, a use count and the fields that decide when the skill
 * appears, with a copy constructor and a binary loader.
 */
using UnityEngine;
using System.IO;

public class EnemySkill {
	public Action m_Action;
	public string m_strName;
	public int m_nUseNum;			// 使用回数
	public int m_nEmergePtn;		// 出現条件のパターン(0 = 毎ターン, 1 = ビット条件, 2 = 確率条件)
	public int m_nEmergeHitPer;		// 命中率(80%命中時は、80) (nEmergePtn == 0)
	public int m_nEmerge;			// 条件フラグ(hitper != 0 では無視される)
	public int m_nEmerge2;			// 条件フラグ(nEmergePtn == 0のときだけ有効)

	public EnemySkill () {
		m_Action = new Action ();
		m_strName = string.Empty;
		m_nUseNum = 0;
		m_nEmergePtn = 0;
		// The default hit percentage is 20, so a skill that is never loaded still has a nonzero
		// chance.
		m_nEmergeHitPer = 20;
		m_nEmerge = 0;
		m_nEmerge2 = 0;
	}
	public EnemySkill (EnemySkill es) {
		// A new Action is built from the source's, so the copy does not hold the same Action
		// reference.
		m_Action = new Action (es.m_Action);
		m_strName = es.m_strName;
		m_nUseNum = es.m_nUseNum;
		m_nEmergePtn = es.m_nEmergePtn;
		m_nEmergeHitPer = es.m_nEmergeHitPer;
		m_nEmerge = es.m_nEmerge;
		m_nEmerge2 = es.m_nEmerge2;
	}
	
	/// <summary>
	/// Target and Value read straight through to the current Action, so replacing m_Action changes
	/// what they return.
	/// </summary>
	public int Target {
		get { return m_Action.m_nTarget; }
	}
	public int Value {
		get { return m_Action.m_nValue; }
	}

	// -------------------------------------------------------------------
	//
	// ファイルの読み込み
	//
	// -------------------------------------------------------------------
	public bool Load (BinaryReader br) {
		// If the Action fails to load, the method returns false before the rest is read and leaves
		// the other fields unchanged. Otherwise the fields follow in exactly this order in the
		// file.
		if (! m_Action.Load (br)) {
			return false;
		}
		m_strName = Conv.ReadStr (br);
		m_nUseNum = Conv.ReadInt (br);
		m_nEmergePtn = Conv.ReadInt (br);
		m_nEmergeHitPer = Conv.ReadInt (br);
		m_nEmerge = Conv.ReadInt (br);
		m_nEmerge2 = Conv.ReadInt (br);
		return true;
	}
}
