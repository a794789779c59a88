/*
 * One warp destination; new ones start at (0,0) with top-left (-1,-1).
 */
using	UnityEngine;

public class Warp
{
	public string	strName;									// 名前
	public string	strMapName;									// マップの名前
	public Point	ptPos;										// 位置
	public Point	ptLeftup;									// 左上の座標

	public Warp()
	{
		strName   = string.Empty;
		strMapName = string.Empty;
		ptPos     = new Point( 0, 0 );
		ptLeftup  = new Point( -1, -1 );
	}
};
