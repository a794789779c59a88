/*
 * Builds the minimap around the current view, picks character and emotion sprites and their screen
 * positions, and moves the player, party and scripted moving events one tile at a time.
 * RefreshMiniMap reads the area, upper-layer, footprint and event tables to fill m_MiniMapManager.
 * CheckPattern advances frame counters on timers, and GetEventSprite reads those counters.
 * TickMoveChara and TickMoveEvent turn elapsed time into sub-tile slip in the range -1..1, and
 * GetEventPosition adds that slip to the grid position. Map coordinates are committed only when
 * the slip reaches a full tile.
 */
using System;
using UnityEngine;

/// <summary>
/// ＲＰＧ
/// </summary>
public partial class Rpg : Map
{
	public void RefreshMiniMap()
	{
		// ミニマップが変わるタイミングでミニマップをリセットする場合、
		// この一行のみで済むハズ。
		m_MiniMapManager.Reset();
		Size size = m_MiniMapManager.MiniMapSize;
		Point pt = new Point();
		int id, num;
		EventRoot er;
		Event ev;
		// Start with a window of minimap size at the view's top-left, then centre it on the view:
		// a 20-wide minimap over a 10-wide view shifts left by (20-10)/2 = 5.
		RECT rect = new RECT( m_ptLeftup.x, m_ptLeftup.y, m_ptLeftup.x + size.cx, m_ptLeftup.y + size.cy );
		rect.OffsetRect( -(size.cx - m_sizeView.cx) / 2, -(size.cy - m_sizeView.cy) / 2 );

		int nArea = m_AreaData[m_ptNow.y, m_ptNow.x];
		// 0xfe marks a border cell, so the player's area is taken from the first neighbour that
		// has a real area.
		if ( nArea == 0xfe )
		{
			// 補正をして範囲を決める。
			nArea = GetNextArea( m_ptNow );
		}
		
		int[,] cell = m_MiniMapManager.GetValidTbl();
		for ( int y = 0; y < size.cy; y++ )
		{
			for ( int x = 0; x < size.cx; x++ )
			{
				cell[y, x] = 0;								// 未表示
			}
		}

		// この判定は「縁取り」を立てるための判定
		if ( nArea == 0xff )
		{
			// No area (0xff): the cell table stays all zero and the reset manager is never
			// enabled, so nothing is shown.
			return;
		}
		// Edge offsets as used below: 0 top, 1 right, 2 bottom, 3 left.
		int[] offset = new int[4];
		for ( int i = 0; i < 4; i++ )
		{
			offset[i] = 0;
		}
		const int ABLE_RANGE = 4;
		int subrangeMax = ABLE_RANGE;
		// ミニマップを「経線方向 4x「ビュー領域の経線方向」」で判定する
		for ( int subrange = 0; subrange < subrangeMax; subrange++ )
		{
			for ( int x = 0; x < size.cx; x++ )
			{
				if ( (rect.left + x < 0) || (rect.left + x >= m_sizeMap.cx) )		continue;
				if ( (rect.top + subrange < 0) || (rect.top  + subrange >= m_sizeMap.cy) )		continue;
				if ( (rect.bottom - subrange - 1 < 0) || (rect.bottom - subrange - 1 >= m_sizeMap.cy) )	continue;

				// subrange counts upward, so each offset ends as the deepest row or column (up to
				// 4) that holds a foreign area, plus one; foreign cells at depth 0 and 2 give 3.
				if ( nArea != m_AreaData[rect.top + subrange, rect.left + x] )
				{
					offset[0] = subrange + 1;
				}
				if ( nArea != m_AreaData[rect.bottom - subrange - 1, rect.left + x] )
				{
					offset[2] = subrange + 1;
				}
			}
		}
		// ミニマップを「緯線方法 4x「ビュー領域の緯線方向」」で判定する
		for ( int subrange = 0; subrange < subrangeMax; subrange++ )
		{
			for ( int y = 0; y < size.cy; y++ )
			{
				if ( (rect.left + subrange < 0) || (rect.left + subrange >= m_sizeMap.cx) )			continue;
				if ( (rect.top + y < 0) || (rect.top + y >= m_sizeMap.cy) )							continue;
				if ( (rect.right - subrange - 1 < 0) || (rect.right - subrange - 1 >= m_sizeMap.cx) )	continue;

				if ( nArea != m_AreaData[rect.top + y, rect.left + subrange] )
				{
					offset[3] = subrange + 1;
				}
				if ( nArea != m_AreaData[rect.top + y, rect.right - subrange - 1] )
				{
					offset[1] = subrange + 1;
				}
			}
		}
		// 補正値判定
		if ( offset[0] * offset[2] == 0 )
		{
			if ( offset[0] > 0 )
			{
				rect.OffsetRect( 0,  offset[0]);
			}
			if ( offset[2] > 0 )
			{
				rect.OffsetRect( 0, -offset[2]);
			}
		}
		if ( offset[1] * offset[3] == 0 )
		{
			if ( offset[1] > 0 )
			{
				rect.OffsetRect(-offset[1], 0);
			}
			if ( offset[3] > 0 )
			{
				rect.OffsetRect( offset[3], 0);
			}
		}

		// 座標が含まれるページを作る
		for ( int y = 0; y < size.cy; y++ )
		{
			for ( int x = 0; x < size.cx; x++ )
			{
				if ( (rect.left + x < 0) || (rect.left + x >= m_sizeMap.cx) )		continue;
				if ( (rect.top  + y < 0) || (rect.top  + y >= m_sizeMap.cy) )		continue;

				// ミニマップには合った
				if ( nArea == m_AreaData[rect.top + y, rect.left + x] )
				{
					// Bit 1 marks a cell of the player's area; only cells left at 0 are blanked
					// later.
					cell[y, x] |= 1;
				}
				// 範囲外のページには前ページを参照
				if ( m_AreaData[rect.top + y, rect.left + x] == 0xfe )
				{
					// Border cells that touch the area take a shape code from 2 to 13, replacing
					// the area bit. Code 0 leaves the cell as it was.
					int bent = GetBorderLine( rect.left + x, rect.top + y, nArea );
					if ( bent >= 2 )
					{
						cell[y, x] = bent;
					}
				}
			}
		}

        
        // ミニマップチェック
        // 入場禁止も通れないページと同じ扱い
        int px, py;
		// キャラが乗っている場所を走査
		px = m_ptNow.x - rect.left;
		py = m_ptNow.y - rect.top;
		// Characters standing on a border cell with code 2 are not added as minimap pieces.
		if ( cell[py, px] != 2 )
		{
			m_MiniMapManager.Add( new Mini( 2, px, py, m_Chara ) );
		}
		// パーティ表示
		if ( m_nPartyNum > 0 )
		{
			px = m_ptParty[0].x - rect.left;
			py = m_ptParty[0].y - rect.top;
			if ( (m_ptNow.x != m_ptParty[0].x) || (m_ptNow.y != m_ptParty[0].y) )
			{
				if ( cell[py, px] != 2 )
				{
					m_MiniMapManager.Add( new Mini( 2, px, py, m_Party[0] ) );
				}
			}
		}
		if ( m_bRadio )
		{
			// m_ElsePT is read for two entries when a party exists, otherwise for one. Only
			// entries inside the window are added.
			int num2 = (m_nPartyNum > 0) ? 2 : 1;
			for ( int i = 0; i < num2; i++ )
			{
				px = m_ElsePT[i].GetNowPos().x - rect.left;
				py = m_ElsePT[i].GetNowPos().y - rect.top;
				if ( (px >= 0) && (px < size.cx) && (py >= 0) && (py < size.cy) )
				{
					if ( cell[py, px] != 2 )
					{
						m_MiniMapManager.Add( new Mini( 2, px, py, m_ElsePT[i] ) );
					}
				}
			}
		}
		for ( int y = 0; y < size.cy; y++ )
		{
			for ( int x = 0; x < size.cx; x++ )
			{
				pt.x = rect.left + x;
				pt.y = rect.top + y;

				// -1 asks the manager to draw nothing for that slot.
				if ( (pt.x < 0) || (pt.x >= m_sizeMap.cx) || (pt.y < 0) || (pt.y >= m_sizeMap.cy) )	{ m_MiniMapManager.SetMiniMap( x, y, -1 ); continue; }
				if (cell[y, x] == 0)				{ m_MiniMapManager.SetMiniMap( x, y, -1 ); continue; }
				if (cell[y, x] >= 2)
				{
					m_MiniMapManager.SetBorder( x, y, cell[y, x] );
				}

				id = GetCellID( pt.x, pt.y );
				// A nonzero m_nNullCell names a tile id that is drawn blank.
				if ( (m_nNullCell != 0) && (m_nNullCell == id) )
				{
					m_MiniMapManager.SetMiniMap( x, y, -1 );
				}
				else
				{
					m_MiniMapManager.SetMiniMap( x, y, id );
				}

				// Border cells get the tile and border only, with no upper tile, footprint or
				// event.
				if (cell[y, x] >= 2)	continue;

				// 重複は描かない
				id = m_UpperData[pt.y, pt.x];
				// 0xff means no upper tile. Upper tiles whose move value is 2 are added as kind 3,
				// all others as kind 1.
				if ( id != 0xff )
				{
					if ( m_CellTbl2[id].move != 2 )
					{
						m_MiniMapManager.Add( new Mini( 1, x, y, id ) );
					}
					else
					{
						m_MiniMapManager.Add( new Mini( 3, x, y, id ) );
					}
				}

				if ( m_bAsiatoON && (m_AsiatoData != null) && m_AsiatoData[pt.y, pt.x] )
				{
					m_MiniMapManager.Add( new Mini( 4, x, y, 0 ) );
				}

				num = m_EventCtr.GetNumber( pt.x, pt.y );
				if ( num == -1 )	continue;

				er = m_EventCtr.GetEventRoot( num );

				C.ASSERT( er != null );

				ev = GetRealEvent( er );
				if ( ev == null )	continue;

				{
					Point ptWork = ev.GetNowPos();
					// An event can be registered at this cell while standing elsewhere. It is
					// skipped once its current position leaves the window.
					if ( (ptWork.x < rect.left) || (ptWork.x >= rect.right) || (ptWork.y < rect.top) || (ptWork.y >= rect.bottom) )
					{
						continue;
					}
				}

				if ( ev.Type == Event.TYPE.UPPER )
				{
					if ( m_CellTbl2[ev.TypeData].move != 2 )
					{
						m_MiniMapManager.Add( new Mini( 1, x, y, ev.TypeData ) );
					}
					else
					{
						m_MiniMapManager.Add( new Mini( 3, x, y, ev.TypeData ) );
					}
					continue;
				}
				else if ( ev.Type == Event.TYPE.MOVE_PASS )
				{
					// id still holds the upper-layer value read above. Without an upper tile, the
					// ground tile id is used instead, with the extra argument 0.
					if ( id != 0xff )
					{
						m_MiniMapManager.Add( new Mini( 3, x, y, id ) );
					}
					else
					{
						id = GetCellID( pt.x, pt.y );
						m_MiniMapManager.Add( new Mini( 3, x, y, id, 0 ) );
					}
					continue;
				}

				// Other events are placed at their own current position, not at the scanned cell.
				px = ev.GetNowPos().x - rect.left;
				py = ev.GetNowPos().y - rect.top;

				m_MiniMapManager.Add( new Mini( 2, px, py, ev ) );
			}
		}

		m_MiniMapManager.Enabled( true );
		m_MiniMapManager.SetLeftup( rect.left, rect.top );
		m_MiniMapManager.SetColor( m_CharaCtr.m_clrGame );
	}
	/// <summary>
	/// Returns the area of the first in-map neighbour among m_ptDir entries 0–3 whose value is
	/// below 0xfe, or 0xff if none has one.
	/// </summary>
	int GetNextArea(Point pos)
	{
		int nArea = 0xff;
		Point pt = new Point();
		for (int i=0; i<4; i++) {
			pt.x = pos.x + m_ptDir[i].x;
			pt.y = pos.y + m_ptDir[i].y;
			if (pt.x < 0 || pt.x >= m_sizeMap.cx ||
				pt.y < 0 || pt.y >= m_sizeMap.cy) {
				continue;
			}
			if (m_AreaData[pt.y,pt.x] < 0xfe) {
				nArea = m_AreaData[pt.y,pt.x];
				break;
			}
		}

		return nArea;
	}
	/// <summary>
	/// Gives a border cell a shape code from which neighbours belong to nArea, using m_bTemp as
	/// scratch. One matching neighbour in m_ptDir entries 0–3 gives 2–5. Two or more give 10–13 for
	/// the listed pairs, and the first listed pair wins. Only when none of the first four match are
	/// entries 4–7 checked, giving 6–9. For example, matches only at entries 0 and 2 form no listed
	/// pair and return 0, which callers treat as no border.
	/// </summary>
	int GetBorderLine(int x, int y, int nArea)
	{
		int nCount = 0;
		for (int i=0; i<4; i++) {
			m_bTemp[i] = false;
			if (x+m_ptDir[i].x < 0 || x+m_ptDir[i].x >= m_sizeMap.cx ||
				y+m_ptDir[i].y < 0 || y+m_ptDir[i].y >= m_sizeMap.cy) {
				continue;
			}
			if (m_AreaData[y+m_ptDir[i].y,x+m_ptDir[i].x] == nArea) {
				m_bTemp[i] = true;
				nCount++;
			}
		}

		if (nCount == 1) {
			if (m_bTemp[2]) {
				return 2;
			}
			if (m_bTemp[3]) {
				return 3;
			}
			if (m_bTemp[0]) {
				return 4;
			}
			if (m_bTemp[1]) {
				return 5;
			}
		}
		if (nCount >= 2) {
			if (m_bTemp[2] && m_bTemp[3]) {
				return 10;
			}
			if (m_bTemp[0] && m_bTemp[3]) {
				return 11;
			}
			if (m_bTemp[0] && m_bTemp[1]) {
				return 12;
			}
			if (m_bTemp[2] && m_bTemp[1]) {
				return 13;
			}
		}
		// Any orthogonal match that formed no listed shape returns 0 here, without checking
		// entries 4–7.
		if (nCount > 0) {
			return 0;
		}

		for (int i=4; i<8; i++) {
			m_bTemp[i] = false;
			if (x+m_ptDir[i].x < 0 || x+m_ptDir[i].x >= m_sizeMap.cx ||
				y+m_ptDir[i].y < 0 || y+m_ptDir[i].y >= m_sizeMap.cy) {
				continue;
			}
			if (m_AreaData[y+m_ptDir[i].y,x+m_ptDir[i].x] == nArea) {
				m_bTemp[i] = true;
				nCount++;
			}
		}

		if (m_bTemp[6]) {
			return 6;
		}
		if (m_bTemp[7]) {
			return 7;
		}
		if (m_bTemp[4]) {
			return 8;
		}
		if (m_bTemp[5]) {
			return 9;
		}

		return 0;
	}
	public Sprite GetEventSprite(Event e)
	{
		// Chara -1 means no character graphic. Values of 100 and up select the second sheet.
		C.ASSERT(e.Chara >= -1 && e.Chara < MAX_CHARA);

		// トレジャー
		if ( e.Type == Event.TYPE.TREASURE )
		{
			int id = 0;
			Treasure tr = m_TreasureCtr.GetTreasure( e.TypeData );
			C.ASSERT( tr != null );
			// Treasure sprites come from the upper manager: cell 0 while closed, cell 1 once
			// opened.
			if ( !tr.m_bClose )	id++;
			return m_UpperManager.GetCell( id );
		}
		
		if (e.Chara == -1) {
			return null;
		}

		int num0, num1;
		int nWork = 0;
		int nUeNo = 0;
		if (e.Chara < 100) {
			num0 = 0;
			num1 = e.Chara;
		}
		else {
			num0 = 1;
			num1 = e.Chara - 100;
			// Second-sheet characters start m_nChrArea*4 rows further down the same m_CharaCell
			// array.
			nUeNo = m_nChrArea * 4;
		}

		int nPattern;

		if (!e.Hold) {
			nPattern = m_nEventPattern[num0];
		}
		else {
			nPattern = m_nHoldEventPattern[num0];
		}

		// The player and party members use the player pattern, not the shared event pattern.
		if (e == m_Chara) {
			nPattern = m_nPattern;
		}
		for (int i=0; i<m_nPartyNum; i++) {
			if (e == m_Party[i]) {
				nPattern = m_nPattern;
			}
		}

		int x;
		// Each character is 3 frames wide in mode 1 (pattern -1..1 maps to 0..2) and 2 frames wide
		// otherwise, with 4 rows for the directions. For example, with cx=12, mode 1, Chara 5,
		// pattern 0 and Dir 2: x=4, column 3+1=4, row 4+2=6, index 4+6*12=76.
		if (m_ChrAction[num0] == 1) {
			x = (m_sizeCharaCell.cx/3);
			nWork = (num1%x) * 3 + nPattern + 1;
		}
		else {
			x = (m_sizeCharaCell.cx/2);
			nWork = (num1%x) * 2 + nPattern;
		}

		nUeNo += (num1/x)*4 + e.Dir;
		int num = nWork + nUeNo * m_sizeCharaCell.cx;

		return m_CharaCell[num];
	}
	
	public Vector2 GetEventPosition(Event e)
	{
		// Starts from the transform to keep its z. x and y are replaced below.
		Vector2 ret = e.GameObject.transform.position;
		
		ret.x = e.GetNowPos().x - m_ptLeftup.x;
		// Flips y so map row 0 is the top: in a 10-row view, a relative row of 0 becomes y=9. Slip
		// y is subtracted for the same reason.
		ret.y = (m_sizeView.cy - (e.GetNowPos().y - m_ptLeftup.y)) - 1;

		// While scripted moves run, every character uses its own event slip.
		if ( m_MoveEventCtr.IsRun() )
		{
			ret.x += Map.m_ptView.x;
			ret.y += Map.m_ptView.y;
			
			ret.x += e.SlipX;
			ret.y -= e.SlipY;

			return ret;
		}

		if ( e.Party )
		{
			for ( int i = 0; i < m_nPartyNum; i++ )
			{
				if ( e == m_Party[i] )
				{
					// During automatic map movement, the player and party follow the scroll offset
					// instead of their walking slip.
					if ( m_bAutoMoveMap )
					{
						ret.x += Map.m_ptView.x;
						ret.y += Map.m_ptView.y;
					}
					else
					{
						ret.x += m_ptPartySlip[i].x;
						ret.y -= m_ptPartySlip[i].y;
					}
				}
			}
		}
		else if ( e == m_Chara )
		{
			if ( m_bAutoMoveMap )
			{
				ret.x += Map.m_ptView.x;
				ret.y += Map.m_ptView.y;
			}
			else
			{
				ret.x += m_ptSlip.x;
				ret.y -= m_ptSlip.y;
			}
		}
		else
		{
			ret.x += Map.m_ptView.x;
			ret.y += Map.m_ptView.y;
			
			ret.x += e.SlipX;
			ret.y -= e.SlipY;
		}
		
		return ret;
	}

	public Sprite GetEmotionSprite(int nID, int nPattern)
	{
		C.ASSERT(nID >= 0);
		C.ASSERT((nPattern >= -1) && (nPattern <= 1));

		int x, y;

		// The emotion sheet holds 5 characters per row, each 3 frames wide. nID 7 with pattern 0
		// gives x=2*3+1=7, y=1, index 7+cx.
		const int nMaxSpriteX = 5;

		x  = (nID % nMaxSpriteX) * 3;			// 1キャラ３枚
		x += nPattern + 1;
		y  = (nID / nMaxSpriteX);

		int num = (x + y * m_sizeEmotionCell.cx);

		return m_EmotionCell[num];
	}

	public Vector2 GetEmotionPosition(Event e)
	{
		Vector2 ret = GetEventPosition(e);

		// The emotion is drawn 1.2 units above the character.
		ret.y += 1.2f;

		return ret;
	}

	public void CheckPattern()
	{
		CheckPatternChara();
		CheckPatternEvent();
	}
	public void CheckPatternChara()
	{
		// フレームで更新してたんだけど、フレームじゃなくて
		// 時間で切り替わるように修正。理由はネクサスの場合は
		// フレームだと更新が追いつかない
		if (m_State != STATE.NORMAL) {
			// Outside NORMAL, the current script step runs here on every call. Results above
			// ALL_MESSAGE_END skip animation for that call.
			if (m_Now == null) {
				return;
			}
			EXE_RETURN ret = (EXE_RETURN)m_Now.Exec();
			if (ret > EXE_RETURN.ALL_MESSAGE_END) {
				return;
			}
		}

		int nMode;
		// Characters on the second sheet use the opposite frame mode.
		if (m_Chara.Chara < 100)	{ nMode = m_ChrAction[0]; }
		else						{ nMode = ((m_ChrAction[0] == 0) ? 1 : 0); }

		// A zero timestamp means the timer is unset. It starts now, so the first flip waits a full
		// interval.
		if ( s_CheckPtnChara == 0 )
		{
			s_CheckPtnChara = Time.time;
		}
		float flg;
		// Three-frame mode flips every 0.25 s, the other mode every 0.5 s.
		if ( nMode == 1 )	flg = 0.25f;
		else				flg = 0.5f;
		if ( Time.time - s_CheckPtnChara >= flg )
		{
			ChangePattern(nMode);

			m_Chara.Change = true;
			m_Chara.Hold   = false;
			for ( int i = 0; i < m_nPartyNum; i++ )
			{
				m_Party[i].Change = true;
				m_Party[i].Hold   = false;
			}

			// 現在時刻を記憶

			s_CheckPtnChara = Time.time;
		}
	}
	public void CheckPatternEvent()
	{
		// Each sheet (0 and 1) has its own frame counter and timer.
		for ( int i = 0; i < 2; i++ )
		{
			// フレームで更新してたんだけど、フレームじゃなくて
			// 時間で切り替わるように修正。理由はネクサスの場合は
			// フレームだと更新が追いつかない
			if ( s_CheckPtnEvent[i] == 0 )
			{
				s_CheckPtnEvent[i] = Time.time;
			}
			float flg;
			if ( m_ChrAction[i] == 1 )	flg = 0.25f;
			else						flg = 0.5f;
			if ( Time.time - s_CheckPtnEvent[i] >= flg )
			{
				ChangeEventPattern( i );

				// In NORMAL, every event is refreshed. Otherwise only running moving events are.
				if ( m_State == STATE.NORMAL )
				{
					m_EventManager.Change();
					m_EventManager.Hold( false );
				}
				else if ( m_MoveEventCtr.IsRun() )
				{
					MoveEvent me = null;
					while ( ( me = m_MoveEventCtr.Next( me ) ) != null )
					{
						me.GetEvent().Change = true;
						me.GetEvent().Hold   = false;
					}
				}
				s_CheckPtnEvent[i] = Time.time;
			}
		}
	}
	void HoldEventPattern()
	{
		for ( int i = 0; i < 2; i++ )
		{
			m_nHoldEventPattern[i] = m_nEventPattern[i];
			m_nHoldTempEventPt[i]  = m_nTempEventPt[i];
		}
	}
	/// <summary>
	/// Restores the saved event frames and restarts both timers, so the next flip waits a full
	/// interval.
	/// </summary>
	void EvBackEventPattern()
	{
		for ( int i = 0; i < 2; i++ )
		{
			m_nEventPattern[i] = m_nHoldEventPattern[i];
			m_nTempEventPt[i]  = m_nHoldTempEventPt[i];
			s_CheckPtnEvent[i]  = Time.time;
		}
	}
	
	public void ChangePattern(int nAction)
	{
		// 0: １枚パターン、3,0,1,0 と変わる 「SD」固定
		// 1: ３枚パターン、3,0,1,2 と変わる
		if ( nAction == 1 )
		{
			// Mode 1: m_nTempPt cycles 0,1,2,3, which gives patterns 0,1,0,-1.
			m_nTempPt = (++m_nTempPt > 3) ? 0 : m_nTempPt;
			m_nPattern = m_nTempPt;
			if ( m_nTempPt == 2 )	m_nPattern = 0;
			if ( m_nTempPt == 3 )	m_nPattern = -1;
		}
		else
		{
			// Otherwise the pattern toggles: 0 becomes 1, 1 becomes 0, and -1 becomes 1.
			m_nPattern = (++m_nPattern > 1) ? 0 : 1;
		}
	}
	void ChangeEventPattern(int nID)
	{
		if (m_ChrAction[nID] == 1)
		{
			m_nTempEventPt[nID] = (++m_nTempEventPt[nID] > 3) ? 0 : m_nTempEventPt[nID];
			m_nEventPattern[nID] = m_nTempEventPt[nID];
			if (m_nTempEventPt[nID] == 2)	m_nEventPattern[nID] = 0;
			if (m_nTempEventPt[nID] == 3)	m_nEventPattern[nID] = -1;
		}
		else
		{
			m_nEventPattern[nID] = (++m_nEventPattern[nID] > 1) ? 0 : 1;
		}
	}
	/// <summary>
	/// Movement counts as automatic while moving events run, for 0.2 s after they last ran, and
	/// while move steps remain.
	/// </summary>
	bool IsAutoMove()
	{
		if ( m_MoveEventCtr.IsRun() )			return true;
		if ( (Time.time - m_MoveEventCtr.LastTime) < 0.2f ) return true;
		if ( m_nMoveStep > 0 )					return true;

		return false;
	}
	bool IsMoveOK(int dir)
	{
		Point pt = m_ptNow.Clone();
		// Directions: 0 up, 1 right, 2 down, 3 left. Any other value tests the current cell.
		if (dir == 3)	pt.x--;
		if (dir == 0)	pt.y--;
		if (dir == 1)	pt.x++;
		if (dir == 2)	pt.y++;

		return IsMove(pt.x, pt.y);
	}
	
	public bool IsMove(int x, int y)
	{
		if ((x<0) || (x>=m_sizeMap.cx)) {
			return false;
		}
		if ((y<0) || (y>=m_sizeMap.cy)) {
			return false;
		}
		int id = GetCellID(x, y);
		// Precedence: the ground tile decides first, an upper tile then overrides it either way,
		// and an event then overrides both.
		bool bRet = (m_CellTbl[id].move == 0) ? false : true;

		int id2 = m_UpperData[y,x];
		if (id2 != 0xff) {
			if ( m_CellTbl2[id2].move == 0 )
			{
				bRet = false;
			}
			else
			{
				bRet = true;
			}
		}

		int n = m_EventCtr.GetNumber(x, y);
		if (n == -1) {
			return bRet;
		}

		EventRoot er = m_EventCtr.GetEventRoot(n);
		
		if ( er == null )
		{
			C.Trace("この場所にイベントがあるハズなのに！？ ＜Rpg.IsMove＞\n" );
		}

		// パレット１なら２で再分析
		// これでアップが止められると思う
		if ( er.m_nType == 1 )
		{
			n = er.m_nData;
			er = m_EventCtr.GetEventRoot(n);
			C.ASSERT( er != null );
		}

		Event e = GetRealEvent(er);

		if (e == null) {
			return bRet;
		}

		if ( (e.Type == Event.TYPE.MOVE_PASS) || (e.Type == Event.TYPE.MOVE_OK) ) {		// 移動可イベント
			return true;
		}
		else if ((e.Type == Event.TYPE.MOVE_NO) || (e.Type == Event.TYPE.TREASURE)) {	// 移動不可イベント
			return false;
		}
		else if (e.Type == Event.TYPE.UPPER) {
			C.ASSERT( e.TypeData >= 0 && e.TypeData < CELL_MAX2 );
			if (e.TypeData == 0xff) {
				return bRet;
			}
			if ( m_CellTbl2[e.TypeData].move == 0 ) {
				return false;
			}
			else
			{
				return true;
			}
		}
		else if ((e.Chara != -1)) {
			return false;
		}

		return bRet;
	}
	
	public Point GetNextPos(Point ptStart, Point ptGoal)
    {
		// Only a goal holding a pass-through, treasure, upper or save-point event gets a
		// neighbour. Redirect roots (type 1) return null.
		int num = m_EventCtr.GetNumber(ptGoal.x, ptGoal.y);
		if (num == -1) {	// 下になにもない
			return null;
		}

		EventRoot er = m_EventCtr.GetEventRoot(num);
		if (er == null) {
			return null;
		}
		if (er.m_nType == 1) {
			return null;
		}

		Event e = GetRealEvent(er);
		if (e == null) {
			return null;
		}
		bool bWork = false;
		if (e.Type == Event.TYPE.MOVE_PASS) {
			bWork = true;
		}
		else if (e.Type == Event.TYPE.TREASURE) {
			bWork = true;
		}
		else if (e.Type == Event.TYPE.UPPER) {
			bWork = true;
		}
		else if (e.Type == Event.TYPE.SAVE_POINT) {
			bWork = true;
		}

		if (!bWork) {
			return null;
		}

		// nDir[j] is the try order of direction j (0 up, 1 right, 2 down, 3 left). The side facing
		// the start on the longer axis comes first and the opposite side last. For a start of
		// (5,5) and a goal of (2,4), the order is (3,4), (2,5), (2,3), (1,4).
		int[] nDir = new int[4];
		int lenx = Math.Abs(ptGoal.x - ptStart.x);
		int leny = Math.Abs(ptGoal.y - ptStart.y);
		if (lenx > leny) {
			if (ptGoal.x < ptStart.x) {
				nDir[1] = 0;
				nDir[3] = 3;
			}
			else {
				nDir[3] = 0;
				nDir[1] = 3;
			}
			if (ptGoal.y < ptStart.y) {
				nDir[2] = 1;
				nDir[0] = 2;
			}
			else {
				nDir[0] = 1;
				nDir[2] = 2;
			}
		}
		else {
			if (ptGoal.y < ptStart.y) {
				nDir[2] = 0;
				nDir[0] = 3;
			}
			else {
				nDir[0] = 0;
				nDir[2] = 3;
			}
			if (ptGoal.x < ptStart.x) {
				nDir[1] = 1;
				nDir[3] = 2;
			}
			else {
				nDir[3] = 1;
				nDir[1] = 2;
			}
		}

		Point[] ptDir = new Point[] { new Point( 0, -1 ),
									  new Point( 1,  0 ),
									  new Point( 0,  1 ),
									  new Point(-1,  0 ) };

		// Returns the first passable neighbour in rank order, or null if none is passable.
		for (int i = 0; i < 4; i++) {
			int j;
			for (j = 0; j < 4; j++) {
				if (nDir[j] == i) {
					break;
				}
			}
			if ( IsMove( ptGoal.x + ptDir[j].x, ptGoal.y + ptDir[j].y ) ) {
				return new Point( ptGoal.x + ptDir[j].x, ptGoal.y + ptDir[j].y );
			}
		}

		return null;
	}
	public int ToIndex( int x, int y )
	{
		// Row-major index: width 30 and (4,2) give 64.
		return x + y * m_sizeMap.cx;
	}
    
	void SetSlip()
	{
		float[] fs = new float[]{ 0.25f, 0.17f, 0.1f , 0.04f, 0.01f};//早送り時は特殊
		float[] fSlipTime = new float[]{ 0.3f, 0.2f, 0.15f, 0.1f, 0.08f};

		// m_nSmooth 1–5 selects the step size and pause limit: 3 gives SLIP 0.1 and SLIP_TIME
		// 0.15.
		C.ASSERT((m_CharaCtr.m_nSmooth >= 1) && (m_CharaCtr.m_nSmooth <= 5));
		SLIP = fs[m_CharaCtr.m_nSmooth-1];
		SLIP_TIME = fSlipTime[m_CharaCtr.m_nSmooth-1];
	}
	void MoveChara()
	{
		// Only raises the flag. TickMoveChara does the stepping.
		m_bCharaMove = true;
	}
	void TickMoveChara()
	{
		if (!m_bCharaMove) {
			return;
		}
		if (m_Chara.Chara == -1) {
			return;
		}

		// The timer changes only when a step is taken, so after idling, elapsed time can be large.
		if ( s_PassCharaTime == 0 )
		{
			s_PassCharaTime = Time.time;
		}

		float newTime = Time.time;
		float passTime = newTime - s_PassCharaTime;
		float slip     = passTime * m_ChrDot;

		// Slip grows in jumps of at least SLIP. Calls made before that much has built up do
		// nothing.
		if ( slip < SLIP )	return;
		
		// Ｘ秒経過した時の処理
		s_PassCharaTime = newTime;

		bool bPress = false;
		// At the start of a tile, a new direction or a pause longer than SLIP_TIME resets the step
		// to SLIP, so time built up while idle is not applied as one jump.
		if ((m_ptSlip.x == 0) && (m_ptSlip.y == 0) ) {
			bPress = true;
			if ( ( m_Move != m_OldDir )
			||   ( (newTime - s_LastCharaTime) > SLIP_TIME) )
			{
				slip = SLIP;
			}
		}
		if ( m_Move == 3 )		m_ptSlip.x -= slip;
		if ( m_Move == 0 )		m_ptSlip.y -= slip;
		if ( m_Move == 1 )		m_ptSlip.x += slip;
		if ( m_Move == 2 )		m_ptSlip.y += slip;


		for ( int i = 0; i < m_nPartyNum; i++ )
		{
			if ( m_PartyMove[i] == 3 )	m_ptPartySlip[i].x -= slip;
			if ( m_PartyMove[i] == 0 )	m_ptPartySlip[i].y -= slip;
			if ( m_PartyMove[i] == 1 )	m_ptPartySlip[i].x += slip;
			if ( m_PartyMove[i] == 2 )	m_ptPartySlip[i].y += slip;

			// Party slip is clamped to one tile. The player's slip alone decides when the step
			// ends.
			if ( m_ptPartySlip[i].x < -1 )	m_ptPartySlip[i].x = -1;
			if ( m_ptPartySlip[i].y < -1 )	m_ptPartySlip[i].y = -1;
			if ( m_ptPartySlip[i].x >  1 )	m_ptPartySlip[i].x =  1;
			if ( m_ptPartySlip[i].y >  1 )	m_ptPartySlip[i].y =  1;
		}

		bool bStop = false;
		
		if ( m_ptSlip.x <= -1 )
		{
			m_ptSlip.x = -1;
			bStop = true;
		}
		if ( m_ptSlip.y <= -1 )
		{
			m_ptSlip.y = -1;
			bStop = true;
		}
		if ( m_ptSlip.x >= 1 )
		{
			m_ptSlip.x = 1;
			bStop = true;
		}
		if ( m_ptSlip.y >= 1 )
		{
			m_ptSlip.y = 1;
			bStop = true;
		}

		if ( bStop )
		{
			m_ptSlip.x = 0;
			m_ptSlip.y = 0;
			for ( int i = 0; i < m_nPartyNum; i++ )
			{
				m_ptPartySlip[i].x = 0;
				m_ptPartySlip[i].y = 0;
			}

			// キャラチップの入れ替え
			if ( m_nPartyNum > 0 )
			{
				// From last to first, each member takes the slot of the one ahead, stored relative
				// to the new player cell, so the party trails in a line. Member 0 takes the
				// player's old cell: a move from (5,5) to (6,5) gives it diff (-1,0).
				for ( int i = m_nPartyNum - 1; i >= 1; i-- )
				{
					m_ptPartyDiff[i].x = m_ptNow.x + m_ptPartyDiff[i-1].x - m_ptNew.x ;
					m_ptPartyDiff[i].y = m_ptNow.y + m_ptPartyDiff[i-1].y - m_ptNew.y ;
				}
				m_ptPartyDiff[0].x = m_ptNow.x - m_ptNew.x;
				m_ptPartyDiff[0].y = m_ptNow.y - m_ptNew.y;

				for ( int i = 0; i < m_nPartyNum; i++ )
				{
					m_ptParty[i].x = m_ptNew.x + m_ptPartyDiff[i].x;
					m_ptParty[i].y = m_ptNew.y + m_ptPartyDiff[i].y;
					m_Party[i].SetNowPos( m_ptParty[i] );
				}
			}
			
			// Map position commits only here, after the party update reads the old m_ptNow.
			m_ptNow = m_ptNew.Clone();
			m_Move = STOP;
			m_bCharaMove = false;
			
			m_Chara.SetNowPos( m_ptNow );
			
			s_LastCharaTime = newTime;
			
			// Walk counting, event triggers and encounters run once per completed tile.
			m_UndoDirCtr.WalkCount();
			m_UndoDirCtr.CheckUndo();
			BootEvent(false);
			CheckEmergeEnemy();

			if (m_State == STATE.BATTLE) {
				return;
			}
		}
	}
	void TickMoveEvent()
	{
		if ( m_MoveEventCtr.IsRun() == false )
		{
			return;
		}
		
		// The first moving event's slip stands for all of them, so all advance in lockstep.
		MoveEvent me = m_MoveEventCtr.Next(null);

		C.ASSERT( me != null );

		Point2 ptSlip = me.GetSlip();

		if ( s_PassEventTime == 0 )
		{
			s_PassEventTime = Time.time;
		}

		float newTime = Time.time;
		float passTime = newTime - s_PassEventTime;
		float slip     = passTime * m_EventDot;

		if ( slip < SLIP )	return;

		s_PassEventTime = newTime;

		// トリガを作るフレーム
		if ( (ptSlip.x == 0) && (ptSlip.y == 0) )
		{
			{
				if ( (newTime - s_LastEventTime) > SLIP_TIME)
				{
					slip = SLIP;
				}
			}
			me = null;
			while ( ( me = m_MoveEventCtr.Next(me) ) != null )
			{
				Event ev = me.GetEvent();
				Point pt = ev.GetNowPos();
				Point pt2 = new Point();
				pt2.x = pt.x - m_ptLeftup.x;
				pt2.y = pt.y - m_ptLeftup.y;

				// At the start of a step, events outside the view are dropped. The view gets one
				// extra row below, and an event still counts when it is just outside and stepping
				// inward.
				bool bRange = true;
				if ( (pt2.x <= -1) || (pt2.x >= m_sizeView.cx) )		bRange = false;
				if ( (pt2.y <= -1) || (pt2.y >= m_sizeView.cy + 1) )	bRange = false;
				// 表面上、画面の外に出ない場合、以下の処理で処理する
				int mv = me.GetMove();

				if ( ((pt2.x == -1) && (mv == 1)) || ((pt2.x == m_sizeView.cx) && (mv == 3))
				||	 ((pt2.y == -1) && (mv == 2)) || ((pt2.y == m_sizeView.cy + 1) && (mv == 0)) )
				{
					bRange = true;
				}
				
				if ( !bRange )
				{
					m_MoveEventCtr.DeleteMoveEvent( me );
				}
			}

			// If every event was dropped, the controller is cleared and no tick happens.
			if ( m_MoveEventCtr.IsRun() == false )
			{
				m_MoveEventCtr.Clear();
				return;
			}
		}

		me = null;
		while ( ( me = m_MoveEventCtr.Next(me) ) != null )
		{
			me.Tick(slip);
		}

		me = m_MoveEventCtr.Next(null);
		C.ASSERT( me != null );
		ptSlip = me.GetSlip();

		// A full tile on the first event's slip completes the step for every event.
		bool bMove = false;
		if ( ptSlip.x <= -1 )	bMove = true;
		if ( ptSlip.y <= -1 )	bMove = true;
		if ( ptSlip.x >=  1 )	bMove = true;
		if ( ptSlip.y >=  1 )	bMove = true;

		me = null;
		while ( ( me = m_MoveEventCtr.Next(me) ) != null )
		{
			Event ev = me.GetEvent();
			float slipx = me.SlipX;
			float slipy = me.SlipY;
			if ( slipx < -1 )	slipx = -1;
			if ( slipy < -1 )	slipy = -1;
			if ( slipx >  1 )	slipx =  1;
			if ( slipy >  1 )	slipy =  1;
			// Events receive slip clamped to -1..1 for drawing.
			ev.SlipX = slipx;
			ev.SlipY = slipy;
		}

		if ( bMove )
		{
			me = null;
			while ( ( me = m_MoveEventCtr.Next(me) ) != null )
			{
				Event ev = me.GetEvent();
				Point ptTemp = ev.GetNowPos();
				Point ptNow = ptTemp.Clone();

				int nMove = me.GetMove();
				// The gap holds the tiles still to go: positive cx means rightward and positive cy
				// means downward. Each step moves it one toward zero.
				Size sizeGap = me.GetGap();

				if ( nMove == 0 )
				{
					ptNow.y--;
					sizeGap.cy++;
				}
				if ( nMove == 1 )
				{
					ptNow.x++;
					sizeGap.cx--;
				}
				if ( nMove == 2 )
				{
					ptNow.y++;
					sizeGap.cy--;
				}
				if ( nMove == 3 )
				{
					ptNow.x--;
					sizeGap.cx++;
				}

				ev.SetNowPos( ptNow );
				me.SetGap( sizeGap );
				me.SlipX = me.SlipY = 0;
				ev.SlipX = ev.SlipY = 0;
				
				// A finished event is removed. Otherwise the horizontal gap is walked off first,
				// then the vertical one, and the facing is updated to match.
				if ( (sizeGap.cx == 0) && (sizeGap.cy == 0) )
				{
					m_MoveEventCtr.DeleteMoveEvent( me );
				}
				else if ( sizeGap.cx == 0 )
				{
					int id = (sizeGap.cy > 0) ? 2 : 0;

					me.SetMove( id );
					me.GetEvent().Dir = id;
				}
				else
				{
					int id = (sizeGap.cx > 0) ? 1 : 3;

					me.SetMove( id );
					me.GetEvent().Dir = id;
				}
			}

			if ( m_MoveEventCtr.IsRun() == false )
			{
				m_MoveEventCtr.Clear();
			}
			
			s_LastEventTime = newTime;
		}
	}
	void MoveMap(int move)
	{
		m_MapMove = move;
	}

}
