/*
 * Holds one step of a linked event script: an ID saying what to run, two integer arguments that
 * default to -1, optional text and point, the Next link, and a table of MAX_SEL successors read
 * through Jmp. After construction only Next and the jump slots are changed.
 */
using UnityEngine;

public class Node
{
	// 変数
	private Node m_Next;
	private ID m_nExec;
	private int m_nData;
	private int m_nData2;
	private string m_strText;
	private Point m_Point;
	public static int MAX_SEL = 4;
	/// <summary>
	/// Sized from MAX_SEL as each node is created; Jmp(int) asserts that the index is below
	/// MAX_SEL.
	/// </summary>
	Node[] m_Jmp = new Node[MAX_SEL];

	// 初期化
	public Node( ID nExec, int nData, int nData2 ) {
		m_nExec = nExec;
		m_nData = nData;
		m_nData2 = nData2;
		m_strText = null;
		m_Point = null;
	}
	public Node( ID nExec, int nData ) {
		m_nExec = nExec;
		m_nData = nData;
		m_nData2 = -1;
		m_strText = null;
		m_Point = null;
	}
	public Node( ID nExec ) {
		m_nExec = nExec;
		m_nData = -1;
		m_nData2 = -1;
		m_strText = null;
		m_Point = null;
	}
	public Node() {
		m_nExec = ID.EV_WAIT;
		m_nData = -1;
		m_nData2 = -1;
		m_strText = null;
		m_Point = null;
	}
	public Node( ID nExec, string str ) {
		m_nExec = nExec;
		m_strText = str;
		m_nData = -1;
		m_nData2 = -1;
		m_Point = null;
	}
	public Node( ID nExec, int nData, int nData2, Point pos, string str ) {
		m_nExec = nExec;
		m_nData = nData;
		m_nData2 = nData2;
		m_Point = pos.Clone();
		m_strText = str;
		if( nExec == ID.EV_SELECT ) {
			for( int i = 0 ; i < MAX_SEL ; i++ ) { m_Jmp[i] = null; }
		}
	}
	public Node( ID nExec, int nData, int nData2, Point pos ) {
		m_nExec = nExec;
		m_nData = nData;
		m_nData2 = nData2;
		m_Point = pos.Clone();
		m_strText = null;
		if( nExec == ID.EV_SELECT ) {
			for( int i = 0 ; i < MAX_SEL ; i++ ) { m_Jmp[i] = null; }
		}
	}

	// ノードコピー
	public Node( Node x ) {
		// The copy takes the command, arguments, text and point, but leaves Next and the jump
		// table empty, so links must be set again.
		m_nExec = x.m_nExec;
		m_nData = x.m_nData;
		m_nData2 = x.m_nData2;
		m_strText = x.m_strText;
		m_Point = null;
		if( x.m_Point != null ) { m_Point = x.m_Point.Clone(); }
	}

	// 選択
	public Node Jmp( int nSel ) {
		C.ASSERT(nSel >= 0 && nSel < MAX_SEL );
		return m_Jmp[nSel];
	}
	public void Jmp( int nSel, Node node ) {
		m_Jmp[nSel] = node;
	}

	// 次のノード
	public Node Next {
		get { return m_Next; }
		set { m_Next = value; }
	}

	// 実行
	public ID Exec() {
		return m_nExec;
	}

	// データ
	public int Data() {
		return m_nData;
	}

	// データ２
	public int Data2() {
		return m_nData2;
	}

	// テキスト
	public string Text() {
		return m_strText;
	}

	// ポイント
	public Point Point() {
		// Returns Clone() of the stored point, or null when the node was built without one.
		return ( m_Point != null ) ? m_Point.Clone() : null;
	}
}
