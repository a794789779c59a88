using System.Collections.Generic;

//------------------------------------------
//
// ＡＳｔａｒ（経路探索クラス）
// マップのマスを上下左右に進む最短ルートを探す
//
//------------------------------------------
public class AStar
{
	//--------------------------------------------
	//
	// メンバー変数
	//
	//--------------------------------------------
	private Rpg				m_Rpg;			// ＲＰＧデータ（通行判定）
	private List<Point>		m_Path;			// ルート（0 がスタート）
	public	bool			Hit;			// ルートが見つかったかどうか

	// 上、右、下、左
	private static readonly int[] s_nDirX = { 0, 1, 0, -1 };
	private static readonly int[] s_nDirY = { -1, 0, 1, 0 };

	//--------------------------------------------
	//
	// コンストラクタ
	//
	//--------------------------------------------
	public AStar(Rpg rpg)
	{
		m_Rpg	= rpg;
		m_Path	= new List<Point>();
		Hit		= false;
	}

	//------------------------------------------------------
	//
	// 検索する
	// 引数　start		：		自分の位置（通行判定しない）
	// 引数　goal		：		目的の位置
	//
	//------------------------------------------------------
	public void Search(Point start, Point goal)
	{
		m_Path.Clear();
		Hit = false;

		// 開いたマスと、そこまでの歩数と、来た方向のマス
		Dictionary<long, int>	cost	= new Dictionary<long, int>();
		Dictionary<long, long>	from	= new Dictionary<long, long>();
		List<Point>				open	= new List<Point>();

		cost[Key(start.x, start.y)] = 0;
		open.Add(start.Clone());

		while (open.Count > 0) {
			// 推定コスト（歩数＋残りの距離）が最小のマス。同じなら先に開いたもの
			int nBest = 0;
			int nBestScore = int.MaxValue;
			for (int i = 0; i < open.Count; i++) {
				int nScore = cost[Key(open[i].x, open[i].y)] + Distance(open[i], goal);
				if (nScore < nBestScore) {
					nBest = i;
					nBestScore = nScore;
				}
			}
			Point now = open[nBest];
			open.RemoveAt(nBest);

			if (now.x == goal.x && now.y == goal.y) {
				// ゴールからスタートへたどって並べ直す
				long key = Key(now.x, now.y);
				m_Path.Add(now.Clone());
				while (from.ContainsKey(key)) {
					key = from[key];
					m_Path.Insert(0, new Point((int)(key >> 32), (int)(key & 0xffffffff)));
				}
				Hit = true;
				return;
			}

			int nCost = cost[Key(now.x, now.y)] + 1;
			for (int dir = 0; dir < 4; dir++) {
				int x = now.x + s_nDirX[dir];
				int y = now.y + s_nDirY[dir];
				long next = Key(x, y);
				if (cost.ContainsKey(next) && cost[next] <= nCost) {
					continue;
				}
				if (!m_Rpg.IsMove(x, y)) {
					continue;
				}
				cost[next] = nCost;
				from[next] = Key(now.x, now.y);
				open.Add(new Point(x, y));
			}
		}
	}

	//------------------------------------------------------
	//
	// ルートの最後に追加する
	//
	//------------------------------------------------------
	public void Add(Point point)
	{
		m_Path.Add(point);
	}

	//------------------------------------------------------
	//
	// ルートの nIndex 番目（0 がスタート）。最後より先は null
	//
	//------------------------------------------------------
	public Point GetPath(int nIndex)
	{
		if (!Hit || nIndex < 0 || nIndex >= m_Path.Count) {
			return null;
		}
		return m_Path[nIndex];
	}

	private static long Key(int x, int y)
	{
		return ((long)x << 32) | (uint)y;
	}

	private static int Distance(Point a, Point b)
	{
		return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);
	}
}
