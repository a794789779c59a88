/*
 * Runs the game's top-level loop: it sets up the title, ending and new-game screens, moves between
 * them through m_State, and rebuilds map state on load, reset and revival. Start begins the
 * additive load of the Battle scene. After that, each Update frame sends input to exactly one
 * handler: name entry, mini map, battle, title, menus or normal walking. OnGUI separately draws
 * the IMGUI labels and menus that belong to the current state. Initialize must run before a map is
 * loaded, because Ready, EncountGage and ShowEncountGage depend on the arrays, styles and
 * footprint collider it prepares.
 */
using UnityEngine;
using System.Collections;
using System.Threading;
using LitJson;

public partial class Rpg : Map {
	/// <summary>
	/// Returns all per-game fields to their starting values and hides the HUD sprites. GameStart
	/// calls it before building the party and loading a save, so nothing from an earlier session
	/// carries over.
	/// </summary>
	private void Initialize() {
		// 初期化処理
		m_State		= STATE.NORMAL;	// 状態
		m_nStep		= 0;			// ステップ
		m_fTime		= 0;			// 時間
		m_bStopExec	= false;		// 動きの停止
		m_Move = STOP;
		m_bChrForward = true;
		m_nPartyNum	= 0;			// パーティー数
		m_bGoalIn		= false;	// ゴールイン
		m_nTap		= 0;			// タップ
		m_fTapTime	= 0;			// タップ時間
		m_bTapEvent	= false;		// タップイベント中
		m_fTapEventTime = 0;		// タップイベント時間
		m_nTextPos	= 0;
		m_nTextLine	= 0;
		for (int i = 0; i < 7; i++) {
			m_KeyState[i] = 0;		// キー状態
		}
		m_nPreSmooth = 4;
		m_Move = STOP;
		m_bCharaMove = false;
		m_MapMove = STOP;
		m_bAutoMoveMap = false;
		m_OldDir = DOWN;		// 踏んだ場所の方向
		m_nTempPt = 0;
		m_nPattern	= 0;
		for (int i = 0; i < 2; i++) {
			m_nTempEventPt[i] = 0;
			m_nEventPattern[i] = 0;		// イベントパターン
			m_nHoldEventPattern[i] = 0;
			m_nHoldTempEventPt[i] = 0;
		}
		for (int i = 0; i < 2; i++) {
			s_CheckPtnEvent[i] = 0;
		}
		m_nNowChara = 0;
		m_nMoveStep = 0;
		m_nMoveNow = 0;
		m_nEmergeCount = 0;
		m_bExecLoop = false;		// エラー対策フラグ
		m_bStopScroll	= false;
		m_bStartBattle	= false;
		m_EnemyType		= Enemy.TYPE.NORMAL;
		m_bInitLoad		= true;
		m_nRevivalType	= 0;
		m_nRevivalID	= 0;
		m_nRevivalDIR	= DOWN;
		m_ptRevivalDiff	= new Point(0, 0);
		m_strPurpose	= string.Empty;
		m_nEscapeID		= -1;
		m_nEscapeDIR	= DOWN;
		m_nWarpNum		= 0;
		m_bLimitWarp	= false;
		m_nNullCell		= 0;
		m_strUnderImage = string.Empty;
		m_nLastSave		= 0;
		m_bRadio		= false;
		m_strRadio		= string.Empty;
		for (int i = 0; i < 2; i++) {
			m_ptRadio[i] = new Point(0, 0);
		}
		m_nSelRadio		= 0;
		for (int i = 0; i < 2; i++) {
			m_ElsePT[i] = new Event();
		}
		m_nCodeNum		= 0;
		for (int i = 0; i < C.MAX_CODE; i++) {
			m_strCode[i] = string.Empty;
		}
		for (int i = 0; i < C.RESERVED_NUM; i++) {
			m_nReserved[i] = 0;
		}
		for (int i = 0; i < C.RESERVED_STR; i++) {
			m_strReserved[i] = string.Empty;
		}
		m_bPinch		= false;
		m_fPinchTime	= 0;
		m_fPinchDist	= 0;
		m_PinchState	= Rpg.PINCH.NO;
		m_bTouchOK		= false;
		// -1 means no event is captured.
		m_nCaptureEvent = -1;
		// メニュー
		m_nDepth		= 0;
		m_nSelItem		= -1;
		m_nSellKind		= 0;
		m_nSellNum		= 0;
		m_nSellMoney	= 0;
		m_bMenuClip		= false;
		m_bEraseText	= true;
		m_nMenuData		= 0;
		m_nMenuTest		= 0;
		m_nTestArea		= 0;
		// -1 means no treasure position is selected.
		m_nTreasurePos	= -1;
		m_bGameEnd		= false;
		m_nLeftPageNum		= 0;
		m_nNowLeftPage		= 0;
		m_bChangeNum	= false;
		m_nNextMinFree	= 0;
		m_nFreePlus		= 0;
		m_bNormalGage	= true;
		m_bStatus		= false;
		m_bEnhance		= false;
		m_nStatusPage	= 0;
		m_nLabelNum		= 0;
		m_bMeldEquip	= false;
		m_bMeldSave		= false;
		// -1 means no enhance target and no equipment slot are selected.
		m_nEnhance		= -1;
		m_nSelEquip		= -1;
		m_nEnhancePer	= 100;
		m_nEnemyNum		= 0;
		m_bToggle		= false;
		m_bToggleON		= false;
		m_strNowBgm		= string.Empty;
		for (int i = 0; i < 10; i++) {
			m_Count[i] = 0;
		}
		m_bBattleWin	= true;
		// イメージ
		for (int i = 0; i < MAX_IMAGE; i++) {
			m_GameImage[i] = null;
			// Fade alphas run on a 0 to 100 scale, so 100 means fully opaque.
			m_nFadeAlpha[i] = 100;
			m_nFadeAlpha2[i] = 100;
			m_FadeImageTime[i] = 0;
			m_StartImageTime[i] = 0;
		}
		m_bDontResetImage = false;
		// スタイル
		for (int i = 0; i < 5; i++) {
			m_styleText[i].fontSize = 20;
			m_styleText[i].normal.textColor = Color.white;
		}
		m_styleMenuTopic.fontSize = 20;
		m_styleMenuTopic.normal.textColor = Color.white;
		// 描画
		ResetNullCell();
		Renderer r;

		r = m_Tap.GetComponent<SpriteRenderer>();
		r.enabled = false;

		r = m_Frame.GetComponent<SpriteRenderer>();
		r.enabled = false;

		r = m_FaceFrame.GetComponent<SpriteRenderer>();
		r.enabled = false;

		r = m_Face.GetComponent<SpriteRenderer>();
		r.enabled = false;

		for (int i = 0; i < 2; i++) {
			r = m_Purpose[i].GetComponent<SpriteRenderer>();
			r.enabled = false;
		}

		r = m_MenuBkgnd.GetComponent<SpriteRenderer>();
		r.enabled = false;

		r = m_Asiato.GetComponent<SpriteRenderer>();
		r.enabled = false;
		CircleCollider2D c;
		// The footprint icon gets its circle collider here, disabled. EncountGage and
		// ShowEncountGage later find it with GetComponent and enable it, so those calls need this
		// step first.
		c = m_Asiato.AddComponent<CircleCollider2D>();
		c.enabled = false;

		for (int i = 0; i < 2; i++) {
			r = m_Image[i].GetComponent<SpriteRenderer>();
			r.enabled = false;
		}
	}
	/// <summary>
	/// Puts the game in READY_GAME, so Update sends each frame to UpdateReadyGame while the Battle
	/// scene loads in the background.
	/// </summary>
	public override void Start() {
		base.Start();

		m_State		= STATE.READY_GAME;
		m_nStep		= 0;
		m_fTime		= 0;

		Sprite[] sprite = Resources.LoadAll<Sprite>("System/button");
		// Sets up the button grid with four buttons in one column from the shared button sprite
		// sheet.
		m_Button.Initialize(4, 1, new Point(315, 170), new Size(176, 54), new Size(0, 12));
		m_Button.SetAttach(sprite);

		// フィルター
		PaintImage(new Point(270, 480), "Image/fillter", 0, 1.0f, 25);

		// The coroutine is started by name, so its name must stay "AddBattle".
		StartCoroutine("AddBattle");
	}
	/// <summary>
	/// Adds the Battle scene to the running one and shows a loading figure while it loads.
	/// </summary>
	IEnumerator AddBattle() {
		// シーン追加
		m_NumSPT[0].Ready(m_sptNum[4]);
		m_NumSPT[0].SetOrder(26);
		Vector2 pos  = new Vector2(5.85f, 1.13f);
		Vector2 size = new Vector2(0.22f, 0.3f);

		Sprite[] sprite = Resources.LoadAll<Sprite>("System/load");
		C.SetObject(m_System[0], sprite[0], 4.4f, 1.2f, 26, true);
		C.SetObject(m_System[1], sprite[1], 6.15f, 1.13f, 26, true);

		Sprite sprite2 = Resources.Load<Sprite>("Enemy/rabbit");
		C.SetObject(m_System[2], sprite2, 5, -1, 26, true);

		m_Async = Application.LoadLevelAdditiveAsync("Battle");
		m_Async.allowSceneActivation = true;

		while (!m_Async.isDone) {
			// Maps load progress onto a 60 to 100 display. For example, progress 0.5 gives 60 +
			// 0.5 × 40 = 80, drawn right-aligned.
			m_NumSPT[0].SetNumRight((int)(60+m_Async.progress*40), pos, size);
			// Waiting zero seconds gives up the rest of the frame, so the figure updates once per
			// frame.
			yield return new WaitForSeconds(0);
		}

		yield return m_Async;
	}
	/// <summary>
	/// Switches to the title screen. m_fTime records the entry time so UpdateTitle can measure time
	/// from it.
	/// </summary>
	private void Title() {
		m_State		= STATE.TITLE;
		m_nStep		= 0;
		m_fTime		= Time.time;
		// Load type 0 is read by GameStart and selects LoadUser(-1).
		m_nLoadType	= 0;

		// フィルター
		PaintImage(new Point(270, 480), "Image/fillter2", 0, 1.0f, 25);

		// 背景
		PaintImage(new Point(0, 0), "Image/title", 1, 1.0f, 26);

		// 各ボタン
		Vector2 pos;

		Sprite[] pSprite = Resources.LoadAll<Sprite>("Image/title2");

		pos = C.ConvertWorldPos(10, 100);
		C.SetObject(m_System[0], pSprite[0],  pos.x, pos.y, 27, false);

		pos = C.ConvertWorldPos(280, 65);
		C.SetObject(m_System[1], pSprite[1],  pos.x, pos.y, 27, false);
		
		// ゲーム開始面
		pos = C.ConvertWorldPos(200, 550);
		C.SetObject(m_System[2], pSprite[2],  pos.x, pos.y, 27, false);

		CircleCollider2D cc;
		// Only the start button gets a collider, so it is the only title sprite that can be hit.
		cc = m_System[2].AddComponent<CircleCollider2D>();
		cc.enabled = true;
		cc.isTrigger = true;
		// The radius is half the sprite's width. The offset moves the circle's centre one radius
		// right and one radius down from the object's position. For a sprite 2 units wide this
		// gives radius 1 and offset (1, -1).
		cc.radius = pSprite[2].bounds.size.x/2;
		cc.offset = new Vector2(cc.radius, -cc.radius);
	}
	private void Ending() {
		m_State		= STATE.ENDING;
		m_nStep		= 0;
		m_fTime		= Time.time;

		// Calls LoadUser with the -5 selector before the end screen is built.
		LoadUser(-5);

		// 各ボタン
		Vector2 pos;

		Sprite[] sprite = Resources.LoadAll<Sprite>("System/end");
		pos = C.ConvertWorldPos(30, 320);
		C.SetObject(m_System[0], sprite[0],  pos.x, pos.y, 27, true);
		C.SetAlpha(m_System[0], 0.9f);

		pos = C.ConvertWorldPos(80, 635);
		C.SetObject(m_System[1], sprite[1],  pos.x, pos.y, 27, true);
		C.SetAlpha(m_System[1], 0.8f);

		pos = C.ConvertWorldPos(300, 635);
		C.SetObject(m_System[2], sprite[2],  pos.x, pos.y, 27, true);
		C.SetAlpha(m_System[2], 0.8f);

		BoxCollider2D bc;
		// Only sprites 1 and 2 get box colliders. Sprite 0 is display only.
		for (int i = 1; i <= 2; i++) {
			bc = m_System[i].AddComponent<BoxCollider2D>();
			bc.enabled = true;
			bc.isTrigger = true;
			bc.size = sprite[i].bounds.size;
			// Shifts the box half its size right and half down from the object's position, so for
			// a 4×2 sprite the offset is (2, -1).
			bc.offset = new Vector2(bc.size.x/2, -bc.size.y/2);
		}
	}
	/// <summary>
	/// Starts a new game with a fresh GUID and reset state. A non-negative m_FileInfo.nType
	/// restores saved data, chosen by load type and file type. Otherwise, or when that load fails,
	/// play begins on the start map.
	/// </summary>
	private void GameStart() {
		// The GUID is made in "D" form, hyphenated with no braces.
		m_strGuid = System.Guid.NewGuid().ToString("D");
		Initialize();

		// The party is rebuilt from m_StartChara before the load attempt, so a failed load still
		// leaves a valid first character.
		m_CharaCtr.Init();
		SetVolume();
		Chara chara = new Chara(m_StartChara);
		chara.SetAdjustStatus();
		m_CharaCtr.SetChara(0, chara);
		m_CharaCtr.SetCtr(m_ItemCtr, m_SkillCtr);
		
		// セーブデータ出力
		bool bLoad = false;
		if (m_FileInfo.nType >= 0) {
			// Load type 0 uses selector -1. For any other load type, file type 1 uses -2 and every
			// other file type uses -3.
			if (m_nLoadType == 0) {
				bLoad = LoadUser(-1);
			}
			else if (m_FileInfo.nType == 1) {
				bLoad = LoadUser(-2);
			}
			else {
				bLoad = LoadUser(-3);
			}
		}
		if (!bLoad) {
			Reset(m_strStartMap);
			SetColor();
			m_ptNow		= m_ptStart.Clone();
			// An x or y of -1 in the stored top-left means "not set", so Calculate works the view
			// position out instead.
			if (m_ptStartLeftup.x == -1 || m_ptStartLeftup.y == -1) {
				Calculate();
			}
			else {
				m_ptLeftup = m_ptStartLeftup.Clone();
			}
			m_Chara.SetNowPos(m_ptNow);
			m_Chara.Dir	= LEFT;
			m_Chara.Chara= -1;
			Refresh();
		}
		// One base update plus the two manager updates draw the first frame before Update takes
		// over.
		base.Update();

		m_EventManager.Update();
		m_ThroughManager.Update();

		// When m_nCharge is zero, a bottom-centred banner ad is shown and its handle is kept in
		// m_nBannerID.
		if (m_CharaCtr.m_nCharge == 0) {
			m_nBannerID = IMobileSdkAdsUnityPlugin.show(IMOBILE_BANNER_SID, IMobileSdkAdsUnityPlugin.AdType.IMobileSdkAdsUnityPluginAdTypeBanner, IMobileSdkAdsUnityPlugin.AdAlignPosition.IMobileSdkAdsUnityPluginAdAlignPositionCenter, IMobileSdkAdsUnityPlugin.AdValignPosition.IMobileSdkAdsUnityPluginAdValignPositionBottom);
		}
	}
	/// <summary>
	/// Puts the player back at a revival location chosen by m_nRevivalType and m_nRevivalID. Types
	/// 0 and 2 use a revival point, type 1 uses a save point shifted by m_ptRevivalDiff, and any
	/// other type uses a warp.
	/// </summary>
	public void GameRevival() {
		// 復活
		m_State		= STATE.NORMAL;
		// Local switches are cleared on every revival, even when the map does not change.
		for (int i = 0; i < C.MAX_LOCAL_SWITCH; i++) {
			m_bLocalSwitch[i] = false;
		}
		string	strMap;		// マップ
		Point	ptPos;		// ポイント
		Point	ptLeftup;	// 左上
		if (m_nRevivalType == 0 || m_nRevivalType == 2) {
			C.ASSERT(m_nRevivalID >= 0 && m_nRevivalID < RevivalPointCtr.MAX_REVIVAL);
			REVIVAL_POINT revival = new REVIVAL_POINT();
			revival = m_RevivalPointCtr.GetRevivalPoint(m_nRevivalID);
			strMap		= revival.strMapName;
			ptPos		= revival.ptPos;
			ptLeftup	= revival.ptLeftup;
		}
		else if (m_nRevivalType == 1) {
			C.ASSERT(m_nRevivalID >= 0 && m_nRevivalID < SavePointCtr.MAX_SAVE);
			SAVE_POINT save = new SAVE_POINT();
			save = m_SavePointCtr.GetSavePoint(m_nRevivalID);
			strMap	= save.strMapName;
			// The position is cloned before m_ptRevivalDiff is added, so the offset goes onto the
			// copy. For example, save point (5, 7) plus diff (1, 0) gives (6, 7).
			ptPos	= save.ptPos.Clone();
			ptLeftup= save.ptLeftup;
			ptPos.x += m_ptRevivalDiff.x;
			ptPos.y += m_ptRevivalDiff.y;
		}
		else {
			C.ASSERT(m_nRevivalID >= 0 && m_nRevivalID < WarpCtr.MAX_WARP);
			Warp warp = new Warp();
			warp = m_WarpCtr.GetRealWarp(m_nRevivalID);
			strMap		= warp.strMapName;
			ptPos		= warp.ptPos;
			ptLeftup	= warp.ptLeftup;
		}
		m_ptNow		= ptPos.Clone();

		// Map names may be stored with the .mmp extension. It is removed so they compare equal to
		// m_strMapName.
		strMap = strMap.Replace(".mmp", string.Empty);
		if (m_strMapName != strMap) {
			StopBgm();
			if (m_Event != null) {
				// Copies the running event list before Load replaces map data. Both lists are then
				// walked in step to find m_Now's position, and m_Now is pointed at the node in the
				// same position in the copy.
				m_PickEvent = new Event(m_Event);
				Node node    = m_Event.First;
				Node nodeNew = m_PickEvent.First;
				
				while (node != null) {
					if (node == m_Now) {
						break;
					}
					node    = node.Next;
					nodeNew = nodeNew.Next;
				}
				C.ASSERT(node != null);
				m_Now = nodeNew;
				m_Event = m_PickEvent;
			}
			
			Load(strMap, m_bInitLoad);
			Ready();
			if (m_strBgm.Length > 0) {
				PlayBgm(m_strBgm);
			}
			// Map colours are stored as 0 to 255 and converted here to Unity's 0 to 1 range for
			// the character controller.
			m_CharaCtr.m_clrBkgnd = new Color(m_clrBkgnd.r/255f, m_clrBkgnd.g/255f, m_clrBkgnd.b/255f, 1.0f);
		}
		else {
			// When the map is the same, only the encounter count is reset and the gauge redrawn,
			// because Ready, which does both, is not called.
			m_nEmergeCount = 0;
			EncountGage();
		}
		if (ptLeftup.x == -1 || ptLeftup.y == -1) {
			Calculate();
		}
		else {
			m_ptLeftup	= ptLeftup.Clone();
		}
		if (m_nPartyNum > 0) {
			// Every party member is placed on the player's tile facing down, with all offsets and
			// slips zeroed.
			for (int i = 0; i < m_nPartyNum; i++) {
				m_ptPartyDiff[i].x = 0;
				m_ptPartyDiff[i].y = 0;
				m_Party[i].Dir	 = DOWN;
				m_ptParty[i]	 = m_ptNow.Clone();
				m_Party[i].SetNowPos(m_ptParty[i]);
				m_ptPartySlip[i] = new Point2(0, 0);
			}
		}
		m_Chara.SetNowPos(m_ptNow);
		m_Chara.Dir	 = m_nRevivalDIR;
		m_Chara.Chara= m_nStartID;
		// HP is restored only for revival points and save points, not for type 2 or warps.
		if (m_nRevivalType == 0 || m_nRevivalType == 1) {
			EvRecoverHP();
		}
		Refresh();
	}
	/// <summary>
	/// Handles one frame. The checks run in priority order, and the first one that takes the frame
	/// returns, so later handlers and the map ticks do not run.
	/// </summary>
	public override void Update() {
		Singleton<SoundPlayer>.instance.Update();

		// An error message stays on screen for 5 seconds after m_fErrorTime and is then cleared.
		if (m_ErrorGUI.Text != null && Time.time - m_fErrorTime > 5) {
			m_ErrorGUI.Text = null;
		}

		if (m_Game.Fade)	return;
		if (m_Game.Topic)	return;
		
		// 名前入力
		if (m_NamePad != null) {
			m_NamePad.Update();
			if (m_NamePad.Finish) {
				Chara chara = m_CharaCtr.GetChara(m_nNowChara);
				chara.m_strName = m_NamePad.m_strName;
				m_NamePad.Close();
				m_NamePad = null;
			}
			// While the name pad is open it takes every frame. When it finishes, the entered name
			// goes to the current character and the pad is closed.
			return;
		}
		// イベントが残っている場合、スルー
		if (m_bTapEvent && Time.time - m_fTapEventTime < 0.2f)	return;
		// トグルチェック
		if (m_bToggle && Input.GetMouseButtonDown(0) && CheckToggle())	return;
		// ラジオボタン
		if (m_bRadio && Input.GetMouseButtonDown(0) && CheckRadio())	return;
		// ピンチチェック
		CheckPinch();
		// Fills m_KeyState, which the mini map and menu checks below read.
		GetKeyState();

		// ミニマップ
		if (m_bMiniMap) {
			m_MiniMapManager.Update();
			if (!m_bPinch) {
				if (Input.GetMouseButtonUp(0)) {
					m_MiniMapManager.Touch((Vector2)Input.mousePosition);
				}
				// The mini map closes when the route target is hit or key slot 5 is pressed. It
				// never closes during a pinch.
				if (m_RouteManager.IsHit() || m_KeyState[5] == 1) {
					m_bMiniMap = false;
					EraseMiniMap();
				}
			}
			return;
		}
		// バトル
		if (m_State == STATE.BATTLE) {
			if (m_bStartBattle) {
				// m_bStartBattle is cleared at once so the StartBattle coroutine and the music
				// start only once for each battle.
				StartCoroutine("StartBattle");
				m_bStartBattle = false;		// サウンドは変更する
				if (m_EnemyType == Enemy.TYPE.NORMAL) {
					Singleton<SoundPlayer>.instance.PlayBGM("bgm002", 0f);
				}
				else if (m_EnemyType == Enemy.TYPE.BOSS) {
					Singleton<SoundPlayer>.instance.PlayBGM("bgm016", 0f);
				}
				else {
					Singleton<SoundPlayer>.instance.PlayBGM("bgm018", 0f);
				}
			}
			return;
		}
		// 画面更新直後は操作不能
		if (m_State == STATE.READY_GAME) {
			UpdateReadyGame();
			return;
		}
		// タイトル
		if (m_State == STATE.TITLE) {
			UpdateTitle();
			return;
		}
		// ゲーム終了
		if (m_State == STATE.ENDING) {
			UpdateEnding();
			return;
		}
		// メニュー
		if (m_State == STATE.MENU) {
			UpdateMenu();
			return;
		}
		// 特技選択
		if (m_State == STATE.SELECT || m_State == STATE.MENU_SELECT) {
			UpdateSelect();
			return;
		}
		// デバッグ
		if (m_State == STATE.MENU_TEST) {
			UpdateMenuTest();
			return;
		}
		// デバッグ
		if (m_State == STATE.MENU_SWITCH) {
			UpdateMenuSwitch();
			return;
		}
		// メニュー
		if (m_State == STATE.NORMAL && m_KeyState[6] == 1) {
			// A radio button other than 0 being selected blocks the menu key.
			if (m_bRadio && m_nSelRadio != 0) {
				return;
			}
			StartMenu();
			PlaySE("se016");
			return;
		}

		// デバッグ専用
		if (m_State == STATE.NORMAL && Input.GetKeyDown (KeyCode.F)) {
			MenuTest(0);
			return;
		}
		// デバッグ専用
		if (m_State == STATE.NORMAL && Input.GetKeyDown (KeyCode.S)) {
			MenuSwitch(0);
			return;
		}
		// イベント処理
		if (CheckInput()) {
			return;
		}
		// テキスト表示
		if (TickRenderText(true)) {
			return;
		}
		// タイマー
		Timer();
		// The move-event tick runs in any state that gets this far. Tap handling and new player
		// steps run only in NORMAL.
		TickMoveEvent();
		if (m_State == STATE.NORMAL) {
			TickTap();
			// A new step starts only when m_Move holds STOP, the value Ready sets. GetDir returning
			// STOP means no direction was given.
			if (m_Move == STOP) {
				int nDir = GetDir();
				if (nDir != STOP) {
					CharacterScroll(nDir);
				}
			}
		}
		// Character and map movement are advanced before base.Update and the managers, so they
		// draw the new positions in the same frame.
		TickMoveChara();
		TickMoveMap();

		base.Update();

		m_EventManager.Update();
		m_ThroughManager.Update();
		m_EmotionManager.Update();
	}
	/// <summary>
	/// The checks are separate ifs, not a chain, so several overlays can draw in one pass. Later
	/// labels, such as the error text, are drawn over earlier ones.
	/// </summary>
	void OnGUI() {
		if (m_NamePad != null) {
			m_NamePad.InputGUI();
		}
		if (m_NameGUI.Text != null) {
			TextGUI();
		}

		if (m_State == STATE.TITLE) {
			TitleGUI();
		}
		if (m_State == STATE.MENU) {
			MenuGUI();
		}
		if (m_State == STATE.SELECT) {
			m_SelMenu.OnGUI();
		}
		if (m_State == STATE.MENU_SELECT) {
			MenuSelectGUI();
		}
		if (m_State == STATE.MENU_TEST) {
			MenuTestGUI();
		}
		if (m_State == STATE.MENU_SWITCH) {
			MenuSwitchGUI();
		}

		if (m_MenuTopicGUI.Text != null) {
			GUI.Label(m_MenuTopicGUI.Area, m_MenuTopicGUI.Text, m_styleMenuTopic);
		}
		if (m_ErrorGUI.Text != null) {
			GUI.Label(m_ErrorGUI.Area, m_ErrorGUI.Text, m_styleError);
		}
		if (m_bStatus) {
			StatusGUI();
		}
		if (m_bEnhance) {
			EnhanceGUI();
		}
	}
	private void TextGUI() {
		// The speaker name uses text style 3, and the three text lines use styles 0 to 2. Lines
		// that are null are skipped.
		GUI.Label(m_NameGUI.Area, m_NameGUI.Text, m_styleText[3]);
		for (int i = 0; i < 3; i++) {
			if (m_strDrawText[i] == null) continue;
			GUI.Label(m_TextGUI[i].Area, m_strDrawText[i], m_styleText[i]);
		}
	}
	private void TitleGUI() {
		// m_nStep below 4 means the title has not finished loading.
		if (m_nStep < 4)	return;	// ロード未完了
		// File type 0 or -1 shows no save labels. Otherwise all ten labels are drawn.
		if (m_FileInfo.nType == 0 || m_FileInfo.nType == -1)	return;
		for (int i = 0; i < 10; i++) {
			GUI.Label(m_TextGUI[i].Area, m_TextGUI[i].Text, m_TextGUI[i].Style);
		}
	}
	/// <summary>
	/// Works out how many menu levels to draw, from 1 to nEnd. m_Menu[0] is never drawn here. For
	/// example, with m_DepthTbl = {10, 0} and depth at least 1, menus 1 to 4 are drawn.
	/// </summary>
	private void MenuGUI() {
		int nEnd = m_nDepth;
		// Top item 1 draws two levels once any submenu is open, plus labels 0 and 1 once depth
		// reaches 2.
		if (m_DepthTbl[0] == 1 && m_nDepth >= 1) {
			nEnd = 2;
			if (m_nDepth >= 2) {
				for (int i = 0; i < 2; i++) {
					if (m_TextGUI[i].Style == null)	continue;
					GUI.Label(m_TextGUI[i].Area, m_TextGUI[i].Text, m_TextGUI[i].Style);
				}
			}
		}
		if (m_DepthTbl[0] == 10) {
			// 装備チェンジ
			if (m_DepthTbl[1] == 0 && m_nDepth >= 1) {
				nEnd = 4;
			}
			// 装備削除
			if (m_DepthTbl[1] == 1 && m_nDepth >= 1) {
				nEnd = 3;
			}
		}
		// Top item 11 always draws two levels together with the check menu.
		if (m_DepthTbl[0] == 11) {
			nEnd = 2;
			m_CheckMenu.OnGUI();
		}
		for (int i = 1; i <= nEnd; i++) {
			m_Menu[i].OnGUI();
		}
	}
	private void MenuSelectGUI() {
		m_CheckMenu.OnGUI();
		m_SelMenu.OnGUI();
	}
	private void MenuTestGUI() {
		m_SelMenu.OnGUI();
	}
	private void MenuSwitchGUI() {
		m_SelMenu.OnGUI();
	}
	private void StatusGUI() {
		for (int i = 0; i < m_nLabelNum; i++) {
			GUI.Label(m_TextGUI[i].Area, m_TextGUI[i].Text, m_TextGUI[i].Style);
		}
	}
	private void EnhanceGUI() {
		m_CheckMenu.OnGUI();
		// Enhance labels start at index 3. With m_nLabelNum 2, labels 3 and 4 are drawn.
		int nStart = 3;
		int nEnd   = nStart + m_nLabelNum;
		for (int i = nStart; i < nEnd; i++) {
			GUI.Label(m_TextGUI[i].Area, m_TextGUI[i].Text, m_TextGUI[i].Style);
		}
	}
	/// <summary>
	/// Loads a map fresh and clears all running-event pointers, so no event from the previous map
	/// continues.
	/// </summary>
	public void Reset(string str) {
		Load(str, m_bInitLoad);
		Ready();
		m_State			= STATE.NORMAL;
		m_Event			= null;
		m_Now			= m_Pre = null;
		m_Keep			= null;
	}
	public override bool Load(string strFile, bool bInit) {
		bool bLoad = base.Load(strFile, bInit);
		m_CharaCtr.SetPlace(m_strAreaName);
		// Local switches are cleared only on an initial load. Other loads keep them.
		if (bInit) {
			for (int i = 0; i < C.MAX_LOCAL_SWITCH; i++) {
				m_bLocalSwitch[i] = false;
			}
		}
		return bLoad;
	}
	/// <summary>
	/// Resets movement, encounter and per-map lists after a map load, then loads the map's sprites
	/// and redraws the encounter gauge.
	/// </summary>
	public override void Ready() {
		base.Ready();
		m_Move		 = STOP;
		m_bCharaMove = false;
		m_MapMove	 = STOP;
		m_bAutoMoveMap = false;
		m_bChrForward = true;
		m_ptSlip.x	 = 0.0f;
		m_ptSlip.y	 = 0.0f;
		m_ptView.x	 = 0.0f;
		m_ptView.y	 = 0.0f;
		for (int i = 0; i < m_nPartyNum; i++) {
			m_ptPartySlip[i].x	 = 0.0f;
			m_ptPartySlip[i].y	 = 0.0f;
		}
		m_nNowChara	 = 0;
		m_Wait		 = 0;
		m_WaitStart  = 0;
		m_nEmergeCount = 0;
		// Enemy IDs start at -1 and -2.
		m_nEnemyID[0]= -1;
		m_nEnemyID[1]= -2;
		m_bAsiatoON	 = false;
		m_nLocalCount= 0;
		m_bBattleWin = true;
		m_nStoreItem = 0;
		for (int i = 0; i < MAX_STORE_ITEM; i++) {
			m_StoreItemTbl[i] = -1;
		}
		m_MoveEventCtr.Clear();
		m_UndoDirCtr.Clear();
		m_EventManager.Initialize();
		m_ThroughManager.Initialize();
		string strChip = "Chip/" + m_strCharaChip;
		// Resources paths take no file extension, so known image extensions are removed from the
		// file names the map stores.
		strChip = strChip.Replace(".bmp", string.Empty);
		strChip = strChip.Replace(".png", string.Empty);
		m_CharaCell = Resources.LoadAll<Sprite>(strChip);
		m_sptBkgnd = new Sprite[m_nBkgndNum];
		for (int i = 0; i < m_nBkgndNum; i++) {
			string strBkgnd = m_strBkgnd[i];
			strBkgnd = strBkgnd.Replace(".bmp", string.Empty);
			strBkgnd = strBkgnd.Replace(".png", string.Empty);
			strBkgnd = strBkgnd.Replace(".jpg", string.Empty);
			Texture2D texture = Resources.Load<Texture2D>("Bkgnd/"+strBkgnd);
			// Each background is cut as 336×432 pixels at 48 pixels per unit, giving 7×9 world
			// units with its pivot at the bottom-left.
			m_sptBkgnd[i] = Sprite.Create(texture, new Rect(0f, 0f, 336f, 432f), new Vector2(0.0f, 0.0f), 48f);
		}
		Chara chara = m_CharaCtr.GetChara(m_nNowChara);
		m_nFreePlus	 = chara.GetFreePlus();
		EncountGage();
	}
	public override void Refresh() {
		base.Refresh();
		RefreshEvent();
		RefreshThrough();
	}
	public override void SetMap(int x, int y, int nCell) {
		// Grid indices are shifted by one, because m_Map has an extra row and column around the
		// visible cells: it is 11×9, as the mini map loops show.
		GameObject obj = m_Map[y+1, x+1];
		// When m_nNullCell is non-zero, that cell number is drawn with no sprite. Zero turns this
		// off.
		if (m_nNullCell != 0 && m_nNullCell == nCell) {	// null
			obj.GetComponent<SpriteRenderer>().sprite = null;
		}
		else {
			obj.GetComponent<SpriteRenderer>().sprite = m_Cell[nCell];
		}
	}
	// ミニマップ
	private void MiniMap() {
		// 色調の変更（ミニマップ）
		if (m_nNullCell == 0) {
			RefreshThrough();
			Color c = m_CharaCtr.m_clrGame;
			Color clr  = new Color(c.r*0.5f, c.g*0.5f, c.b*0.5f, 0.8f);
			for (int y = 0; y < 11; y++) {
				for (int x = 0; x < 9; x++) {
					m_Map[y, x].GetComponent<SpriteRenderer>().color = clr;
				}
			}
			m_UpperManager.SetColor(clr);
			m_ThroughManager.SetColor(clr);
			m_EventManager.SetColor(clr);
			m_MiniMapManager.EnableBorder(true);
		}
		else {
			for (int y = 0; y < 11; y++) {
				for (int x = 0; x < 9; x++) {
					m_Map[y, x].GetComponent<SpriteRenderer>().enabled = false;
				}
			}
			m_UpperManager.Enabled(false);
			m_ThroughManager.Enabled(false);
			m_EventManager.Enabled(false);
			m_MiniMapManager.EnableBorder(false);
		}
		m_AsiatoManager.Enabled(false);

		m_bGoalIn = false;

		Renderer r = m_Tap.GetComponent<SpriteRenderer>();
		r.enabled = false;

		if (m_nNullCell == 0) {
			m_Game.BkgndBlank(true);
		}
		RefreshMiniMap();
		if (m_bRadio) {
			EraseRadio();
		}
	}
	/// <summary>
	/// Undoes MiniMap: restores colours or layer visibility, sets the footprints back to
	/// m_bAsiatoON, and refreshes. It plays a sound if the route target was hit, then rechecks tap
	/// triggers.
	/// </summary>
	private void EraseMiniMap() {
		m_MiniMapManager.Reset();
		m_MiniMapManager.Enabled(false);

		if (m_nNullCell == 0) {
			// 色調戻す
			SetColor();
		}
		else {
			for (int y = 0; y < 11; y++) {
				for (int x = 0; x < 9; x++) {
					m_Map[y, x].GetComponent<SpriteRenderer>().enabled = true;
				}
			}
			m_UpperManager.Enabled(true);
			m_ThroughManager.Enabled(true);
			m_EventManager.Enabled(true);
		}
		m_AsiatoManager.Enabled(m_bAsiatoON);
		m_Game.BkgndBlank(false);

		Refresh();
		if (m_RouteManager.IsHit()) {
			PlaySE("se020");	//ゴール
		}
		// タップ起動チェック
		CheckTap();
		if (m_bRadio) {
			ShowRadio();
		}
	}
	/// <summary>
	/// Draws the encounter gauge, which has three parts: the normal band, the remaining band and
	/// the fill. Encounters are off when both m_nMinFree and m_nMaxFree are 0. With bFirst set, it
	/// also picks a new threshold and lays out the sprites.
	/// </summary>
	private void EncountGage(bool bFirst) {
		if (m_nMinFree == 0 && m_nMaxFree == 0) {
			if (bFirst) {
				EraseEncountGage();
			}
			return;
		}
		int nMin = GetMinFree();
		int nMax = GetMaxFree();
		float fPos = 0.15f;

		if (bFirst) {
			m_bNormalGage	= true;
			// Picks one of two threshold ranges at random. For nMin 10 and nMax 60, the first
			// gives 20 + Range(0, 30), so 20 to 49, and the second gives 10 + Range(0, 26), so 10
			// to 35.
			int nRand = Random.Range(0, 2);
			if (nRand == 0) {
				m_nNextMinFree = nMin+(nMax-nMin)/5 + Random.Range(0, (nMax-nMin)*3/5);
			}
			else {
				m_nNextMinFree = nMin + Random.Range(0, (nMax-nMin)/2+1);
			}
			
			C.SetObject(m_Gage[0],  m_sptGage[0],  0.43f, 8.3f-fPos, 15, true);
			C.SetObject(m_Gage[2],  m_sptGage[2],  0.43f, 8.3f-fPos, 16, true);
			if (m_bAsiatoON) {
				C.SetObject(m_Asiato,  m_sptAsiato[1],  5.95f, 8.08f-fPos, 16, true);
			}
			else {
				C.SetObject(m_Asiato,  m_sptAsiato[0],  5.95f, 8.08f-fPos, 16, true);
			}
			CircleCollider2D cc = m_Asiato.GetComponent<CircleCollider2D>();
			cc.enabled = true;
			m_AsiatoManager.Enabled(m_bAsiatoON);
			if (m_bAsiatoON) {
				RefreshUpper();
			}
			
			C.SetAlpha(m_Gage[0],  0.7f);
			C.SetAlpha(m_Gage[1],  0.7f);
			C.SetAlpha(m_Gage[2],  0.7f);
			C.SetAlpha(m_Asiato,  0.8f);
		}

		// Both rates are fractions of nMax, so a threshold of 30 with nMax 60 gives fRateMin 0.5.
		float fRateMin = (float)m_nNextMinFree/nMax;
		float fRate		= (float)m_nEmergeCount/nMax;
		// Once the count reaches the threshold, the fill changes sprite and from then on is scaled
		// against the full bar instead of the normal band.
		if (m_bNormalGage && m_nEmergeCount >= m_nNextMinFree) {
			m_bNormalGage = false;
			m_Gage[2].GetComponent<SpriteRenderer>().sprite = m_sptGage[3];
		}
		// A fraction of 0.5 gives scale 1.2, so 30 out of 60 fills the normal band to 1.2.
		C.SetScale(m_Gage[0], new Vector2(1.2f*(fRateMin/0.5f), 0.8f));

		float fScaleX = 1.2f*((1-fRateMin)/0.5f);
		// The remaining band is shifted left by its scale times 2.564, which keeps its right end
		// at x = 6.57.
		C.SetObject(m_Gage[1], m_sptGage[1], 6.57f-fScaleX*2.564f,  8.3f-fPos, 15, true);
		C.SetScale(m_Gage[1], new Vector2(fScaleX, 0.8f));

		if (m_bNormalGage) {
			C.SetScale(m_Gage[2], new Vector2(1.2f*(fRate/0.5f), 0.8f));
		}
		else{
			C.SetScale(m_Gage[2], new Vector2(1.2f*(fRate/1.0f), 0.8f));
		}
	}
	/// <summary>
	/// Redraws the gauge with a new threshold. Ready and GameRevival use this form.
	/// </summary>
	private void EncountGage() {
		EncountGage(true);
	}
	// エンカウントゲージ表示
	private void ShowEncountGage() {
		if (m_nMinFree == 0 && m_nMaxFree == 0) {
			return;
		}
		for (int i = 0; i < 3; i++) {
			m_Gage[i].GetComponent<SpriteRenderer>().enabled  = true;
		}
		CircleCollider2D cc = m_Asiato.GetComponent<CircleCollider2D>();
		cc.enabled = true;
		m_Asiato.GetComponent<SpriteRenderer>().enabled  = true;
		m_AsiatoManager.Enabled(m_bAsiatoON);
	}
}
