/*
 * Stores one treasure slot: an item ID or negative marker, a data value and a closed flag; new
 * slots start empty and closed.
 */
using UnityEngine;

public class Treasure
{
	public	const int	DELETED	=	-1;							// 消去
	public	const int	EMPTY	=	-2;							// 空
	public	const int	MONEY	=	-3;							// お金

	public int		m_nID;											// ID
	public int		m_nData;										// データ
	public bool		m_bClose;										// 閉じているかどうか

	public Treasure()
	{
		m_nID    = EMPTY;
		m_nData  = 0;
		m_bClose = true;
	}
}
