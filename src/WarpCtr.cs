/*
 * Stores 30 warp entries plus a table mapping each position to a real entry index. Methods named
 * Real take that index directly; the others go through m_nWarpID first. Initialize sets the
 * identity mapping, and Load replaces the table and then every entry from a stream. GetWarpPos
 * inverts the table by linear search.
 */
using	System.IO;
using	UnityEngine;

public class WarpCtr
{
	public const int				MAX_WARP	= 30;
	private			int[]			m_nWarpID	= new int[MAX_WARP];
	private			Warp[]			m_Warp		= new Warp[MAX_WARP];

	public WarpCtr()
	{
		Initialize();
	}

	private void Initialize()
	{
		for( int i = 0; i < MAX_WARP; i++ ){
			m_nWarpID[i] = i;
		}

		for( int i = 0; i < MAX_WARP; i++ ){
			m_Warp[i] = new Warp();
		}
	}

	public Warp GetWarp( int nPos )
	{
		C.ASSERT( nPos >= 0 && nPos < MAX_WARP );
		// Example: if m_nWarpID[3] is 7, GetWarp(3) returns m_Warp[7].
		int nRealID = m_nWarpID[nPos];
		C.ASSERT( nRealID >= 0 && nRealID < MAX_WARP );

		return m_Warp[nRealID];
	}

	public Warp GetRealWarp( int nRealID )
	{
		C.ASSERT( nRealID >= 0 && nRealID < MAX_WARP );

		return m_Warp[nRealID];
	}

	public void SetWarp( int nPos, Warp warp )
	{
		C.ASSERT( nPos >= 0 && nPos < MAX_WARP );
		int nRealID = m_nWarpID[nPos];
		C.ASSERT( nRealID >= 0 && nRealID < MAX_WARP );

		// Fields are copied into the stored Warp, so the object itself is never replaced, and the
		// points are cloned.
		m_Warp[nRealID].strName    = warp.strName;
		m_Warp[nRealID].strMapName = warp.strMapName;
		m_Warp[nRealID].ptPos      = warp.ptPos.Clone();
		m_Warp[nRealID].ptLeftup   = warp.ptLeftup.Clone();
	}

	public void SetRealWarp( int nRealID, Warp warp )
	{
		C.ASSERT( nRealID >= 0 && nRealID < MAX_WARP );

		m_Warp[nRealID].strName    = warp.strName;
		m_Warp[nRealID].strMapName = warp.strMapName;
		m_Warp[nRealID].ptPos      = warp.ptPos.Clone();
		m_Warp[nRealID].ptLeftup   = warp.ptLeftup.Clone();
	}

	public void Load( BinaryReader br )
	{
		for( int i = 0; i < MAX_WARP; i++ ){
			// The whole position table is read before the entries, and its values are checked only
			// when a lookup asserts them.
			m_nWarpID[i] = Conv.ReadInt( br );
		}

		for( int i = 0; i < MAX_WARP; i++ ){
			m_Warp[i].strName    = Conv.ReadStr( br );
			m_Warp[i].strMapName = Conv.ReadStr( br );
			m_Warp[i].ptPos      = Conv.ReadPoint( br );
			m_Warp[i].ptLeftup   = Conv.ReadPoint( br );
		}
	}

	public int GetRealWarpID( int nPos )
	{
		C.ASSERT( nPos >= 0 && nPos < MAX_WARP );
		int nRealID = m_nWarpID[nPos];
		C.ASSERT( nRealID >= 0 && nRealID < MAX_WARP );

		return nRealID;
	}

	public int GetWarpPos( int nRealID )
	{
		for( int i = 0; i < MAX_WARP; i++ ){
			// If several positions map to the same index, the first one found is returned; if none
			// does, -1 is returned.
			if( nRealID == m_nWarpID[i] ){
				return i;
			}
		}
		Debug.Log( "���[�v�ԍ������\u0082����Ȃ������I <WarpCtr.GetWarpPos>" );
		return -1;
	}
};
