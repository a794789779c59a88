/*
 * Tracks moving map events. MoveEvent holds one event's step direction, the signed cell offset it
 * is heading for and the slip accumulated by Tick. MoveEventCtr keeps up to five of them in fixed
 * slots and is not running until Ready is called. Callers add moves, walk the active ones with
 * Next() then Next(previous), and delete finished ones, which resets the event's Change and
 * MoveEvent flags.
 */
using UnityEngine;

//========================================================================
// マップイベントを移動させる
//========================================================================
public class MoveEvent
{
	/// <summary>
	/// Directions run clockwise from up; Tick and both constructors key on these values.
	/// </summary>
	private const int UP    = 0;
	private const int RIGHT = 1;
	private const int DOWN  = 2;
	private const int LEFT  = 3;
	
	private Event   m_Event;             // 移動イベント
	private int     m_nMove;             // 移動向き

	// マスからマスへの移動に必要な構造体
	private Point2  m_ptSlip;            // スリップ量
	private Size    m_sizeGap;           // イベント座標との差
	
	public MoveEvent(Event e, int nMove)
	{
		m_Event  = e;
		m_nMove  = nMove;
	
		// マスからマスへの移動に必要な値を設定
		m_ptSlip = new Point2(0, 0);
		m_sizeGap = new Size(0, 0);
		if(nMove == UP)    m_sizeGap.cy = -1;
		if(nMove == RIGHT) m_sizeGap.cx = +1;
		if(nMove == DOWN)  m_sizeGap.cy = +1;
		// A valid nMove sets exactly one axis to ±1; any other value leaves the gap at (0, 0).
		if(nMove == LEFT)  m_sizeGap.cx = -1;
	}

	// 座標で移動（移動イベント）
	public MoveEvent(Event e, Point pos)
	{
		m_Event = e;
		m_ptSlip = new Point2(0, 0);
		// イベントの座標の差分を求めて移動向きを決める
		Point  pos2 = e.GetNowPos();
		Size    gap = new Size(pos.x - pos2.x, pos.y - pos2.y);
		m_sizeGap = gap.Clone();
		int nMove1 = (gap.cx < 0) ? LEFT : RIGHT;
		int nMove2 = (gap.cy < 0) ? UP   : DOWN;
		if(gap.cx < 0) gap.cx *= -1;
		if(gap.cy < 0) gap.cy *= -1;
		if(gap.cx >= gap.cy) m_nMove = nMove1;
		else                 m_nMove = nMove2;
	}
	
	public float SlipX { set { m_ptSlip.x = value; } get { return m_ptSlip.x; } }
	public float SlipY { set { m_ptSlip.y = value; } get { return m_ptSlip.y; } }
	
	public Point2 GetSlip() { return m_ptSlip; }
	public Event GetEvent() { return m_Event; }
	public int GetMove() { return m_nMove; }
	public void SetMove(int nMove) { m_nMove = nMove; }
	
	public Size GetGap() { return m_sizeGap.Clone(); }
	public void SetGap(Size sizeGap) { m_sizeGap = sizeGap.Clone(); }

	/// <summary>
	/// Adds slip to one axis per call; an unknown direction leaves the slip unchanged.
	/// </summary>
	public void Tick(float slip)
	{
		if(m_nMove == UP)    m_ptSlip.y -= slip;          // 注意：上にいくとyは一（マイナス）
		if(m_nMove == RIGHT) m_ptSlip.x += slip;
		if(m_nMove == DOWN)  m_ptSlip.y += slip;
		if(m_nMove == LEFT)  m_ptSlip.x -= slip;
	}
}

//========================================================================
// マップイベントを移動させる
//========================================================================
public class MoveEventCtr
{
	/// <summary>
	/// Fixed slot count; adds beyond it are logged and dropped.
	/// </summary>
	private const int	MAX_MOVE	= 5;

	private bool		m_bReady;
	private float       m_LastTime;
	private MoveEvent[] m_MoveEvent  = new MoveEvent[MAX_MOVE];
	
	public MoveEventCtr()
	{
		for(int i = 0; i < MAX_MOVE; i++){
			m_MoveEvent[i] = null;
		}
		m_bReady = false;
		m_LastTime = 0;
	}
	
	public void Clear()
	{
		m_bReady = false;
		for(int i = 0; i < MAX_MOVE; i++){
			m_MoveEvent[i] = null;
		}
		// Also stamps LastTime with the current time, unlike the constructor, which sets it to 0.
		m_LastTime = Time.time;
	}
	
	public bool IsEmpty()
	{
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] != null) return false;
		}
		return true;
	}
	
	public void Ready() { m_bReady = true; }
	
	public float LastTime { get { return m_LastTime; } }
	
	/// <summary>
	/// True only after Ready and while some slot is filled; Clear revokes readiness.
	/// </summary>
	public bool IsRun()
	{
		if(!m_bReady) return false;
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] != null) return true;
		}
		return false;
	}
	
	public bool IsHit(Event e)
	{
		if(e == null) return false;
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] != null && e == m_MoveEvent[i].GetEvent()) return true;
		}
		return false;
	}

	public MoveEvent Next(MoveEvent move)
	{
		// Iterates in slot order: with null it returns the first filled slot, otherwise the first
		// filled slot after move's slot. It returns null when none follows or move isn't held.
		int pos = MAX_MOVE;	// サイズを超えた
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] == null) continue;
			if(move != null){
				if(move == m_MoveEvent[i]){
					pos = i;
				}
				else if(i > pos){
					return m_MoveEvent[i];
				}
			}
			else {
				return m_MoveEvent[i];
			}
		}
		return null;
	}
	
	public MoveEvent Next()
	{
		return Next(null);
	}
	
	// 追加
	public void AddMoveEvent(Event e, int nMove)
	{
		for(int i = 0; i < MAX_MOVE; i++)
		{
			if(m_MoveEvent[i] == null)
			{
				m_MoveEvent[i] = new MoveEvent(e, nMove);
				return;
			}
		}
		Debug.Log("追加する場所がない <MoveEventCtr.AddMoveEvent>");
	}

	// 追加（移動イベント）
	public void AddMoveEvent(Event e, Point pos)
	{
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] == null){
				// Only this form sets the event's MoveEvent flag; DeleteMoveEvent clears it for
				// moves added either way.
				e.MoveEvent = true;
				m_MoveEvent[i] = new MoveEvent(e, pos);
				return;
			}
		}
		C.Trace("追加する場所がない ＜MoveEventCtr.AddMoveEvent＞\n");
	}
	
	// 削除
	public void DeleteMoveEvent(MoveEvent move)
	{
		for(int i = 0; i < MAX_MOVE; i++){
			if(m_MoveEvent[i] == null){
				continue;
			}
			if(move == m_MoveEvent[i]){
				Event e = m_MoveEvent[i].GetEvent();
				e.Change = false;
				e.MoveEvent = false;
				m_MoveEvent[i] = null;
				break;
			}
		}
	}
}
