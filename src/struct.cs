//--------------------------------------------------------------------
//
// 座標構造体
//
public class Point
{
	public int x;
	public int y;

	public Point(int x1, int y1)
	{
		x = x1;
		y = y1;
	}

	public Point()
	{
		x = 0;
		y = 0;
	}

	// 複製
	public Point Clone()
	{
		// Point is a class, so plain assignment shares one object. This copy holds its own x and
		// y.
		return (Point)MemberwiseClone();
	}

	// 等値演算子
	public bool Equals(Point point)
	{
		// Compares coordinates, not references. This is an overload, not an override of
		// object.Equals, so code that calls object.Equals still compares references. A null
		// argument throws.
		return (x == point.x && y == point.y);
	}

	/// <summary>
	/// Changes this point in place, so every holder of the same reference sees the move.
	/// </summary>
	public void	Offset(Point point)
	{
		x += point.x;
		y += point.y;
	}

	public void	Offset(int x1, int y1)
	{
		x += x1;
		y += y1;
	}
}

//--------------------------------------------------------------------
//
// 座標(float)構造体
//
public class Point2
{
	public float x;
	public float y;

	public Point2(float x1, float y1)
	{
		x = x1;
		y = y1;
	}

	public Point2()
	{
		x = 0;
		y = 0;
	}

	// 複製
	public Point2 Clone()
	{
		return (Point2)MemberwiseClone();
	}

	// 等値演算子
	public bool Equals(Point2 point)
	{
		// Uses exact float equality, so values that differ only by rounding compare as unequal.
		return (x == point.x && y == point.y);
	}

	public void	Offset(Point2 point)
	{
		x += point.x;
		y += point.y;
	}

	public void	Offset(float x1, float y1)
	{
		x += x1;
		y += y1;
	}
}

//--------------------------------------------------------------------
//
// 矩形構造体
//
public class RECT
{
	/// <summary>
	/// PtInRect treats right and bottom as exclusive edges.
	/// </summary>
	public int left;
	public int top;
	public int right;
	public int bottom;

	public RECT(int x1, int y1, int x2, int y2)
	{
		left   = x1;
		top    = y1;
		right  = x2;
		bottom = y2;
	}

	public RECT()
	{
		left   = 0;
		top    = 0;
		right  = 0;
		bottom = 0;
	}

	// 複製
	public RECT Clone()
	{
		return (RECT)MemberwiseClone();
	}

	//--------------------------------------------------------------------
	//
	// メンバ関数
	//
	//--------------------------------------------------------------------

	// RECT構造体がもつ幅を取得する
	public int Width()
	{
		// Gives a negative width when left is greater than right, until NormalizeRect swaps the
		// two.
		return right - left;
	}

	// RECT構造体がもつ高さを取得する
	public int Height()
	{
		return bottom - top;
	}

	// 
	// メンバの値をすべてゼロにする
	public void SetRECTEmpty()
	{
		left   = 0;
		top    = 0;
		right  = 0;
		bottom = 0;
	}

	// 
	// ptで指定される座標が、RECT構造体の示す矩形の内部にあるかどうかを判断する
	public bool PtInRect(Point point)
	{
		// The test is half-open. RECT(0,0,10,10) contains (0,0) and (9,9) but not (10,5).
		if(point.x >= left && point.x < right)
		{
			if(point.y >= top && point.y < bottom)
			{
				return true;
			}
		}
		return false;
	}

	// 
	// (x,y)で指定される座標が、RECT構造体の示す矩形の内部にあるかどうかを判断する
	public bool PtInRect(int x, int y)
	{
		if(x >= left && x < right)
		{
			if(y >= top && y < bottom)
			{
				return true;
			}
		}
		return false;
	}

	//
	// 指定したオフセットだけ、矩形を平行移動する。
	public void OffsetRect(Point point)
	{
		left   += point.x;
		right  += point.x;
		top    += point.y;
		bottom += point.y;
	}

	//
	// 指定したオフセットだけ、矩形を平行移動する。
	public void OffsetRect(int x, int y)
	{
		left   += x;
		right  += x;
		top    += y;
		bottom += y;
	}

	//
	// 矩形を膨張させる
	public void InflateRect(int x, int y)
	{
		// Grows both sides. InflateRect(2,1) on (0,0,10,10) gives (-2,-1,12,11), which is 14 wide
		// and 12 tall.
		left   -= x;
		right  += x;
		top    -= y;
		bottom += y;
	}

	//
	// 矩形を膨張させる
	public void InflateRect(Size size)
	{
		left   -= size.cx;
		right  += size.cx;
		top    -= size.cy;
		bottom += size.cy;
	}

	//
	// 矩形を膨張させる
	public void InflateRect(int x, int y, int x2, int y2)
	{
		// x and y push left and top outward, while x2 and y2 push right and bottom outward.
		left   -= x;
		right  += x2;
		top    -= y;
		bottom += y2;
	}

	//
	// 矩形を収縮させる
	public void DeflateRect(int x, int y)
	{
		// Shrinking by more than half the width leaves right below left, which gives a negative
		// width.
		left   += x;
		right  -= x;
		top    += y;
		bottom -= y;
	}

	//
	// 矩形を収縮させる
	public void DeflateRect(Size size)
	{
		left   += size.cx;
		right  -= size.cx;
		top    += size.cy;
		bottom -= size.cy;
	}

	//
	// 矩形を収縮させる
	public void DeflateRect(int x, int y, int x2, int y2)
	{
		left   += x;
		right  -= x2;
		top    += y;
		bottom -= y2;
	}

	//
	// 矩形の幅と高さが0かどうか調べる
	public bool IsRECTEmpty()
	{
		// Both sizes must be zero. (0,0,0,5) has zero width but is not treated as empty here.
		if(Width()==0 && Height()==0)
		{
			return true;
		}
		return false;
	}

	// 
	// ２つの矩形の和集合を求める
	public void UnionRect(RECT rc1, RECT rc2)
	{
		// Overwrites this rect with the smallest left and top and the largest right and bottom.
		// Empty inputs still count, so (0,0,0,0) and (5,5,10,10) give (0,0,10,10).
		if(rc1.left < rc2.left)
		{
			left = rc1.left;
		}
		else
		{
			left = rc2.left;
		}

		if(rc1.top < rc2.top)
		{
			top = rc1.top;
		}
		else
		{
			top = rc2.top;
		}

		if(rc1.right > rc2.right)
		{
			right = rc1.right;
		}
		else
		{
			right = rc2.right;
		}

		if(rc1.bottom > rc2.bottom)
		{
			bottom = rc1.bottom;
		}
		else
		{
			bottom = rc2.bottom;
		}
	}

	// 
	// ２つの矩形の領域の共通部分を求める
	public bool IntersectRect(RECT rc1, RECT rc2)
	{
		// Overwrites this rect even when the inputs do not overlap. (0,0,5,5) and (5,0,10,5) give
		// left 5 and right 5, a width of 0, so the result is false and touching edges do not
		// count.
		if(rc1.left > rc2.left)
		{
			left = rc1.left;
		}
		else
		{
			left = rc2.left;
		}

		if(rc1.top > rc2.top)
		{
			top = rc1.top;
		}
		else
		{
			top = rc2.top;
		}

		if(rc1.right < rc2.right)
		{
			right = rc1.right;
		}
		else
		{
			right = rc2.right;
		}

		if(rc1.bottom < rc2.bottom)
		{
			bottom = rc1.bottom;
		}
		else
		{
			bottom = rc2.bottom;
		}

		if(Width() <= 0)
		{
			return false;
		}

		if(Height() <= 0)
		{
			return false;
		}

		return true;
	}

	// 
	// 矩形の left と right、top と bottom の値が、逆転していないかどうかを調べる
	public void NormalizeRect()
	{
		// Swaps each reversed pair independently, so (10,0,2,5) becomes (2,0,10,5).
		int		a;
		if(left > right)
		{
			a = left;
			left = right;
			right = a;
		} 

		if(top > bottom)
		{
			a = top;
			top = bottom;
			bottom = a;
		} 
	}
}
