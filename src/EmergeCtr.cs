/*
 * Holds two sets of 200 enemy-appearance records, type 0 and type 1, plus one ID map shared by
 * both sets. GetEmerge and SetEmerge resolve an ID through the map, while the Real variants index
 * records directly. The setters store a clone, so later edits by the caller do not reach the
 * stored record. Load replaces the map, then loads every record of type 0 before type 1.
 */
using UnityEngine;
using System.IO;

public class EmergeCtr
{
	public const int MAX_EMERGE = 200;
	private EnemyCtr m_EnemyCtr;
	/// <summary>
	/// Maps an ID to a record index. The identity map from Initialize makes both styles of access
	/// agree until Load supplies another map.
	/// </summary>
	private int[] m_nEmergeID = new int[ MAX_EMERGE ];
	private Emerge[ , ] m_Emerge = new Emerge[ 2, MAX_EMERGE ];

	public EmergeCtr( ) {
		m_EnemyCtr = null;
		Initialize( );
	}
	// 敵出現情報の初期化
	public void Initialize( ) {
		for ( int i = 0; i < MAX_EMERGE; i++ ) {
			m_nEmergeID[ i ] = i;
		}
		for ( int j = 0; j < 2; j ++ ) {
			for ( int i = 0; i < MAX_EMERGE; i++ ) {
				m_Emerge[ j, i ] = new Emerge( );
			}
		}
	}
	// 敵出現情報のコール
	public Emerge GetEmerge( int nType, int nID ) {
		C.ASSERT( nType >= 0 && nType <= 1 );
		C.ASSERT( ( nID >= 0 && nID < MAX_EMERGE ) );
		int number = m_nEmergeID[ nID ];
		C.ASSERT( ( number >= 0 && number < MAX_EMERGE ) );
		return m_Emerge[ nType, number ];
	}
	// 敵出現情報のコール：一覧表用
	public Emerge GetRealEmerge( int nType, int nRealID ) {
		C.ASSERT( nType >= 0 && nType <= 1 );
		C.ASSERT( ( nRealID >= 0 && nRealID < MAX_EMERGE ) );
		return m_Emerge[ nType, nRealID ];
	}
	// 敵出現情報のセット
	public void SetEmerge( int nType, int nID, Emerge emerge ) {
		C.ASSERT( nType >= 0 && nType <= 1 );
		C.ASSERT( ( nID >= 0 && nID < MAX_EMERGE ) );
		int number = m_nEmergeID[ nID ];
		C.ASSERT( ( number >= 0 && number < MAX_EMERGE ) );
		m_Emerge[ nType, number ] = emerge.Clone( );
	}
	// 敵出現情報のセット：一覧表用
	public void SetRealEmerge( int nType, int nRealID, Emerge emerge ) {
		C.ASSERT( nType >= 0 && nType <= 1 );
		C.ASSERT( ( nRealID >= 0 && nRealID < MAX_EMERGE ) );
		m_Emerge[ nType, nRealID ] = emerge.Clone( );
	}
	// 敵出現情報のロード
	public void Load( BinaryReader br ) {
		for ( int i = 0; i < MAX_EMERGE; i++ ) {
			m_nEmergeID[ i ] = Conv.ReadInt( br );
		}
		for ( int j = 0; j < 2; j ++ ) {
			for ( int i = 0; i < MAX_EMERGE; i++ ) {
				// Loads into the existing record objects that Initialize or the setters created.
				m_Emerge[ j, i ].Load( br );
			}
		}
	}
	// 敵出現番号の取得
	private int GetRealEmergeID( int nID ) {
		C.ASSERT( ( nID >= 0 && nID < MAX_EMERGE ) );
		int number = m_nEmergeID[ nID ];
		C.ASSERT( ( number >= 0 && number < MAX_EMERGE ) );
		return number;
	}
	// 敵出現番号の取得
	private int GetEmergePos( int nRealID ) {
		for ( int i = 0; i < MAX_EMERGE; i++ ) {
			if ( nRealID == m_nEmergeID[ i ] ) {
				return i;
			}
		}
		Debug.Log( "敵出現番号が見つからなかった！ <EmergeCtr.GetEmergePos>" );
		return -1;
	}
}
