/*
 * Stores 50 characteristic records plus a separate map from list position to record index, so a
 * list position and a record index can differ. Initialize sets the map to identity and clears
 * every record. Load replaces the map and then each record from one stream. Until one of them
 * runs, the map is all zeros and every position resolves to record 0.
 */
using System.IO;

public class CharaticCtr
{
	public const int MAX_CHARATIC = 50;
	public Charatic[] m_CharaticList = new Charatic[ MAX_CHARATIC ];	// キャラの特性
	private int[] m_CharaticID = new int[ MAX_CHARATIC ];				// データーの番号

	public CharaticCtr( ) {
		for ( int i = 0; i < MAX_CHARATIC; i++ ) {
			m_CharaticList[ i ] = new Charatic( );
		}
	}
	// 特性の初期化
	public void Initialize( ) {
		for ( int i = 0; i < MAX_CHARATIC; i++ ) {
			m_CharaticID[ i ] = i;
			Clear( i );
		}
	}
	// 特性のクリア
	public void Clear( int number ) {
		C.ASSERT( number >= 0 && number < MAX_CHARATIC );
		m_CharaticList[ number ].Clear( );
	}
	// 特性のコール
	public Charatic GetCharatic( int number ) {
		C.ASSERT( number >= 0 && number < MAX_CHARATIC );
		return m_CharaticList[ number ];
	}
	// 特性のコール（一覧表）
	public Charatic GetListCharatic( int nPos ) {
		C.ASSERT( nPos >= 0 && nPos < MAX_CHARATIC );
		int number = m_CharaticID[ nPos ];
		C.ASSERT( number >= 0 && number < MAX_CHARATIC );
		return m_CharaticList[ number ];
	}
	// 特性の番号をゲット（一覧表）
	public int GetListCharaticID( int nPos ) {
		C.ASSERT( nPos >= 0 && nPos < MAX_CHARATIC );
		int number = m_CharaticID[ nPos ];
		C.ASSERT( number >= 0 && number < MAX_CHARATIC );
		return number;
	}
	// 特性のポジションをゲット（一覧表）
	public int GetListCharaticPos( int nID ) {
		for ( int i = 0; i < MAX_CHARATIC; i++ ) {
			if ( nID == m_CharaticID[ i ] ) {
				return i;
			}
		}
		C.ASSERT( false );
		return -1;
	}
	public bool Load( BinaryReader br ) {
		for ( int i = 0; i < MAX_CHARATIC; i++ ) {
			int ret = Conv.ReadInt( br );
			m_CharaticID[ i ] = ret;
		}
		for ( int i = 0; i < MAX_CHARATIC; i++ ) {
			if ( m_CharaticList[ i ].Load( br ) == false ) {
				return false;
			}
		}
		return true;
	}
}
