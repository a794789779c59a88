/*
 * Extends EventCtr with 50 common event names, which are cleared to null and read after the base
 * event data.
 */
using System.IO;

public class CommonEventCtr : EventCtr
{
	public const int MAX_COMMON_EVENT = 50;
	private string[] m_strName = new string[ MAX_COMMON_EVENT ];

	public CommonEventCtr( ) {
		for ( int i = 0; i < MAX_COMMON_EVENT; i++ ) {
			m_strName[ i ] = null;
		}
	}
	public void Clear( ) {
		base.Clear( );
		for ( int i = 0; i < MAX_COMMON_EVENT; i++ ) {
			m_strName[ i ] = null;
		}
	}
	/// <summary>
	/// Returns the base load result; the names are read whatever that result is.
	/// </summary>
	public bool Load( BinaryReader br ) {
		bool bRet = base.Load( br );
		for ( int i = 0; i < MAX_COMMON_EVENT; i++ ) {
			string ret = Conv.ReadStr( br );
			m_strName[ i ] = ret;
		}
		return bRet;
	}
}
