//------------------------------------------
//
// ルート管理クラス
//
//------------------------------------------
public class RouteManager
{
	//--------------------------------------------
	//
	// メンバー変数
	//
	//--------------------------------------------
	private	AStar		m_AStar;		// ＡＳｔａｒ
	/// <summary>
	/// Index into the current path. Reset sets it to 0, GetRoute reads it, and NextRoute advances
	/// it before reading.
	/// </summary>
	private int			m_nNow;			// 現在のルート
	private	Rpg			m_Rpg;			// ＲＰＧデータ
	private Point		m_ptGoal;		// 最終目的地
	/// <summary>
	/// Set only when the goal tile is not walkable and a path to the neighbouring step was found
	/// with the goal appended to it.
	/// </summary>
	private bool		m_bTapEvent;	// タップしたときのみにチック処理させる場合に使用

	//--------------------------------------------
	//
	// コンストラクタ
	//
	//--------------------------------------------
	public RouteManager(Rpg rpg)
	{
		m_AStar		= new AStar(rpg);
		m_nNow		= 0;
		m_Rpg		= rpg;
		m_ptGoal	= new Point();
		m_bTapEvent	= false;
	}

	//--------------------------------------------
	//
	// プロパティ
	//
	//--------------------------------------------

	// 最終目的地
	public Point Goal{
		get{
			return m_ptGoal;
		}
	}

	// タップイベントかどうか
	public bool TapEvent{
		get{
			return m_bTapEvent;
		}
	}

	//------------------------------------------------------
	//
	// 検索開始
	// 引数　start		：		自分の位置
	// 引数　goal		：		目的の位置
	//
	//------------------------------------------------------
	public void Search(Point start, Point goal)
	{
		// Reset runs first, so an early return or a failed search leaves no hit and index 0 rather
		// than the previous route.
		Reset();

		Point Goal1 = null;
		bool bGoal = false;
		// For an unwalkable goal, the search targets the step that GetNextPos returns. If that
		// step is null, the method returns without searching, and m_ptGoal keeps its old value.
		if(!m_Rpg.IsMove(goal.x, goal.y)) {
			// ゴールが通行不可能なら一歩先を設定する
			Goal1 = m_Rpg.GetNextPos(start,goal);
			if(Goal1 == null) {
				return;
			}
			bGoal = true;
		}

		// 開始時間
		float fStart = UnityEngine.Time.realtimeSinceStartup;

		{
			if(!bGoal) {
				m_AStar.Search(start,goal);
			} else {
				m_AStar.Search(start,Goal1);
				if(m_AStar.Hit) {
					// ダミーを用意して、目的地を調整する
					m_AStar.Add(goal.Clone());
					m_bTapEvent = true;
				}
			}
		}

		// 目的地
		m_ptGoal = goal.Clone();
		// Logs the seconds the search took, measured with real time.
		UnityEngine.Debug.Log("AStar " + (UnityEngine.Time.realtimeSinceStartup - fStart));
	}

	//------------------------------------------------------
	//
	// 値をリセットする
	//
	//------------------------------------------------------
	public void Reset()
	{
		m_AStar.Hit	= false;	// ヒット
		m_nNow		= 0;	// カレント
		m_bTapEvent	= false;	// タップイベント
	}

	//------------------------------------------------------
	//
	// ヒットしたかどうか
	//
	//------------------------------------------------------
	public bool IsHit()
	{
		return (m_AStar.Hit);
	}

	//------------------------------------------------------
	//
	// カレントを取得
	//
	//------------------------------------------------------
	public Point GetRoute()
	{
		return m_AStar.GetPath(m_nNow);
	}

	//------------------------------------------------------
	//
	// 次を取得
	//
	//------------------------------------------------------
	public Point NextRoute()
	{
		// Because the index advances before the read, the first call after a search returns path
		// element 1. Element 0 comes from GetRoute.
		m_nNow ++;
		return m_AStar.GetPath(m_nNow);
	}
}
