/*
 * Top-level save record: identifier, version, counted code strings, reserved values, a check
 * string, character data and two User slots, which the constructor creates.
 */
using	UnityEngine;

// ユーザーファイルの上方構造
public class UserFile
{
	public	string			m_strGuid;
	public	double			m_dVersion;

	public	int				m_nCodeNum;						// 以下のコード数
	public	string[]		m_strCode	= new string[C.MAX_CODE];	// コードごとの文字列

	public	int[]			m_nReserved	= new int[C.RESERVED_NUM];			// 予約

	public	string[]		m_strReserved= new string[C.RESERVED_STR];		// 予約テキスト

	public	string			m_strCheck;							// 確認用文字列

	public	CharaUser		m_CharaUser;						// キャラクタ情報

	public	User[]			m_User		= new User[2];			// ユーザー情報（２つ分作る）

	public UserFile()
	{
		m_CharaUser = new CharaUser();
		for( int i = 0; i < 2; i++ ) m_User[i] = new User();
	}
}
