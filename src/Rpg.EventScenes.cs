/*
 * Implements the script commands for event scenes. Each handler reads its arguments from the
 * current node m_Now through Data(), Data2(), Point() and Text(), then changes the party, battle
 * tuning, image slots, toggle and radio buttons, counters, map events or ads. Image slots must be
 * filled by LoadGameImage before SetGameImage or FadeGameImage can act on them, because those two
 * return early on an empty slot. Move commands are first queued with AddMoveEvent and then turned
 * to face their direction by StartMoveEvent. Battle parks the running node in m_Keep and clears
 * m_Now, and StartBattle or EndBattle later puts it back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;


public partial class Rpg : Map 
{
	enum PINCH
	{
		NO = 0,
		PINCH_IN,
		PINCH_OUT
	}

	/// <summary>
	/// Values of m_State; Battle sets BATTLE, and EndBattle returns to PLAYING when a node resumes
	/// or to NORMAL when none is left.
	/// </summary>
	public enum STATE
	{
		READY_GAME,
		NORMAL,
		MENU,
		SELECT,
		START,
		PLAYING,
		TEXT_RUNNING,
		WAIT,
		BATTLE,
		MENU_WAIT,
		MENU_SELECT,
		MENU_TEST,
		MENU_SWITCH,
		TITLE,
		ENDING,
		GAME_OVER,
		CHECK_NEW,
	}

// --------------------------------------------------------------------
// イベント定義
// --------------------------------------------------------------------
	// パーティメンバー入替え
	void EvSwitchPT()
	{
		// The stored party's character, direction and position are copied out before any
		// overwrite, because the next steps write the active hero and first member into the same
		// m_ElsePT slots.
		int[] nChara = new int[2], nDir = new int[2];
		Point[] ptTemp = new Point[2];
		for ( int i = 0; i < 2; i++ ){
			nChara[i] = m_ElsePT[i].Chara;
			nDir[i] = m_ElsePT[i].Dir;
			ptTemp[i] = m_ElsePT[i].GetNowPos();
		}

		// ゲームオーバーになってほしくないキャラを入れ替えた保存用パーティに入れる
		m_ElsePT[0].SetNowPos(m_ptNow);
		m_ElsePT[0].Chara = m_Chara.Chara;
		m_ElsePT[0].Dir = m_Chara.Dir;

		// 第一パーティメンバーも保存用パーティに入れる
		if ( m_nPartyNum > 0 ){
			m_ElsePT[1].SetNowPos(m_ptParty[0]);
			m_ElsePT[1].Chara = m_Party[0].Chara;
			m_ElsePT[1].Dir = m_Party[0].Dir;
		}

		// 読み出した保存用パーティを実際に動く主人公＆戦闘可能な第一パーティメンバーにする
		if ( m_nSelRadio == 0 ){
			C.SetAlpha(m_PadMenu, 0.75f);
		} else {
			C.SetAlpha(m_PadMenu, 0.3f);
		}
		m_ptNow = ptTemp[0];
		m_Chara.Chara = nChara[0];
		m_Chara.Dir = nDir[0];
		m_Chara.SetNowPos(m_ptNow);
		if ( m_nPartyNum > 0 ){
			m_Party[0].Chara = nChara[1];
			m_Party[0].Dir = nDir[1];
			m_Party[0].SetNowPos(ptTemp[1]);
			// The offset is the member's position minus the hero's, so m_ptParty[0] ends up equal
			// to ptTemp[1]; for example, a hero at (5,5) and a member at (5,6) give an offset of
			// (0,1).
			m_ptPartyDiff[0].x = ptTemp[1].x - m_ptNow.x;
			m_ptPartyDiff[0].y = ptTemp[1].y - m_ptNow.y;
			m_ptParty[0].x = m_ptNow.x + m_ptPartyDiff[0].x;
			m_ptParty[0].y = m_ptNow.y + m_ptPartyDiff[0].y;
			m_bChrForward = true;
		}

		Calculate();
		Refresh();
		// If the route marker had been reached, the route, goal flag and tap sprite are cleared,
		// so the swapped hero does not keep walking toward it.
		if ( m_RouteManager.IsHit() ){
			m_RouteManager.Reset();
			m_bGoalIn = false;
			m_Tap.GetComponent<SpriteRenderer>().enabled = false;
			m_bTouchOK = false;
		}
	}

	// 復帰イベント
	void EvRevival()
	{
		GameRevival();
	}
	
	// カウンター発動許可
	void EvCounterOK()
	{
		m_CharaCtr.m_bCounter = true;
	}
	
	// スキル発動許可
	void EvSkillOK()
	{
		m_CharaCtr.m_bSkill = true;
	}
	
	// 連続攻撃発動許可
	void EvRapidOK()
	{
		m_CharaCtr.m_bRapid = true;
	}
	
	// メルト状態開始
	void EvMeldOK()
	{
		m_CharaCtr.m_bMeld = true;
	}
	
	// 必中発動確率
	void EvHawkeyePer()
	{
		// A value of -1 selects the default of 50; otherwise the asserted range is 0 to 100.
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= -1 && nNum <= 100 );
		if ( nNum >= 0 ){
			m_CharaCtr.m_nHawkeyePer = nNum;
		} else {
			m_CharaCtr.m_nHawkeyePer = 50;
		}
		C.Trace("ホークアイ基本発動率を[%d]％にセット", m_CharaCtr.m_nHawkeyePer);
	}
	
	// カウンター発動確率
	void EvCounterPer()
	{
		// A value of -1 selects the default of 30.
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= -1 && nNum <= 100 );
		if ( nNum >= 0 ){
			m_CharaCtr.m_nCounterPer = nNum;
		} else {
			m_CharaCtr.m_nCounterPer = 30;
		}
		C.Trace("カウンターチャンス基本発動率を[%d]％にセット", m_CharaCtr.m_nCounterPer);
	}

	// 攻撃力倍率（ハードモード時）
	void EvHardAP()
	{
		// Index 0 of the mode arrays is hard mode; -1 falls back to 130, and the trace message
		// reports it as a percent.
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= -1 );
		if ( nNum >= 0 ){
			m_CharaCtr.m_nModeAP[0] = nNum;	// 0 == ハードモード
		} else {
			m_CharaCtr.m_nModeAP[0] = 130;	// 0 == ハードモード
		}
		C.Trace("ハードモードでの敵攻撃力倍率を[%d]％にセット", m_CharaCtr.m_nModeAP[0]);
	}

	// 防御力倍率（ハードモード時）
	void EvHardDP()
	{
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= -1 );
		if ( nNum >= 0 ){
			m_CharaCtr.m_nModeDP[0] = nNum;		// 0 == ハードモード
		} else {
			m_CharaCtr.m_nModeDP[0] = 130;		// 0 == ハードモード
		}
		C.Trace("ハードモードでの敵防御力倍率を[%d]％にセット", m_CharaCtr.m_nModeDP[0]);
	}

	// スキル効果値倍率（ハードモード時）
	void EvHardSkill()
	{
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= -1 );
		if ( nNum >= 0 ){
			m_CharaCtr.m_nModeSkill[0] = nNum;		// 0 == ハードモード
		} else {
			m_CharaCtr.m_nModeSkill[0] = 130;		// 0 == ハードモード
		}
		C.Trace("ハードモードでの敵スキルの効果値倍率を[%d]％にセット", m_CharaCtr.m_nModeSkill[0]);
	}

	// ゲーム画像イベント初期化
	void LoadGameImage()
	{
		string[] strText = m_Now.Text().Split('\n');
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= 0 && nNum < MAX_IMAGE );
		int nOrder = m_Now.Data2() ;
		C.ASSERT( nNum + nOrder >= 0 && nNum + nOrder < 30 );

		// オブジェクト作成
		if ( m_GameImage[nNum] == null ){
			m_GameImage[nNum] = new GameObject("Image");
			m_GameImage[nNum].transform.parent = m_MainPack.transform;
		}
		string strFileName = "Image/" + strText[0];
		// Resources.Load takes paths without an extension, so ".bmp", ".png" and ".jpg" are
		// removed; "Image/face.png" becomes "Image/face".
		strFileName = strFileName.Replace(".bmp", string.Empty);
		strFileName = strFileName.Replace(".png", string.Empty);
		strFileName = strFileName.Replace(".jpg", string.Empty);
		Sprite spt = Resources.Load<Sprite>(strFileName);
		SpriteRenderer sRender = m_GameImage[nNum].GetComponent<SpriteRenderer>();
		if ( sRender == null ){
			m_GameImage[nNum].AddComponent<SpriteRenderer>().sprite = spt;
		} else {
			sRender.sprite = spt;
		}

		m_GameImage[nNum].GetComponent<SpriteRenderer>().sortingOrder = nNum + nOrder;
		// The image is loaded hidden; SetGameImage sets its alpha and position and then enables
		// it.
		m_GameImage[nNum].GetComponent<SpriteRenderer>().enabled = false;

	}

	void SetGameImageCell()
	{
		return;
	}

	// ゲーム画像イベント
	void SetGameImage()
	{
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= 0 && nNum < MAX_IMAGE );
		if ( m_GameImage[nNum] == null ){
			return;
		}

		string[] strText = m_Now.Text().Split('\n');
		int nAlpha = int.Parse(strText[0]);

		Color col = m_GameImage[nNum].GetComponent<SpriteRenderer>().color;
		col.a = nAlpha / 100.0f;
		m_GameImage[nNum].GetComponent<SpriteRenderer>().color = col;

		C.ConvertWorldPos(m_GameImage[nNum], m_Now.Point());
		m_GameImage[nNum].GetComponent<SpriteRenderer>().enabled = true;
	}

	// ゲーム画像フェードイベント
	void FadeGameImage()
	{
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= 0 && nNum < MAX_IMAGE );
		if ( m_GameImage[nNum] == null ){
			return;
		}

		// Records the fade: the starting alpha as a percent, the target percent from Point().x,
		// the duration in seconds from Point().y in ms, and the start time; 1500 gives 1.5 s.
		m_nFadeAlpha[nNum] = (int)(m_GameImage[nNum].GetComponent<SpriteRenderer>().color.a * 100.0f);
		m_nFadeAlpha2[nNum] = m_Now.Point().x;
		m_FadeImageTime[nNum] = m_Now.Point().y / 1000.0f;
		m_StartImageTime[nNum] = Time.time;

		// A nonzero Data2() sets m_bStopExec.
		m_bStopExec = m_Now.Data2() != 0 ? true : false;
	}

	// ゲーム画像消去イベント
	void EraseGameImage()
	{
		int nNum = m_Now.Data();
		C.ASSERT( nNum >= 0 && nNum < MAX_IMAGE );
		if ( m_GameImage[nNum] == null ){
			return;
		}

		m_GameImage[nNum].GetComponent<SpriteRenderer>().sprite = null;
		Destroy(m_GameImage[nNum]);
		m_GameImage[nNum] = null;
	}

	// ゲーム画像リセット
	void ResetGameImage()
	{
		// EvDontResetImage makes exactly one reset be skipped, and the flag is cleared here so
		// that the next reset runs.
		if ( m_bDontResetImage ){
			m_bDontResetImage = false;
			return;
		}
		for( int i = 0; i < MAX_IMAGE; i++ ){
			if ( m_GameImage[i] == null ){
				continue;
			}
			m_GameImage[i].GetComponent<SpriteRenderer>().sprite = null;
			Destroy(m_GameImage[i]);
			m_GameImage[i] = null;
		}
	}

	// UIトグルボタンの表示
	void SetToggle()
	{
		m_bToggle = true;
		m_bToggleON = false;

		// LoadAll loads the sprite sheet; only sprite 0 is shown, and the sheet must contain at
		// least one sprite.
		m_sptToggle = Resources.LoadAll<Sprite>("Image/" + m_Now.Text());
		C.ConvertWorldPos(m_Toggle, m_Now.Point());
		m_Toggle.GetComponent<SpriteRenderer>().sprite = m_sptToggle[0];
		m_Toggle.GetComponent<SpriteRenderer>().enabled = true;
		m_Toggle.GetComponent<SpriteRenderer>().sortingOrder = 30;

		// 半径をコンポーネントの幅の半分にしないとトグルボタンがぴったり当たり判定をつけてくれない
		CircleCollider2D col = m_Toggle.GetComponent<CircleCollider2D>();
		col.enabled = true;
		// A radius of half the sprite width makes the round hit area match the drawn button.
		col.radius = m_sptToggle[0].bounds.size.x / 2.0f;
		col.offset = new Vector2(0.0f, 0.0f);
	}

	// UIトグルボタンの消去
	void EndToggle()
	{
		m_bToggle = false;

		m_bToggleON = false;

		m_Toggle.GetComponent<SpriteRenderer>().sprite = null;
		m_Toggle.GetComponent<SpriteRenderer>().enabled = false;
		
		CircleCollider2D col = m_Toggle.GetComponent<CircleCollider2D>();
		col.enabled = false;
	}

	// UIラジオボタンの表示
	void SetRadio()
	{
		m_bRadio = true;
		m_nSelRadio = 0;
		m_strRadio = m_Now.Text();
		// Data() and Data2() give the position of button 0, and Point() gives the position of
		// button 1.
		m_ptRadio[0] = new Point(m_Now.Data(), m_Now.Data2());	// [0]=ON側
		m_ptRadio[1] = m_Now.Point();							// [1]=OFF側
		HelpSetRadio(m_nSelRadio);
	}
	void HelpSetRadio(int nSel)
	{
		// The sheet must hold at least four sprites: 0 and 1 are the plain buttons, and 2 and 3
		// are their selected versions.
		m_sptRadio = Resources.LoadAll<Sprite>("Image/" + m_strRadio);
		for ( int i = 0; i < 2; i++ ){
			C.ConvertWorldPos(m_Radio[i], m_ptRadio[i]);
			m_Radio[i].GetComponent<SpriteRenderer>().sprite = m_sptRadio[i];
			m_Radio[i].GetComponent<SpriteRenderer>().enabled = true;
			m_Radio[i].GetComponent<SpriteRenderer>().sortingOrder = 30;

			BoxCollider2D col = m_Radio[i].GetComponent<BoxCollider2D>();
			col.enabled = true;
			col.size = (Vector2)m_sptRadio[i].bounds.size;
			col.offset = new Vector2(0.0f, 0.0f);
		}
		// The selected button is swapped to its sprite at nSel + 2, after the loop has given both
		// buttons their plain sprites.
		m_Radio[nSel].GetComponent<SpriteRenderer>().sprite = m_sptRadio[nSel + 2];


		if ( m_nSelRadio == 0 ){
			C.SetAlpha(m_PadMenu, 0.75f);
		} else {
			C.SetAlpha(m_PadMenu, 0.3f);
		}
	}

	// UIラジオボタンの消去
	void EndRadio()
	{
		m_bRadio = false;

		for ( int i = 0; i < 2; i++ ){
			m_Radio[i].GetComponent<SpriteRenderer>().sprite = null;
			m_Radio[i].GetComponent<SpriteRenderer>().enabled = false;
			
			BoxCollider2D col = m_Radio[i].GetComponent<BoxCollider2D>();
			col.enabled = false;
		}
	}

	// ラジオボタン表示
	void ShowRadio() 
	{ 
		for ( int i = 0; i < 2; i++) {
			m_Radio[i].GetComponent<SpriteRenderer>().enabled = true;

			BoxCollider2D col = m_Radio[i].GetComponent<BoxCollider2D>();
			col.enabled = true;
		}
	}

	// ラジオボタン消去
	void EraseRadio() 
	{ 
		for ( int i = 0; i < 2; i++) {
			m_Radio[i].GetComponent<SpriteRenderer>().enabled = false;

			BoxCollider2D col = m_Radio[i].GetComponent<BoxCollider2D>();
			col.enabled = false;
		}
	}

	// 選択箇所の変更
	void SelRadio() {
		// Sets the chosen button to its selected sprite (index +2) and the other to its plain
		// sprite; the pad alpha is not updated here.
		C.ASSERT( m_Now.Data() >= 0 && m_Now.Data() <= 1 );
			
		m_nSelRadio = m_Now.Data();
		m_Radio[m_nSelRadio].GetComponent<SpriteRenderer>().sprite = m_sptRadio[m_nSelRadio + 2];
		int nSel = m_nSelRadio != 0 ? 0 : 1;
		m_Radio[nSel].GetComponent<SpriteRenderer>().sprite = m_sptRadio[nSel];
	}

	// フェードイン開始（フェード中は次の処理に移行しない）
	void FadeIn()
	{
		int nTime = m_Now.Point().x;
		int nColor = m_Now.Data(); 
		// Bits 16 to 23 go into the blue channel and bits 0 to 7 into red; for example, Data() =
		// 0xFF gives Color(1,0,0), which is red. Point().x is the time in ms.
		int r = (nColor >> 16) & 255;
		int g = (nColor >> 8) & 255;
		int b = nColor & 255;
		m_Game.FadeIn(nTime / 1000.0f, new Color(b / 255.0f, g / 255.0f, r / 255.0f, 1.0f));
	}
	// フェードアウト開始（フェード中は次の処理に移行しない）
	void FadeOut()
	{
		int nTime = m_Now.Point().x;
		int nColor = m_Now.Data(); 
		int r = (nColor >> 16) & 255;
		int g = (nColor >> 8) & 255;
		int b = nColor & 255;
		m_Game.FadeOut(nTime / 1000.0f, new Color(b / 255.0f, g / 255.0f, r / 255.0f, 1.0f));
	}
	
	// カウンタ値リセット
	void ResetCount()
	{
		int nIndex = m_Now.Data();
		// A negative index falls back to counter 0; the counters are indexed 0 to 9.
		if ( nIndex < 0 ){
			nIndex = 0;
		}
		C.ASSERT( nIndex >= 0 && nIndex < 10 );
		m_Count[nIndex] = 0;
	}
	// カウント[+1]
	void PlusCount()
	{
		int nIndex = m_Now.Data();
		if ( nIndex < 0 ){
			nIndex = 0;
		}
		C.ASSERT( nIndex >= 0 && nIndex < 10 );
		m_Count[nIndex]++;
	}
	// カウント[-1]
	void MinusCount()
	{
		int nIndex = m_Now.Data();
		if ( nIndex < 0 ){
			nIndex = 0;
		}
		C.ASSERT( nIndex >= 0 && nIndex < 10 );
		m_Count[nIndex]--;
	}
	// カウントに指定値を加算
	void ChangeCount()
	{
		// In this command Data2() is the index and Data() is the signed amount, so Data2()=3 and
		// Data()=-2 subtract 2 from counter 3.
		int nIndex = m_Now.Data2();
		if ( nIndex < 0 ){
			nIndex = 0;
		}
		C.ASSERT( nIndex >= 0 && nIndex < 10 );
		m_Count[nIndex] += m_Now.Data();
	}
	
	// 遠隔操作で指定イベントの向きを変更
	void ChangeFarDir()
	{
		int nEvent = m_Now.Data();
		int nDir = m_Now.Data2();

		// 主人公＆パーティメンバー
		if ( nEvent == CHARA_EVENT_ID ||
			 nEvent == PARTY_EVENT_ID )
		{
			if ( nEvent == CHARA_EVENT_ID ){
				m_Chara.Dir = nDir;
			}
			if ( nEvent == PARTY_EVENT_ID ){
				if ( m_nPartyNum == 0 ){
					return;
				}
				m_Party[0].Dir = nDir;
			}
			RefreshEvent();
			return;
		}

		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしいよ <Rpg.ChangeFarDir>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.ChangeFarDir>");
			return;
		}
		if ( nDir < 0 || nDir > 3 ){
			Debug.Log("向きが範囲外 <Rpg.ChangeFarDir>");
			return;
		}

		// Every non-empty child page of the event gets the new direction, not just the page that
		// is active.
		for ( int i = 0; i < m_EventCtr.GetEventRoot(nEvent).m_nChildNum; i++ ){
			Event ev = m_EventCtr.GetEventRoot(nEvent).GetEvent(i);
			if ( !m_EventCtr.GetEventRoot(nEvent).IsEmpty(i) ){
				ev.Dir = nDir;
			}
		}
	}
	
	// 遠隔操作で指定イベントのキャラクタIDを変更
	void ChangeFarID()
	{
		int nEvent = m_Now.Data();
		int nId = m_Now.Data2();
		// -2：初期値
		int nNum = nId;
		// An ID of -2 selects m_nStartID; the range check below accepts -2 up to MAX_CHARA-1.
		if ( nId == -2 ){
			nNum = m_nStartID;
		}

		// 主人公＆パーティメンバー
		if ( nEvent == CHARA_EVENT_ID ||
			 nEvent == PARTY_EVENT_ID )
		{
			if ( nEvent == CHARA_EVENT_ID ){
				m_Chara.Chara = nNum;
			}
			if ( nEvent == PARTY_EVENT_ID ){
				if ( m_nPartyNum == 0 ){
					return;
				}
				m_Party[0].Chara = nNum;
			}
			RefreshEvent();
			return;
		}

		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしいよ <Rpg.ChangeFarID>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.ChangeFarID>");
			return;
		}
		if ( nId < -2 || nId >= MAX_CHARA ){
			Debug.Log("キャラクタIDが範囲外 <Rpg.ChangeFarID>");
			return;
		}

		for ( int i = 0; i < m_EventCtr.GetEventRoot(nEvent).m_nChildNum; i++ ){
			Event ev = m_EventCtr.GetEventRoot(nEvent).GetEvent(i);
			if ( !m_EventCtr.GetEventRoot(nEvent).IsEmpty(i) ){
				ev.Chara = nNum;
			}
		}

		// 一番先頭にある有効なイベントのキャラクタも変更する
		Event evChar = GetRealEvent(m_EventCtr.GetEventRoot(nEvent));
		if ( evChar == null ){
			evChar = m_EventCtr.GetEventRoot(nEvent).GetEvent(0);
			evChar.Chara = nNum;
		}

		RefreshEvent();
	}

	// 移動イベント開始
	void AddMoveEvent()
	{
		int nEvent = m_Now.Data();
		bool nParallel = m_Now.Data2() != 0 ? true : false;
		Point ptDest = m_Now.Point();

		EraseText();

		// 主人公＆パーティメンバー
		if ( nEvent == CHARA_EVENT_ID ||
			 nEvent == PARTY_EVENT_ID )
		{
			if ( nEvent == CHARA_EVENT_ID ){
				m_MoveEventCtr.AddMoveEvent(m_Chara, ptDest);
			}
			if ( nEvent == PARTY_EVENT_ID ){
				if ( m_nPartyNum == 0 ){
					return;
				}
				m_MoveEventCtr.AddMoveEvent(m_Party[0], ptDest);
			}
			return;
		}


		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしい <Rpg.AddMoveEvent>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.AddMoveEvent>");
			return;
		}

		// 先頭にある有効なイベントを取得
		Event evMove = GetRealEvent(m_EventCtr.GetEventRoot(nEvent));
		if ( evMove == null ){
			evMove = m_EventCtr.GetEventRoot(nEvent).GetEvent(0);
		}

		// x=-1は横移動しない
		if ( ptDest.x == -1 ){
			ptDest.x = evMove.GetNowPos().x;
		}
		// y=-1は縦移動しない
		if ( ptDest.y == -1 ){
			ptDest.y = evMove.GetNowPos().y;
		}
		// 同じ位置に移動の場合は動的イベントに登録しない
		if ( ptDest == evMove.GetNowPos() ){
			return;
		}

		// 動的イベントに登録
		m_MoveEventCtr.AddMoveEvent(evMove, ptDest);
	}

	// 移動イベント開始
	void StartMoveEvent()
	{
		if ( m_MoveEventCtr.IsEmpty() ){
			return;
		}

		// The queued moves are prepared, then each moved event is turned to face its move
		// direction; Next(null) returns the first entry.
		m_MoveEventCtr.Ready();

		// 向きを変えるだけ（向きのセットはRefresh()で）
		MoveEvent me = null;
		while((me = m_MoveEventCtr.Next(me)) != null ){
			Event ev = me.GetEvent();
			ev.Dir = me.GetMove();
		}
	}
	
	// 主人公の座標変更
	void ChangeChrPos()
	{
		m_ptNow = m_Now.Point();
		m_Chara.SetNowPos(m_ptNow);
	}
	
	void ResetWalk()
	{
		m_nEmergeCount = 0;
		m_bNormalGage = true;
		m_Gage[2].GetComponent<SpriteRenderer>().sprite = m_sptGage[2];
	}

	// マップチップの移動速度変更
	void	ChangeEventDot()
	{
		int nData = m_Now.Data();			// マップチップの移動速度
		C.ASSERT( nData >= 0 );
		// The value is in 32nds of a cell, so 16 gives 0.5.
		m_EventDot = (float)nData / 32.0f;
	}
	void ResetEventDot()
	{
		m_EventDot = m_InitialEventDot;
	}
	
	void EventFadeIn()
	{
		int nEvent = m_Now.Data();
		int nTime = m_Now.Data2();
		int nChara = m_Now.Point().x;
		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしいよ <Rpg.EventFadeIn>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.EventFadeIn>");
			return;
		}
		Event ev = GetRealEvent(m_EventCtr.GetEventRoot(nEvent));
		if ( ev == null ){
			Debug.Log("有効なイベントが存在しない <Rpg.EventFadeIn>");
			return;
		}
		if ( nChara < -1 || nChara >= MAX_CHARA ){
			Debug.Log("透明かあるいはキャラクタ番号の範囲を超えている <Rpg.EventFadeIn>");
			return;
		}
		// A character number of -1 is allowed, which is the lower bound of the check above.
		ev.Chara = nChara;

		m_EventManager.AddEvent(ev);
		
		GameObject go = ev.GameObject;
		if ( go != null ){
			// The event is made fully transparent before the coroutine raises its alpha.
			C.SetAlpha(go, 0.0f);
		}
		StartCoroutine(CoEventFadeIn(ev, nTime));

		// フェードが待ち状態になってから移動処理が行われるのを避ける
		float fWait = (float)nTime / 1000.0f;
		// The wait is 1.2 times the fade, so 500 ms blocks for 0.6 s; m_WaitStart is only set if
		// no wait is already running.
		m_Wait = fWait * 1.2f;
		if ( m_WaitStart == 0.0f ){
			m_WaitStart = Time.time;
		}
	}

	IEnumerator CoEventFadeIn(Event e, int nTime)
	{
		GameObject go = e.GameObject;

		float fStart = Time.time;
		// Steps every 0.05 s for at most 100 steps, which is about 5 s; a longer nTime stops
		// early, and the alpha then jumps to 1.
		for ( int i = 0; i < 100; i++ ){
			// 初期設定は透明値で最初は設定される
			float a = (Time.time - fStart) / ((float)nTime / 1000.0f);
			if ( a > 1.0f ){
				a = 1.0f;
			}
			if ( go == null || a >= 1.0f ){
				break;
			}

			C.SetAlpha(go, a);
			yield return new WaitForSeconds(0.05f);
		}

		C.SetAlpha(go, 1.0f);
	}

	void EventFadeOut()
	{
		int nEvent = m_Now.Data();
		int nTime = m_Now.Data2();
		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしいよ <Rpg.EventFadeOut>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.EventFadeOut>");
			return;
		}
		Event ev = GetRealEvent(m_EventCtr.GetEventRoot(nEvent));
		if ( ev == null ){
			Debug.Log("有効なイベントが存在しない <Rpg.EventFadeOut>");
			return;
		}
		StartCoroutine(CoEventFadeOut(ev, nTime));

		// フェードが待ち状態になってから移動処理が行われるのを避ける
		float fWait = (float)nTime / 1000.0f;
		m_Wait = fWait * 1.2f;
		if ( m_WaitStart == 0.0f ){
			m_WaitStart = Time.time;
		}
	}
	
	IEnumerator CoEventFadeOut(Event e, int nTime)
	{
		GameObject go = e.GameObject;

		float fStart = Time.time;
		for ( int i = 0; i < 100; i++ ){
			float a = (Time.time - fStart) / ((float)nTime / 1000.0f);
			if ( a > 1.0f ){
				a = 1.0f;
			}
			if ( go == null || a >= 1.0f ){
				break;
			}

			C.SetAlpha(go, 1.0f - a);
			yield return new WaitForSeconds(0.05f);
		}

		// After the fade the event's character is set to -1 and the alpha goes back to 1.
		e.Chara = -1;
		C.SetAlpha(go, 1.0f);
	}

	// バトルイベント
	// SetCurPos(enemy, int type, bool hawkeyeOK, bool counterOK, bool enemyAttack)
	// enemy : 敵
	//     ：モンスターの0～255までの値
	// type ： 戦闘種別画像データ
	// hawkeyeOK : ホークアイ発動許可
	// counterOK : カウンター発動許可
	// enemyAttack : 敵の先制攻撃
	// フルパラメータでないとトラブル回避用
	void Battle()
	{
		int nNum = m_Now.Data();
		int nType = m_Now.Point().x;
		// Point().y holds three digit flags, hundreds, tens and ones, so 101 means hawkeye on,
		// counter off and enemy first strike on. The hundreds test divides without taking the
		// remainder, so 200 also turns hawkeye on.
		bool bHawkeye = m_Now.Point().y / 100 != 0 ? true : false;
		bool bCounter = m_Now.Point().y / 10 % 10 != 0 ? true : false;
		bool bEnemyAttack = m_Now.Point().y % 10 != 0 ? true : false;

		if ( nNum < 0 || nNum >= EnemyCtr.MAX_ENEMY ){
			Debug.Log("敵の番号がおかしい <Rpg.Battle>");
			return;
		}

		m_State = STATE.BATTLE;
		Enemy e = m_EnemyCtr.GetRealEnemy(nNum);
		// The background is picked from the map cell under the hero: the cell at doubled
		// coordinates, taken modulo 5000, is looked up in m_byBkgndTbl.
		int nBase = m_MapData[m_ptNow.y * 2, m_ptNow.x * 2] % 5000;
		int nIndex = m_byBkgndTbl[nBase];
		C.ASSERT( nIndex >= 0 && nIndex < m_nBkgndNum );
		m_Battle.Reset(e, m_sptBkgnd[nIndex]);
		m_Battle.SetType(nType);
		m_Battle.SetHawkeyeOK(bHawkeye);
		m_Battle.SetCounterOK(bCounter);
		m_Battle.SetEnemyAttack(bEnemyAttack);
		m_Battle.SetCanRunaway(false);			// 逃げられないバトルモードに

		// The running node is parked in m_Keep and m_Now is cleared, so no further commands run
		// during the battle.
		m_Keep = m_Now;
		m_Now = null;
		m_bStartBattle = true;

		m_EnemyType = e.Kind;
		m_Battle.EventBattle = true;

		m_Game.FadeOut(0.3f, new Color(1.0f, 1.0f, 1.0f));		// フェード開始＆次のメソッドが呼ばれる番号を指定

		// StopBgm clears the track name here, so the name is restored after it; EndBattle replays
		// that track.
		string str = m_strNowBgm;
		StopBgm();
		m_strNowBgm = str;			// 暗転があるのでBGMを停止して復帰

		PlaySE("se000");			// 戦闘開始SE
	}
	IEnumerator StartBattle()
	{
		yield return new WaitForSeconds(0.3f);		// フェードアウト完了待ち

		// Battle types 1 and 2 get their node back before the battle screen is shown, and m_Keep
		// is then cleared.
		if ( m_Battle.Type == 1 || m_Battle.Type == 2 ){
			m_Now = m_Keep;
			m_Keep = null;
		}
		m_MainPack.SetActive(false);
		m_BattlePack.SetActive(true);
		m_Game.SetMode(1);

		m_Game.FadeIn(0.2f, new Color(1.0f, 1.0f, 1.0f));
	}
	
	// ===攻撃を促したら戦闘終了===
	void StopBattleEvent()
	{
		m_Battle.StopEvent();
	}
	
	// バトル終了
	public bool EndBattle()
	{
		// Returns true only when there is no parked node and no running node, which means the
		// event is over and the state goes back to NORMAL.
		bool bRet = true;
		if ( m_Keep != null ){
			m_Now = m_Keep;
			m_State = STATE.PLAYING;
			bRet = false;
		} else if ( m_Now == null ){
			m_State = STATE.NORMAL;
		} else {
			bRet = false;
		}

		Refresh();
		EncountGage();							// オートセーブ
		if ( m_strNowBgm.Length > 0 ){
			PlayBgm(m_strNowBgm);
		}

		// どのタイミングで勝ち/負けに設定されるかわからないのでここで処理
		m_bBattleWin = m_Battle.m_bLose ? false : true;

		// 勝ったらオートセーブ（負けた時は戦闘前の状態を記録する。イベント戦闘も除く）
		if ( !m_Battle.EventBattle && m_bBattleWin ){
			Debug.Log("戦闘勝利後のオートセーブ");
			AutoSave();
		}

		return bRet;
	}

	// 指定イベントの上層データを変更する
	void ChangeFarUpperID()
	{
		int nEvent = m_Now.Data();
		int nId = m_Now.Data2();

		if ( nEvent < 0 || nEvent >= MAX_EVENT ){
			Debug.Log("イベント番号がおかしいよ <Rpg.ChangeFarUpperID>");
			return;
		}
		if ( m_EventCtr.GetEventRoot(nEvent) == null ){
			Debug.Log("イベントが存在しない <Rpg.ChangeFarUpperID>");
			return;
		}
		int nIdNum = m_sizeCharaCell.cx * m_sizeCharaCell.cy;
		if ( nId < 0 && nId >= nIdNum ){
			Debug.Log("キャラクタIDが範囲外 <Rpg.ChangeFarUpperID>");
			return;
		}

		Event evChar = GetRealEvent(m_EventCtr.GetEventRoot(nEvent));
		if ( evChar == null ){
			Debug.Log("有効なイベントがありませんでした <Rpg.ChangeFarUpperID>");
			return;
		}
		if ( evChar.Type != Event.TYPE.UPPER ){
			Debug.Log("上層データじゃないです <Rpg.ChangeFarUpperID>");
			return;
		}

		// TypeData of the active page is replaced, and only when that page is an UPPER event.
		evChar.TypeData = nId;
	}

// --------------------------------------------------------------------
// イベント定義ここまで
// --------------------------------------------------------------------

	// マップ移動速度変化	
	void	ChangeCharaDot()
	{
		int nData = m_Now.Data();			// マップチップの移動速度
		C.ASSERT( nData >= 0 );
		// Sets the character speed and both map speeds to the same value in 32nds of a cell;
		// ResetCharaDot restores all three.
		m_ChrDot = (float)nData / 32.0f;
		m_NowMapDot = m_MapDot = (float)nData / 32.0f;
	}
	// 移動速度リセット
	void ResetCharaDot()
	{
		m_ChrDot = m_InitialChrDot;
		m_NowMapDot = m_MapDot = m_InitialMapDot;
	}

	void	Jump()
	{
		// Execution continues at branch 0 of the node, and the state is set to PLAYING.
		m_Now = m_Now.Jmp(0);		// お次は項0
		m_State = STATE.PLAYING; 	
	}
	
	// 命令実行はループ後(!)から
	void StartLoop()
	{
		m_bExecLoop = true;
	}
	// 命令実行停止
	void StopLoop()
	{
		m_bExecLoop = false;
	}

	// ノード内容の出力
	void Output()
	{
		Debug.Log(m_Now.Text());
	}

	// メモリ開放
	void Unload()
	{
		Debug.Log("メモリ開放");
		// Runs a garbage collection first, then unloads assets that no longer have references.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	// アイテムボックスが満タンだったら項破棄
	void FullItemBreak()
	{
		// When the item slots are full, the node's text is shown as an error if there is any, and
		// the whole event ends.
		if ( !IsFullItemSlot() ){
			return;
		}

		if ( m_Now.Text().Length > 0 ){
			ErrorMsg(m_Now.Text());
		}

		m_State = STATE.NORMAL;
		m_Now = null;
		EndEvent();
	}

	void NamePad()
	{
		if ( m_NamePad == null ){
			m_NamePad = new NamePad();
		}
	}

	void EvEnding()
	{
		m_Now = null;
		EndEvent();
		Ending();
	}

	void EvDontResetImage()
	{
		m_bDontResetImage = true;
	}

	void EvBannerAdShow()
	{
		// The banner is only shown when m_nCharge is 0.
		if ( m_CharaCtr.m_nCharge == 0 ){
			IMobileSdkAdsUnityPlugin.setVisibility(m_nBannerID, true);
		}
	}

	void EvBannerAdHide()
	{
		IMobileSdkAdsUnityPlugin.setVisibility(m_nBannerID, false);
	}

	void EvFullAdShow()
	{
		// The full-screen ad is shown only when m_nCharge is 0, and at most once every 300
		// seconds.
		if ( m_CharaCtr.m_nCharge == 0 && Time.time - m_fFullAdTime > 300 ){
		   IMobileSdkAdsUnityPlugin.show(IMOBILE_FULLSCREENAD_SID);
		   m_fFullAdTime = Time.time;
		}
	}
}
