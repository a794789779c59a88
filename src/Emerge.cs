/*
 * One enemy-appearance record holding a rate, a count, five enemy IDs and five scratch values,
 * with a deep Clone and a loader that reads all twelve as four-byte ints.
 */
using System.IO;

public class Emerge {
	public const int MAX_NUM = 5;
	public int nPer;				// 確立
	public int nEnemy;				// 出現数
	public int[] nEnemyID = new int[ MAX_NUM ];		// 敵ＩＤ
	// 一時使用
	public int[] nTemp = new int[ MAX_NUM ];

	public Emerge( ) {
		nPer = 0;
		nEnemy = 0;
		for ( int i = 0; i < 5; i ++ ) {
			nEnemyID[ i ] = 0;
		}
	}

	public Emerge Clone( ) {
		// The arrays are cloned too, so the copy's IDs and scratch values change independently of
		// this object.
		Emerge e = (Emerge)MemberwiseClone( );
		e.nEnemyID = (int[])nEnemyID.Clone( );
		e.nTemp = (int[])nTemp.Clone( );
		return e;
	}

	public void Load( BinaryReader br ) {
		nPer = Conv.ReadInt( br );
		nEnemy = Conv.ReadInt( br );
		for ( int i = 0; i < 5; i ++ ) {
			nEnemyID[ i ] = Conv.ReadInt( br );
		}
		for ( int i = 0; i < 5; i ++ ) {
			nTemp[ i ] = Conv.ReadInt( br );
		}
	}
}
