/// <summary>
/// Holds one topic screen: a background image name, its area rectangle, a position type, and up to
/// ten text entries and ten picture entries. The default constructor resets all ten slots of both
/// arrays. The copy constructor and Load fill only the first m_nTextNum and m_nPictureNum slots.
/// Clone is used for the area, positions and colours, while strings are assigned directly. Load
/// reads fields in a fixed order: image name, area, type, text count and each text's flag, point,
/// height, gap, colour, font and text, then picture count and each picture's flag, point and name.
/// Load asserts both counts in 0..MAX_NUM, and a count of zero skips that loop.
/// </summary>
public class Topic
{
	private const int	MAX_NUM		= 10;
	private const int	BOARD_NUM	= 2;

	public string	m_strImage;				// 背景（PNG）	空白（拡張子なし）なら背景画像表示なし
	public RECT		m_rcArea;				// 画像部分の大きさ
	public int		m_nType;				// 表示位置（０＝中央、１＝上、２＝下）
	//文章と画像の数
	private int		m_nTextNum;				// 文章数　＝ 追加する数
	private int		m_nPictureNum;			// 画像数　＝ 追加する数

	// 文字列
	private TOPIC_TEXT[]	m_Text = new TOPIC_TEXT[MAX_NUM];

	// 画像
	private TOPIC_PICTURE[]	m_Picture = new TOPIC_PICTURE[MAX_NUM];

	// 話題表示情報
	public Topic()
	{
		m_strImage  = string.Empty;
		m_rcArea    = new RECT();
		m_nType     = 0;

		m_nTextNum    = 0;
		m_nPictureNum  = 0;

		for( int i = 0; i < MAX_NUM; i++ ){
			ResetText( i );
			ResetPicture( i );
		}

	}

	// 話題表示情報
	public Topic( Topic topic )
	{
		m_strImage  = topic.m_strImage;
		m_rcArea    = topic.m_rcArea.Clone();
		m_nType     = topic.m_nType;

		m_nTextNum	= topic.m_nTextNum;
		m_nPictureNum	= topic.m_nPictureNum;

		for( int i = 0; i < m_nTextNum; i++ ){
			m_Text[i].bValid     = topic.m_Text[i].bValid;
			m_Text[i].ptPos      = topic.m_Text[i].ptPos.Clone();
			m_Text[i].nHeight    = topic.m_Text[i].nHeight;
			m_Text[i].nGap       = topic.m_Text[i].nGap;
			m_Text[i].clrText    = topic.m_Text[i].clrText.Clone();
			m_Text[i].strFont    = topic.m_Text[i].strFont;
			m_Text[i].strText    = topic.m_Text[i].strText;
		}

		for( int i = 0; i < m_nPictureNum; i++ ){
			m_Picture[i].bValid  = topic.m_Picture[i].bValid;
			m_Picture[i].ptPos   = topic.m_Picture[i].ptPos.Clone();
			m_Picture[i].strName = topic.m_Picture[i].strName;
		}
	}

	private void ResetText( int nID )
	{
		C.ASSERT( nID >= 0 && nID < MAX_NUM );
		
		m_Text[nID].bValid     = true;
		m_Text[nID].ptPos      = new Point();
		m_Text[nID].nHeight    = 0;
		m_Text[nID].nGap       = 0;
		m_Text[nID].clrText    = new COLOR( 255, 255, 255 );
		m_Text[nID].strFont    = string.Empty;
		m_Text[nID].strText    = string.Empty;
	}

	private void ResetPicture( int nID )
	{
		C.ASSERT( nID >= 0 && nID < MAX_NUM );
		
		m_Picture[nID].bValid  = true;
		m_Picture[nID].ptPos   = new Point();
		m_Picture[nID].strName = string.Empty;
	}

	public void Load( System.IO.BinaryReader br )
	{
		m_strImage = Conv.ReadStr( br );
		m_rcArea   = Conv.ReadRect( br );
		m_nType    = Conv.ReadInt( br );

		// 文章の追加
		m_nTextNum = Conv.ReadInt( br );
		C.ASSERT( m_nTextNum >= 0 && m_nTextNum <= MAX_NUM );
		for( int i = 0; i < m_nTextNum; i++ ){
			m_Text[i].bValid     = Conv.ReadBool( br );
			m_Text[i].ptPos      = Conv.ReadPoint( br );
			m_Text[i].nHeight    = Conv.ReadInt( br );
			m_Text[i].nGap       = Conv.ReadInt( br );
			m_Text[i].clrText    = Conv.ReadColor( br );
			m_Text[i].strFont    = Conv.ReadStr( br );
			m_Text[i].strText    = Conv.ReadStr( br );
		}

		// イメージの追加
		m_nPictureNum = Conv.ReadInt( br ); 
		C.ASSERT( m_nPictureNum >= 0 && m_nPictureNum <= MAX_NUM );
		for( int i = 0; i < m_nPictureNum; i++ ){
			m_Picture[i].bValid  = Conv.ReadBool( br );
			m_Picture[i].ptPos   = Conv.ReadPoint( br );
			m_Picture[i].strName = Conv.ReadStr( br );
		}
	}
};
