/*
 * Stores a fixed-size table of strings indexed from 0 to the constructor's size minus one.
 * Out-of-range indexes are logged and ignored, and Load fills the whole table from a binary
 * stream.
 */
using System.IO;
using UnityEngine;

public class Text {
	protected		string[]		m_strText;			// 文字列
	protected		int				m_nMax = 1000;		// 最大数

	// コンストラクタ
	public Text(int nMax)
	{
		m_nMax = nMax;
		m_strText = new string[m_nMax];

		for (int i = 0; i < m_nMax; i++) {
			m_strText[i] = null;
		}
	}

	// 初期化
	public void Initialize ()
	{
		for (int i = 0; i < m_nMax; i++) {
			Clear(i);
		}
	}

	// クリア
	private void Clear (int number)
	{
		if (number < 0 || number >= m_nMax) {
			Debug.Log ("範囲外にアクセスしようとしました <Text.Clear>");
			return;
		}
		m_strText[number] = null;
	}
	
	// 取得
	public string GetText (int number)
	{
		if (number < 0 || number >= m_nMax) {
			Debug.Log ("範囲外にアクセスしようとしました <Text.GetText>");
			return null;
		}
		return m_strText[number];
	}
	
	// 設定
	public void SetText (int number, string str)
	{
		if (number < 0 || number >= m_nMax) {
			Debug.Log ("範囲外にアクセスしようとしました <Text.SetText>");
			return;
		}
		m_strText[number] = str;
	}

	// 読み込み
	public bool Load (BinaryReader br)
	{
		// The stream must start with a count equal to the table's size. On a mismatch nothing more
		// is read and the table keeps its strings.
		int nMax = Conv.ReadInt (br);
		if (nMax != m_nMax)
		{
			Debug.Log ("読み込んだ最大数が一致しません <Text.Load>");
			return false;
		}

		string str;
		for (int i = 0; i < m_nMax; i++)
		{
			str = Conv.ReadStr (br);
			m_strText[i] = str;
		}

		return true;
	}
}
