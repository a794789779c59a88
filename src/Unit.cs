/*
 * Records one map unit: its layer type (map, upper or route), grid coordinates, the displayed cell
 * ID, a check flag and the GameObject that shows it. Only Type is read-only. The constructor
 * leaves GameObject null and Check false.
 */
using System;
using UnityEngine;

public class Unit
{
	public	const	int	MAP		=	0;
	public	const	int	UPPER	=	1;
	public	const	int	ROUTE	=	2;

	private	GameObject	m_GameObject;

	private	int			m_nType;						// マップ内のユニットのタイプ
	private	int		    m_X, m_Y;						// マップ内の座標
	private	int			m_nID;							// 表示しているID番号
	private	bool		m_bCheck;						// 使用中かどうか

	public Unit( int nType, int x, int y, int nID )
	{
		m_nType = nType;
		m_X     = x;
		m_Y     = y;
		m_nID   = nID;
	}

	public GameObject GameObject
	{
		get{
			return m_GameObject;
		}
		set{
			m_GameObject = value;
		}
	}

	public int Type
	{
		get{
			return m_nType;
		}
	}

	public int X
	{
		get{
			return m_X;
		}
		set{
			m_X = value;
		}
	}

	public int Y
	{
		get{
			return m_Y;
		}
		set{
			m_Y = value;
		}
	}

	public int ID
	{
		get{
			return m_nID;
		}
		set{
			m_nID = value;
		}
	}
	public bool Check
	{
		get{
			return m_bCheck;
		}
		set{
			m_bCheck = value;
		}
	}
}
