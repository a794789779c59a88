//================================================================
/**
* RPGシステム
*/
//================================================================

using UnityEngine;

public partial class Rpg : Map
{
    /// <summary>
    /// ゲージ消去
    /// </summary>
    void EraseEncountGage()
    {
        //ゲージを消去
        for (int i = 0; i < 3; ++i)
        {
            // Hides all three gauge sprites. Indexes 0 to 2 are used directly, so m_Gage must hold
            // at least three entries.
            m_Gage[i].GetComponent<SpriteRenderer>().enabled = false;
        }
        // The footprint button's collider is disabled as well as its sprite.
        // Physics2D.OverlapPoint ignores disabled colliders, so CheckAsiato can no longer hit the
        // hidden button.
        CircleCollider2D col = m_Asiato.GetComponent<CircleCollider2D>();
        col.enabled = false;
        m_Asiato.GetComponent<SpriteRenderer>().enabled = false;
        m_AsiatoManager.Enabled(false);
    }
    /// <summary>
    /// 歩数下限を取得
    /// </summary>
    int GetMinFree()
    {
        // Both bounds are shifted by the same m_nFreePlus, so the gap between GetMinFree and
        // GetMaxFree stays m_nMaxFree - m_nMinFree whatever the bonus is.
        return m_nMinFree + m_nFreePlus;
    }
    /// <summary>
    /// 歩数上限を取得
    /// </summary>
    int GetMaxFree()
    {
        return m_nMaxFree + m_nFreePlus;
    }
    /// <summary>
    /// ボタン連続操作
    /// </summary>
    bool CheckToggle()
    {
        // ScreenToWorldPoint reads z as the distance from the camera. Setting it gives the mouse a
        // world position for the 2D overlap test.
        Vector3 pos = Input.mousePosition; // マウスの位置を渡す
        pos.z = 10.0f; //　二次元の時は、適当に
        Vector3 p = Camera.main.ScreenToWorldPoint(pos);
        Collider2D col = Physics2D.OverlapPoint(p);
        // The hit object is matched by its GameObject name, so renaming the object in the scene
        // breaks this check.
        if (col && col.gameObject.name == "Toggle")
        {
            // Each click flips the flag. Sprite 1 shows the on state and sprite 0 the off state,
            // so m_sptToggle needs two entries.
            m_bToggleON = m_bToggleON ? false : true;
            if (m_bToggleON)
                m_Toggle.GetComponent<SpriteRenderer>().sprite = m_sptToggle[1];
            else
                m_Toggle.GetComponent<SpriteRenderer>().sprite = m_sptToggle[0];
            // True means the click landed on the toggle and was used up. False means the click hit
            // nothing relevant.
            return true;
        }
        return false;
    }
    /// <summary>
    /// ラジオボタンチェック
    /// </summary>
    bool CheckRadio()
    {
        // Radio clicks are only accepted in the NORMAL state, so the selection cannot change while
        // text or an event is running.
        if (m_State != STATE.NORMAL)
        {
            return false;
        }
        Vector3 pos = Input.mousePosition; // マウスの位置を渡す
        pos.z = 10.0f; //　二次元の時は、適当に
        Vector3 p = Camera.main.ScreenToWorldPoint(pos);
        Collider2D col = Physics2D.OverlapPoint(p);
        if (col)
        {
            for (int n = 0; n < 2; ++n)
            {
                // The two buttons are found by the names "Radio0" and "Radio1", and n becomes the
                // selected index.
                if (col.gameObject.name == "Radio" + n)
                {
                    // Clicking the button that is already selected returns false and does not
                    // rerun the common event.
                    if (m_nSelRadio == n)
                    {
                        return false;
                    }
                    m_nSelRadio = n;
                    // m_sptRadio holds the unselected sprites at indexes 0 and 1 and the selected
                    // sprites at 2 and 3. Selecting button 1 shows sprite 3 on it and sprite 0 on
                    // button 0.
                    m_Radio[m_nSelRadio].GetComponent<SpriteRenderer>().sprite = m_sptRadio[m_nSelRadio + 2];
                    int nNext = (m_nSelRadio == 0) ? 1 : 0;
                    m_Radio[nNext].GetComponent<SpriteRenderer>().sprite = m_sptRadio[nNext];
                    // The common event runs only when the selection actually changes.
                    BootCommonEvent(9);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// ピンチ判定取得
    /// </summary>
    void CheckPinch()
    {
        // Pinch gestures, and the mini-map toggle they drive, only work in the NORMAL state.
        if (m_State != STATE.NORMAL)
        {
            return;
        }
        if (Input.touchCount >= 2)
        {
            Touch t0 = Input.GetTouch(0);
            Touch t1 = Input.GetTouch(1);
            // The time is stamped on every frame with two or more touches. The release check below
            // measures its 0.3 s from the last such frame.
            m_fPinchTime = Time.time;
            // A pinch starts on the frame the second finger lands. That frame's finger distance
            // becomes the reference distance.
            if (t1.phase == TouchPhase.Began)
            {//ピンチ
                Vector2 p0 = Camera.main.ScreenToWorldPoint(t0.position);
                Vector2 p1 = Camera.main.ScreenToWorldPoint(t1.position);
                // World y below 0 is the lower pad area. A second finger landing while either
                // touch is there is treated as pad use, not a pinch.
                if (p0.y < 0 || p1.y < 0)
                {//下パッド操作していたらピンチキャンセル
                    return;
                }
                m_bPinch = true;
                // The reference distance is measured in screen pixels, and so is the distance
                // compared on later frames.
                m_fPinchDist = Vector2.Distance(t0.position, t1.position);
            }
            else
            {
                if (t0.phase == TouchPhase.Moved && t1.phase == TouchPhase.Moved)
                {
                    float dist = Vector2.Distance(t0.position, t1.position);
                    // The thresholds are three quarters and four thirds of the reference. With a
                    // starting distance of 200 px, fingers closer than 150 px give PINCH_IN and
                    // fingers farther than about 266.7 px give PINCH_OUT.
                    if (dist < m_fPinchDist * 3 / 4)
                    {
                        m_PinchState = PINCH.PINCH_IN;
                    }
                    if (dist > m_fPinchDist * 4 / 3)
                    {
                        m_PinchState = PINCH.PINCH_OUT;
                    }
                }
            }
        }
        // The pinch flag is released only after all fingers are lifted and 0.3 s have passed since
        // the last two-finger frame. Until then, GetDir treats a mouse release as part of the
        // gesture and does not start a tap route.
        if (Input.touchCount == 0 && m_bPinch && (Time.time - m_fPinchTime) > 0.3f)
        {
            m_bPinch = false;
            m_PinchState = PINCH.NO;
        }
        // A recognized pinch is used once. PINCH_IN closes an open mini-map and PINCH_OUT opens a
        // closed one, and either resets the state to NO so it does not fire again.
        if (m_bMiniMap)
        {
            if (m_PinchState == PINCH.PINCH_IN)
            {
                m_bMiniMap = false;
                m_PinchState = PINCH.NO;
                EraseMiniMap();
            }
        }
        else
        {
            if (m_PinchState == PINCH.PINCH_OUT)
            {
                m_bMiniMap = true;
                m_PinchState = PINCH.NO;
                MiniMap();
            }
        }
    }
    /// <summary>
    /// 外部入力 上下左右 ボタンプッシュ
    /// </summary>
    public void PushKey(int nID)
    {
        // Indexes follow the m_KeyState layout: 0 to 3 are up, right, down and left, 4 is decide,
        // 5 is back and 6 is menu.
        C.ASSERT((nID >= 0 && nID <= 6));
        // GetKeyState clears the whole array when it starts, so a pushed key lasts only until the
        // next GetKeyState call.
        m_KeyState[nID] = 1;
    }
    /// <summary>
    /// 入力を調べる
    /// </summary>
    void GetKeyState()
    {
        // Values are 0 for not pressed, 1 for pressed this frame and 2 for held. The array is
        // rebuilt from scratch on each call.
        for (int n = 0; n < 7; ++n)
        {
            m_KeyState[n] = 0;
        }
        // Touches are checked first. Mouse input is read only when there are no touches, which
        // stops the same press from being counted twice on a device that reports a touch as a
        // mouse too.
        if (Input.touchCount > 0)
        {
            for (int n = 0; n < Input.touchCount; ++n)
            {
                Touch t = Input.GetTouch(n);
                bool bBegan = (t.phase == TouchPhase.Began);
                HelpGetKeyState(t.position, bBegan);
            }
        }
        else
        {
            if (Input.GetMouseButton(0))
            {
                bool bMouseDown = Input.GetMouseButtonDown(0);
                HelpGetKeyState(Input.mousePosition, bMouseDown);
            }
            else
            {
                // With nothing pressed, the pad component gets a null collider.
                m_GamePad.GetComponent<Pad>().Check(null);
            }
        }
        // Keyboard keys only ever set the value 1, and only on the frame the key goes down.
        // Holding a key does not count as held here.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            m_KeyState[0] = 1;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            m_KeyState[1] = 1;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            m_KeyState[2] = 1;
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            m_KeyState[3] = 1;
        }

        // Space and Return both map to the decide slot 4.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            m_KeyState[4] = 1;
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            m_KeyState[4] = 1;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            m_KeyState[5] = 1;
        }
        // Any direction or back input cancels an active tap route. So does a mouse release in the
        // upper half of the world (y > 0, outside the lower pad).
        if (m_RouteManager.IsHit()) //経路探索の解がある
        {
            bool bMoveKey = false;
            for (int n = 0; n < 4; ++n)
            {
                if (m_KeyState[n] == 1)
                {
                    bMoveKey = true;
                    break;
                }
            }
            if (m_KeyState[5] == 1)//戻る
            {
                bMoveKey = true;
            }
            if (Input.GetMouseButtonUp(0))
            {
                if (Camera.main.ScreenToWorldPoint(Input.mousePosition).y > 0)
                {
                    bMoveKey = true;
                }
            }
            if (bMoveKey)//移動キー
            {
                // Cancelling a route also clears the goal flag, hides the tap marker and clears
                // m_bTouchOK. GetDir then needs a new mouse press before it starts another route.
                m_RouteManager.Reset();
                m_bGoalIn = false;
                m_Tap.GetComponent<SpriteRenderer>().enabled = false;
                m_bTouchOK = false;
            }
        }
    }
    /// <summary>
    /// 外部キー入力
    /// </summary>
    /// <param name="pos">場所</param>
    /// <param name="bBegan">bool</param>
    void HelpGetKeyState(Vector2 pos, bool bBegan)
    {
        // The touch or mouse position is mapped to a pad collider by its GameObject name.
        Vector3 p = Camera.main.ScreenToWorldPoint(pos);
        Collider2D col = Physics2D.OverlapPoint(p);
        if (col)
        {
            GameObject go = col.transform.gameObject;
            // A press on its first frame writes 1 and a continuing press writes 2. CheckInput only
            // treats 1 as a decide press, while GetDir accepts any value above 0 as movement.
            if (bBegan)
            {
                if (go.name == "Pad_Up")
                {
                    m_KeyState[0] = 1;
                }
                if (go.name == "Pad_Right")
                {
                    m_KeyState[1] = 1;
                }
                if (go.name == "Pad_Down")
                {
                    m_KeyState[2] = 1;
                }
                if (go.name == "Pad_Left")
                {
                    m_KeyState[3] = 1;
                }
                // Pad_Button and Pad_A both map to decide slot 4.
                if (go.name == "Pad_Button")
                {
                    m_KeyState[4] = 1;
                }
                if (go.name == "Pad_A")
                {
                    m_KeyState[4] = 1;
                }
                if (go.name == "Pad_B")
                {
                    m_KeyState[5] = 1;
                }
                if (go.name == "Pad_Menu")
                {
                    m_KeyState[6] = 1;
                }
            }
            else
            {
                if (go.name == "Pad_Up")
                {
                    m_KeyState[0] = 2;
                }
                if (go.name == "Pad_Right")
                {
                    m_KeyState[1] = 2;
                }
                if (go.name == "Pad_Down")
                {
                    m_KeyState[2] = 2;
                }
                if (go.name == "Pad_Left")
                {
                    m_KeyState[3] = 2;
                }
                if (go.name == "Pad_Button")
                {
                    m_KeyState[4] = 2;
                }
                if (go.name == "Pad_A")
                {
                    m_KeyState[4] = 2;
                }
                if (go.name == "Pad_B")
                {
                    m_KeyState[5] = 2;
                }
                if (go.name == "Pad_Menu")
                {
                    m_KeyState[6] = 2;
                }
            }
        }
        // The pad component gets the hit collider, or null when nothing was hit, after every touch
        // or mouse sample.
        m_GamePad.GetComponent<Pad>().Check(col);
    }
    /// <summary>
    /// 入力チェック
    /// </summary>
    bool CheckInput()
    {

        // The footprint button is only checked after GetDir has seen a mouse press. A successful
        // toggle applies the new setting and redraws, and the caller gets true.
        if (m_bTouchOK)  //初回OK
        {
            if (CheckAsiato())
            {
                m_AsiatoManager.Enabled(m_bAsiatoON);
                Refresh();
                return true;
            }
        }
        //通常モードなら、キー移動中はリターンする
        if (m_State == STATE.NORMAL)
        {
            // In the NORMAL state, holding any direction skips decide handling, so walking and
            // talking cannot happen on the same frame.
            for (int n = 0; n < 4; ++n)
            {
                if (m_KeyState[n] > 0)
                {
                    return false;
                }
            }
        }
        //決定キー
        if (m_KeyState[4] == 1 || m_bTapEvent)
        {
            m_bTapEvent = false;
            if (m_State == STATE.WAIT)
            {
                EventExec();
                return true;
            }
            else
            {
                // While a message is still being shown, decide is ignored here.
                if (m_State == STATE.TEXT_RUNNING)// メッセージ表示中
                {
                }
                else
                {
                    // BootEvent is tried for the tile ahead. The method returns false even when an
                    // event starts.
                    if (BootEvent())//イベント発生
                    {
                        return false;
                    }
                }
            }
        }
        else//決定キー
        {
            // A mouse press anywhere also advances a WAIT state, not only the decide pad.
            if (Input.GetMouseButtonDown(0))
            {
                if (m_State == STATE.WAIT)
                {
                    EventExec();
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 足跡ボタンチェック
    /// </summary>
    public bool CheckAsiato()
    {
        // Without footprint data the button is inert.
        if (m_AsiatoData == null)
        {
            return false;
        }
        // The toggle reacts on mouse release, not on press.
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 pos = Input.mousePosition; // マウスの位置を渡す
            pos.z = 10.0f; //　二次元の時は、適当に
            Vector3 p = Camera.main.ScreenToWorldPoint(pos);
            Collider2D col = Physics2D.OverlapPoint(p);

            if (col && col.gameObject.name == "Asiato")
            {
                m_bAsiatoON = m_bAsiatoON ? false : true;
                if (m_bAsiatoON)
                    m_Asiato.GetComponent<SpriteRenderer>().sprite = m_sptAsiato[1];
                else
                    m_Asiato.GetComponent<SpriteRenderer>().sprite = m_sptAsiato[0];
                // Clearing m_bTouchOK means GetDir's tap-to-move branch, which needs it, ignores
                // this release. A new press has to set the flag again first.
                m_bTouchOK = false;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 移動方向を取得する
    /// </summary>
    int GetDir()
    {
        // n collects the pressed directions in the order up, right, down, left, and c counts them.
        int[] n = new int[4];
        int c = 0;
        if (m_KeyState[0] > 0)
        {
            n[c++] = UP;
        }
        if (m_KeyState[1] > 0)
        {
            n[c++] = RIGHT;
        }
        if (m_KeyState[2] > 0)
        {
            n[c++] = DOWN;
        }
        if (m_KeyState[3] > 0)
        {
            n[c++] = LEFT;
        }
        // Any pad or arrow direction cancels an active tap route at once.
        if (c > 0)
        {
            m_RouteManager.Reset();
            m_bGoalIn = false;
            m_Tap.GetComponent<SpriteRenderer>().enabled = false;
        }
        //画面判定
        if (Input.GetMouseButtonDown(0))
        {
            // A mouse press arms tap-to-move. The route itself is planned on the matching release.
            m_bTouchOK = true;

        }
        // A tap plans a route only if the release is not part of a pinch and no direction key is
        // held this frame.
        if (m_bTouchOK && !m_bPinch && Input.GetMouseButtonUp(0) && c == 0)
        {//地図  ピンチアウト判定後、かつ移動キーはOFF            
            Vector2 cur = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // World y grows upward, while the grid counts rows from the top. The grid is 7 columns
            // by 9 rows. A release at world (3.4, 7.2) gives cur.y = 1.8, which becomes grid cell
            // (3, 1).
            cur.y = 9 - cur.y;  //左が0,0 よって反転させる
            //現在位置からゴールまでに経路を調べる
            Point pGoal = m_ptTemp[0];
            pGoal.x = (int)(cur.x);
            pGoal.y = (int)(cur.y);
            if (pGoal.x >= 0 && pGoal.x < 7 && pGoal.y >= 0 && pGoal.y < 9)
            {
                Point pBase = m_ptTemp[1];
                // pBase is the character's position in the same view-relative grid as pGoal.
                pBase.x = m_ptNow.x - m_ptLeftup.x;
                pBase.y = m_ptNow.y - m_ptLeftup.y;
                int dx = pGoal.x - pBase.x;
                int dy = pGoal.y - pBase.y;
                int ax = (dx > 0) ? dx : -dx;
                int ay = (dy > 0) ? dy : -dy;
                // dx = 0 counts as RIGHT and dy = 0 counts as DOWN. Only the axis with a nonzero
                // distance is used below, so this does not change the result.
                int xDir = STOP;
                int yDir = STOP;
                if (dx < 0)
                {
                    xDir = LEFT;
                }
                else
                {
                    xDir = RIGHT;
                }
                if (dy < 0)
                {
                    yDir = UP;
                }
                else
                {
                    yDir = DOWN;
                }
                // Tapping a tile next to the character turns the character toward it and tries an
                // event there. If one starts, no movement happens this frame.
                if (ax + ay == 1)
                {
                    if (ax > 0)
                    {
                        m_Chara.Dir = xDir;
                    }
                    else
                    {
                        m_Chara.Dir = yDir;
                    }
                    if (BootEvent())
                    {
                        return STOP;
                    }
                }
                // For a tile exactly two steps away in a straight line, the character faces it. An
                // event is tried only if the first step is blocked, which reaches an event one
                // tile beyond an obstacle.
                if ((ax == 2 && ay == 0) || (ax == 0 && ay == 2))
                {
                    if (ax > 0)
                    {
                        m_Chara.Dir = xDir;
                    }
                    if (ay > 0)
                    {
                        m_Chara.Dir = yDir;
                    }
                    if (!IsMoveOK(m_Chara.Dir))
                    {
                        if (BootEvent())
                        {
                            return STOP;
                        }
                    }
                }
                // The route is searched in map coordinates. The tapped view cell is shifted back
                // by the view's upper-left corner. With m_ptLeftup at (5, 2), cell (3, 1) becomes
                // map tile (8, 3).
                Point pStart = m_ptTemp[2];
                pStart.x = m_ptNow.x;
                pStart.y = m_ptNow.y;
                Point pOK = m_ptTemp[3];
                pOK.x = pGoal.x + m_ptLeftup.x;
                pOK.y = pGoal.y + m_ptLeftup.y;
                m_RouteManager.Search(pStart, pOK);
                CheckTap();
            }
        }
        // An active route overrides manual input. Each call takes the next tile and returns the
        // direction toward it.
        if (m_RouteManager.IsHit()) //経路探索の解がある
        {
            Point po = m_RouteManager.NextRoute();
            if (po != null)
            {
                s_Dir = STOP;
                // The checks run in sequence, so a vertical difference overrides a horizontal one.
                // A next tile at the same position keeps STOP and falls through to axis input.
                if (po.x > m_ptNow.x)
                {
                    s_Dir = RIGHT;
                }
                if (po.x < m_ptNow.x)
                {
                    s_Dir = LEFT;
                }
                if (po.y > m_ptNow.y)
                {
                    s_Dir = DOWN;
                }
                if (po.y < m_ptNow.y)
                {
                    s_Dir = UP;
                }
                if (s_Dir != STOP)
                {
                    return s_Dir;
                }
            }
            else
            {
                // When the route runs out, a tap event flagged by the route manager is queued with
                // its time. CheckInput later handles it as a decide press. The route and marker
                // are then cleared.
                if (m_RouteManager.TapEvent)
                {
                    m_bTapEvent = true;
                    m_fTapEventTime = Time.time;
                }
                m_RouteManager.Reset();
                m_bGoalIn = false;
                m_Tap.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
        // Raw axis input adds to the same list. With both pad and axis pressed, c can count more
        // than two.
        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");
        if (v > 0)
        {
            n[c++] = UP;
        }
        if (h > 0)
        {
            n[c++] = RIGHT;
        }
        if (v < 0)
        {
            n[c++] = DOWN;
        }
        if (h < 0)
        {
            n[c++] = LEFT;
        }

        if (c == 0)
        {
            s_Dir = STOP;
        }
        else if (c == 1)
        {
            // When exactly one direction is pressed, it is used as is. When there are two or more,
            // the second entry is tried before the first. For up plus right, RIGHT is tried before
            // UP, so a blocked horizontal move slides vertically.
            s_Dir = n[0];
        }
        else
        {
            int d0 = n[1];
            int d1 = n[0];
            // If neither candidate can move, s_Dir keeps whatever value it held before this call.
            if (IsMoveOK(d0))
            {
                s_Dir = d0;
            }
            else if (IsMoveOK(d1))
            {
                s_Dir = d1;
            }
        }

        return s_Dir;
    }
    /// <summary>
    /// タッチ移動でゴールチェック
    /// </summary>
    void CheckTap()
    {
        // Without a route there is nothing to mark, so the goal flag and marker are cleared.
        if (!m_RouteManager.IsHit()) //経路探索の解がない
        {
            m_bGoalIn = false;
            m_Tap.GetComponent<SpriteRenderer>().enabled = false;
            return;
        }
        Point pGoal = m_RouteManager.Goal;
        Point p = m_ptTemp[0];
        p.x = pGoal.x - m_ptLeftup.x; //現在位置画面
        p.y = pGoal.y - m_ptLeftup.y; //現在位置画面
        bool bIn = true;
        // The goal counts as on screen from -1 through the view size on each axis, which allows
        // one extra tile on every side.
        if (p.x < -1 || p.x > m_sizeView.cx) bIn = false;
        if (p.y < -1 || p.y > m_sizeView.cy) bIn = false;
        if (bIn)
        {
            m_bGoalIn = true;
            m_Tap.GetComponent<SpriteRenderer>().enabled = true;
            Vector2 v = m_Tap.transform.position;
            // The marker is shown at world (-1, -1) for now. TickTap moves it onto the goal on its
            // next run, because m_bGoalIn is now true.
            v.x = -1;
            v.y = -1;
            m_Tap.transform.position = v;
        }
        else
        {
            m_bGoalIn = false;
            m_Tap.GetComponent<SpriteRenderer>().enabled = false;
        }
    }
    /// <summary>
    /// 印の移動
    /// </summary>
    void TickTap()
    {
        if (!m_bGoalIn)
        {
            return;
        }
        Point pGoal = m_RouteManager.Goal;
        Vector2 v = m_Tap.transform.position;
        // The goal tile is converted to a world position at the tile center by adding 0.5. Rows
        // are flipped so that row 0 is at the top. With cy = 9 and the goal in view row 0, v.y = 9
        // - 0 - 1 + 0.5 = 8.5, plus the view offset.
        v.x = pGoal.x - m_ptLeftup.x + 0.5f; //丸目で半掛ける
        v.y = (m_sizeView.cy - (pGoal.y - m_ptLeftup.y) - 1) + 0.5f;
        v.x += Map.m_ptView.x;
        v.y += Map.m_ptView.y;
        m_Tap.transform.position = v;
        // The marker's sprite advances at most every 0.1 s and wraps back to the first frame after
        // the last one.
        if ((Time.time - m_fTapTime) > 0.1f)
        {
            m_Tap.GetComponent<SpriteRenderer>().sprite = m_sptTap[m_nTap];
            m_fTapTime = Time.time;
            m_nTap++;
            if (m_nTap >= m_sptTap.Length)
            {
                m_nTap = 0;
            }
        }
    }
    /// <summary>
    /// マップ座標を画面座標に変換する
    /// </summary>
    void Calculate(int x, int y)
    {
        // Passing -1 centers the view on the character on that axis. Any other value is used as
        // the upper-left corner directly.
        if (x == -1)
        {
            m_ptLeftup.x = m_ptNow.x - m_sizeView.cx / 2;  //画面真ん中
        }
        else
        {
            m_ptLeftup.x = x;
        }
        if (y == -1)
        {
            m_ptLeftup.y = m_ptNow.y - m_sizeView.cy / 2;  //画面真ん中
        }
        else
        {
            m_ptLeftup.y = y;
        }
        // The corner is clamped to the map. With a 20-wide map, a 7-wide view and the character at
        // x = 18, the centered corner 15 would show columns up to 21, so it is pulled back to 13.
        // Near the left edge, negative values become 0.
        if (m_ptLeftup.x < 0)
            m_ptLeftup.x = 0;
        if (m_ptLeftup.y < 0)
            m_ptLeftup.y = 0;
        if (m_ptLeftup.x + m_sizeView.cx > m_sizeMap.cx)  //必ず足りないので、データを足します
            m_ptLeftup.x = m_sizeMap.cx - m_sizeView.cx;
        if (m_ptLeftup.y + m_sizeView.cy > m_sizeMap.cy)  //必ず足りないので、データを足します
            m_ptLeftup.y = m_sizeMap.cy - m_sizeView.cy;
    }
    /// <summary>
    /// マップ座標を画面座標に変換する
    /// </summary>
    /// <param name="x">x初期値-1</param>
    void Calculate(int x)
    {
        Calculate(x, -1);
    }
    /// <summary>
    /// マップ座標を画面座標に変換する
    /// </summary>
    void Calculate()
    {
        Calculate(-1, -1);
    }
    void Timer()
    {
        // The game image updates even while execution is stopped. Auto events, event steps and
        // pattern checks are skipped while m_bStopExec is set.
        UpdateGameImage();
        if (m_bStopExec)
        {
            return;
        }
        CheckAutoEvent();
        // Events advance on their own only when the game is not waiting for input and no message
        // is being shown.
        if (m_State == STATE.WAIT || m_State == STATE.TEXT_RUNNING)
        {
        }
        else
        {
            EventExec();
        }
        CheckPattern();
    }
    /// <summary>
    /// 起動開始
    /// </summary>
    void UpdateReadyGame()
    {
        // Each step is a separate if, not an else-if. Steps 0 to 1 can run in a single call, and
        // so can steps 2 through 5. Only step 5 returns early, and step 0 waits for the async load
        // to finish.
        if (m_nStep == 0)
        {
            if (!m_Async.isDone)
            {
                return;
            }
            // The battle object is switched on and given the shared controllers. Step 1 then waits
            // for it to report that it has started before hiding it again.
            m_BattlePack = GameObject.Find("Battle");
            m_Battle = m_BattlePack.GetComponent<Battle>();
            m_BattlePack.SetActive(true);
            m_Battle.SetMain(m_MainPack, m_CharaCtr, m_ItemCtr, m_SkillCtr);
            m_nStep = 1;
        }
        // バトルスタート完了
        if (m_nStep == 1)
        {
            if (m_Battle.IsStart())
            {
                m_BattlePack.SetActive(false);
                m_Game.SetMode(0);
                m_nStep = 2;
            }
        }
        if (m_nStep == 2)
        {
            //スタート画面
            StartMenu();
            m_CharaCtr.Init();
            // The party is reset to a single character built from m_StartChara and placed in slot
            // 0.
            Chara c = new Chara(m_StartChara);
            c.SetAdjustStatus();
            m_CharaCtr.SetChara(0, c);
            m_CharaCtr.SetCtr(m_ItemCtr, m_SkillCtr);

            m_State = STATE.READY_GAME;
            m_nStep = 3;
        }
        if (m_nStep == 3)
        {//メニュー消去
            // Each menu is built once and then erased, and the menu depth is reset to 0 in step 4.
            m_nDepth++;
            MenuItem();
            m_Menu[m_nDepth].EraseMenu();
            MenuEquip();
            EraseAllMenu();
            m_Menu[2].SetActive(true);
            m_styleText[0].normal.textColor = Color.white;
            MenuStatus(0);
            EraseMenuStatus();
            MenuSystem();
            EraseMenuSystem();
            m_State = STATE.READY_GAME;
            m_nStep = 4;
            m_fTime = Time.time;
        }
        if (m_nStep == 4)
        {
            m_nDepth = 0;
            EraseTopMenu();
            m_MenuBkgnd.GetComponent<SpriteRenderer>().enabled = false;
            m_State = STATE.READY_GAME;
            m_nStep = 5;
            m_fTime = Time.time;
        }
        //メニュー画面 Load New
        if (m_nStep == 5)
        {
            for (int i = 0; i < 3; ++i)
            {
                m_System[i].GetComponent<SpriteRenderer>().enabled = false;
            }
            m_NumSPT[0].EraseNum();
            // With no save info file, nType becomes -1. UpdateTitle then treats -1 like type 0 and
            // starts a new game without showing load slots.
            if (FileController.IsInfoFile())
            {
                if (!FileController.LoadInfo(m_FileInfo))
                {
                    ErrorMsg("ロードに失敗しました");
                }
            }
            else
            {
                m_FileInfo.nType = -1;
                m_FileInfo.nID = 0;
            }
            //フィルター
            PaintImage(new Point(270, 480), "Image/fillter", 0, 1f, 25);

            Singleton<SoundPlayer>.instance.PlayBGM("bgm019", 0f);
            m_Game.FadeOut(0.5f, Color.white);
            m_nStep = 6;
            return;
        }
        if (m_nStep == 6)
        {
            Title();
        }
    }
    /// <summary>
    /// タイトル画面 アップデート
    /// </summary>
    void UpdateTitle()
    {
        // The title runs as a step machine. Step 0 fades in and returns, and step 1 falls through
        // into step 2 on the same call.
        if (m_nStep == 0)
        {
            m_Game.FadeIn(0.5f, Color.white);
            m_nStep = 1;
            return;
        }
        if (m_nStep == 1)
        {
            m_nStep = 2;

            m_fTime = Time.time;
            for (int i = 0; i < 3; ++i)
            {
                m_System[i].GetComponent<SpriteRenderer>().enabled = true;
                C.SetAlpha(m_System[i], 0);
            }
        }
        if (m_nStep == 2)
        {
            // Over 0.5 s, the three system sprites fade from alpha 0 to 1 while m_Image[1] dims
            // from 1 to 0.8. At 0.25 s, delta = 0.5 gives alphas 0.5 and 0.9.
            float delta = (Time.time - m_fTime) / 0.5f;
            if (delta >= 1)
            {
                delta = 1;
                m_nStep = 3;
                m_fTime = Time.time;
            }
            C.SetAlpha(m_Image[1], 1 - 0.2f * delta);
            for (int i = 0; i < 3; ++i)
            {
                C.SetAlpha(m_System[i], delta);
            }
        }
        if (m_nStep == 3)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 pos = Input.mousePosition;    // マウスの位置を渡す
                pos.z = 10.0f;  //　二次元の時は、適当に
                Vector3 p = Camera.main.ScreenToWorldPoint(pos);
                Collider2D col = Physics2D.OverlapPoint(p);
                if (col)
                {  // 新しいゲームの場合
                    // m_System[2] is the start button. Its collider is destroyed right after the
                    // first click, so further clicks cannot reach it.
                    if (col.gameObject == m_System[2])
                    {
                        PlaySE("se016");
                        Object.Destroy(m_System[2].GetComponent<CircleCollider2D>());
                        // With no save (nType -1) or nType 0, the game starts straight away behind
                        // a black fade. Any other type shows the two load slots first.
                        if (m_FileInfo.nType == 0 || m_FileInfo.nType == -1)
                        {
                            m_nStep = 6;
                            m_Game.FadeOut(0.5f, Color.black);
                            return;
                        }
                        else
                        {
                            m_nStep = 4;
                            m_fTime = Time.time;
                            HelpTitleLoad();
                            return;
                        }
                    }
                }
            }
        }
        if (m_nStep == 4)
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 pos = Input.mousePosition;    // マウスの位置を渡す
                pos.z = 10.0f;  //　二次元の時は、適当に
                Vector3 p = Camera.main.ScreenToWorldPoint(pos);
                Collider2D col = Physics2D.OverlapPoint(p);
                if (col)
                {
                    // HelpTitleLoad puts m_System[2] in the upper slot, which shows strInfo[1],
                    // and m_System[3] in the lower slot, which shows strInfo[0]. m_nLoadType is
                    // set to the matching strInfo index.
                    if (col.gameObject == m_System[2] || col.gameObject == m_System[3])
                    {//ロード
                        PlaySE("se016");
                        m_nStep = 5;
                        m_fTime = Time.time;
                        if (col.gameObject == m_System[3])
                        {
                            m_nLoadType = 0;
                        }
                        if (col.gameObject == m_System[2])
                        {
                            m_nLoadType = 1;
                        }
                        // Both slot colliders are removed once a choice is made, so the fade
                        // cannot be started twice.
                        Object.Destroy(m_System[2].GetComponent<BoxCollider2D>());
                        Object.Destroy(m_System[3].GetComponent<BoxCollider2D>());
                        Vector2 v = C.ConvertWorldPos(270, 480);
                        Sprite sprite = Resources.Load<Sprite>("Image/fillter");
                        C.SetObject(m_System[5], sprite, v.x, v.y, 30, true);
                        C.SetAlpha(m_System[5], 0);
                    }
                }
            }
        }
        if (m_nStep == 5)
        {
            // Over 0.5 s, the filter sprite fades in while the slot text fades out. When the fade
            // completes, the screen is filled black and step 6 runs in the same call.
            float delta = (Time.time - m_fTime) / 0.5f;
            if (delta >= 1)
            {
                delta = 1;
                m_nStep = 6;
                m_Game.FillScreen(Color.black);
            }
            C.SetAlpha(m_System[5], delta);
            Color c = m_styleText[0].normal.textColor;
            c.a = 1 - delta;
            m_styleText[0].normal.textColor = c;
        }
        if (m_nStep == 6)
        {
            // The title visuals are cleared and the text color is reset to white before GameStart.
            // m_nStep is not changed here.
            EraseImage(0);
            EraseImage(1);
            for (int i = 0; i <= 5; ++i)
            {
                m_System[i].GetComponent<SpriteRenderer>().enabled = false;
            }
            m_styleText[0].normal.textColor = Color.white;
            GameStart();
            m_Game.FadeIn(0.5f, Color.black);
        }
    }
    /// <summary>
    /// タイトル画面ロード
    /// </summary>
    void HelpTitleLoad()
    {
        //タイトル画面
        Sprite sprite = Resources.Load<Sprite>("Image/load");
        Vector2 v = C.ConvertWorldPos(100, 380);
        C.SetObject(m_System[2], sprite, v.x, v.y, 27, true);
        C.SetAlpha(m_System[2], 0.9f);
        v = C.ConvertWorldPos(100, 570);
        C.SetObject(m_System[3], sprite, v.x, v.y, 27, true);
        C.SetAlpha(m_System[3], 0.9f);
        // Box colliders are added so the load slots can be clicked. The offset moves each box half
        // its size right and down from the object's position, so it lies over the sprite's area
        // below and to the right of that point.
        for (int i = 2; i <= 3; ++i)
        {
            BoxCollider2D collider = m_System[i].AddComponent<BoxCollider2D>();
            collider.enabled = true;
            collider.isTrigger = true;
            collider.size = sprite.bounds.size;
            collider.offset = new Vector2(collider.size.x / 2, -collider.size.y / 2);
        }
        string[] sz;
        string info;
        int nFontSize = 28;
        const int nSlotGap = 120;
        // Slot text is laid out from (130, 405). Slot 0 starts there and slot 1 starts 35 + 35 +
        // 120 = 190 units lower, at y = 595, which lines up with the slots placed at 380 and 570.
        Point pt = new Point(130, 405);

        m_styleText[0].normal.textColor = Color.yellow;
        //NEW画像
        sprite = Resources.Load<Sprite>("Image/new");
        v = C.ConvertWorldPos(pt.x + 220, pt.y + 68);
        C.SetObject(m_System[4], sprite, v.x, v.y, 28, true);
        for (int a = 0; a < 2; ++a)
        {
            if (a == 0)
            {
                // The upper slot (a = 0) shows strInfo[1] and the lower slot shows strInfo[0].
                // Each slot uses five m_TextGUI entries starting at a * 5.
                info = m_FileInfo.strInfo[1];
            }
            else
            {
                info = m_FileInfo.strInfo[0];
            }
            // A save line is split on commas into level, gold, party name and story ID. An empty
            // line gives five empty strings, so indexes 0 to 3 stay valid and blank labels are
            // drawn.
            if (info.Length > 0)
                sz = info.Split(new char[] { ',' });
            else
            {
                sz = new string[5];
                for (int n2 = 0; n2 < 5; ++n2)
                {
                    sz[n2] = string.Empty;
                }
            }
            //レベル
            m_TextGUI[a * 5 + 0].Text = sz[0];
            m_TextGUI[a * 5 + 0].SetArea(pt.x, pt.y, nFontSize, m_styleText[0]);
            // Rows are spaced by 35 units, and each slot block is offset by a further 120 units.
            pt.y += 35;
            //ゴールド
            m_TextGUI[a * 5 + 1].Text = sz[1];
            m_TextGUI[a * 5 + 1].SetArea(pt.x + 8, pt.y, nFontSize, m_styleText[0]);
            //パーティ名
            m_TextGUI[a * 5 + 2].Text = sz[2];
            m_TextGUI[a * 5 + 2].SetArea(pt.x + 90 + 5, pt.y, nFontSize, m_styleText[0]);
            pt.y += 35;
            //ストーリーID
            m_TextGUI[a * 5 + 3].Text = sz[3];
            m_TextGUI[a * 5 + 3].SetArea(pt.x + 5, pt.y, nFontSize, m_styleText[0]);
            //ゲームをプレイした時間
            m_TextGUI[a * 5 + 4].Text = string.Empty;
            m_TextGUI[a * 5 + 4].SetArea(pt.x + 5, pt.y, nFontSize, m_styleText[0]);
            pt.y += nSlotGap;
        }
    }
    /// <summary>
    /// エンディング画面 アップデート
    /// </summary>
    void UpdateEnding()
    {
        // The ending screen reacts only to the first frame of a mouse press.
        if (!Input.GetMouseButtonDown(0))
        {
            return;
        }
        Vector3 pos = Input.mousePosition;    // マウスの位置を渡す
        pos.z = 10.0f;  //　二次元の時は、適当に
        Vector3 p = Camera.main.ScreenToWorldPoint(pos);
        Collider2D col = Physics2D.OverlapPoint(p);
        if (col)
        {
            // m_System[1] opens an external store page through Application.OpenURL, and
            // m_System[2] quits the application.
            if (col.gameObject == m_System[1])
            {
                Debug.Log("レビュー");
                Application.OpenURL("market://details?id=com.IXTELIN.HunterQuest");
            }
            if (col.gameObject == m_System[2])
            {
                Debug.Log("終了");
                Application.Quit();
            }
        }
    }
}
