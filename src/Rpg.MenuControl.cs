/*
 * Advances the field view one tile at a time, checks for random encounters when a step ends, and
 * runs the in-game menu and its yes/no prompts. TickMoveMap builds up a sub-tile view offset from
 * elapsed time. When the offset reaches ±1 it commits the step to m_ptLeftup, moves the party
 * follow chain, and then runs events, CheckEmergeEnemy and redraw. SelectMenu records the
 * top-level menu code in m_DepthTbl[0] and tracks nesting in m_nDepth; BackMenu and HitMenuSelect
 * both branch on those two values. Prompts open through StartMenuSelect, and the result handlers
 * set m_bMenuClip, m_bEraseText and m_nMenuData to control the text shown next.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class Rpg : Map{
	/// <summary>
	/// Runs every frame but does nothing while m_MapMove is STOP. The distance is elapsed seconds
	/// times m_NowMapDot, or 1.75 times that while both toggle flags are set; for example, 0.1 s at
	/// a speed of 4 gives 0.4.
	/// </summary>
	void TickMoveMap(){
		if( m_MapMove == STOP ){ return; }

		// A zero timestamp means no reference time yet, so the first tick after seeding measures
		// zero elapsed time.
		if( s_PassMapTime == 0.0f ){
			s_PassMapTime = Time.time;
		}
		float now = Time.time;

		float slip = now - s_PassMapTime;
		float moveSpeed = m_NowMapDot;
		if( m_bToggle && m_bToggleON ){
			moveSpeed = m_NowMapDot * 1.75f;
		}
		float mapMove = slip * moveSpeed;
		// The timestamp is only reset once a movement is applied, so short frames keep adding up
		// until mapMove reaches at least SLIP.
		if( mapMove < SLIP ){ return; }
		s_PassMapTime = now;
		bool bFirstMove = false;
		// At the start of a tile step (offset still zero), a change of direction from m_OldDir or
		// a pause longer than SLIP_TIME since the last step cuts the first increment to exactly
		// SLIP, so a long idle gap cannot jump the view.
		if( m_ptView.x == 0.0f && m_ptView.y == 0.0f ){
			// 移動ほぼ開始
			bFirstMove = true;
			if( m_Move != m_OldDir || now - s_LastMapTime > SLIP_TIME ){
				mapMove = SLIP;
			}
		}
		// Codes 0–3 move the offset along one axis and codes 4–7 move it diagonally along both.
		if( m_MapMove == 3 ){
			m_ptView.x += mapMove;
		}
		if( m_MapMove == 0 ){
			m_ptView.y -= mapMove;
		}
		if( m_MapMove == 1 ){
			m_ptView.x -= mapMove;
		}
		if( m_MapMove == 2 ){
			m_ptView.y += mapMove;
		}
		if( m_MapMove == 4 ){
			m_ptView.x -= mapMove;
			m_ptView.y -= mapMove;
		}
		if( m_MapMove == 5 ){
			m_ptView.x -= mapMove;
			m_ptView.y += mapMove;
		}
		if( m_MapMove == 6 ){
			m_ptView.x += mapMove;
			m_ptView.y += mapMove;
		}
		if( m_MapMove == 7 ){
			m_ptView.x += mapMove;
			m_ptView.y -= mapMove;
		}
		// During a manual step, each member heading a different way than the map builds up
		// m_ptPartySlip: its own motion minus the map's motion. This lets a follower turning a
		// corner be drawn apart from the scroll. Only codes 0–3 are handled here.
		for( int i = 0; i < m_nPartyNum; i ++ ){
			if( !m_bAutoMoveMap && m_MapMove != m_PartyMove[i] ){
				if( m_PartyMove[i] == 3 ){
					m_ptPartySlip[i].x -= mapMove;
				}
				if( m_PartyMove[i] == 0 ){
					m_ptPartySlip[i].y -= mapMove;
				}
				if( m_PartyMove[i] == 1 ){
					m_ptPartySlip[i].x += mapMove;
				}
				if( m_PartyMove[i] == 2 ){
					m_ptPartySlip[i].y += mapMove;
				}
				if( m_MapMove == 3 ){
					m_ptPartySlip[i].x += mapMove;
				}
				if( m_MapMove == 0 ){
					m_ptPartySlip[i].y += mapMove;
				}
				if( m_MapMove == 1 ){
					m_ptPartySlip[i].x -= mapMove;
				}
				if( m_MapMove == 2 ){
					m_ptPartySlip[i].y -= mapMove;
				}
				// The clamp is ±1, or ±2 when member and map move in opposite directions. For
				// example, a member on code 3 with the map on code 1 loses 2×mapMove in x per
				// tick, so it needs the wider range.
				float fLimit = 1.0f;
				if( m_PartyMove[i] == 3 && m_MapMove == 1 ){
					fLimit = 2;
				}
				if( m_PartyMove[i] == 1 && m_MapMove == 3 ){
					fLimit = 2;
				}
				if( m_PartyMove[i] == 0 && m_MapMove == 2 ){
					fLimit = 2;
				}
				if( m_PartyMove[i] == 2 && m_MapMove == 0 ){
					fLimit = 2;
				}
				if( m_ptPartySlip[i].x < -fLimit ){
					m_ptPartySlip[i].x = -fLimit;
				}
				if( m_ptPartySlip[i].y < -fLimit ){
					m_ptPartySlip[i].y = -fLimit;
				}
				if( m_ptPartySlip[i].x > fLimit ){
					m_ptPartySlip[i].x = fLimit;
				}
				if( m_ptPartySlip[i].y > fLimit ){
					m_ptPartySlip[i].y = fLimit;
				}
			}
		}
		// A step is complete once either axis reaches ±1; the offset is pinned to exactly ±1
		// first. Diagonal codes move both axes by the same amount, so both reach the limit
		// together.
		bool bStop = false;
		if( m_ptView.x <= -1.0f ){
			m_ptView.x = -1.0f;
			bStop = true;
		}
		if( m_ptView.y <= -1.0f ){
			m_ptView.y = -1.0f;
			bStop = true;
		}
		if( m_ptView.x >= 1.0f ){
			m_ptView.x = 1.0f;
			bStop = true;
		}
		if( m_ptView.y >= 1.0f ){
			m_ptView.y = 1.0f;
			bStop = true;
		}
		// Shifts the top-left visible tile by one tile per axis, according to the direction code.
		if( bStop ){
			if( m_MapMove == 0 ){
				m_ptLeftup.y --;
			}
			if( m_MapMove == 1 ){
				m_ptLeftup.x ++;
			}
			if( m_MapMove == 2 ){
				m_ptLeftup.y ++;
			}
			if( m_MapMove == 3 ){
				m_ptLeftup.x --;
			}
			if( m_MapMove == 4 ){
				m_ptLeftup.y --;
				m_ptLeftup.x ++;
			}
			if( m_MapMove == 5 ){
				m_ptLeftup.y ++;
				m_ptLeftup.x ++;
			}
			if( m_MapMove == 6 ){
				m_ptLeftup.y ++;
				m_ptLeftup.x --;
			}
			if( m_MapMove == 7 ){
				m_ptLeftup.y --;
				m_ptLeftup.x --;
			}
			m_ptView.x = 0.0f;
			m_ptView.y = 0.0f;
			for( int i = 0; i < m_nPartyNum; i ++ ){
				m_ptPartySlip[i].x = 0.0f;
				m_ptPartySlip[i].y = 0.0f;
			}
			// The follow chain runs from the last member down to index 1, so each member takes the
			// previous member's position before index 0 is overwritten. For example, with m_ptNow
			// (5,5), m_ptNew (6,5) and diff[0] (0,1), member 1 gets diff (-1,1), which is (5,6),
			// the old spot of member 0. Member 0 gets (-1,0), which is (5,5), the leader's old
			// spot.
			if( !m_bAutoMoveMap ){
				if( m_nPartyNum > 0 ){
					int i;
					for( i = m_nPartyNum - 1; i >= 1; i -- ){
						m_ptPartyDiff[i].x = m_ptNow.x + m_ptPartyDiff[i-1].x - m_ptNew.x;
						m_ptPartyDiff[i].y = m_ptNow.y + m_ptPartyDiff[i-1].y - m_ptNew.y;
					}
					m_ptPartyDiff[0].x = m_ptNow.x - m_ptNew.x;
					m_ptPartyDiff[0].y = m_ptNow.y - m_ptNew.y;
					for( i = 0; i < m_nPartyNum; i ++ ){
						m_ptParty[i].x = m_ptNew.x + m_ptPartyDiff[i].x;
						m_ptParty[i].y = m_ptNew.y + m_ptPartyDiff[i].y;
						m_Party[i].SetNowPos( m_ptParty[i] );
					}
				}
				m_ptNow = m_ptNew.Clone();
			}
			// m_bAutoMoveMap is cleared before CheckEmergeEnemy, so its auto-move check never
			// stops an encounter on this path. If BootEvent leaves m_State other than NORMAL, the
			// encounter check does nothing.
			m_Move = STOP;
			m_MapMove = STOP;
			m_bAutoMoveMap = false;
			m_NowMapDot = m_MapDot;
			m_Chara.SetNowPos( m_ptNow );
			s_LastMapTime = now;
			m_UndoDirCtr.WalkCount();
			m_UndoDirCtr.CheckUndo();
			BootEvent( false );
			CheckEmergeEnemy();
			Refresh();
			CheckTap();
		}
	}
	/// <summary>
	/// Encounters only happen in NORMAL state, with non-zero free-step bounds and a valid
	/// character. A tile value of 0xff marks a tile with no encounter zone, and stepping on it does
	/// not advance m_nEmergeCount.
	/// </summary>
	void CheckEmergeEnemy(){
		C.ASSERT( m_ptNow.x >= 0 && m_ptNow.x < m_sizeMap.cx );
		C.ASSERT( m_ptNow.y >= 0 && m_ptNow.y < m_sizeMap.cy );

		// エンカウント処理
		if( m_State != STATE.NORMAL ){ return; }
		if( m_nMinFree == 0 && m_nMaxFree == 0 ){ return; }
		if( m_bAutoMoveMap ){ return; }
		if( m_Chara.Chara == -1 ){ return; }
		byte nEmerge = m_EmergeData[m_ptNow.y,m_ptNow.x];
		if( nEmerge != 0xff ){
			m_nEmergeCount ++;
			EncountGage( false );
		}
		// エンカウント数チェック
		if( m_nEmergeCount <= m_nNextMinFree ){ return; }
		
		// エンカウント地点チェック
		if( nEmerge == 0xff ){ return; }
		C.ASSERT( nEmerge >= 0 && nEmerge < EmergeCtr.MAX_EMERGE );

		Emerge emerge = m_EmergeCtr.GetRealEmerge( 0, nEmerge );
		C.ASSERT( emerge.nEnemy > 0 );

		// エンカウント確認
		int nRand = UnityEngine.Random.Range( 0, 100 );
		// After more than m_nNextMinFree counted steps, each zone step rolls 0–99 against
		// emerge.nPer; with nPer 10, rolls 0–9 start a battle. Once the count passes m_nMaxFree, a
		// battle is forced.
		if( nRand < emerge.nPer || m_nEmergeCount > m_nMaxFree ){
			// バトルに入る
			m_State = STATE.BATTLE;

			// 敵のタイプを決定する
			int nEnemy = emerge.nEnemyID[UnityEngine.Random.Range( 0, emerge.nEnemy )];
			// m_nEnemyID holds the last two picks. If both are the same ID, that ID is rerolled up
			// to three times, but it can still be chosen if every reroll returns it. The history
			// then shifts down by one.
			int nNG = -1;
			if( m_nEnemyID[0] == m_nEnemyID[1] ){
				nNG = m_nEnemyID[0];
			}
			if( nEnemy == nNG ){
				int i;
				for( i = 0; i < 3; i ++ ){
					nEnemy = emerge.nEnemyID[UnityEngine.Random.Range( 0, emerge.nEnemy )];
					if( nEnemy != nNG ){ break; }
				}
			}
			m_nEnemyID[1] = m_nEnemyID[0];
			m_nEnemyID[0] = nEnemy;
			Enemy enemy = m_EnemyCtr.GetRealEnemy( nEnemy );
			// 戦闘モード
			int nPos = m_MapData[m_ptNow.y*2,m_ptNow.x*2]%5000;
			int nBkgnd = m_byBkgndTbl[nPos];
			C.ASSERT( nBkgnd >= 0 && nBkgnd < m_nBkgndNum );
			m_Battle.Reset( enemy, m_sptBkgnd[nBkgnd] );
			// The step count is added to this grade entry before the counter is reset to zero.
			m_CharaCtr.m_nGradeTbl[0][15] += m_nEmergeCount;

			m_nEmergeCount = 0;
			EraseEncountGage();
			m_Keep = null;
			m_Now = null;

			// バトル開始フラグ
			m_bStartBattle = true;
			m_EnemyType = enemy.Kind;
			m_Battle.EventBattle = false;

			m_Game.FadeOut( 0.3f, new Color( 1.0f, 1.0f, 1.0f ));
			// The BGM name is saved and written back, so m_strNowBgm keeps its value whatever
			// StopBgm does to it.
			string strNow = m_strNowBgm;
			StopBgm();
			m_strNowBgm = strNow;
			PlaySE( "se000" );
		}
	}
	/// <summary>
	/// bFirst is true when the menu opens from the field: it resets button focus, hides the gauge
	/// and radio, and paints the topic image. Returning from a submenu passes false and only
	/// re-enables m_Image[0]. Both cases reset depth to 0.
	/// </summary>
	void StartMenu(bool bFirst){
		m_State = STATE.MENU;
		m_nDepth = 0;
		m_Keyboard = null;
		m_MenuBkgnd.GetComponent<SpriteRenderer>().enabled = true;
		if( bFirst ){
			m_Button.ResetFocus();
		}
		m_Button.Render();
		if( bFirst ){
			EraseEncountGage();
			PaintImage( new Point(410,500), "Image/topic", 0, 0.8f );
			if( m_bRadio ){
				EraseRadio();
			}
		}else{
			m_Image[0].GetComponent<SpriteRenderer>().enabled = true;
		}

		Vector2 pos = C.ConvertWorldPos( 10, 190 );
		C.SetObject( m_System[0], m_sptSystem[40], pos.x, pos.y, 13, true );
		C.SetAlpha( m_System[0], 0.8f );
		MenuTopic( 4 );	// メニュー
		for( int i = 0; i < 2; i ++ ){
			m_Purpose[i].GetComponent<SpriteRenderer>().enabled = true;
		}
	}
	void StartMenu(){
		StartMenu( true );
	}
	/// <summary>
	/// Hides the top-menu elements that StartMenu shows, plus m_System[1].
	/// </summary>
	void EraseTopMenu(){
		m_Button.Disable();
		EraseImage( 0 );
		m_System[0].GetComponent<SpriteRenderer>().enabled = false;
		m_System[1].GetComponent<SpriteRenderer>().enabled = false;
		EraseMenuTopic();
		for( int i = 0; i < 2; i ++ ){
			m_Purpose[i].GetComponent<SpriteRenderer>().enabled = false;
		}
	}
	/// <summary>
	/// Acts only in MENU state. At depth 0 it returns to the field. Otherwise it branches on the
	/// top-level code in m_DepthTbl[0]: most branches reopen the top menu when depth reaches 0.
	/// Store (10) instead ends the event and returns to NORMAL, while enhance (11) and warp (12)
	/// only erase their screens. Any other code leaves depth unchanged.
	/// </summary>
	void BackMenu(){
		if( m_State != STATE.MENU ){
			return;
		}
		if( m_nDepth == 0 ){
			// トップメニューから抜ける
			m_State = STATE.NORMAL;
			m_bTouchOK = false;
			EraseTopMenu();
			ShowEncountGage();
			m_MenuBkgnd.GetComponent<SpriteRenderer>().enabled = false;
			if( m_bRadio ){
				ShowRadio();
			}
		}else{
			// 通常メニューからひとつ前のメニュー
			if( m_DepthTbl[0] == 0 ){
				// アイテムを一つ前に戻す
				m_Menu[m_nDepth].EraseMenu();
				m_nDepth --;
				if( m_nDepth == 0 ){
					StartMenu( false );
				}
				if( m_nDepth == 1 ){
					m_Menu[m_nDepth].SetActive( true );
					m_Menu[m_nDepth].AddItem = true;
					m_Menu[m_nDepth].Mark = true;
					m_Menu[m_nDepth].TextColor = Color.white;
					m_Menu[m_nDepth].AddItemColor = new Color( 192/255.0f, 255/255.0f, 255/255.0f );
					m_Menu[m_nDepth].ResetHide();
					m_Menu[m_nDepth].DrawMenu( false );
				}
			}else if( m_DepthTbl[0] == 1 ){
				// 装備を一つ前に戻す
				m_nDepth --;
				if( m_nDepth == 0 ){
					// Leaving equipment recomputes m_nFreePlus from the current character before
					// the top menu is redrawn.
					Chara chara = m_CharaCtr.GetChara( m_nNowChara );
					m_nFreePlus = chara.GetFreePlus();
					EraseAllMenu();
					m_Menu[2].SetActive( true );
					m_styleText[0].normal.textColor = Color.white;
					StartMenu( false );
				}
				if( m_nDepth == 1 ){
					m_Menu[m_nDepth].SetActive( true );
					MenuEquip( false );
				}
			}else if( m_DepthTbl[0] == 2 ){
				// ステータスを一つ前に戻す
				EraseMenuStatus();
				m_nDepth --;
				StartMenu( false );
			}else if( m_DepthTbl[0] == 3 ){
				// システムメニューを一つ前に戻す
				EraseMenuSystem();
				m_nDepth --;
				StartMenu( false );
				SetSlip();
			}else if( m_DepthTbl[0] == 10 ){
				// ストア
				m_nDepth --;
				if( m_nDepth == 0 ){
					m_State = STATE.NORMAL;
					m_Now = null;
					EndEvent();
					m_bTouchOK = false;
					EraseAllMenu();
					ShowEncountGage();
				}
				if( m_nDepth == 1 ){
					EraseAllMenu();
					EraseMenuTopic();
					MenuStore();
				}
			}else if( m_DepthTbl[0] == 11 ){
				// 自動装備強化メニューから戻る
				m_nDepth --;
				if( m_nDepth == 0 ){
					EraseAllMenu();
					EraseRunEnhance();
				}
			}else if( m_DepthTbl[0] == 12 ){
				// ワープメニューから戻る
				m_nDepth --;
				if( m_nDepth == 0 ){
					EraseAllMenu();
					EraseWarp();
				}
			}else if( m_DepthTbl[0] == 15 ){
				// ショップメニュー

				m_Menu[m_nDepth].EraseMenu();
				// The shop shows m_System[2] to m_System[4], which are hidden here.
				for( int i = 0; i < 3; i ++ ){
					m_System[2+i].GetComponent<SpriteRenderer>().enabled = false;
				}
				m_nDepth --;
				if( m_nDepth == 0 ){
					StartMenu( false );
				}
			}
		}
	}
	/// <summary>
	/// Erases m_Menu[1] to m_Menu[4] but not m_Menu[0], and resets the store quantity to 1. The
	/// colliders of both m_ChangeNum buttons are disabled so they cannot be tapped while hidden.
	/// </summary>
	void EraseAllMenu(){
		for( int i = 1; i < 5; i ++ ){
			m_Menu[i].EraseMenu();
		}
		m_nStoreSelNum = 1;
		for( int i = 0; i < 2; i ++ ){
			m_ChangeNum[i].GetComponent<SpriteRenderer>().enabled = false;
			m_ChangeNum[i].GetComponent<CircleCollider2D>().enabled = false;
		}
	}
	/// <summary>
	/// Opens only from NORMAL state. EndSelect only erases the menu and leaves m_State for the
	/// caller to set.
	/// </summary>
	void StartSelect(){
		if( m_State != STATE.NORMAL ){ return; }

		m_State = STATE.SELECT;
		m_SelMenu.DrawMenu();
	}
	void EndSelect(){
		if( m_State != STATE.SELECT ){ return; }
		m_SelMenu.EraseMenu();
	}
	/// <summary>
	/// The initial y of 360 is replaced: the prompt sits 80 below the bottom of m_CheckMenu, so
	/// that frame must already be laid out. Option 0 is yes and option 1 is no; every handler
	/// treats nSel 0 as yes.
	/// </summary>
	void StartMenuSelect(){
		string[] strSel = { "はい", "いいえ" };
		Point ptLT = new Point( 160, 360 );
		ptLT.x = 160;
		ptLT.y = m_CheckMenu.GetFrameRect().bottom + 80;
		m_SelMenu.SetSize( 32, new Size(20,20), new Size(2,8) );
		m_SelMenu.ResetSystem( 8 );
		m_SelMenu.SetMultiMenu( ptLT, 2, strSel, new Size(2,1), 110, new Size(2,8) );
		m_State = STATE.MENU_SELECT;
		m_SelMenu.DrawMenu();
	}
	/// <summary>
	/// Leaves m_State unchanged; handlers that return to a menu set STATE.MENU themselves.
	/// </summary>
	void EndMenuSelect(){
		m_CheckMenu.EraseMenu();
		m_SelMenu.EraseMenu();

	}
	/// <summary>
	/// Routes a yes/no answer using m_DepthTbl and, for the system menu, first m_bGameEnd and then
	/// the current row (0 for play mode, 3 for target type). Any other combination does nothing.
	/// </summary>
	void HitMenuSelect( int nSel ){
		if( m_DepthTbl[0] == 0 && m_DepthTbl[2] == 1 ){
			// アイテムメニュー
			CheckThrowItem( nSel );
		}else if( m_DepthTbl[0] == 3 ){
			// システムメニュー
			if( m_bGameEnd ){
				// ゲーム終了
				CheckGameEnd( nSel );
			}else if( m_Menu[m_nDepth].Now == 0 ){
				CheckGameMode( nSel );
			}else if( m_Menu[m_nDepth].Now == 3 ){
				CheckTargetType( nSel );
			}
		}else if( m_DepthTbl[0] == 10 && m_DepthTbl[1] == 0 ){
			// ストアのカタログメニューを購入
			StoreEquip( nSel );
		}else if( m_DepthTbl[0] == 10 && m_DepthTbl[1] == 1 ){
			// ストアの持ち込みメニューを売却
			StoreSell( nSel );
		}else if( m_DepthTbl[0] == 10 && m_DepthTbl[1] == 2 ){
			// ストアの持ち込みメニューを売却(すべて)
			StoreSellAll( nSel );
		}else if( m_DepthTbl[0] == 11 ){
			// 自動装備強化メニュー
			CheckEnhance( nSel );
		}else if( m_DepthTbl[0] == 14 ){
			// 宝箱からの装備はずし
			TreasureEquip( nSel );
		}
	}
	/// <summary>
	/// Yes removes one of the selected item unless its m_nNote is 1, and leaves m_State as it is.
	/// No steps back one depth and restores the scrolling list with icons, highlight colours and
	/// topic 0.
	/// </summary>
	void CheckThrowItem( int nSel ){
		if( nSel == 0 ){
			// アイテムを捨てる
			EndMenuSelect();
			EraseMenuTopic();
			Chara chara = m_CharaCtr.GetChara( m_nNowChara );
			ITEM_UNIT[] pOwnItemTbl = chara.m_OwnItemTbl;
			int nID = pOwnItemTbl[m_nSelItem].nID;
			C.ASSERT( nID != -1 );
			Item item = m_ItemCtr.GetItem( nID );
			m_bMenuClip = true;
			m_bEraseText = true;
			if( item.m_nNote == 1 ){
				// メモはすてられない
				DrawText( "  なぜか捨てる事ができなかった。" );
			}else{
				MinusOwnItem( m_nSelItem );
				string ss = "  " + item.m_strName + "を投げ捨てた。";
				DrawText( ss );
			}
		}else{
			// もどる
			m_State = STATE.MENU;
			EndMenuSelect();
			m_nDepth --;
			m_Menu[m_nDepth].Scroll = true;
			m_Menu[m_nDepth].SetActive( true );
			m_Menu[m_nDepth].Icon = true;
			m_Menu[m_nDepth].AddItem = true;
			m_Menu[m_nDepth].Mark = true;
			m_Menu[m_nDepth].TextColor = Color.white;
			m_Menu[m_nDepth].AddItemColor = new Color( 192/255.0f, 255/255.0f, 255/255.0f );
			m_Menu[m_nDepth].ResetHide();
			m_Menu[m_nDepth].DrawMenu();
			MenuTopic( 0 );
		}
	}
	/// <summary>
	/// Toggles between 0 and 1; any non-zero mode becomes 0. Both answers redraw the system menu.
	/// </summary>
	void CheckGameMode( int nSel ){
		if( nSel == 0 ){
			// プレイモードを切り替える
			if( m_CharaCtr.m_nPlayMode == 0 ){
				m_CharaCtr.m_nPlayMode = 1;
			}else{
				m_CharaCtr.m_nPlayMode = 0;
			}
		}
		m_State = STATE.MENU;
		EndMenuSelect();
		MenuSystem();
	}
	void CheckTargetType( int nSel ){
		if( nSel == 0 ){
			// ターゲットの種類を切り替える
			if( m_CharaCtr.m_nTarget == 0 ){
				m_CharaCtr.m_nTarget = 1;
			}else{
				m_CharaCtr.m_nTarget = 0;
			}
		}
		m_State = STATE.MENU;
		EndMenuSelect();
		// The 3 matches the system-menu row that HitMenuSelect routes to this prompt.
		MenuSystem( true, 3 );
	}
	/// <summary>
	/// The save runs before Application.Quit, which Unity ignores in the Editor, so there the game
	/// stays in its current state.
	/// </summary>
	void CheckGameEnd( int nSel ){
		if( nSel == 0 ){
			// ゲーム終了
			ExitSave();
			Application.Quit();
		}else{

			// もどる
			m_State = STATE.MENU;
			EndMenuSelect();
			MenuSystem();
		}
	}
	/// <summary>
	/// Equips the selected catalog item from the character's inventory, which GetOwnItemPos is
	/// asserted to find. Any item already in that slot is returned to inventory first. AP and DP
	/// are read before the swap so the message can report the change; for example, 12 before and 15
	/// after reports a rise of 3.
	/// </summary>
	void StoreEquip( int nSel ){
		EndMenuSelect();
		m_bMenuClip = true;
		m_bEraseText = true;
		m_nMenuData = 1;	// メッセージ表示後に選択肢を出す
		if( nSel == 0 ){
			// はい
			Item item = m_ItemCtr.GetItem( m_StoreItemTbl[m_Menu[2].Now] );
			C.ASSERT( item != null );
			C.ASSERT( item.m_nType >= 0 && item.m_nType <= 4 );
			ITEM_UNIT unit;
			unit.nID = m_StoreItemTbl[m_Menu[2].Now];
			unit.nNum = 1;
			unit.nPlus = 0;

			int nPos = GetOwnItemPos( unit );
			C.ASSERT( nPos != -1 );

			Chara chara = m_CharaCtr.GetChara( m_nNowChara );

			string strEquip;
			int nBefAP = chara.GetAP();
			int nBefDP = chara.GetDP();
			if( chara.m_Equip[item.m_nType].nID != -1 ){
				chara.AddItem( chara.m_Equip[item.m_nType] );
				strEquip = "";
			}else{
				strEquip = "";
			}
			MinusOwnItem( nPos );
			chara.m_Equip[item.m_nType] = unit;
			// Type 0 reports the AP change and types 1–3 report DP. Type 4 reports AP or DP
			// depending on item.Target, or only the name for other targets.
			if( item.m_nType <= 3 ){
				if( item.m_nType == 0 ){
					int nModAP = chara.GetAP() - nBefAP;
					if( nModAP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d上がった！", item.m_strName, nModAP );
					}else if( nModAP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d下がった。", item.m_strName, -nModAP );
					}else{
						strEquip += C.sprintf( "  %sを装備し直した。", item.m_strName );
					}
					DrawText( strEquip );
					PlaySE( "se013" );
				}else{
					int nModDP = chara.GetDP() - nBefDP;
					if( nModDP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d上がった！", item.m_strName, nModDP );
					}else if( nModDP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d下がった。", item.m_strName, -nModDP );
					}else{
						strEquip += C.sprintf( "  %sを装備した。", item.m_strName );
					}
					DrawText( strEquip );
					PlaySE( "se013" );
				}
			}else{
				if( item.Target == (int)SKILL_TARGET.SEL_STATUS1 ){
					int nModAP = chara.GetAP() - nBefAP;
					if( nModAP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d上がった！", item.m_strName, nModAP );
					}else if( nModAP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d下がった。", item.m_strName, -nModAP );
					}else{
						strEquip += C.sprintf( "  %sを装備し直した。", item.m_strName );
					}
				}else if( item.Target == (int)SKILL_TARGET.SEL_STATUS2 ){
					int nModDP = chara.GetDP() - nBefDP;
					if( nModDP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d上がった！", item.m_strName, nModDP );
					}else if( nModDP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d下がった。", item.m_strName, -nModDP );
					}else{
						strEquip += C.sprintf( "  %sを装備した。", item.m_strName );
					}
				}else{
					strEquip += C.sprintf( "  %sを装備した。", item.m_strName );
				}
				DrawText( strEquip );
				PlaySE( "se013" );
			}
		}else{
			// いいえ
			DrawText( "「はい、どうぞ。」" );
		}
	}
	/// <summary>
	/// Works like StoreEquip for a chest item at m_nTreasurePos, but only for types 0–3, and leaves
	/// m_bMenuClip off. No ends the event and returns to NORMAL. Both paths clear m_nTreasurePos to
	/// -1.
	/// </summary>
	void TreasureEquip( int nSel ){
		EndMenuSelect();
		m_bMenuClip = false;
		m_bEraseText = true;
		m_nMenuData = 1;
		if( nSel == 0 ){
			// はい
			Chara chara = m_CharaCtr.GetChara( m_nNowChara );
			ITEM_UNIT[] pOwnItemTbl = chara.m_OwnItemTbl;
			int nID = pOwnItemTbl[m_nTreasurePos].nID;
			Item item = m_ItemCtr.GetItem( nID );
			C.ASSERT( item != null );
			C.ASSERT( item.m_nType >= 0 && item.m_nType <= 3 );
			ITEM_UNIT unit;
			unit.nID = nID;
			unit.nNum = 1;
			unit.nPlus = 0;

			string strEquip;
			int nBefAP = chara.GetAP();
			int nBefDP = chara.GetDP();
			if( chara.m_Equip[item.m_nType].nID != -1 ){
				// 同じ部位のアイテムがあるときは、はずす
				chara.AddItem( chara.m_Equip[item.m_nType] );
				strEquip = "";
			}else{
				strEquip = "";
			}
			MinusOwnItem( m_nTreasurePos );
			chara.m_Equip[item.m_nType] = unit;
			if( item.m_nType <= 3 ){
				if( item.m_nType == 0 ){
					int nModAP = chara.GetAP() - nBefAP;
					if( nModAP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d上がった！", item.m_strName, nModAP );
					}else if( nModAP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  攻撃力が%d下がった。", item.m_strName, -nModAP );
					}else{
						strEquip += C.sprintf( "  %sを装備した。", item.m_strName );
					}
					DrawText( strEquip );
					PlaySE( "se013" );
				}else{
					int nModDP = chara.GetDP() - nBefDP;
					if( nModDP > 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d上がった！", item.m_strName, nModDP );
					}else if( nModDP < 0 ){
						strEquip += C.sprintf( "  %sを装備した。\n  防御力が%d下がった。", item.m_strName, -nModDP );
					}else{
						strEquip += C.sprintf( "  %sを装備した。", item.m_strName );
					}
					DrawText( strEquip );
					PlaySE( "se013" );
				}
			}
		}else{
			// いいえ
			m_State = STATE.NORMAL;
			m_Now = null;
			EndEvent();
		}
		m_nTreasurePos = -1;
	}
	/// <summary>
	/// The slot comes from m_DepthTbl[2], and the item is looked up before one unit is removed. The
	/// price is m_nSale, or half of m_nBuy with integer division when m_nSale is 0: a buy price of
	/// 75 sells for 37.
	/// </summary>
	void StoreSell( int nSel ){
		EndMenuSelect();
		m_bMenuClip = true;
		m_bEraseText = true;
		m_nMenuData = 1;	// メッセージ表示後に選択肢を出す
		if( nSel == 0 ){
			// はい
			Chara chara = m_CharaCtr.GetChara( m_nNowChara );
			ITEM_UNIT[] pOwnItemTbl = chara.m_OwnItemTbl;
			int nPos = m_DepthTbl[2];
			C.ASSERT( nPos >= 0 && nPos < 100 );
			int nID = pOwnItemTbl[nPos].nID;
			C.ASSERT( nID != -1 );
			Item item = m_ItemCtr.GetItem( nID );
			MinusOwnItem( nPos );
			m_CharaCtr.AddMoney( item.m_nSale != 0 ? item.m_nSale : item.m_nBuy/2 );
			if( m_bStoreWeapon ){
				DrawText( "「よし、確かに買い取ったぞ。」" );
			}else{
				DrawText( "「確かに買い取りました。」" );
			}
			PlaySE( "se018" );
		}else{
			// いいえ
			if( m_bStoreWeapon ){
				DrawText( "「なんだ、売ってくれないのか。」" );
			}else{
				DrawText( "「売ってくれないのですね。」" );
			}
		}
	}
	void StoreSellAll( int nSel ){
		EndMenuSelect();
		m_bMenuClip = true;
		m_bEraseText = true;
		m_nMenuData = 1;	// メッセージ表示後に選択肢を出す
		if( nSel == 0 ){
			// はい
			SellAll();
			if( m_bStoreWeapon ){
				DrawText( "「よし、素材アイテムを全部\n  買い取ったぞ。」" );
			}else{
				DrawText( "「はい、素材アイテムを全部\n  買い取りました。」" );
			}
			PlaySE( "se018" );
		}else{
			// いいえ
			if( m_bStoreWeapon ){
				DrawText( "「なんだ、売ってくれないのか。」" );
			}else{
				DrawText( "「売ってくれないのですね。」" );
			}
		}
	}
	/// <summary>
	/// Yes with both forbidden-enhance flags set only shows a warning and returns before any roll
	/// or item removal. Otherwise a normal enhance always succeeds, and a forbidden one succeeds
	/// when a 0–99 roll is below m_nEnhancePer; 30 gives 30%. The material is spent either way, but
	/// nPlus rises only on success.
	/// </summary>
	void CheckEnhance( int nSel ){
		if( nSel == 0 ){
			// 強化する
			MenuRunEnhance( true );
			m_SelMenu.EraseMenu();
			m_System[5].GetComponent<SpriteRenderer>().enabled = false;
			if( m_bMeldEquip && m_bMeldSave ){
				// 禁断の装備強化はメッセージに切り替え
				m_bMenuClip = true;
				m_bEraseText = true;
				m_nMenuData = 1;	// メッセージ表示後に選択肢を出す
				DrawText( "  禁断の装備強化を実行します。\n  実行前にデータを保存するので電源を\n  切らないでください。" );
				return;
			}
			
			// 装備強化実行
			bool bSuccess = true;
			if( m_bMeldEquip ){
				// 禁断の装備強化
				int num = UnityEngine.Random.Range( 0, 100 );
				if( num < m_nEnhancePer ){
					bSuccess = true;
				}else{
					bSuccess = false;
				}
			}
			Chara chara = m_CharaCtr.GetChara( m_nNowChara );
			C.ASSERT( m_nSelEquip >= 0 );
			if( bSuccess ){
				chara.m_Equip[m_nSelEquip].nPlus ++;
			}
			MinusOwnItem( m_nSelItem );
			if( m_bMeldEquip ){
				// 禁断の装備強化実施成功or失敗後はデータをセーブ。途中でリセットされないようにするための措置。
				float fSaveTime = Time.realtimeSinceStartup;
				EnhanceSave();
Debug.Log( "セーブ時間 " + (Time.realtimeSinceStartup-fSaveTime) );
			}
			StartCoroutine( EnhanceResult( bSuccess ) );
		}else{
			// もどる
			EraseRunEnhance();
		}
	}
	/// <summary>
	/// Shows a row of digit sprites 0.15 s apart: five sprites (IDs 0–4 from x 80) on success, four
	/// (IDs 5–8 from x 110) on failure. It then waits 2 or 3 s and hides m_System[10] to
	/// m_System[15] before the message.
	/// </summary>
	IEnumerator EnhanceResult( bool bSuccess ){
		yield return new WaitForSeconds( 0.2f );
		int i;
		int num = 5;
		if( !bSuccess ){
			num = 4;
		}
		int x = 80;
		for( i = 0; i < num; i ++ ){
			int nID = i;
			if( !bSuccess ){
				// 失敗の場合数字のむきが異なる
				nID = i + 5;
				x = 110;
			}
			Vector2 center;
			if( nID != 4 ){
				center = C.ConvertWorldPos( x+i*110, 415 );
			}else{
				center = C.ConvertWorldPos( x+i*110-15, 415 );	// 5を表示するときだけ15ドット左にずらす
			}
			C.SetObject( m_System[10+i], m_sptEnhance2[nID], center.x, center.y, 15, true );
			C.SetAlpha( m_System[10+i], 1.0f );
			PlaySE( "se014" );
			yield return new WaitForSeconds( 0.15f );
		}
		if( bSuccess ){
			PlaySE( "se023" );
			yield return new WaitForSeconds( 2.0f );
		}else{
			PlaySE( "se024" );
			yield return new WaitForSeconds( 3.0f );
		}
		for( i = 10; i <= 15; i ++ ){
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
			C.SetAlpha( m_System[i], 1.0f );
		}

		Chara chara = m_CharaCtr.GetChara( m_nNowChara );
		C.ASSERT( m_nSelEquip >= 0 );
		Item item = m_ItemCtr.GetItem( chara.m_Equip[m_nSelEquip].nID );
		m_bMenuClip = true;
		m_bEraseText = true;
		m_nMenuData = 0;	// メッセージ表示後に選択肢を出さない
		if( bSuccess ){
			DrawText( "  " + item.m_strName + "+"+chara.m_Equip[m_nSelEquip].nPlus+"への強化に成功した！" );
		}else{
			// nPlus did not change on failure, so the attempted level is nPlus+1; failing at +2
			// reports +3.
			DrawText( "  " + item.m_strName + "+"+(chara.m_Equip[m_nSelEquip].nPlus+1)+"への禁断の強化に\n  失敗してしまった……。" );
		}
	}
	/// <summary>
	/// Stores the top-level code in m_DepthTbl[0] and enters depth 1. An unknown code leaves depth
	/// 0 with the top menu already erased. Codes 0–3 and 10, 11, 12 and 15 are the same codes that
	/// BackMenu and HitMenuSelect check.
	/// </summary>
	void SelectMenu( int nSel ){
		// 初期は表示されているメニューを消す
		EraseTopMenu();
		m_nDepth = 0;
		m_DepthTbl[m_nDepth] = nSel;
		if( nSel == 0 ){
			// つづけてアイテム
			m_nDepth ++;
			MenuItem();
		}
		if( nSel == 1 ){
			// つづけて装備品
			m_nDepth ++;
			MenuEquip();
		}
		if( nSel == 2 ){
			// つづけてステータス
			m_nDepth ++;
			MenuStatus( 0 );
		}
		if( nSel == 3 ){
			// つづけてシステム
			m_nDepth ++;
			MenuSystem();
		}
		if( nSel == 10 ){
			// つづけてストア
			m_nDepth ++;
			MenuStore();
		}
		if( nSel == 11 ){
			// つづけて自動装備強化を実行する
			m_nDepth ++;
			MenuEnhance();
		}
		if( nSel == 12 ){
			// つづけてワープ
			m_nDepth ++;
			MenuWarp();
		}
		if( nSel == 15 ){
			// つづけてショップメニュー
			m_nDepth ++;
			MenuShop();
		}
	}
}
