/*
 * Holds up to ten pending direction restores in a fixed array, with m_nNum counting occupied
 * slots. AddUndoDir ignores an event or root already present and otherwise takes the lowest free
 * slot, tracing a message when all ten are used. WalkCount advances every stored entry one step.
 * CheckUndo asks each entry to restore itself and frees the slots of those that did.
 */
using UnityEngine;

public class UndoDirCtr
{
	private const int		MAX_UNDO_DIR = 10;			// 予備にとっている分
	private int				m_nNum;						// 実際の数
	private UndoDir[]		m_UndoDir = new UndoDir[MAX_UNDO_DIR];

	public UndoDirCtr()
	{
		for( int i = 0; i < MAX_UNDO_DIR; i++ ){
			m_UndoDir[i] = null;
		}
		m_nNum = 0;
	}

	public void Clear()
	{
		m_nNum = 0;
		for( int i = 0; i < MAX_UNDO_DIR; i++ ){
			m_UndoDir[i] = null;
		}
	}

	// 歩数を１歩進める
	public void WalkCount()
	{
		// With nothing stored, the scan is skipped.
		if( m_nNum == 0 ) return;

		for( int i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] != null ){
				m_UndoDir[i].Walk();
			}
		}
	}

	// イベントをリストに追加する
	public void AddUndoDir( Event e, int nDir )
	{
		int i;

		// 既に追加されてないかのチェック
		for( i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] != null ){
				Event e1 = m_UndoDir[i].GetEvent();
				// Matching is by reference, so adding the same event again keeps its first stored
				// direction.
				if( e1 == e ) return;						// 既にあった
			}
		}

		// 追加
		for( i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] == null ){
				m_UndoDir[i] = new UndoDir( e, nDir );
				m_nNum ++;
				return;
			}
		}

		// 予備が切れたの表示
		C.Trace( "追加する場所がない ＜UndoDirCtr.AddUndoDir＞\n" );
	}

	// 画像（傘など）をリストに追加する
	public void AddUndoDir( EventRoot root, int nDir )
	{
		int i;

		// 既に追加されてないかのチェック
		for( i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] != null ){
				EventRoot e1 = m_UndoDir[i].GetEventRoot();
				if( e1 == root ) return;						// 既にあった
			}
		}

		// 追加
		for( i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] == null ){
				m_UndoDir[i] = new UndoDir( root, nDir );
				m_nNum ++;
				return;
			}
		}

		// 予備が切れたの表示
		C.Trace( "追加する場所がない ＜UndoDirCtr.AddUndoDir＞\n" );
	}

	// 戻すタイミングをチェックする
	public void CheckUndo()
	{
		if( m_nNum == 0 ) return;

		for( int i = 0; i < MAX_UNDO_DIR; i++ ){
			if( m_UndoDir[i] != null && m_UndoDir[i].CheckUndo() ){
				// The slot is freed in place, so a later add reuses the lowest free index.
				m_UndoDir[i] = null;
				m_nNum --;
				// Keeps the count from going negative if it ever gets out of step with the slots.
				if( m_nNum < 0 ){
					m_nNum = 0;
					C.Trace( "何かがおかしい！？ ＜UndoDirCtr.CheckUndo＞\n" );
				}
			}
		}
	}
}
