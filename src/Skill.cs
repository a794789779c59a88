/*
 * Describes skills and keeps a fixed table of 64 of them loaded from a binary stream. A Skill
 * wraps an Action, whose target and value it passes through, together with its name, type, TP,
 * charge, use count, icon and comment. SkillCtr stores skills by ID and keeps a separate
 * position-to-ID table for ordering the list: GetListSkill and GetListSkillID go from position to
 * ID, and GetListSkillPos goes back. Initialize or Load must run before these lookups.
 */
using System.IO;

// 装備したときに表示するステータス（Item.Target と比べる）
public enum SKILL_TARGET
{
	/// <summary>
	/// The values come from Chara.TARGET, so they compare directly with target codes.
	/// </summary>
	SEL_STATUS1 = (int)Chara.TARGET.AP,		// 攻撃力
	SEL_STATUS2 = (int)Chara.TARGET.DP,		// 防御力
}

public class Skill
{
	public	Action	m_Action;				// アクション
	public	string	m_strName;				// スキル名
	public	int		m_nType;				// タイプ
	public	int		m_nTP;					// 消費TP
	public	int		m_nCharge;				// スキルチャージ数
	public	int		m_nUse;					// コマンド使用数
	public	int		m_nIcon;				// アイコン番号
	public	string	m_strComment;			// スキル説明

	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public Skill()
	{
		m_Action = new Action();
		m_strName = string.Empty;
		m_nType = 0;
		m_nTP = 0;
		m_nCharge = 0;
		// A new skill has one use and icon -1, and Clear restores the same values.
		m_nUse = 1;
		m_nIcon = -1;
		m_strComment = string.Empty;
	}
	
	public Skill(Skill skill)
	{
		m_Action = new Action(skill.m_Action);
		m_strName = skill.m_strName;
		m_nType = skill.m_nType;
		m_nTP = skill.m_nTP;
		m_nCharge = skill.m_nCharge;
		m_nUse = skill.m_nUse;
		m_nIcon = skill.m_nIcon;
		m_strComment = skill.m_strComment;
	}
	
	//-----------------------------------------------
	// [加工]
	//-----------------------------------------------
	public int Target {
		get {
			return m_Action.m_nTarget;
		}
	}

	public int Value {
		get {
			return m_Action.m_nValue;
		}
	}
	
	//-----------------------------------------------
	// [解除]
	//-----------------------------------------------
	public void Clear()
	{
		// The existing Action is cleared in place, so any other holder of that reference sees it
		// cleared too.
		m_Action.Clear();
		m_strName = string.Empty;
		m_nType = 0;
		m_nTP = 0;
		m_nCharge = 0;
		m_nUse = 1;
		m_nIcon = -1;
		m_strComment = string.Empty;
	}
	
	//-----------------------------------------------
	// [読込]
	//-----------------------------------------------
	public bool Load(BinaryReader br)
	{
	   // If the Action fails to load, this returns false at once, and the remaining fields keep
	   // their earlier values.
	   if(!m_Action.Load(br)){
		   return false;
	   }
	   m_strName = Conv.ReadStr(br);
	   m_nType = Conv.ReadInt(br);
	   m_nTP = Conv.ReadInt(br);
	   m_nCharge = Conv.ReadInt(br);
		m_nUse = Conv.ReadInt(br);
	   m_nIcon = Conv.ReadInt(br);
	   m_strComment = Conv.ReadStr(br);
	   
	   return true;
	}
}

public class SkillCtr
{
	//-----------------------------------------------
	// [定数定義]
	//-----------------------------------------------
	public	const	int		MAX_SKILL = 64;

	//-----------------------------------------------
	// [メンバ変数定義]
	//-----------------------------------------------
	public	Skill[]			m_SkillList = new Skill[MAX_SKILL];
	/// <summary>
	/// Maps each list position to a skill ID. Until Initialize or Load fills it, every entry is 0,
	/// so every position resolves to skill 0.
	/// </summary>
	private	int[]			m_SkillID = new int[MAX_SKILL];
	
	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public SkillCtr()
	{
		for(int i=0; i<MAX_SKILL; i++){
			m_SkillList[i] = new Skill();
		}
	}
	
	//-----------------------------------------------
	// [情報処理]
	//-----------------------------------------------
	public void Initialize()
	{
		for(int i=0; i<MAX_SKILL; i++){
			// Sets an identity order, in which position i shows skill i.
			m_SkillID[i] = i;
			Clear(i);
		}
	}
	
	public void Clear(int number)
	{
		C.ASSERT(number>=0 && number<MAX_SKILL);
		
		m_SkillList[number].Clear();
	}
	
	//-----------------------------------------------
	// [正規化]
	//-----------------------------------------------
	public Skill GetSkill(int number)
	{
		C.ASSERT(number>=0 && number<MAX_SKILL);
		
		return m_SkillList[number];
	}
	
	//-----------------------------------------------
	// [正規化]
	//-----------------------------------------------
	public Skill GetListSkill(int nPos)
	{
		C.ASSERT(nPos >= 0 && nPos < MAX_SKILL);
		// For example, if m_SkillID begins {3, 0, ...}, position 0 returns m_SkillList[3].
		int id = m_SkillID[nPos];
		C.ASSERT(id >= 0 && id < MAX_SKILL);
		return m_SkillList[id];
	}
	
	//-----------------------------------------------
	// [正規化]
	//-----------------------------------------------
	public int GetListSkillID(int nPos)
	{
		C.ASSERT(nPos >= 0 && nPos < MAX_SKILL);
		int id = m_SkillID[nPos];
		C.ASSERT(id >= 0 && id < MAX_SKILL);
		return id;
	}
	
	//-----------------------------------------------
	// [正規化]
	//-----------------------------------------------
	public int GetListSkillPos(int nID)
	{
		// The search runs from position 0, so a duplicated ID gives its first position. An absent
		// ID asserts and returns -1.
		for(int i=0; i<MAX_SKILL; i++){
			if(nID == m_SkillID[i]){
				return i;
			}
		}
		C.ASSERT(false);
		return-1;
	}

	//-----------------------------------------------
	// [読込]
	//-----------------------------------------------
	public bool Load(BinaryReader br)
	{
		// The stream holds 64 ID ints followed by 64 skill records. The first skill that fails
		// stops the load, and later slots keep their previous contents.
		for(int i=0; i<MAX_SKILL; i++){
			m_SkillID[i] = Conv.ReadInt(br);
		}
		
		for(int i=0; i<MAX_SKILL; i++){
			if(!m_SkillList[i].Load(br)){
				return false;
			}
		}
		return true;
	}
};
