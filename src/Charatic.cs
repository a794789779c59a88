/*
 * Holds one characteristic record made of a name, target, value, type and comment, with a copy
 * constructor, a reset to empty values and a binary loader.
 */
using System.IO;

public class Charatic {
	public string		m_strName;			// 名前
	public int			m_nTarget;			// 種類
	public int			m_nValue;			// 補正値
	public int			m_nType;			// 補正のパターン
	public string		m_strComment;		// コメント

	public Charatic( ) {
		m_strName = "";
		m_nTarget = 0;
		m_nValue = 0;
		m_nType = 0;
		m_strComment = "";
	}
	public Charatic( Charatic charatic ) {
		m_strName = charatic.m_strName;
		m_nTarget = charatic.m_nTarget;
		m_nValue = charatic.m_nValue;
		m_nType = charatic.m_nType;
		m_strComment = charatic.m_strComment;
	}
	public void Clear( ) {
		m_strName = "";
		m_nTarget = 0;
		m_nValue = 0;
		m_nType = 0;
		m_strComment = "";
	}

	/// <summary>
	/// Reads the five fields in declaration order, with the strings going through Conv.ReadStr, and
	/// reports true without checking the data.
	/// </summary>
	public bool Load( BinaryReader br ) {
		m_strName = Conv.ReadStr( br );
		m_nTarget = Conv.ReadInt( br );
		m_nValue = Conv.ReadInt( br );
		m_nType = Conv.ReadInt( br );
		m_strComment = Conv.ReadStr( br );
		return true;
	}
}
