/*
 * Remembers a direction to restore to either one event or every non-empty child of an event root,
 * and counts the steps walked since. CheckUndo applies the direction once six or more steps have
 * been walked and returns true so the owner can drop the entry.
 */
using UnityEngine;

public class UndoDir
{
 	private const int   UP    = 0;
   	private const int   RIGHT = 1;
   	private const int   DOWN  = 2;
   	private const int   LEFT  = 3;

	private Event		m_Event;		// NULLでない時はイベント
	private EventRoot	m_EventRoot;	// NULLでない時は載せている画像
	private int			m_nDir;			// 戻す時にイベントの向きをこの値に変える
	private int			m_nWalk;		// 歩いた歩数。６歩以上で戻す準備ができる

	// 画像が乗っているのでない
	public UndoDir( Event e, int nDir )
	{
		m_Event     = e;
		m_EventRoot = null;
		m_nDir      = nDir;
		m_nWalk     = 0;
	}

	// 画像が乗っているので
	public UndoDir( EventRoot root, int nDir )
	{
		m_Event     = null;
		m_EventRoot = root;
		m_nDir      = nDir;
		m_nWalk     = 0;
	}

	public Event GetEvent()
	{ 
		return m_Event; 
	}

	public EventRoot GetEventRoot()
	{ 
		return m_EventRoot; 
	}

	public int GetDir()
	{ 
		return m_nDir; 
	}

	public void SetMove( int nDir )
	{
		m_nDir = nDir;
	}

	public void Walk()
	{
		m_nWalk ++;
	}

	// 戻すとよいタイミングかチェックする
	public bool CheckUndo()
	{
		// Example: after five Walk calls this returns false; after the sixth it applies m_nDir.
		if( m_nWalk < 6 ) return false;

		if( m_Event != null ){
			m_Event.Dir = m_nDir;
		}

		if( m_EventRoot != null ){
			for( int i = 0; i < m_EventRoot.m_nChildNum; i++ ){
				Event e1 = m_EventRoot.GetEvent( i );
				// Empty child slots are skipped, so only occupied children are turned.
				if( m_EventRoot.IsEmpty( i ) == false ){
					e1.Dir = m_nDir;
				}
			}
		}

		return true;
	}
};
