/*
 * Handles hero steps, map scrolling and the map's menus for this partial Rpg class.
 * CharacterScroll works out each follower's step and the hero-versus-follower draw order. It then
 * calls ScrollToMap, which either scrolls the map or moves the hero, leaves a footprint and
 * triggers events. RefreshEvent and RefreshThrough rebuild the event, upper-tile and passable-cell
 * registries over the visible area plus a one-cell border. Each uses a reset, re-add,
 * remove-unmarked pass. UpdateMenu routes menu input by depth and top-level choice, and the
 * remaining Update methods drive the shared selection menu and per-frame image fades.
 */
using UnityEngine;

public partial class Rpg : Map {

	// 主人公が動く
	public void CharacterScroll(int dir)
	{
		// The previous facing is kept in m_OldDir before the hero's facing and the pending move
		// are both set to the new direction.
		m_OldDir = m_Chara.Dir;
		m_Chara.Dir = m_Move = dir;
		// Draw-order flag handed to m_EventManager.ChangeOrder for the hero and first follower. It
		// stays true unless one of the follower checks below clears it.
		m_bChrForward = true;

		if(m_nPartyNum > 0)
		{
			for(int i = 0;i < m_nPartyNum;i ++)
			{
				// A follower's cell is the hero's cell plus its offset. Its leader is the hero for
				// follower 0 and the previous follower otherwise, and it steps toward that leader.
				Point pt = new Point(m_ptNow.x+m_ptPartyDiff[i].x,m_ptNow.y+m_ptPartyDiff[i].y);
				Point pre_pt;

				if(i == 0)
				{
					pre_pt = m_ptNow;
				}else
				{
					pre_pt = new Point(m_ptNow.x+m_ptPartyDiff[i-1].x,m_ptNow.y+m_ptPartyDiff[i-1].y);
				}

				// STOP marks a follower that shares its leader's cell and therefore does not move
				// this step. Its facing is left as it was.
				if(pre_pt.x == pt.x && pre_pt.y == pt.y)
				{
					m_PartyMove[i] = STOP;
				}else
				{
					// The four tests run in sequence, so a vertical difference overrides a
					// horizontal one. With leader (3,5) and follower (4,6), LEFT is set first and
					// then replaced by UP.
					if(pre_pt.x < pt.x)
					{
						m_PartyMove[i] = LEFT;
					}
					if(pre_pt.x > pt.x)
					{
						m_PartyMove[i] = RIGHT;
					}
					if(pre_pt.y < pt.y)
					{
						m_PartyMove[i] = UP;
					}
					if(pre_pt.y > pt.y)
					{
						m_PartyMove[i] = DOWN;
					}
					m_Party[i].Dir = m_PartyMove[i];
				}
			}
			// These checks use the first follower's actual position in m_ptParty, not the
			// offset-derived cell. The hero is drawn behind when the follower is lower, or on the
			// same row while the hero moves UP or the follower moves DOWN.
			if(m_ptNow.x != m_ptParty[0].x || m_ptNow.y != m_ptParty[0].y)
			{
				if(m_ptParty[0].y > m_ptNow.y)
				{
					m_bChrForward = false;
				}

				if(m_ptNow.y == m_ptParty[0].y && m_Move == UP )
				{
					m_bChrForward = false;
				}

				if(m_ptNow.y == m_ptParty[0].y && m_PartyMove[0] == DOWN)
				{
					m_bChrForward = false;
				}
			}

			m_EventManager.ChangeOrder(m_Chara,m_Party[0],m_bChrForward);
		}

		// Each case refuses a step off the map edge. Otherwise it passes the view row or column at
		// which the map scrolls instead of the hero. With a view 11 tall and a scroll area 4 tall,
		// UP scrolls at view row 3 and DOWN at row 7.
		switch(m_Move)
		{
			// 上
			case UP	:
				if(m_ptNow.y > 0)
				{
					ScrollToMap(m_sizeScrollArea.cy-1,0,-1);
				}
				break;
			// 右
			case RIGHT	:
				if(m_ptNow.x < m_sizeMap.cx -1)
				{
					ScrollToMap(m_sizeView.cx-m_sizeScrollArea.cx,1,0);
				}
				break;
			case DOWN	:
				if(m_ptNow.y < m_sizeMap.cy -1)
				{
					ScrollToMap(m_sizeView.cy-m_sizeScrollArea.cy,0,1);
				}
				break;
			//　左
			case LEFT	:
				if(m_ptNow.x > 0)
				{
					ScrollToMap(m_sizeScrollArea.cx-1,-1,0);
				}
				break;
		}

		// STOP is also the "no move" value here. When neither the hero nor the map ended up moving,
		// the pending move is cleared so it is not replayed next frame.
		if(!m_bCharaMove && m_MapMove == STOP)
			m_Move = STOP;
	}

	// マップが動く
	public void ScrollToMap(int nScrollArea, int nDifX, int nDifY)
	{
		// Only the target cell is computed here. m_ptNow is not changed in this method, so it
		// still names the cell being left.
		m_ptNew = new Point(m_ptNow.x + nDifX, m_ptNow.y + nDifY);
		// A margin from the map edges inside which the map never scrolls. With a scroll area 4
		// wide and a map 20 wide, size.cx is 3, so horizontal scrolling needs 3 < m_ptNow.x < 16.
		Size size = new Size(m_sizeScrollArea.cx-1, m_sizeScrollArea.cy-1);
		Point pt = GetNowView();

		if(IsMove(m_ptNew.x,m_ptNew.y))
		{
			// 足跡を残す
			if(m_AsiatoData != null)
			{
				// The footprint goes on the cell being left. The array is indexed [y,x].
				m_AsiatoData[m_ptNow.y,m_ptNow.x] = true;
				m_AsiatoManager.AddAsiato(m_ptNow.x,m_ptNow.y);
			}

			// X is tested first. CharacterScroll always passes exactly one nonzero delta.
			if(nDifX != 0)
			{
				// The map scrolls only when the hero is on the threshold column, scrolling is not
				// stopped, and the hero is clear of both edge margins. Otherwise the hero walks
				// within the view.
				if(pt.x == nScrollArea && m_bStopScroll == false && m_ptNow.x > size.cx && m_ptNow.x < m_sizeMap.cx-1-size.cx)
				{
					int turn = 0;								// マップが動く方向
					turn = (nDifX < 0) ? LEFT : RIGHT;
					MoveMap(turn);
				}else
				{
					MoveChara();
				}
			}else
			if(nDifY != 0)
			{
				if(pt.y == nScrollArea && m_bStopScroll == false && m_ptNow.y > 0+size.cy && m_ptNow.y < m_sizeMap.cy-1-size.cy)
				{
					int turn = 0;								// マップが動く方向
					turn = (nDifY < 0) ? UP : DOWN;
					MoveMap(turn);
				}else
				{
					MoveChara();
				}
			}
			// Cell events are not started while the state is WAIT or TEXT_RUNNING.
			if(m_State != STATE.WAIT && m_State != STATE.TEXT_RUNNING)
			{
				BootEvent(false);
			}
		}else
		{
			// A blocked step clears m_bCharaMove. CharacterScroll reads it to drop the pending
			// move.
			m_bCharaMove = false;
		}
	}

	// イベントの再登録
	public void RefreshEvent()
	{
		Point pt = new Point();
		Point point;

		// Event area covering the view plus one cell on every side. Right and bottom are
		// m_ptLeftup plus the view size, one past the last visible cell, which matches the
		// -1..size scan below.
		RECT area = new RECT(m_ptLeftup.x-1,m_ptLeftup.y-1,
						m_ptLeftup.x+m_sizeView.cx,
						m_ptLeftup.y+m_sizeView.cy);


		// Reset, re-add, then remove: anything not added again before RemoveNonCheckEvent and
		// RemoveNonCheckAutoEvent is dropped. This is why the hero and party are re-added first.
		m_EventManager.ResetEventCheck();
		m_EventManager.ResetAutoEventCheck();

		int number;
		EventRoot eve;
		Event actor;

		// キャラクタの分も再登録
		m_EventManager.AddEvent(m_Chara,false);
		for(int i = 0; i < m_nPartyNum; ++i)
		{
			m_EventManager.AddEvent(m_Party[i],false);
		}
		// When the hero and first follower share a cell, the hero is put in front again.
		if(m_nPartyNum > 0 && m_ptNow.x == m_ptParty[0].x && m_ptNow.y == m_ptParty[0].y)
		{
			m_bChrForward = true;

			m_EventManager.ChangeOrder(m_Chara,m_Party[0],m_bChrForward);
		}

		if(m_bRadio)
		{
			// When m_bRadio is set, two extra entries from m_ElsePT are kept registered.
			for (int i = 0; i < 2; i++)
			{
				m_EventManager.AddEvent(m_ElsePT[i],false);
			}
		}

		for(int y = -1 ; y <= m_sizeView.cy ; ++y)
		{
			for(int x = -1 ; x <= m_sizeView.cx ; ++x)
			{
				pt.x = m_ptLeftup.x + x;
				pt.y = m_ptLeftup.y + y;

				// Scan cells on the one-cell border can lie outside the map and are skipped.
				if(pt.x < 0 || pt.x >= m_sizeMap.cx || pt.y < 0 || pt.y >= m_sizeMap.cy)
					continue;

				//１つ１つのセルから順次番号を取り出して．．．
				number = m_EventCtr.GetNumber(pt.x,pt.y);

				if( number == -1 )
				{ continue ; }

				eve = m_EventCtr.GetEventRoot( number );
				C.ASSERT(eve != null);

				//自動イベントのチェック
				m_EventManager.CaptureAutoEvent( eve );

				actor = GetRealEvent( eve );
				if( actor == null )
					continue ;

				//表示範囲外
				point = actor.GetNowPos();
				// The actor's current position can differ from the cell it is registered at, so it
				// is checked against the area separately.
				if( point.x < area.left || point.x > area.right
				 || point.y < area.top  || point.y > area.bottom )
					continue;

				// 上層
				if(actor.Type == Event.TYPE.UPPER)
				{
					// 重なるだけで移動できる床はアッパーで表示する
					if(m_CellTbl2[actor.TypeData].move != (int)Map.Move.MOVE_ALWAYS)
					{
						// Upper tiles whose cell type is MOVE_ALWAYS are left out here.
						// RefreshThrough registers them as passable cells instead.
						m_UpperManager.AddUpper(point.x,point.y,actor.TypeData);
					}
				}else
				{
					m_EventManager.AddEvent( actor );
				}
			}
		}
		// The event in m_nCaptureEvent (-1 for none) is re-added whenever its actor is inside the
		// area, whichever cell it is registered at.
		if( m_nCaptureEvent != -1 )
		{
			eve = m_EventCtr.GetEventRoot( m_nCaptureEvent );
			C.ASSERT(eve != null);

			actor = GetRealEvent( eve );
			if( actor != null )
			{
				point = actor.GetNowPos();
				if( point.x >= area.left && point.x <= area.right
					&& point.y >= area.top  && point.y <= area.bottom )
					m_EventManager.AddEvent( actor );
			}
		}

		m_EventManager.RemoveNonCheckEvent();
		m_EventManager.RemoveNonCheckAutoEvent();
	}

	// いけるマスの再登録
	public void RefreshThrough()
	{
		Point pt = new Point();

		// Same reset, re-add, remove pass as RefreshEvent, applied to m_ThroughManager.
		m_ThroughManager.ResetThroughCheck();

			for(int y = -1 ; y <= m_sizeView.cy ; ++y)
			{
				for(int x = -1 ; x <= m_sizeView.cx ; ++x)
				{
					pt.x = m_ptLeftup.x + x;
					pt.y = m_ptLeftup.y + y;

					if(pt.x < 0 || pt.x >= m_sizeMap.cx || pt.y < 0 || pt.y >= m_sizeMap.cy)
						continue;

					int type = m_UpperData[pt.y,pt.x];
					// NO_UPPER in m_UpperData means no upper tile at that cell. Cells whose upper tile
					// is always passable skip the event lookup and are registered directly in the
					// else branch.
					if(type == NO_UPPER || m_CellTbl2[type].move != (int)Map.Move.MOVE_ALWAYS)
					{
						//１つ１つのセルから順次番号を取り出して．．．
						int number = m_EventCtr.GetNumber(pt.x,pt.y);

						if( number == -1 )
						{ continue ; }

						C.ASSERT( m_EventCtr.GetEventRoot( number ) != null );

						// ミニマップ上では行ける判定を消す
						if(!m_bMiniMap)
						{
							Event actor = GetRealEvent( m_EventCtr.GetEventRoot( number ) );
							if( actor == null )
								continue ;

							if(actor.Type == Event.TYPE.UPPER && m_CellTbl2[actor.TypeData].move == (int)Map.Move.MOVE_ALWAYS)
							{
								m_ThroughManager.AddThrough(1,pt.x,pt.y,actor.TypeData);
							}
							if(actor.Type == Event.TYPE.MOVE_PASS)
							{
								if(type != NO_UPPER)
									m_ThroughManager.AddThrough(1,pt.x,pt.y,type);
								else
								{
									// 上層レイヤーが存在せず通行判定だけ必要な場合は仮でマップを作る
									type = m_MapData[pt.y*2,pt.x*2] % 5000;
									m_ThroughManager.AddThrough(0,pt.x,pt.y,type);
								}
							}
						}
					}else
					{
						m_ThroughManager.AddThrough(1,pt.x,pt.y,type);
					}
				}
			}
			m_ThroughManager.RemoveNonCheckThrough();
	}

	void UpdateMenu()
	{
		// Depth 0 is the top button row. Deeper levels read the menu stored at m_Menu[m_nDepth],
		// whose Update result is -1 to go back, -2 to redraw, or a chosen index.
		if(m_nDepth == 0)
		{
			UpdateTopMenu();
		}else
		{
			int number = m_Menu[m_nDepth].Update(m_KeyState);

			//-----------------------------------
			if(m_DepthTbl[0] == 15)
			{
				UpdateMenuShop(number);
				return;
			}else
			// 裏コードの入力
			if(m_DepthTbl[0] == 16)
			{
				UpdateCodeInput();
				return;
			}else
			if(m_DepthTbl[0] == 2)
			{
				UpdateMenuStatus(number);
				return;
			}else
			if(m_DepthTbl[0] == 3)
			{
				UpdateMenuSystem(number);
				return;
			}

			//-----------------------------------

			if(number == -2)
			{
				// 履歴表示用
				m_Menu[m_nDepth].DrawRect();
				// On a redraw, the cursor position is stored into m_DepthTbl for this depth where
				// needed. The preview panels for that depth and top-level choice are then
				// repainted.
				if(m_nDepth == 1 && m_DepthTbl[0] == 0)
				{
					MenuTopic(0);
				}

				if(m_nDepth == 1 && m_DepthTbl[0] == 1)
				{
					m_DepthTbl[m_nDepth] = m_Menu[m_nDepth].Now;
					MenuEquipItem(false);
					MenuTopic(1);
				}
				if(m_nDepth == 1 && m_DepthTbl[0] == 11)
				{
					m_DepthTbl[m_nDepth] = m_Menu[m_nDepth].Now;
					MenuTopic(1);
				}

				if(m_nDepth == 2 && m_DepthTbl[0] == 1)
				{
					PaintEquipState();
					MenuTopic(2);
				}

				if(m_nDepth == 2 && m_DepthTbl[0] == 10)
				{
					// Entering the shop's item list resets the purchase count to 1.
					m_nStoreSelNum = 1;
					if(m_DepthTbl[1] == 0)
					{

						PaintBuyState(false);
						MenuTopic(3);
					}
					if(m_DepthTbl[1] == 1)
					{
						MenuTopic(0);
					}
				}
			}
			//-------------------------
			// ショップで個数変更可能場合の処理
				if(m_nDepth == 2 && m_DepthTbl[0] == 10 && m_bChangeNum)
				{
					// In the shop list with m_bChangeNum set, left and right change the count by
					// one and end the frame. A tap on an object named "Minus" or "Plus" also
					// changes it, but does not return, so the selection result is still handled.
					if(m_KeyState[LEFT] == 1)
					{
						MenuBuy(false,-1);
						return;
					}
					else
					if(m_KeyState[RIGHT] == 1)
					{
						MenuBuy(false,+1);
						return;
					}else
					if(Input.GetMouseButtonDown(0))
					{
						Vector3 screenPos = Input.mousePosition;
						// The z value gives the distance from the camera for the screen-to-world
						// conversion.
						screenPos.z = 10.0f;
						Vector3 worldPos = Camera.main.ScreenToWorldPoint(screenPos);

						Collider2D col = Physics2D.OverlapPoint(worldPos);
						
						if(col)
						{
				            string objName = col.gameObject.name;
							if(objName == "Minus")
							{
								MenuBuy(false,-1);
							}

							if(objName == "Plus")
							{
								MenuBuy(false,+1);
							}
						}
					}

				}

			//-----------------------------------
			if(number == -1)
			{
				BackMenu();
			}

			if(number >= 0)
			{
				// Selection handler numbers run one ahead of the depth: depth 1 calls SelectMenu2.
				if(m_nDepth == 1)
					SelectMenu2(number);
				else if(m_nDepth == 2)
					SelectMenu3(number);
				else if(m_nDepth == 3)
					SelectMenu4(number);
			}
		}

	}

	// メニュー一番上
	void UpdateTopMenu()
	{
        if (Input.GetMouseButtonDown(0))
		{
			Vector2 worldPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

			GameObject obj;

			int hit_code;
			// Only index 0 is tested. A miss leaves hit_code at 1, so hit_code 0 means the tap
			// fell in the box 0.4 to 1.2 right of m_System[0] and up to 0.8 below it.
			for(hit_code = 0;hit_code < 1;hit_code++)
			{
				if(hit_code == 0)
				{
					obj = m_System[0];
				}else
				{
					obj = m_System[1];
				}

				Vector2 pos = (Vector2)obj.transform.position;

				if(worldPos.x >= pos.x+0.4f && worldPos.x <= pos.x+0.4f+0.8f && worldPos.y >= pos.y-0.8f && worldPos.y <= pos.y)
				{
					break;
				}
			}
			if(hit_code == 0)
			{
				PlaySE("se015");

				// Choice 16 routes later frames to UpdateCodeInput. The depth rises only if the
				// keyboard opened, yet the method returns either way.
				m_DepthTbl[0] = 16;
				m_Keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default);

				if(m_Keyboard != null)
					m_nDepth ++;
		        Debug.Log("コード入力！");
				return;
			}
		}


		int number = m_Button.Update(m_KeyState);

		//-----------------------------------
		if(number == -1)
		{
			BackMenu();
		}

		if(number >= 0)
		{
			SelectMenu(number);
		}
	}

	// メニュー：ショップ
	void UpdateMenuShop(int number)
	{
		// A cancel or right click goes back but does not return, so a left click is still tested.
		// Tap boxes are 1.6 wide and 0.8 tall, hanging below each object's position.
		if(number == -1 || Input.GetMouseButtonDown(1))
		{
			BackMenu();
		}

		if(Input.GetMouseButtonDown(0))
		{
        Vector2 worldPos = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);

			GameObject obj;

			int hit_code;
			for(hit_code = 0;hit_code < 2;hit_code++)
			{
				if(hit_code == 0)
				{
					obj = m_System[3];
				}else
				{
					obj = m_System[4];
				}

				Vector2 pos = (Vector2)obj.transform.position;

				if(worldPos.x >= pos.x && worldPos.x <= pos.x+1.6f && worldPos.y >= pos.y-0.8f && worldPos.y <= pos.y)
				{
					break;
				}
			}
			if(hit_code == 0)
			{
				PlaySE("se015");
				Debug.Log("ショップ処理");
			}

			if(hit_code == 1)
			{
				PlaySE("se015");
		
				BackMenu();
			}
		}
	}

	// メニュー：裏コードの入力
	void UpdateCodeInput()
	{
		// Polls the on-screen keyboard each frame. Once it reports done, its text is processed and
		// the keyboard reference is dropped so it is read only once.
		if(m_Keyboard != null)
		{
		    if (m_Keyboard.done)
			{
		        InputCode(m_Keyboard.text);
				m_Keyboard = null;
	    	}else
			if(TouchScreenKeyboard.visible == true)
			{
				return;
			}
		}
	}

	// メニュー：ステータス
	void UpdateMenuStatus(int number)
	{
		if(number == -1 || Input.GetMouseButtonDown(1))
		{
			BackMenu();
		}

		// Status has pages 0 to 2. Keys move one page within that range.
		if(m_KeyState[LEFT] == 1 && m_nStatusPage > 0)
		{
			PlaySE("se015");
			MenuStatus(m_nStatusPage-1, false);
		}else
		if(m_KeyState[RIGHT] == 1 && m_nStatusPage < 2)
		{
			PlaySE("se015");
			MenuStatus(m_nStatusPage+1, false);
		}else
		if(Input.GetMouseButtonDown(0))
		{
			Vector2 pos = Input.mousePosition;
			// Input.mousePosition counts y from the bottom, and the tab rects count from the top,
			// so y is flipped. Tapping the tab already shown does nothing.
			pos.y = Screen.height - pos.y;

			int hit_code = -1;
			for(int i = 0;i < 3;i ++)
			{
				if(pos.x >= m_rcTab[i].x && pos.x <= m_rcTab[i].x+m_rcTab[i].width && pos.y >= m_rcTab[i].y && pos.y <= m_rcTab[i].y+m_rcTab[i].height)
				{
					hit_code = i;
					break;
				}
			}

			if(hit_code == -1)
				return;

			if(hit_code == m_nStatusPage)
				return;

			PlaySE("se015");
			MenuStatus(hit_code, false);
		}
	}

	// メニュー：システム
	void UpdateMenuSystem(int number)
	{
		if(number == -1 || Input.GetMouseButtonDown(1))
		{
			BackMenu();
			return;
		}

		if(number == -2)
		{
			MenuSystem(false);
			return;
		}

		// タップ処理
		if(Input.GetMouseButtonDown(0))
		{
			// A tap that hits any system-menu cell ends the frame, so key handling never sees it.
			if(UpdateMenuSystemTouch())
			{
				return;
			}
		}

		// Play mode is a 0/1 toggle. Left works only from 1 and right only from 0, and the change
		// is confirmed through m_CheckMenu and StartMenuSelect rather than applied here.
		if(m_Menu[m_nDepth].Now == 0)
		{
			int play_mode = m_CharaCtr.m_nPlayMode;
			bool select_flag = false;

			if(m_KeyState[LEFT] == 1 && play_mode == 1)
			{
				select_flag = true;
			}

			if(m_KeyState[RIGHT] == 1 && play_mode == 0)
			{
				select_flag = true;
			}

			if(select_flag == true)
			{
				PlaySE("se015");

				EraseMenuSystem();
				string[] ans = new string[1];
				if(play_mode == 0)
				{
					ans[0] = "ハードモードに変更しますか？";
				}else
				{
					ans[0] = "ノーマルモードに変更しますか？";
				}
				m_CheckMenu.SetSize(32,new Size(20, 25),new Size(8,8));
				m_CheckMenu.SetSystem(false);
				m_CheckMenu.SetMenu(new RECT(65,220,485,256),1,ans);
				m_CheckMenu.SetFocus(false);
				m_CheckMenu.DrawMenu();
				StartMenuSelect();
			}
		}
		if(m_Menu[m_nDepth].Now == 1)
		{
			// Saved every frame the cursor sits on this row, so it holds the value from before any
			// change this frame. Speed is kept within 1 to 5.
			m_nPreSmooth = m_CharaCtr.m_nSmooth;

			// 移動速度
			if(m_KeyState[LEFT] == 1 && m_CharaCtr.m_nSmooth > 1)
			{
				m_CharaCtr.m_nSmooth --;
				MenuSystem(false);
			}
			if(m_KeyState[RIGHT] == 1 && m_CharaCtr.m_nSmooth < 5)
			{
				m_CharaCtr.m_nSmooth ++;
				MenuSystem(false);
			}
		}

		if(m_Menu[m_nDepth].Now == 2)
		{
			// 効果音の音量
			if(m_KeyState[LEFT] == 1 && m_CharaCtr.m_nSound > 1)
			{
				m_CharaCtr.m_nSound --;
				MenuSystem(false);
				SetVolume();
			}
			if(m_KeyState[RIGHT] == 1 && m_CharaCtr.m_nSound < 5)
			{
				m_CharaCtr.m_nSound ++;
				MenuSystem(false);
				SetVolume();
			}
		}
		if(m_Menu[m_nDepth].Now == 3)
		{
			// ターゲットタイプ
			int target = m_CharaCtr.m_nTarget;
			bool select_flag = false;

			// Target type works like play mode: a 0/1 toggle that needs confirmation.
			if(m_KeyState[LEFT] == 1 && target == 1)
			{
				select_flag = true;
			}

			if(m_KeyState[RIGHT] == 1 && target == 0)
			{
				select_flag = true;
			}

			if(select_flag == true)
			{
				PlaySE("se015");
				EraseMenuSystem();
				string[] ans = new string[1];
				if(target == 0)
				{
					ans[0] = "リバースタイプに変更しますか？";
				}else
				{
					ans[0] = "ノーマルタイプに変更しますか？";
				}
				m_CheckMenu.SetSize(32,new Size(20, 25),new Size(8,8));
				m_CheckMenu.SetSystem(false);
				m_CheckMenu.SetMenu(new RECT(65,220,485,256),1,ans);
				m_CheckMenu.SetFocus(false);
				m_CheckMenu.DrawMenu();
				StartMenuSelect();
			}
		}
	}

	// メニュー：システム
	bool UpdateMenuSystemTouch()
	{
		Vector2 pos = Input.mousePosition;
		// The rects in m_rcSysWorld are in world units, with y as the top edge extending downward.
		// Rows 0 to 4 are scanned, and row and column keep the hit cell after the breaks.
		pos = (Vector2)Camera.main.ScreenToWorldPoint(pos);

		bool find = false;

		Rect rc;

		int row;
		int column = 0;

		for(row = 0;row < 5;row ++)
		{
			for(column = 0;column < m_rcSysWorld[row].Length;column ++)
			{
				rc = m_rcSysWorld[row][column];

				if(pos.x >= rc.x && pos.x <= rc.x+rc.width && pos.y <= rc.y && pos.y >= rc.y-rc.height)
				{
					find = true;
					break;
				}
			}

			if(find == true)
			{
				break;
			}
		}

		if(find == false)
			return false;

		// Rows 0 to 3 match menu cursor rows. Row 4 has no cursor row and is not assigned.
		if(row < 4)
		{
			m_Menu[m_nDepth].Now = row;
		}

		if(row == 0)
		{
			int play_mode = m_CharaCtr.m_nPlayMode;
			bool select_flag = false;

			if(column == 0 && play_mode == 1)
			{
				select_flag = true;
			}

			if(column == 1 && play_mode == 0)
			{
				select_flag = true;
			}

			if(select_flag)
			{
				PlaySE("se015");

				EraseMenuSystem();
				string[] ans = new string[1];
				if(play_mode == 0)
				{
					ans[0] = "ハードモードに変更しますか？";
				}else
				{
					ans[0] = "ノーマルモードに変更しますか？";
				}
				m_CheckMenu.SetSize(32,new Size(20, 25),new Size(8,8));
				m_CheckMenu.SetSystem(false);
				m_CheckMenu.SetMenu(new RECT(65,220,485,256),1,ans);
				m_CheckMenu.SetFocus(false);
				m_CheckMenu.DrawMenu();
				StartMenuSelect();
			}
		}

		// 移動速度
		if(row == 1)
		{
			m_nPreSmooth = m_CharaCtr.m_nSmooth;
			// The tapped column maps directly to the setting: column 0 gives speed 1 and column 4
			// gives 5.
			m_CharaCtr.m_nSmooth = column + 1;
			MenuSystem(false);
		}

		// 効果音の音量
		if(row == 2)
		{
			m_CharaCtr.m_nSound = column + 1;
			MenuSystem(false);
			SetVolume();
		}

		// ターゲットタイプ
		if(row == 3)
		{
			int target = m_CharaCtr.m_nTarget;
			bool select_flag = false;

			if(column == 0 && target == 1)
			{
				select_flag = true;
			}

			if(column == 1 && target == 0)
			{
				select_flag = true;
			}

			if(select_flag == true)
			{
				PlaySE("se015");
				EraseMenuSystem();
				string[] ans = new string[1];
				if(target == 0)
				{
					ans[0] = "リバースタイプに変更しますか？";
				}else
				{
					ans[0] = "ノーマルタイプに変更しますか？";
				}
				m_CheckMenu.SetSize(32,new Size(20, 25),new Size(8,8));
				m_CheckMenu.SetSystem(false);
				m_CheckMenu.SetMenu(new RECT(65,220,485,256),1,ans);
				m_CheckMenu.SetFocus(false);
				m_CheckMenu.DrawMenu();
				StartMenuSelect();
			}
		}

		// Sets m_bGameEnd before asking to suspend the game, using a narrower dialog box.
		if(row == 4 && column == 0)
		{
			PlaySE("se015");
			m_bGameEnd = true;
			EraseMenuSystem();
			string[] ans = new string[1];

			ans[0] = "ゲームを中断しますか？";

			m_CheckMenu.SetSize(32,new Size(20, 25),new Size(8,8));
			m_CheckMenu.SetSystem(false);
			m_CheckMenu.SetMenu(new RECT(110,220,420,256),1,ans);
			m_CheckMenu.SetFocus(false);
			m_CheckMenu.DrawMenu();
			StartMenuSelect();
		}

		// True for any hit cell, even when the tap changed nothing.
		return true;
	}

	void InputCode(string str)
	{
		// An empty entry just returns to the menu.
		if(str.Length == 0)
		{
			StartMenu(false);
			return;

		}

		// The single recognised code. CheckAddCode rejects a repeat and records the code before
		// any item is added, then items 500, 501 and 502 are added one each with no bonus.
		if(str == "ナス与一")
		{
			if(!CheckAddCode(str))
				return;

			ITEM_UNIT item;
			item.nNum = 1;
			item.nPlus = 0;

			for(int i = 0;i < 3;i ++)
			{
				item.nID = 500+i;
				int ret =  AddOwnItem(item);

				// A failed add stops the loop. Items already added stay, and the code remains
				// recorded.
				if(ret < 0)
				{
			        ErrorMsg("エラーが発生しました");
					StartMenu(false);
					return;
				}
			}

			PlaySE("se023");
			CodeMsg("  強化ジェムセットを入手しました！");
			return;
		}

		CodeMsg("  コードを認識できません。");
	}

	// コード実行チェック＆コード記録
	bool CheckAddCode(string str)
	{
		// The already-used check must come first, because AddCode records the code.
		if(IsHitCode(str))
		{
			CodeMsg("  すでに実行されています。");
			return false;
		}

		if(!AddCode(str))
		{
			ErrorMsg("エラーが発生しました");
			StartMenu(false);
			return false;
		}

		return true;
	}



	// コードの結果を出力
	void CodeMsg(string str)
	{
		// Clears the top menu and sets m_bMenuClip and m_bEraseText before the result text is
		// drawn.
		EraseTopMenu();
		m_bMenuClip = true;

		m_bEraseText = true;
		DrawText(str);
	}

	void SetVolume()
	{
		int setting = m_CharaCtr.m_nSound;
		float volume;

		// Maps setting 1 to 5 onto 0.0 to 1.0: 1 gives 0, 3 gives 0.5, 5 gives 1.0.
		volume = (float)(setting-1)/4.0f;
		Singleton<SoundPlayer>.instance.SetVolume(volume);
	}

  void UpdateSelect()
  {
		// m_SelMenu serves both SELECT and MENU_SELECT. A cancel counts only in MENU_SELECT, where
		// it is treated as choice 1.
		int number = m_SelMenu.Update(m_KeyState);

		if(number == -2)
		{
			m_SelMenu.DrawRect();
		}

		if(m_State == STATE.MENU_SELECT && number == -1)
		{
			HitMenuSelect(1);
			return;
		}

		if(number >= 0)
		{
			if(m_State == STATE.SELECT)
			{
				EndSelect();
				// The jump uses the cursor's Now value, not the returned number. The state becomes
				// PLAYING, so the MENU_SELECT test below cannot also fire.
				int next = m_SelMenu.Now;
				C.ASSERT( next >= 0 && next < Node.MAX_SEL );
				m_Now = m_Now.Jmp( next );
				m_State = STATE.PLAYING;
			}

			if(m_State == STATE.MENU_SELECT)
				HitMenuSelect(number);
		}
	}

	// セーブ、ロード画面のメニュー
	void UpdateMenuTest()
	{
		int number = m_SelMenu.Update(m_KeyState);

		if(number == -2)
		{
			m_SelMenu.DrawRect();
		}

		// Mode 0 is the top list, where entries 0 to 3 open modes 1 to 4 and entry 4 or a cancel
		// closes the menu. Modes 1 to 3 load, save or delete a file, and mode 4 picks the page.
		if(m_nMenuTest == 0)
		{
			if(number == -1 || number == 4)
			{
				m_State = STATE.NORMAL;
				m_bTouchOK = false;
				m_SelMenu.EraseMenu();
				ShowEncountGage();
				return;
			}

			if(number == 0)
				MenuTest(1);
			if(number == 1)
				MenuTest(2);
			if(number == 2)
				MenuTest(3);
			if(number == 3)
				MenuTest(4);
		}else
		if(m_nMenuTest >= 1 && m_nMenuTest <= 3)
		{
			if(number == -1)
			{
				m_SelMenu.TextColor = Color.white;
				MenuTest(0);
			}

			if(number >= 0)
			{
				// Each page shows VIEW_FUNC_NUM slots. For example, with 20 per page, item 2 on
				// page 1 is slot 22.
				int file_num = number + m_nTestArea * VIEW_FUNC_NUM;
				m_SelMenu.EraseMenu();

				if(m_nMenuTest == 1)
				{
					// A successful load leaves the menu erased. Only a failed load shows the list
					// again.
					if (!LoadUser(file_num))
						MenuTest(m_nMenuTest);
				}

				if(m_nMenuTest == 2)
				{
					TestSave(file_num);
					MenuTest(m_nMenuTest);
				}

				if(m_nMenuTest == 3)
				{
					TestDeleteUser(file_num);
					MenuTest(m_nMenuTest);
				}
			}
		}else
		{
			if(number == -1)
			{
				MenuTest(0);
			}

			if(number >= 0)
			{
				m_nTestArea = number;
				MenuTest(0);
			}
		}
	}

	// スイッチ確認
	void UpdateMenuSwitch()
	{
		int number = m_SelMenu.Update(m_KeyState);

		if(number == -2)
		{
			m_SelMenu.DrawRect();
		}

		// Mode 0 opens the switch list (1) or the page picker (2). In the list, the chosen slot is
		// mapped through m_nSwitchID before its switch is flipped.
		if(m_nMenuTest == 0)
		{
			if(number == -1)
			{
				m_State = STATE.NORMAL;
				m_bTouchOK = false;
				m_SelMenu.EraseMenu();
				return;
			}

			if(number == 0)
				MenuSwitch(1);
			if(number == 1)
				MenuSwitch(2);
		}else
		if(m_nMenuTest == 1)
		{
			if(number == -1)
			{
				MenuSwitch(0);
			}

			if(number >= 0)
			{
				int file_num = number + m_nTestArea * VIEW_FUNC_NUM;
				C.ASSERT(file_num >= 0 && file_num < C.MAX_SWITCH);
				int sw_num = m_nSwitchID[file_num];
				m_SelMenu.EraseMenu();
				m_bSwitch[sw_num] = m_bSwitch[sw_num] ? false : true;
				MenuSwitch(m_nMenuTest);
			}

			return;
		}else
		if(m_nMenuTest == 2)
		{
			if(number == -1)
			{
				MenuSwitch(0);
			}
			if(number >= 0)
			{
				m_nTestArea = number;
				MenuSwitch(0);
			}
			return;
		}
   }

	// ギャラリー機能＆ムービー機能の表示
	void UpdateGameImage()
	{
		bool exist = false;

		// Returns early when no image slot is filled.
		for(int i = 0;i < MAX_IMAGE;i ++)
		{
			if(m_GameImage[i] != null)
				exist = true;
		}

		if(exist == false)
			return;

		// フェードイン処理
		bool image_change = false;
		for(int image = 0;image < MAX_IMAGE;image ++)
		{
			// A start time of 0 means the image is not fading. Fast-forward shortens the fade by
			// FF_SCALE.
			if(m_GameImage[image] != null && m_StartImageTime[image] > 0)
			{
				image_change = true;
				float fade_time = m_FadeImageTime[image];

				if(m_bToggle == true && m_bToggleON == true)
				{
					fade_time = m_FadeImageTime[image] / FF_SCALE;
				}

				// Progress is in percent and is forced to 100 once the fade time has passed. That
				// also ends the fade and clears m_bStopExec.
				int process = (int)((Time.time - m_StartImageTime[image]) * 100 / fade_time);
				if(Time.time - m_StartImageTime[image] > fade_time)
				{
					process = 100;
					m_StartImageTime[image] = 0;
					m_bStopExec = false;
				}
				// Alpha is interpolated in percent between the two fade values. Fading 0 to 100
				// over 2 seconds, 0.5 seconds in gives process 25 and alpha 0.25.
				int alpha = m_nFadeAlpha[image] + (m_nFadeAlpha2[image]-m_nFadeAlpha[image])*process/100;

				//-----
				Color color = m_GameImage[image].GetComponent<SpriteRenderer>().color;

				color.a = alpha/100.0f;
				m_GameImage[image].GetComponent<SpriteRenderer>().color = color;
			}
		}

		// With no fade running, m_bStopExec is released.
		if(image_change == false)
			m_bStopExec = false;
	}
}
