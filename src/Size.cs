//-----------------------------------------------
// サイズ構造体
//-----------------------------------------------
public class Size
{
	/// <summary>
	/// Both members are value fields, so the MemberwiseClone in Clone yields a fully independent
	/// copy.
	/// </summary>
	public int	cx;
	public int	cy;
	
	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public Size(int w, int h)
	{
		cx = w;
		cy = h;
	}
	
	public Size()
	{
		cx = 0;
		cy = 0;
	}

	//-----------------------------------------------
	// [加工]
	//-----------------------------------------------
	public new Size Clone()
	{
		return (Size)MemberwiseClone();
	}
	
	//-----------------------------------------------
	// [判断]
	//-----------------------------------------------
	public bool Equals(Size size)
	{
		// This overloads object.Equals rather than overriding it, so == and collections still
		// compare references. The argument must not be null.
		return (cx==size.cx && cy==size.cy);
	}
}

//-----------------------------------------------
// サイズ構造体
//-----------------------------------------------
public class Size2
{
	public float	cx;
	public float	cy;
	
	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public Size2(float w, float h)
	{
		cx = w;
		cy = h;
	}
	
	public Size2()
	{
		cx = 0.0f;
		cy = 0.0f;
	}

	//-----------------------------------------------
	// [加工]
	//-----------------------------------------------
	public new Size2 Clone()
	{
		return (Size2)MemberwiseClone();
	}
	
	//-----------------------------------------------
	// [判断]
	//-----------------------------------------------
	public bool Equals(Size2 size)
	{
		// The floats are compared exactly, so two sizes reached by different arithmetic can differ
		// by rounding and test unequal.
		return (cx==size.cx && cy==size.cy);
	}
}
