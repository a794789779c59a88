/// <summary>
/// Keeps a fixed table of MAX_REVIVAL revival point entries. Each entry holds a map name, a
/// position and a left-up point. The constructor and Initialize reset every entry to a null name,
/// position (0,0) and left-up (-1,-1). Load fills the whole table from a stream in index order. The
/// copy constructor clones both points of each entry, so the two tables can change independently.
/// GetRevivalPoint asserts that the index is in range before reading.
/// </summary>
public class RevivalPointCtr
{
	///////////////////////////////////////////////////////////////
	// 定数
	//
	public const int MAX_REVIVAL = 100;		// 復帰位置情報の数

	///////////////////////////////////////////////////////////////
	// メンバー変数
	//
	private REVIVAL_POINT[] m_RevivalPoint = new REVIVAL_POINT[MAX_REVIVAL];	// 復帰位置情報

	///////////////////////////////////////////////////////////////
	//
	// 外部向け関数
	//
	///////////////////////////////////////////////////////////////

	// コンストラクタ
	public RevivalPointCtr()
	{
		for (int i = 0;i < MAX_REVIVAL;++i) {
			m_RevivalPoint[i].strMapName = null;
			m_RevivalPoint[i].ptPos = new Point(0,0);
			m_RevivalPoint[i].ptLeftup = new Point(-1,-1);
		}
	}

	// コピーコンストラクタ
	public RevivalPointCtr(RevivalPointCtr revival)
	{
		for (int i = 0;i < MAX_REVIVAL;++i) {
			m_RevivalPoint[i].strMapName = revival.m_RevivalPoint[i].strMapName;
			// The map name reference is shared because strings are immutable, but the points are
			// cloned because Point is a mutable class.
			m_RevivalPoint[i].ptPos      = revival.m_RevivalPoint[i].ptPos.Clone();
			m_RevivalPoint[i].ptLeftup   = revival.m_RevivalPoint[i].ptLeftup.Clone();
		}
	}

	// 復帰位置情報を取得
	public REVIVAL_POINT GetRevivalPoint(int nID)
	{
		C.ASSERT(nID >= 0 && nID < MAX_REVIVAL);
		return m_RevivalPoint[nID];
	}

	// 初期化
	public void Initialize()
	{
		for (int i = 0;i < MAX_REVIVAL;++i) {
			m_RevivalPoint[i].strMapName = null;
			m_RevivalPoint[i].ptPos = new Point(0,0);
			m_RevivalPoint[i].ptLeftup = new Point(-1,-1);
		}
	}

	// データを読み取る
	public bool Load(System.IO.BinaryReader br)
	{
		// The stream must hold exactly 100 records of name, position and left-up in that order.
		// Returning true does not depend on what was read.
		for (int i = 0;i < MAX_REVIVAL;++i) {
			m_RevivalPoint[i].strMapName = Conv.ReadStr(br);
			m_RevivalPoint[i].ptPos      = Conv.ReadPoint(br);
			m_RevivalPoint[i].ptLeftup   = Conv.ReadPoint(br);
		}

		return true;
	}

}
