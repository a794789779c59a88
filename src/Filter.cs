/// <summary>
/// Holds a screen filter: an area, a transparency percentage, a colour and border settings, filled
/// by the copy constructor or by Load.
/// </summary>
public class Filter
{

	private RECT  m_rcArea;	// 範囲
	private int   m_nPer;		// 透明度パーセンテージ
	private COLOR m_clrArea;	// フィルター色

    private bool m_bBore;	// 枠フラグ
    private int m_nType;
    private RECT m_rcBore;
    private int m_nBand;
    private int m_nRound;

	// 生成処理
	public Filter() {
		// Defaults cover a 540 by 960 area at 50 percent in black, with no border.
		m_rcArea = new RECT(0, 0, 540, 960);
		m_nPer = 50;
    	m_clrArea = new COLOR(0, 0, 0);
    	m_bBore = false;
    	m_nType = 0;
    	m_rcBore = new RECT();
    	m_nBand = 0;
    	m_nRound = 0;
	}


	// 生成処理
    public Filter(Filter filter)
    {
    	m_rcArea = filter.m_rcArea.Clone();
		m_nPer = filter.m_nPer;
    	m_clrArea = filter.m_clrArea.Clone();
	    
	    m_bBore = filter.m_bBore;
	    m_nType = filter.m_nType;
	    m_rcBore = filter.m_rcBore.Clone();
	    m_nBand = filter.m_nBand;
	    m_nRound = filter.m_nRound;
    }


	// スクリプトファイルからデータをロードする
    public void Load(System.IO.BinaryReader br)
    {

        // Fields are read in this fixed order, which must match the script file layout.
        m_rcArea = Conv.ReadRect(br);
        m_nPer = Conv.ReadInt(br);
        m_clrArea = Conv.ReadColor(br);

        m_bBore = Conv.ReadBool(br);
        m_nType = Conv.ReadInt(br);
        m_rcBore = Conv.ReadRect(br);
        m_nBand = Conv.ReadInt(br);
        m_nRound = Conv.ReadInt(br);

	}

}
