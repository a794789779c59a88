/*
 * Keeps up to 1000 treasure slots indexed by ID and fills them from a binary stream. Load clears
 * every slot and reads a record count. It then reads an ID, item ID, data and closed flag for each
 * record, creating slots on demand. A trailing value other than 2000 is only logged, and Load
 * still returns true. GetTreasure returns null for IDs no record named.
 */
using System.IO;
using UnityEngine;

public class TreasureCtr
{
	public	const int	MAX_NUM	=	1000;						// 最大数
	public	const int	PIC_ID	=	0;							// アイテム画像選択用ID

	private	int			m_nNum;									// 実数
	private	int			m_nValidNum;							// 有効の数

	// アイテム情報リスト
	private	Treasure[]	m_Treasure			= new Treasure[MAX_NUM];

	public TreasureCtr()
	{
		m_nNum      = 0;
		m_nValidNum = 0;

		for( int i = 0; i < MAX_NUM; i++ ){
			m_Treasure[i] = null;
		}
	}

	// 項目IDからアイテム情報取得
	public Treasure GetTreasure( int nID )
	{
		C.ASSERT( nID >= 0 && nID < MAX_NUM );
		return m_Treasure[nID];
	}

	// 初期化
	public void Clear()
	{
		m_nNum      = 0;
		m_nValidNum = 0;

		for( int i = 0; i < MAX_NUM; i++ ){
			m_Treasure[i] = null;
		}
	}

	//読み込み
	public bool Load( BinaryReader br )
	{
		Clear();

		m_nNum = Conv.ReadInt(br);			// アイテム数
		Debug.Log("m_nNum（削除マーク込み）= " + m_nNum + " <TreasureCtr.Load>");

		C.ASSERT( m_nNum >= 0 && m_nNum <= MAX_NUM );

		m_nValidNum = 0;

		for( int i = 0; i < m_nNum; i++ ){
			int   nID      = Conv.ReadInt(br);
			int   nItemID  = Conv.ReadInt(br);
			int   nData    = Conv.ReadInt(br);
			bool  bClose   = Conv.ReadBool(br);

			C.ASSERT( nID >= 0 && nID < MAX_NUM );
			C.ASSERT( nItemID >= -3 && nItemID < 512 );

			// IDが存在しないなら作成する
			if( m_Treasure[nID] == null ) m_Treasure[nID] = new Treasure();
			Treasure treasure = m_Treasure[nID];

			treasure.m_nID     = nItemID;
			treasure.m_nData   = nData;
			treasure.m_bClose  = bClose;

			// Every item ID except -1 (DELETED) counts as valid, so empty (-2) and money (-3)
			// records are included. A duplicate ID in the stream overwrites its slot but is
			// counted again.
			if( nItemID != -1 ) m_nValidNum ++;					// 有効の数を足す
		}

		int nClose = Conv.ReadInt(br);
		if( nClose != 2000 ){
			Debug.Log( "データ読み込みエラー！ <TreasureCtr.Load>" );
		}

		return true;
	}
};
