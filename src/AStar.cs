/*
 * Finds a route on a grid, moving up, down, left and right, by asking Rpg.IsMove about every cell
 * except the start. Search clears the old route and Hit, then repeatedly takes the open cell with
 * the lowest score (steps so far plus Manhattan distance to the goal) and opens its four
 * neighbours. When it reaches the goal, it follows the came-from links back to fill m_Path with
 * the start first. The goal itself must pass IsMove unless it equals the start. If the open list
 * empties first, Hit stays false and GetPath gives null for every index.
 */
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
	/// <summary>
	/// The two tables are read with the same index, so index 0 is (0, -1): up is a smaller y.
	/// </summary>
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

		// マスごとの歩数と来たマス、開いたマス
		Dictionary<long, int>	nCost	= new Dictionary<long, int>();
		Dictionary<long, Point>	ptFrom	= new Dictionary<long, Point>();
		List<Point>				ptOpen	= new List<Point>();

		// The start gets cost 0 without an IsMove check, so a search from a blocked cell still
		// works.
		nCost[Key(start.x, start.y)] = 0;
		ptOpen.Add(start.Clone());

		while(ptOpen.Count > 0) {
			// 歩数＋残りの距離が最小のマス（同じなら先に開いたもの）
			int nBest = 0;
			int nBestScore = int.MaxValue;
			for(int i = 0; i < ptOpen.Count; i++) {
				Point pt = ptOpen[i];
				// For example, a cell reached in 3 steps that is 2 across and 4 down from the goal
				// scores 3 + 2 + 4 = 9.
				int nScore = nCost[Key(pt.x, pt.y)] + System.Math.Abs(pt.x - goal.x) + System.Math.Abs(pt.y - goal.y);
				if(nScore < nBestScore) {
					nBest = i;
					nBestScore = nScore;
				}
			}
			Point ptNow = ptOpen[nBest];
			ptOpen.RemoveAt(nBest);

			if(ptNow.Equals(goal)) {
				// ゴールからスタートへたどって並べる
				for(Point pt = ptNow; pt != null; ptFrom.TryGetValue(Key(pt.x, pt.y), out pt)) {
					m_Path.Insert(0, pt);
				}
				Hit = true;
				return;
			}

			int nStep = nCost[Key(ptNow.x, ptNow.y)] + 1;
			for(int i = 0; i < 4; i++) {
				int nX = ptNow.x + s_nDirX[i];
				int nY = ptNow.y + s_nDirY[i];
				long nKey = Key(nX, nY);
				// A cell already reached in as few or fewer steps is skipped. A cheaper route
				// overwrites its cost and link and adds the cell to the open list again.
				if(nCost.ContainsKey(nKey) && nCost[nKey] <= nStep) {
					continue;
				}
				if(!m_Rpg.IsMove(nX, nY)) {
					continue;
				}
				nCost[nKey] = nStep;
				ptFrom[nKey] = ptNow;
				ptOpen.Add(new Point(nX, nY));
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
		// Without a hit this returns null even after Add has put points in the route.
		if(!Hit || nIndex < 0 || nIndex >= m_Path.Count) {
			return null;
		}
		return m_Path[nIndex];
	}

	//------------------------------------------------------
	//
	// マスのキー
	//
	//------------------------------------------------------
	private static long Key(int x, int y)
	{
		// Casting y to uint keeps a negative y out of the high bits where x lives; for example,
		// (1, -1) becomes 0x00000001FFFFFFFF.
		return ((long)x << 32) | (uint)y;
	}
}
