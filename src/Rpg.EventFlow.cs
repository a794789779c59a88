/*
 * Runs the commands of an event flowchart for the map scene. Exec maps each node's ID to a
 * handler, and most handlers read their arguments from the current node m_Now (Data, Data2, Point,
 * Text) and change shared scene state: the hero m_Chara, the active event m_Event, the switches,
 * the counters or the text window. Text commands fill m_TextGUI and set STATE.TEXT_RUNNING, and
 * TickRenderText then reveals the text over later frames until it sets STATE.WAIT. Hero move
 * commands can repeat by rewinding m_Now to m_Pre. MovePosition may copy the event list and
 * rebuild its jump table before loading another map, and EndEvent clears the per-event state once
 * a flow finishes.
 */
using UnityEngine;

public partial class Rpg : Map {
	/// <summary>
	/// Returns the scene to its idle state after a flow ends. It drops the active event and the
	/// saved node, hides the text window, zeroes the move counters and the local counter, and
	/// restores the character, event and map dot settings from their initial copies, so changes
	/// made during the event do not persist.
	/// </summary>
	private void EndEvent() {
		m_Event = null;
		m_Keep = null;

		// MovePosition adds this offset to its destination coordinates, so clearing it makes the
		// next event's coordinates apply as written.
		m_ptReferModify.x = 0;
		m_ptReferModify.y = 0;

		EraseText();

		m_bTouchOK = false;

		m_nMoveStep = 0;
		m_nMoveNow = 0;

		m_bExecLoop = false;
		m_nLocalCount = 0;
		// Defaulting to true means JudgeBattleWin counts as a win when no battle has set this flag
		// since the last event ended.
		m_bBattleWin = true;

		// -1 marks that no event is currently captured.
		m_nCaptureEvent = -1;

		m_ChrDot = m_InitialChrDot;
		m_EventDot = m_InitialEventDot;
		// The chained assignment resets both the current map dot and the map dot to the same
		// initial value.
		m_NowMapDot = m_MapDot = m_InitialMapDot;

		m_bMoveLapParty = false;

		ResetGameImage();
		// [MX2-v138] 戦闘画面を出てきた場合とかの動作が無難に、パターンもリセットしておこう
		EvBackEventPattern();
	}

	/// <summary>
	/// Clears only the current and saved nodes, leaving m_Event and the rest of the scene state
	/// untouched, unlike EndEvent.
	/// </summary>
	public void ResetNode() {
		m_Now = null;
		m_Keep = null;
	}

	/// <summary>
	/// Dispatches one flowchart node to its handler. The switch has no default, so any ID it does
	/// not list, such as EV_LABEL, which MovePosition only scans for, does nothing here.
	/// </summary>
	private void Exec(ID id) {
		switch (id) {
		case ID.EV_CHARA_MOVE_UP: ChrMoveUp(); break;
		case ID.EV_CHARA_MOVE_RIGHT: ChrMoveRight(); break;
		case ID.EV_CHARA_MOVE_DOWN: ChrMoveDown(); break;
		case ID.EV_CHARA_MOVE_LEFT:	ChrMoveLeft(); break;
		case ID.EV_EVENT_UP: EventUp(); break;
		case ID.EV_EVENT_RIGHT: EventRight(); break;
		case ID.EV_EVENT_DOWN: EventDown(); break;
		case ID.EV_EVENT_LEFT: EventLeft(); break;
		case ID.EV_EVENT_TURN: EventTurn(); break;
		case ID.EV_SWITCH_ON: SwitchON(); break;
		case ID.EV_SWITCH_OFF: SwitchOFF(); break;
		case ID.EV_LOCAL_SWITCH_ON: LocalSwitchON(); break;
		case ID.EV_LOCAL_SWITCH_OFF: LocalSwitchOFF(); break;
		case ID.EV_CHARA_UP: ChrUp(); break;
		case ID.EV_CHARA_RIGHT: ChrRight(); break;
		case ID.EV_CHARA_DOWN: ChrDown(); break;
		case ID.EV_CHARA_LEFT: ChrLeft(); break;
		case ID.EV_WAIT: Wait(); break;
		case ID.EV_ERASE_FOCUS_RECT: EraseFocusRect(); break;
		case ID.EV_EVENT_MOVE_UP: EventMoveUp(); break;
		case ID.EV_EVENT_MOVE_RIGHT: EventMoveRight(); break;
		case ID.EV_EVENT_MOVE_DOWN: EventMoveDown(); break;
		case ID.EV_EVENT_MOVE_LEFT: EventMoveLeft(); break;
		case ID.EV_TEXT: DrawText(); break;
		case ID.EV_MOVE: MovePosition(); break;
		case ID.EV_SELECT: Select(); break;
		case ID.EV_CHANGE_CHARA_ID: ChangeCharaID(); break;
		case ID.EV_SET_JUDGE_FLAG: SetJudgeFlag(); break;
		case ID.EV_JUDGE_JUMP: JudgeJump(); break;
		case ID.EV_JUDGE_NOT_JUMP: JudgeNotJump(); break;
		case ID.EV_REFRESH: EvRefresh(); break;
		case ID.EV_CHANGE_POS: ChangePos(); break;
		case ID.EV_CHANGE_FAR_POS: ChangeFarPos(); break;
		case ID.EV_MOVE_LEFTUP: MoveLeftup(); break;
		case ID.EV_CAPTURE_EVENT: CaptureEvent(); break;
		case ID.EV_FADE_IN: FadeIn(); break;
		case ID.EV_FADE_OUT: FadeOut(); break;
		case ID.EV_RESET_COUNT: ResetCount(); break;
		case ID.EV_PLUS_COUNT: PlusCount(); break;
		case ID.EV_MINUS_COUNT: MinusCount(); break;
		case ID.EV_CHANGE_COUNT: ChangeCount(); break;
		case ID.EV_CHANGE_FAR_DIR: ChangeFarDir(); break;
		case ID.EV_CHANGE_FAR_ID: ChangeFarID(); break;
		case ID.EV_ADD_MOVE_EVENT: AddMoveEvent(); break;
		case ID.EV_START_MOVE_EVENT: StartMoveEvent(); break;
		case ID.EV_CHANGE_CHR_POS: ChangeChrPos(); break;
		case ID.EV_RESET_WALK: ResetWalk(); break;
		case ID.EV_CHANGE_EVENT_DOT: ChangeEventDot(); break;
		case ID.EV_RESET_EVENT_DOT: ResetEventDot(); break;
		case ID.EV_EVENT_FADE_IN: EventFadeIn(); break;
		case ID.EV_EVENT_FADE_OUT: EventFadeOut(); break;
		case ID.EV_BATTLE: Battle(); break;
		case ID.EV_STOP_BATTLE_EVENT: StopBattleEvent(); break;
		case ID.EV_CHANGE_FAR_DECOR_ID: ChangeFarUpperID(); break;
		case ID.EV_CHANGE_CHARA_DOT: ChangeCharaDot(); break;
		case ID.EV_RESET_CHARA_DOT: ResetCharaDot(); break;
		case ID.EV_EVENT_ROOT_TURN: EventRootTurn(); break;
		case ID.EV_JOIN_PARTY: JoinParty(); break;
		case ID.EV_OUT_PARTY: OutParty(); break;
		case ID.EV_CHANGE_MAP_COLOR: ChangeMapColor(); break;
		case ID.EV_RESET_MAP_COLOR: ResetMapColor(); break;
		case ID.EV_CHANGE_SCREEN_COLOR: ChangeScreenColor(); break;
		case ID.EV_RESET_SCREEN_COLOR: ResetScreenColor(); break;
		case ID.EV_SET_LAP_PARTY: SetLapParty(); break;
		case ID.EV_RESET_LAP_PARTY: ResetLapParty(); break;
		case ID.EV_PARTY_TURN: PartyTurn(); break;
		case ID.EV_CHARA_MOVE_PARTY: CharaMoveParty(); break;
		case ID.EV_CHARA_TURN_PARTY: CharaTurnParty(); break;
		case ID.EV_TURN_TO_PARTY: TurnToParty(); break;
		case ID.EV_SHOPPING: Shopping(); break;
		case ID.EV_SET_TOPIC: SetTopic(); break;
		case ID.EV_EMOTION : Emotion() ; break ;
		case ID.EV_SET_WAIT_POINT: SetWaitPoint(); break;
		case ID.EV_LOAD_BGM: EvLoadBgm(); break;
		case ID.EV_LOAD_MAP_BGM: EvLoadMapBgm(); break;
		case ID.EV_PLAY_BGM: EvPlayBgm(); break;
		case ID.EV_PAUSE_BGM: EvPauseBgm(); break;
		case ID.EV_STOP_BGM: EvStopBgm(); break;
		case ID.EV_PLAY_SE: EvPlaySE(); break;
		case ID.EV_CHANGE_VOLUME: EvChangeVolume(); break;
		case ID.EV_SET_BKGND_FILLTER: SetBkgndFillter(); break;
		case ID.EV_RESET_BKGND_FILLTER: ResetBkgndFillter(); break;
		case ID.EV_SET_NULL_CELL: SetNullCell(); break ;
		case ID.EV_RESET_NULL_CELL: ResetNullCell(); break ;
		case ID.EV_SET_UNDER_IMAGE: SetUnderImage(); break;
		case ID.EV_RECOVER: EvRecover(); break;
		case ID.EV_RECOVER_HP: EvRecoverHP(); break;
		case ID.EV_RECOVER_MP: EvRecoverMP(); break;
		case ID.EV_CHANGE_HP: EvChangeHP(); break;
		case ID.EV_CHANGE_MP: EvChangeMP(); break;
		case ID.EV_SET_HP: EvSetHP(); break;
		case ID.EV_SET_MP: EvSetMP(); break;
		case ID.EV_CHANGE_MONEY: EvChangeMoney(); break;
		case ID.EV_ADD_OWN_ITEM: EvAddOwnItem(); break;
		case ID.EV_DELETE_OWN_ITEM: EvDeleteOwnItem(); break;
		case ID.EV_SAVE: EvSave(); break;
		case ID.EV_INSERT_COMMON_EVENT: EvInsertCommonEvent(); break;
		case ID.EV_SET_REVIVAL_SPOT: EvSetRevivalSpot(); break;
		case ID.EV_REVIVAL: EvRevival(); break;
		case ID.EV_SET_ESCAPE: EvSetEscape(); break;
		case ID.EV_SET_REVIVAL_ESCAPE: EvSetRevivalEscape(); break;
		case ID.EV_RESET_ESCAPE: EvResetEscape(); break;
		case ID.EV_WARP_ON: EvWarpON(); break;
		case ID.EV_WARP_OFF: EvWarpOFF(); break;
		case ID.EV_LOAD_ENEMY: EvLoadEnemy(); break;
		case ID.EV_LIMIT_WARP: EvLimitWarp(); break;
		case ID.EV_RESET_LIMIT_WARP: EvResetLimitWarp(); break;
		case ID.EV_SET_PURPOSE: EvSetPurpose(); break;
		case ID.EV_SET_ELSE_PT: EvSetElsePT(); break;
		case ID.EV_SWITCH_PT: EvSwitchPT(); break;
		case ID.EV_BACK_EVENT_PTN: EvBackEventPattern(); break;
		case ID.EV_MINI_MAP: EvMiniMap(); break;
		case ID.EV_AUTO_SAVE: EvAutoSave(); break;
		case ID.EV_COUNTER_OK: EvCounterOK(); break;
		case ID.EV_SKILL_OK: EvSkillOK(); break;
		case ID.EV_RAPID_OK: EvRapidOK(); break;
		case ID.EV_MELD_OK: EvMeldOK(); break;
		case ID.EV_HAWKEYE_PER: EvHawkeyePer(); break;
		case ID.EV_COUNTER_PER: EvCounterPer(); break;
		case ID.EV_HARD_AP: EvHardAP(); break;
		case ID.EV_HARD_DP: EvHardDP(); break;
		case ID.EV_HARD_SKILL: EvHardSkill(); break;
		case ID.EV_LOAD_IMAGE: LoadGameImage(); break;
		case ID.EV_SET_IMAGE_CELL: SetGameImageCell(); break;
		case ID.EV_SET_IMAGE: SetGameImage(); break;
		case ID.EV_FADE_IMAGE: FadeGameImage(); break;
		case ID.EV_ERASE_IMAGE: EraseGameImage(); break;
		case ID.EV_SET_TOGGLE: SetToggle(); break;
		case ID.EV_END_TOGGLE: EndToggle(); break;
		case ID.EV_SET_RADIO: SetRadio(); break;
		case ID.EV_END_RADIO: EndRadio(); break;
		case ID.EV_SHOW_RADIO: ShowRadio(); break;
		case ID.EV_ERASE_RADIO: EraseRadio(); break;
		case ID.EV_SEL_RADIO: SelRadio(); break;
		case ID.EV_JUMP : Jump(); break;
		case ID.EV_START_LOOP: StartLoop(); break;
		case ID.EV_STOP_LOOP: StopLoop(); break;
		case ID.EV_OUTPUT: Output(); break;
		case ID.EV_UNLOAD: Unload(); break;
		case ID.EV_FULL_ITEM_BREAK: FullItemBreak(); break;
		case ID.EV_EXCHANGE_PIECE: ExchangePiece(); break;
		case ID.EV_NAME_PAD: NamePad(); break;
		case ID.EV_ENDING: EvEnding(); break;
		case ID.EV_DONT_RESET_IMAGE: EvDontResetImage(); break;
		case ID.EV_BANNER_AD_SHOW: EvBannerAdShow(); break;
		case ID.EV_BANNER_AD_HIDE: EvBannerAdHide(); break;
		case ID.EV_FULL_AD_SHOW: EvFullAdShow(); break;
		}
	}

	//	何もしない
	//---------------
	private void Null() {
		// Asserts false, so any call is reported through C.ASSERT.
		C.ASSERT(false);
	}

// 移動系
//---------------

	//	１つ上を向く
	//---------------
	private void ChrMoveUp() {
		// HelpChrMove must run first because it may rewind m_Now to m_Pre, so that this same node
		// runs again on the next step.
		HelpChrMove();
		// The chained assignment stores the direction both as the pending move and as the hero's
		// facing before CharacterScroll is given the same direction.
		m_Move = m_Chara.Dir = UP;
		CharacterScroll(UP);
	}

	//	右方を向く
	//---------------
	private void ChrMoveRight() {
		HelpChrMove();
		m_Move = m_Chara.Dir = RIGHT;
		CharacterScroll(RIGHT);
	}

	//	下方を向く
	//---------------
	private void ChrMoveDown() {
		HelpChrMove();
		m_Move = m_Chara.Dir = DOWN;
		CharacterScroll(DOWN);
	}

	//	左方を向く
	//---------------
	private void ChrMoveLeft() {
		HelpChrMove();
		m_Move = m_Chara.Dir = LEFT;
		CharacterScroll(LEFT);
	}

	//	キャラクターの移動処理
	//---------------
	private void HelpChrMove() {
		// [MX2-v131] 一連のフローチャートイベント中に、同一フローチャートイベントを追加する場合、
		// 複数のフローチャートイベントの足し合わせ動作になるため、
		// フローチャートイベント内の移動命令は N 回動作になってしまうと作っているシナリオで
		// 不都合が多いということから、最初に指定された移動回数を保持するように変更。
		if( m_Now.Data() != -1 && s_nChrMove == 0 ) {
			// The repeat count is latched only while no repeat is in progress, so a flowchart
			// added again during a run does not restart or add to the count.
			s_nChrMove = m_Now.Data();
		}
		// Example: with Data() = 3, the first call latches 3, decrements to 2 and rewinds; the
		// second decrements to 1 and rewinds; the third sees 1, resets to 0 and lets the flow
		// advance, so the node runs three times. With Data() of -1 or 1 it runs once.
		if(s_nChrMove > 1){
			s_nChrMove--;
			m_Now = m_Pre;
		}else{
			s_nChrMove = 0;
		}
		// A scripted move cancels any tap-to-move route, clears the goal flag and hides the tap
		// marker.
		if(m_RouteManager.IsHit()){
			m_RouteManager.Reset();
			m_bGoalIn = false;
			m_Tap.GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	//	指定ＩＤのイベントを１つ上向きにセットする
	//-------------------------------------------
	private void EventUp() {
		// Sets only the facing, with no undo record, unlike EventTurn.
		m_Event.Dir = UP;
	}

	//	指定ＩＤのイベントを右向きにセットする
	//-------------------------------------------
	private void EventRight() {
		m_Event.Dir = RIGHT;
	}

	//	指定ＩＤのイベントを下向きにセットする
	//-------------------------------------------
	private void EventDown() {
		m_Event.Dir = DOWN;
	}

	//	指定ＩＤのイベントを左向きにセットする
	//-------------------------------------------
	private void EventLeft() {
		m_Event.Dir = LEFT;
	}

	//	指定ＩＤのイベントをプレイヤーキャラの方へ向ける
	//--------------------------------------------------
	void EventTurn() {
	// The undo entry is recorded only when Data() is not -1, and the if covers only the AddUndoDir
	// line, so the turn itself always happens.
	if( m_Now.Data() != -1 )
		m_UndoDirCtr.AddUndoDir(m_Event, m_Event.Dir);

		Point pt = m_Event.GetPos();

		// When the columns match, the event faces vertically; otherwise it faces horizontally even
		// if the vertical distance is larger. Example: an event at (5,3) with the hero at (5,7)
		// faces DOWN, and an event at (2,9) with the hero at (5,1) faces RIGHT. When the two
		// positions are the same, it faces UP.
		if(pt.x == m_ptNow.x){
			if(pt.y < m_ptNow.y){
				m_Event.Dir = DOWN;
			}else{
				m_Event.Dir = UP;
			}
		}else if(pt.x < m_ptNow.x){
			m_Event.Dir = RIGHT;
		}else{
			m_Event.Dir = LEFT;
		}
	}

	//	指定イベントもしくはそれの親のみを主人公の方向を見る
	//-----------------------------------------------------
	private void EventRootTurn() {
		// The undo entry is keyed on the parent but stores this event's current direction.
		if( m_Now.Data() != -1 )
			m_UndoDirCtr.AddUndoDir(m_Event.Parent, m_Event.Dir);

		Point pt = m_Event.GetPos();
		int dir;

		// The direction uses the same rule as EventTurn, measured from this event's own position.
		if(pt.x == m_ptNow.x){
			if(pt.y < m_ptNow.y){
				dir = DOWN;
			}else{
				dir = UP;
			}
		}else if(pt.x < m_ptNow.x){
			dir = RIGHT;
		}else{
			dir = LEFT;
		}

		// Every non-empty child of the parent gets the direction. When Parent is null, nothing
		// turns, not even m_Event, because dir is applied only through this loop.
		EventRoot root = m_Event.Parent;
		if( root != null ) {
			for(int i=0; i<root.m_nChildNum; ++i) {
				Event e = root.GetEvent(i);
				if(!root.IsEmpty(i)) {
					e.Dir = dir;
				}
			}
		}
	}

// スイッチ系
//---------------

	//	スイッチを ON にする
	//------------------------
	private void SwitchON() {
		// Data() holds the global switch index, and -1 (no argument) and indices at or above
		// C.MAX_SWITCH are rejected by the assert.
		int n = m_Now.Data();
		C.ASSERT(n != -1 && n<C.MAX_SWITCH);
		m_bSwitch[n] = true;
	}

	//	スイッチを OFF にする
	//-------------------------
	private void SwitchOFF() {
		int n = m_Now.Data();
		C.ASSERT(n != -1 && n<C.MAX_SWITCH);
		m_bSwitch[n] = false;
	}

	//	ローカルスイッチを ON にする
	//--------------------------------
	private void LocalSwitchON() {
		// Same as SwitchON, but for the local switch array, which is bounded by
		// C.MAX_LOCAL_SWITCH.
		int n = m_Now.Data();
		C.ASSERT(n != -1 && n < C.MAX_LOCAL_SWITCH);
		m_bLocalSwitch[n] = true;
	}

	//	ローカルスイッチを OFF にする
	//---------------------------------
	private void LocalSwitchOFF() {
		int n = m_Now.Data();
		C.ASSERT(n != -1 && n < C.MAX_LOCAL_SWITCH);
		m_bLocalSwitch[n] = false;
	}

// 主人公移動系
//---------------

	//	主人公キャラの向きを強制的に上向きにする
	//---------------------------------------------
	private void ChrUp() {
		// Only turns the hero, without calling HelpChrMove, so no repeat count applies.
		m_Chara.Dir = UP;
	}

	//	主人公キャラの向きを強制的に右方向にする
	//---------------------------------------------
	private void ChrRight() {
		m_Chara.Dir = RIGHT;
	}

	//	主人公キャラの向きを強制的に下向きにする
	//---------------------------------------------
	private void ChrDown() {
		m_Chara.Dir = DOWN;
	}

	//	主人公キャラの向きを強制的に左方向にする
	//---------------------------------------------
	private void ChrLeft() {
		m_Chara.Dir = LEFT;
	}

	//	指定された秒数だけウェイトする
	//-----------------------------------
	private void Wait() {
		// Data() is in tenths of a second, so 15 gives a 1.5-second wait. The start time is set
		// only while it is zero, so calling this again during the wait keeps the original start.
		m_Wait = m_Now.Data()/10.0f;
		if(m_WaitStart == 0)
			m_WaitStart = Time.time;
		// A nonzero Data2() also hides the text window for the duration of the wait.
		bool bTextErase = m_Now.Data2() != 0 ? true : false;
		if( bTextErase )
			EraseText();
	}

	//	フォーカスのついた文字枠を消す
	//-----------------------------------
	private void EraseFocusRect() {
		// テキスト表示分のみ消す
		EraseText();
	}

	//	指定ＩＤのイベントを１つ上へ動かしながら、上向きに向かせる
	//-----------------------------------------------------------
	private void EventMoveUp() {
		// While the move controller is already running, the command returns without queuing or
		// turning. Otherwise it queues one step for m_Event, readies the controller and sets the
		// facing.
		if(m_MoveEventCtr.IsRun())
			return;
		m_MoveEventCtr.AddMoveEvent(m_Event, UP);
		m_MoveEventCtr.Ready();
		m_Event.Dir = UP;
	}

	//	指定ＩＤのイベントを１つ右へ動かしながら、右向きに向かせる
	//---------------------------------------------------------------
	private void EventMoveRight() {
		if(m_MoveEventCtr.IsRun())
			return;
		m_MoveEventCtr.AddMoveEvent(m_Event, RIGHT);
		m_MoveEventCtr.Ready();
		m_Event.Dir = RIGHT;
	}

	//	指定ＩＤのイベントを１つ下へ動かしながら、下向きに向かせる
	//-----------------------------------------------------------
	private void EventMoveDown() {
		if(m_MoveEventCtr.IsRun())
		 	return;
		m_MoveEventCtr.AddMoveEvent(m_Event, DOWN);
		m_MoveEventCtr.Ready();
		m_Event.Dir = DOWN;
	}

	//	指定ＩＤのイベントを１つ左へ動かしながら、左向きに向かせる
	//---------------------------------------------------------------
	private void EventMoveLeft() {
		if(m_MoveEventCtr.IsRun())
			return;
		m_MoveEventCtr.AddMoveEvent(m_Event, LEFT);
		m_MoveEventCtr.Ready();
		m_Event.Dir = LEFT;
	}

// 文章表示系
//---------------

	//	文章を表示する
	//-------------------
	private void DrawText() {
		// Builds the text window from the current node. Its text is split into a name and up to
		// three body lines, the %n, %c and %s tokens are applied, and character-by-character
		// display starts.
		if(m_Now == null)
			return;

		// テキスト欄
		var frame_s = m_Frame.GetComponent<SpriteRenderer>();
		frame_s.enabled = true;
		C.SetWorldPos(m_Frame, m_ptDrawText);
		C.SetAlpha(m_Frame, 1.0f);

		// もしクリックマップが表示されていたら消す
		if(m_RouteManager.IsHit()){
			m_RouteManager.Reset();
			m_bGoalIn = false;
			m_Tap.GetComponent<SpriteRenderer>().enabled = false;
		}

		// 顔を表示する
		DrawFace();

		// TEXT_RUNNING with position and line at zero is the state TickRenderText expects in order
		// to start revealing from the first character.
		m_State = STATE.TEXT_RUNNING;
		m_nTextPos = 0;
		m_nTextLine = 0;

		// 文字列の取得
		string str = m_Now.Text();

//==========================================================================
//	名前パレット区切りからストリング配列作成
//==========================================================================
		m_NameGUI.Text = null;					// 名前枠
		// The three display slots are cleared first, so lines from a previous message do not
		// remain when the new one has fewer lines.
		for(int i=0; i<3; i++){					// 文章枠
			m_TextGUI[i].Text = null;
			m_strDrawText[i] = null;
		}

		// Example: "Hello$Bob" shows " Bob" in the name frame and "Hello" as the body. Without a
		// '$' the name frame shows "  -", and any text after a second '$' is ignored.
		string[] strname = str.Split('$');		// 名前枠　区切り
		if(strname.Length >= 2){
			m_NameGUI.Text = " " + strname[1];
		}else{
			m_NameGUI.Text = "  -";
		}

//==========================================================================
//	文字数×行
//==========================================================================
		string[] str2 = strname[0].Split('\n');	// 文章枠　区切り

		// The current character, looked up by m_nNowChara, supplies the name that replaces %n.
		Chara ch = m_CharaCtr.GetChara(m_nNowChara);	// キャラ

		// Only the first three lines are processed, and extra lines are dropped.
		for(int i = 0; i < str2.Length; i++){
			if(i > 2){
				break;
			}

//==========================================================================
// 文章枠　キャラ記述
//==========================================================================
			str2[i] = str2[i].Replace("%n",ch.m_strName);	// キャラ記述

//==========================================================================
// 文章枠　変数記述
//==========================================================================
			if(str2[i].IndexOf("%c") >= 0){
				// Tokens %c0 to %c9 are replaced by that counter's value. Example: "%c2 left" with
				// m_Count[2] = 7 becomes "7 left". The loop stops at the first digit found, so on
				// a line holding "%c1 %c3" only %c1 is replaced.
				for(int j = 0; j < 10; j++){
					if(str2[i].IndexOf("%c"+j) >= 0){
						str2[i] = str2[i].Replace("%c"+j, m_Count[j].ToString());	// 変数記述
						break;
					}
				}
			}

//==========================================================================
// 文章表示フォントチェンジ
//==========================================================================
			m_nTemp[i] = 3;
	   		// A token %s1 to %s5 picks the size index for this line and is removed from the text.
	   		// Without a token the index stays at 3.
	   		if(str2[i].IndexOf("%s") >= 0){
				for(int j = 1; j <= 5; j++){
					if(str2[i].IndexOf("%s"+j) >= 0){
						m_nTemp[i] = j;
						str2[i] = str2[i].Replace("%s"+j, string.Empty);
						break;
					}
				}
			}
		}

//==========================================================================
//	文章枠　表示エリア・文字サイズ決定
//==========================================================================
		int x = 30;			// 表示Ｘ
		int y = 550;		// 表示Ｙ

		// 名前枠エリア決定
		m_NameGUI.SetArea(x, y, 25, m_styleText[3]);	// 文字間隔　文章枠中央
		y += 36;

		// 文章枠エリア決定
		int[] size = new int[]{0, 15, 20, 25, 32, 45};
		// The index picks the font size from the size table: the default 3 gives 25, %s1 gives 15
		// and %s5 gives 45. Entry 0 is never chosen because the token loop starts at 1.
		for(int i = 0; i < str2.Length; i++){
			if(i > 2){
				break;
			}
			m_TextGUI[i].Text = str2[i];
			m_TextGUI[i].SetArea(x, y, size[m_nTemp[i]], m_styleText[i]);
			// The colour is set back to white for each used style.
			m_styleText[i].normal.textColor = Color.white;
			y += 36;										// 改行
		}

		PlaySE("se015");
	}

	/// <summary>
	/// Shows a given string without a name, face or token handling. It always uses font size 25 and
	/// also starts character-by-character display through STATE.TEXT_RUNNING.
	/// </summary>
	private void DrawText(string str, bool bNormal) {
		// テキスト欄
		var frame_s = m_Frame.GetComponent<SpriteRenderer>();
		frame_s.enabled = true;
		C.SetWorldPos(m_Frame, m_ptDrawText);
		C.SetAlpha(m_Frame, 1.0f);

		// もしクリックマップが表示されていたら消す
		if(m_RouteManager.IsHit()){
			m_RouteManager.Reset();
			m_bGoalIn = false;
			m_Tap.GetComponent<SpriteRenderer>().enabled = false;
		}

		m_State = STATE.TEXT_RUNNING;
		m_nTextPos = 0;
		m_nTextLine = 0;

//==========================================================================
//	名前パレット区切りからストリング配列作成
//==========================================================================
		m_NameGUI.Text = null;					// 名前枠
		for(int i = 0; i < 3; i++){					// 文章枠
			m_TextGUI[i].Text = null;
			m_strDrawText[i] = null;
		}

		m_NameGUI.Text = "  -";

//==========================================================================
//	文字数×行
//==========================================================================
		string[] str2 = str.Split('\n');	// 文章枠　区切り

//==========================================================================
//	文章枠　表示エリア・文字サイズ決定
//==========================================================================
		int x = 30;			// 表示Ｘ
		int y = 550;		// 表示Ｙ
		int fontsize = 25;	// 基本フォントサイズ

		// 名前枠エリア決定
		m_NameGUI.SetArea(x, y, fontsize, m_styleText[3]);	// 文字間隔　文章枠中央
		y += 36;

		// 文章枠エリア決定
		for(int i=0; i<str2.Length; i++) {
			if(i > 2) {
				break;
			}
			m_TextGUI[i].Text = str2[i];
			m_TextGUI[i].SetArea(x, y, fontsize, m_styleText[i]);
			m_styleText[i].normal.textColor = Color.white;
			y += 36;										// 改行
		}

		PlaySE("se015");
	}

	/// <summary>
	/// Forwards to the two-argument overload with true.
	/// </summary>
	private void DrawText(string str){
		DrawText( str, true );
	}

	//	顔を表示する
	//-----------------
	private void DrawFace() {
		// Data() is the face ID, where -1 means no face, and Data2() picks the expression column.
		// GetRealFace maps the ID to a row nPos in m_FaceSpriteTbl, and the face frame is shown
		// together with the face.
		int id = m_Now.Data();
		int suffix = m_Now.Data2();
		if(id != -1){
			C.ASSERT(id >= 0 && id <= 99);
			C.ASSERT(suffix >= 0 );
			Face fc = m_FaceCtr.GetRealFace(id);
			C.ASSERT(fc.nPos >= 0 && fc.nPos < 10);
			this.m_Face.GetComponent<SpriteRenderer>().sprite = m_FaceSpriteTbl[fc.nPos][suffix];
			m_Face.GetComponent<SpriteRenderer>().enabled = true;
			m_FaceFrame.GetComponent<SpriteRenderer>().enabled = true;
		}
	}

	//	文字を１文字ずつ表示させる
	//-----------------------------
	private bool TickRenderText(bool bNormal = true) {
		// 必要に応じて速度を変えられるようにウェイト値指定に変更。呼び出し側のデフォルト引数により、通常時は 0.02f 秒待つ

		if( m_State != STATE.TEXT_RUNNING )
			return false;

		// Zero means no tick has been timed yet, so the first call only records the time.
		if( s_RenderTextTime == 0 )
			s_RenderTextTime = Time.time;

		// In normal mode each call after at least 0.02 seconds reveals one character, about 50 per
		// second. The return value is true while text is still running and false once it has
		// finished or was not running.
		if( bNormal ) {
			if( Time.time - s_RenderTextTime < 0.02f ) {
				return true;
			}
			s_RenderTextTime = Time.time;

			// Reaching the end of a line uses up a tick without adding a character. Example: with
			// "Hi" and "Yo", the ticks add H, i, move to the next line, add Y, o, move to the next
			// line, and then, with the third slot empty, switch to WAIT.
			if(m_nTextLine < 3 && m_TextGUI[m_nTextLine].Text != null){
				if(m_nTextPos < m_TextGUI[m_nTextLine].Text.Length){
					m_strDrawText[m_nTextLine] += m_TextGUI[m_nTextLine].Text[m_nTextPos++];
				}else{
					m_nTextPos = 0;
					m_nTextLine++;
				}
			}else{
				m_State = STATE.WAIT;
				m_nTextPos = 0;
				m_nTextLine = 0;
				return false;
			}
		} else {
			// The fast path copies every non-empty line in full and finishes in a single call.
			s_RenderTextTime = Time.time;
			// 文字を送るのではなく、枠表示している文字を完全に表示する方法に切替え
			// その場合、枠表示中のため文字の表示速度調整設定は不要のため見栄えが変わる（瞬間表示に変わる）
			for(int i = 0; i < 3; i++){
				if(m_TextGUI[i].Text != null)
					// 即座に全ての文字列を表示するため状態遷移
					m_strDrawText[i] = m_TextGUI[i].Text;
			}
			m_State = STATE.WAIT;
			m_nTextPos = 0;
			m_nTextLine = 0;
			return false;
		}
		return true;
	}

	//	文字表示を終了する（文字枠を消す）
	//--------------------
	private void EraseText() {
		// Hides the frame, face and face frame and clears all text slots. EndEvent, Wait and
		// EraseFocusRect all rely on this.
		var frame_s = m_Frame.GetComponent<SpriteRenderer>();
		frame_s.enabled = false;
		var face_s = m_Face.GetComponent<SpriteRenderer>();
		face_s.enabled = false;
		frame_s = m_FaceFrame.GetComponent<SpriteRenderer>();
		frame_s.enabled = false;

		m_NameGUI.Text = null;
		for(int i = 0; i < 3; i++){
			m_TextGUI[i].Text = null;
			m_strDrawText[i] = null;
		}
	}

	//	指定表示フィールドまで移動する（同一マップ内のみ）
	//-----------------------------------------------------
	private void MovePosition() {
		// 現在位置取得
		m_ptNow = m_Now.Point();
		// The new hero position is the node's Point() shifted by the reference offset.
		m_ptNow.Offset(m_ptReferModify);

		// 文章がない場合は移動位置指示のみのため、移動処理へスイッチしない
		// 作者前版と異なり、通常マップ等でも文章が空なだけで移動しない場合があるため
		if( m_Now.Text().Length > 0 ) {
			// 指定位置まで移動した時点でデータ切替する必要があるため
			// イベントリストを複製して切替えるように変更
			m_PickEvent = new Event(m_Event);

			// ノードの図って検索
			// イベント数は同数であるため、同じに並びであるため共通に利用出来る
			var find = m_Event.First;
			// Both lists are walked in step, which relies on the copy having the same nodes in the
			// same order. When m_Now is found, node is its counterpart in the copy.
			var node = m_PickEvent.First;
			while(find != null) {
				if(find == m_Now)
					break;
				find = find.Next;
				node = node.Next;
			}

			C.ASSERT( find != null );
			m_Now = node;

			// Jump などに対応するため、 JumpTbl の再構築も行うように変更
			m_Event = m_PickEvent;

			// Collects the jump-type nodes of the copied list. Once the count reaches
			// EventCtr.MAX_JUMP, it is traced and held at MAX_JUMP - 1, so any later jumps
			// overwrite the last slot.
			int num = 0;
			for(find = m_Event.First; find != null; find = find.Next) {
				ID id = find.Exec();
				if(id == ID.EV_JUMP
				|| id == ID.EV_JUDGE_JUMP || id == ID.EV_JUDGE_NOT_JUMP) {
					m_JumpTbl[num] = find;
					num++;
					if(num >= EventCtr.MAX_JUMP) {
						C.Trace("１つのリスト内のジャンプ命令が最大数をオーバーしました ＜Rpg.MovePosition＞");
						num = EventCtr.MAX_JUMP - 1;
					}
				}
			}
			// ジャンプがあったらラベルと対応させる
			if(num > 0) {
				// Each jump first targets the node after First. It is then pointed at every label
				// whose text matches its own, so with duplicate labels the last one in the list
				// wins, and a jump with no matching label keeps the default target.
				Node n = m_Event.First;
				Node jmp;
				for(int i = 0; i < num; i++) {
					jmp = m_JumpTbl[i];
					// 同一リスト内でのラベルジャンプ時、
					// 同一リスト内で競合しないラベル名でなければならない
					// Event.cpp 内の
					// Event::Next() では、最初のラベルしか参照しないように
					// 誤って実装されているのを修正
					jmp.Jmp(0, n.Next);
				}
				while((n = n.Next) != null) {
					if(n.Exec() == ID.EV_LABEL) {
						bool flag = false;
						for(int i = 0; i < num; i++) {
							jmp = m_JumpTbl[i];
							if(jmp.Text() == n.Text()) {
								jmp.Jmp(0, n);
								flag = true;
							}
						}
						if(!flag) {
							C.Trace("対応するジャンプ命令が見つからない！？ ＜Rpg.MovePosition＞");
						}
					}
				}
			}

			// 指定マップの読み込み
			string str = m_Now.Text();
			C.Trace("str = %s\n", str);
			Load(str, m_bInitLoad);

			Ready();
		}

		// 移動先の座標で計算を行う
		Point ptDest = new Point(m_Now.Data(), m_Now.Data2());
		if(ptDest.x != -1) {
			ptDest.x += m_ptReferModify.x;
		}
		if(ptDest.y != -1) {
			ptDest.y += m_ptReferModify.y;
		}
		Calculate( ptDest.x, ptDest.y );


		// Each member i is placed i + 1 tiles behind the hero, opposite to the hero's facing.
		// Example: with the hero at (10,4) facing UP, member 0 goes to (10,5) and member 1 to
		// (10,6). When the text contains "field" or m_bMoveLapParty is set, all members share the
		// hero's tile.
		if(m_nPartyNum > 0){
			for(int i = 0; i < m_nPartyNum; i++){
				m_ptPartyDiff[i].x = 0;
				m_ptPartyDiff[i].y = 0;
				if(m_Now.Text().IndexOf("field") == -1 && !m_bMoveLapParty){
					if(m_Chara.Dir == UP){		// 1個下
						m_ptPartyDiff[i].y = i + 1;
					}
					if(m_Chara.Dir == RIGHT){		// 1個右
						m_ptPartyDiff[i].x = -(i + 1);
					}
					if(m_Chara.Dir == DOWN){		// 1個上
						m_ptPartyDiff[i].y = -(i + 1);
					}
					if(m_Chara.Dir == LEFT){		// 1個左
						m_ptPartyDiff[i].x = (i + 1);
					}
				}
				m_Party[i].Dir = m_Chara.Dir;
				m_ptParty[i].x = m_ptNow.x + m_ptPartyDiff[i].x;
				m_ptParty[i].y = m_ptNow.y + m_ptPartyDiff[i].y;
				m_Party[i].SetNowPos(m_ptParty[i]);
			}
		}

		// 主人公キャラの移動
		m_Chara.SetNowPos(m_ptNow);

		// After the refresh, the goal flag and tap marker are cleared even when no route was
		// active, unlike the other route-cancel sites.
		Refresh();
		if(m_RouteManager.IsHit()){
			m_RouteManager.Reset();
		}
		m_bGoalIn = false;
		m_Tap.GetComponent<SpriteRenderer>().enabled = false;
	}

	//	選択肢を表示する
	//-------------------
	private void Select() {
		// Option labels come from the node's jump targets, taken in order until the first null, so
		// i ends as the option count, at most Node.MAX_SEL. The menu is placed at the node's
		// Point().
		string[] word = new string[Node.MAX_SEL];
		int i = 0;
		for(; i < Node.MAX_SEL; i++){
			Node jmp = m_Now.Jmp(i);
			if( jmp == null ) {
				break;
			}
			word[i] = jmp.Text();
		}
		Point pt = m_Now.Point();
		m_SelMenu.SetSize(35, new Size(25, 25), new Size(2,8));
		m_SelMenu.SetSystem(true , 1 , 7 );
		m_SelMenu.SetMenu(pt, i, word);
		m_State = STATE.NORMAL;

		StartSelect();
	}

	//	指定ＩＤのキャラクター情報にチェンジする
	void ChangeCharaID() {
		// -2 selects m_nStartID, and other values, including -1, are stored as given.
		int id = m_Now.Data();
		C.ASSERT(id >= -2 );
		m_Chara.Chara = id;
		if( id == -2 ) {
			m_Chara.Chara = m_nStartID;
		}
	}

	//	判定フラグの設定
	//-----------------------
	private void SetJudgeFlag() {
		// The judge kind comes from Point().y. The assert allows 0 to 13, but kinds the switch
		// does not list do nothing here.
		JudgeID flag = (JudgeID)m_Now.Point().y;
		C.ASSERT((int)flag>=0 && (int)flag<=13);
		switch( flag ) {
		case JudgeID.JG_SWITCH_ON:
			JudgeSwitchON();
			break;
		case JudgeID.JG_LOCAL_SWITCH_ON:
			JudgeLocalSwitchON();
			break;
		case JudgeID.JG_COUNT:
			JudgeCount();
			break;
		case JudgeID.JG_COUNT_EQUAL:
			JudgeCountEqual();
			break;
		case JudgeID.JG_LOCAL_COUNT:
			JudgeLocalCount();
			break;
		case JudgeID.JG_BATTLE_WIN:
			JudgeBattleWin();
			break;
		case JudgeID.JG_MONEY:
			JudgeMoney();
			break;
		case JudgeID.JG_ENOUGH_PIECE:
			JudgeEnoughPiece();
			break;
		}
	}

	//	スイッチのＯＮ判定
	//-----------------------
	private void JudgeSwitchON() {
		// HelpJudge receives a pair: whether the switch is on and whether it is off.
		int num = m_Now.Data();
		C.ASSERT(num >= 0 && num < C.MAX_SWITCH );

		HelpJudge(m_bSwitch[num], !m_bSwitch[num]);
	}

	//	ローカルスイッチのＯＮ判定
	//---------------------------
	private void JudgeLocalSwitchON() {
		int num = m_Now.Data();
		C.ASSERT(num >= 0 && num < C.MAX_LOCAL_SWITCH);
		HelpJudge(m_bLocalSwitch[num], !m_bLocalSwitch[num]);
	}

	//	指定カウント以上の判定
	//---------------------------
	private void JudgeCount() {
		int num = m_Now.Data();
		int pageno =  m_Now.Data2();
		// A negative page, such as -1 when none was given, reads counter 0.
		if(pageno < 0) pageno = 0;

		C.ASSERT(pageno >= 0 && pageno < 10 );
		// The pair is (count >= num, count <= num), so both are true on equality. Example: with
		// num 5, a count of 5 gives (true, true), 7 gives (true, false) and 3 gives (false, true).
		HelpJudge(m_Count[pageno] >= num , m_Count[pageno] <= num);
	}

	//	指定カウントと同じ判定
	//----------------------------
	private void JudgeCountEqual() {
		int num = m_Now.Data();
		int pageno =  m_Now.Data2();
		if(pageno < 0) pageno = 0;

		C.ASSERT(pageno >= 0 && pageno < 10 );
		// The pair is an exact match and its negation, so exactly one is always true.
		HelpJudge(m_Count[pageno] == num , m_Count[pageno] != num);
	}

	//	指定カウント以上の判定
	//---------------------------
	private void JudgeLocalCount() {
		int num = m_Now.Data();
		// The same >= / <= pair as JudgeCount, applied to the single local counter, which EndEvent
		// resets to zero.
		HelpJudge(m_nLocalCount >= num , m_nLocalCount <= num);
	}

	//	バトルに勝ったかどうかを判定する
	//------------------------------------
	private void JudgeBattleWin() {
		HelpJudge(m_bBattleWin, !m_bBattleWin);
	}

	//	所持金判定
	//--------------
	private void JudgeMoney() {
		// Compares the party's money with Data(), and exactly matching money makes both conditions
		// true.
		var money = m_Now.Data();
		var have = m_CharaCtr.GetMoney();

		HelpJudge(have >= money, have <= money);
	}
}
