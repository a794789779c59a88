/*
 * Runs one script command per private method, reading its operands from the current node m_Now
 * (Data, Data2, Point, Text) and applying a single effect. The effects cover judge flags and
 * conditional jumps, moving events and party members, map and screen tint, music and sound
 * effects, character HP/TP, money and inventory, revival and escape points, warps and enemy
 * preloading. The judge handlers share m_bJudgeFlag: HelpJudge sets or combines it, and JudgeJump
 * or JudgeNotJump reads it later to decide whether m_Now follows its jump target. MoveLeftup and
 * EvInsertCommonEvent rewrite m_Now themselves and rely on m_Pre being the node that links to
 * m_Now. The public PlayBgm, StopBgm and PlaySE wrappers keep m_strNowBgm in step with SoundPlayer
 * the same way the Ev* sound handlers do.
 */
using UnityEngine;
using System;

public partial class Rpg : Map
{
    // 各 制御用関数 ///////////////////////////////////////////////////////////////////////////////

    private void JudgeEnoughPiece()
    {
        // Passes both the test result and its negation, so HelpJudge can pick whichever one the
        // command's negate bit asks for.
        bool bJudge = this.IsEnoughPiece();
        this.HelpJudge(bJudge, !bJudge);
    }

    /// <summary>
    /// Takes the plain and the negated result of a test and folds the chosen one into m_bJudgeFlag,
    /// so several judge commands can build one AND/OR condition before a judge jump reads it.
    /// </summary>
    private void HelpJudge(bool bJudge1, bool bJudge2)
    {
        // Point().x packs the operator: any nonzero low 16 bits selects the negated result, and
        // the high bits pick how it combines. For example 0x00010001 gives bNot true and nSub 1,
        // so the flag becomes flag && bJudge2.
        int nOperator = this.m_Now.Point().x;
        bool bNot = ((nOperator & 0x0000FFFF) != 0) ? true : false;
        int nSub = nOperator >> 16;

        bool bJudge = false;
        if (bNot == false)
        {
            if (bJudge1 == true) { bJudge = true; }
        }
        else
        {
            if (bJudge2 == true) { bJudge = true; }
        }

        // A high part of 0 replaces the flag, 1 ANDs into it, and any other value (including a
        // negative x after the arithmetic shift) ORs into it.
        if (nSub == 0)
        {
            this.m_bJudgeFlag = bJudge;
        }
        else if (nSub == 1)
        {
            this.m_bJudgeFlag = (this.m_bJudgeFlag && bJudge);
        }
        else
        {
            this.m_bJudgeFlag = (this.m_bJudgeFlag || bJudge);
        }
    }

    private void JudgeJump()
    {
        // Jumps only when the accumulated flag is true. The jump replaces m_Now with jump target
        // 0, and the state goes back to PLAYING.
        if (this.m_bJudgeFlag == false) { return; }

        this.m_Now = this.m_Now.Jmp(0);

        this.m_State = STATE.PLAYING;
    }

    private void JudgeNotJump()
    {
        // Mirror of JudgeJump: the jump is taken only when the accumulated flag is false.
        if (this.m_bJudgeFlag == true) { return; }

        this.m_Now = this.m_Now.Jmp(0);

        this.m_State = STATE.PLAYING;
    }

    private void EvRefresh()
    {
        this.Refresh();
    }

    private void ChangePos()
    {
        // Moves the event running this script (m_Event) to the tile given by the command's Point.
        // There must be a current event, hence the assert.
        Point pt = this.m_Now.Point();

        Event ev = this.m_Event;

        C.ASSERT(ev != null);

        ev.SetNowPos(pt);
    }

    private void ChangeFarPos()
    {
        // Data names the event to move. CHARA_EVENT_ID and PARTY_EVENT_ID are aliases that resolve
        // to the hero's or the companion's registered event number, and -1 in those fields means
        // nothing is registered.
        int nEvent = this.m_Now.Data();

        Point pt = this.m_Now.Point();

        if (nEvent == CHARA_EVENT_ID)
        {
            if (this.m_nCharaEventID == -1)
            {
                Debug.Log("主人公キャラクタがイベントとしてセットされていません <Rpg.ChangeFarPos>");
                return;
            }
            nEvent = this.m_nCharaEventID;
        }

        if (nEvent == PARTY_EVENT_ID)
        {
            if (this.m_nPartyEventID == -1)
            {
                Debug.Log("仲間キャラクタがイベントとしてセットされていません <Rpg.ChangeFarPos>");
                return;
            }
            nEvent = this.m_nPartyEventID;
        }

        // The number is range-checked after alias resolution, so an alias that resolves to a bad
        // number is also caught here.
        if ((nEvent < 0) || (nEvent >= MAX_EVENT))
        {
            Debug.Log("イベント番号がおかしいよ <Rpg.ChangeFarPos>");
            return;
        }

        if (this.m_EventCtr.GetEventRoot(nEvent) == null)
        {
            Debug.Log("イベントが存在しない <Rpg.ChangeFarPos>");
            return;
        }

        // Every child event under the root is moved to the same point, not only the one currently
        // active.
        for (int i = 0; i < this.m_EventCtr.GetEventRoot(nEvent).m_nChildNum; i++)
        {
            Event ev = this.m_EventCtr.GetEventRoot(nEvent).GetEvent(i);
            ev.SetNowPos(pt);
        }
    }

    private void MoveLeftup()
    {
        Point pt1 = this.m_Now.Point();
        // Data carries the hit mode: 0 records an anchor point, and any other value walks from
        // that anchor. It is also divided by 32 into m_NowMapDot on each step.
        int nHitMode = this.m_Now.Data();

        // m_nMoveStep is zero only on the first call of a walk. Later calls skip path building and
        // just take the next stored step.
        if (this.m_nMoveStep == 0)
        {
            // 初回

            this.Refresh();

            // A route already reached by the route manager is cleared, together with the goal flag
            // and the tap marker sprite, before a new scripted walk begins.
            if (this.m_RouteManager.IsHit())
            {
                this.m_RouteManager.Reset();

                this.m_bGoalIn = false;
                
                this.m_Tap.GetComponent<SpriteRenderer>().enabled = false;
            }

            if (nHitMode == 0)
            {
                // Hit mode 0 only stores the anchor in m_ptLeftup. A later call with a nonzero
                // mode measures its target against this anchor.
                this.m_ptLeftup = pt1;
                this.Refresh();
                return;
            }
            else
            {
                // The offset runs from the anchor to the target. A coordinate of -1 on either axis
                // zeroes that axis, so the walk only goes along the other one.
                Size size = new Size(pt1.x - this.m_ptLeftup.x, pt1.y - this.m_ptLeftup.y);
                if (pt1.x == -1) { size.cx = 0; }
                if (pt1.y == -1) { size.cy = 0; }

                // A zero offset counts as RIGHT or DOWN, because only negative values flip the
                // direction.
                int nDir1 = (size.cx < 0) ? LEFT : RIGHT;
                int nDir2 = (size.cy < 0) ? UP : DOWN;
                int nDirX = 0;
                if (nDir1 == LEFT)
                {
                    nDirX = (nDir2 == UP) ? UP_LEFT : DOWN_LEFT;
                }
                else
                {
                    nDirX = (nDir2 == UP) ? UP_RIGHT : DOWN_RIGHT;
                }

                Size size2 = new Size();
                size2.cx = (size.cx > 0) ? size.cx : -size.cx;
                size2.cy = (size.cy > 0) ? size.cy : -size.cy;

                int i = 0;
                // Straight steps along the longer axis come first, followed by diagonal steps. For
                // example, anchor (2,3) to target (7,5) gives |dx|=5 and |dy|=2, so the path is
                // RIGHT×3 then DOWN_RIGHT×2.
                if (size2.cx > size2.cy)
                {
                    int nCount = size2.cx - size2.cy;
                    for (i = 0; i < nCount; i++) { this.s_MapPath[i] = nDir1; }
                    for (i = nCount; i < size2.cx; i++) { this.s_MapPath[i] = nDirX; }
                }
                else if(size2.cx < size2.cy)
                {
                    int nCount = size2.cy - size2.cx;
                    for (i = 0; i < nCount; i++) { this.s_MapPath[i] = nDir2; }
                    for (i = nCount; i < size2.cy; i++) { this.s_MapPath[i] = nDirX; }
                }
                else
                {
                    for (i = 0; i < size2.cx; i++) { this.s_MapPath[i] = nDirX; }
                }

                // The total step count is the larger absolute offset, 5 in the example above. If
                // both offsets are zero, the method returns without moving.
                this.m_nMoveStep = (size2.cx >= size2.cy) ? size2.cx : size2.cy;

                if (this.m_nMoveStep == 0) { return; }
            }
        }

        // m_nMoveNow indexes the step in s_MapPath. The step is stored in m_Move and handed to
        // MoveMap.
        this.m_Move = this.s_MapPath[this.m_nMoveNow];
        this.MoveMap(this.s_MapPath[this.m_nMoveNow]);

        this.m_nMoveStep--;
        this.m_nMoveNow++;
        // While steps remain, m_Now is set back to m_Pre, so advancing from m_Pre reaches this
        // command again. After the last step, the path index resets to 0 for the next walk.
        if (this.m_nMoveStep > 0) { this.m_Now = this.m_Pre; }
        else { this.m_nMoveNow = 0; }

        this.m_bAutoMoveMap = true;
        // For example, a hit mode of 64 gives m_NowMapDot 2.
        this.m_NowMapDot = nHitMode / 32;
    }

    /// <summary>
    /// Appends a companion behind the last party member, or behind the hero if the party is empty.
    /// Data is the character number for the new event.
    /// </summary>
    private void JoinParty()
    {
        if (this.m_nPartyNum >= MAX_PARTY_NUM)
        {
            Debug.Log("これ以上仲間は増やせません <Rpg.JoinParty>");
            return;
        }

        int nChara = this.m_Now.Data();
        C.ASSERT(nChara >= 0);

        // The new member's offset from m_ptNow starts from the previous member's offset (or zero
        // for the first member) and takes the previous member's facing.
        int nDir = 0;
        if (this.m_nPartyNum == 0)
        {
            nDir = this.m_Chara.Dir;
            this.m_ptPartyDiff[this.m_nPartyNum] = new Point(0, 0);
        }
        else
        {
            nDir = this.m_Party[this.m_nPartyNum - 1].Dir;
            this.m_ptPartyDiff[this.m_nPartyNum] = this.m_ptPartyDiff[this.m_nPartyNum - 1].Clone();
        }

        Point pt = this.m_ptPartyDiff[this.m_nPartyNum];

        // The offset moves one tile opposite to that facing. For example, facing UP adds 1 to y,
        // so the new member stands below.
        if (nDir == UP) { pt.y++; }
        if (nDir == RIGHT) { pt.x--; }
        if (nDir == DOWN) { pt.y--; }
        if (nDir == LEFT) { pt.x++; }

        Event ev = new Event();

        ev.Party = true;
        ev.Chara = nChara;
        ev.Dir = nDir;
        // The absolute tile is the hero position m_ptNow plus the offset. Slip starts at zero so
        // the new member begins unmoved.
        this.m_ptParty[this.m_nPartyNum] = new Point(this.m_ptNow.x + pt.x, this.m_ptNow.y + pt.y);
        ev.SetNowPos(this.m_ptParty[this.m_nPartyNum]);

        this.m_Party[this.m_nPartyNum] = ev;
        this.m_ptPartySlip[this.m_nPartyNum] = new Point2(0.0f, 0.0f);

        this.m_nPartyNum++;
    }

    /// <summary>
    /// Removes only the most recently joined member, so members leave in reverse join order.
    /// </summary>
    private void OutParty()
    {
        if (this.m_nPartyNum == 0)
        {
            Debug.Log("すでに仲間はいません <Rpg.OutParty>");
            return;
        }

        this.m_Party[this.m_nPartyNum - 1] = null;

        this.m_nPartyNum--;
    }

    private void CaptureEvent()
    {
        int nEvent = this.m_Now.Data();
        C.ASSERT(((nEvent >= 0) || (nEvent < MAX_EVENT)));

        this.m_nCaptureEvent = nEvent;
    }

    /// <summary>
    /// Reapplies the stored m_clrGame to the 11×9 map cells and the layer managers. Events take the
    /// tint only when m_nColor is 2 (screen tint); otherwise they are set to opaque white.
    /// </summary>
    private void SetColor()
    {
        Color clr = this.m_CharaCtr.m_clrGame;
        for (int nIndex = 0; nIndex < 11; nIndex++)
        {
            for (int i = 0; i < 9; i++)
            {
                C.SetColor(this.m_Map[nIndex,i], clr);
            }
        }

        this.m_UpperManager.SetColor(clr);

        this.m_ThroughManager.SetColor(clr);

        if (this.m_CharaCtr.m_nColor == 2)
        {
            this.m_EventManager.SetColor(clr);
        }
        else
        {
            this.m_EventManager.SetColor(new Color(1.00f, 1.00f, 1.00f, 1.00f));
        }

        this.m_MiniMapManager.SetColor(clr);
    }

    private void ChangeMapColor()
    {
        // Data is converted to RGB through COLOR.SetValue, and Data2 is the alpha out of 255.
        int nColor = this.m_Now.Data();
        int nAlpha = this.m_Now.Data2();

        COLOR cl = new COLOR();
        cl.SetValue((uint)nColor);

        Color clr = new Color(((float)cl.r / 255), ((float)cl.g / 255), ((float)cl.b / 255), ((float)nAlpha / 255));

        // m_nColor 1 marks a map-only tint. Unlike SetColor, this method does not touch the event
        // manager, so events keep their current color.
        this.m_CharaCtr.m_nColor = 1;
        this.m_CharaCtr.m_clrGame = clr;

        for (int nIndex = 0; nIndex < 11; nIndex++)
            for (int i = 0; i < 9; i++)
            {
                C.SetColor(this.m_Map[nIndex,i], clr);
            }

        this.m_UpperManager.SetColor(clr);

        this.m_ThroughManager.SetColor(clr);

        this.m_MiniMapManager.SetColor(clr);
    }

    /// <summary>
    /// Clears the tint: m_nColor goes to 0 and the stored color to opaque white, which is pushed to
    /// the map cells and layer managers.
    /// </summary>
    private void ResetMapColor()
    {
        this.m_CharaCtr.m_nColor = 0;
        this.m_CharaCtr.m_clrGame = new Color(1.00f, 1.00f, 1.00f, 1.00f);

        for (int nIndex = 0; nIndex < 11; nIndex++)
        for (int i = 0; i < 9; i++)
        {
            C.SetColor(this.m_Map[nIndex,i], this.m_CharaCtr.m_clrGame);
        }

        this.m_UpperManager.SetColor(this.m_CharaCtr.m_clrGame);

        this.m_ThroughManager.SetColor(this.m_CharaCtr.m_clrGame);

        this.m_MiniMapManager.SetColor(this.m_CharaCtr.m_clrGame);
    }

    private void ChangeScreenColor()
    {
        // ChangeMapColor runs first and sets m_nColor to 1, so the value 2 must be written after
        // it for SetColor to tint events as well.
        this.ChangeMapColor();

        this.m_CharaCtr.m_nColor = 2;

        this.m_EventManager.SetColor(this.m_CharaCtr.m_clrGame);
    }

    private void ResetScreenColor()
    {
        // ResetMapColor leaves m_clrGame white, so this call turns the events back to white too.
        this.ResetMapColor();

        this.m_EventManager.SetColor(this.m_CharaCtr.m_clrGame);
    }

    private void SetLapParty()
    {
        this.m_bMoveLapParty = true;
    }

    private void ResetLapParty()
    {
        this.m_bMoveLapParty = false;
    }

    private void PartyTurn()
    {
        // Data picks party slot 0 or 1, and Data2 picks the mode. Values 0 to 3 are stored
        // directly as the facing, 4 copies the hero's facing, and 5 faces an event whose number is
        // in Point().x.
        int nParty = this.m_Now.Data();
        int nDir = this.m_Now.Data2();
        int nEvent = this.m_Now.Point().x;

        if ((nParty < 0) || (nParty > 1))
        {
            Debug.Log("仲間の番号が範囲外 <Rpg.PartyTurn>");
            return;
        }

        if ((nDir < 0) || (nDir > 5))
        {
            Debug.Log("向きが範囲外 <Rpg.PartyTurn>");
            return;
        }

        if ((nDir >= 0) && (nDir <= 3))
        {
            this.m_Party[nParty].Dir = nDir;
        }
        else if (nDir == 4)
        {
            this.m_Party[nParty].Dir = this.m_Chara.Dir;
        }
        else if (nDir == 5)
        {
            Point pt;
            // An event number of -1 means the event on the tile directly in front of the hero,
            // found with GetNumber. The method gives up if that tile has none.
            if (nEvent == -1)
            {
                pt = this.m_ptNow.Clone();
                if (this.m_Chara.Dir == UP) { pt.y--; }
                if (this.m_Chara.Dir == RIGHT) { pt.x++; }
                if (this.m_Chara.Dir == DOWN) { pt.y++; }
                if (this.m_Chara.Dir == LEFT) { pt.x--; }
                nEvent = this.m_EventCtr.GetNumber(pt.x, pt.y);
                if (nEvent == -1)
                {
                    Debug.Log("主人公の目の前にイベントは存在しません <Rpg.PartyTurn>");
                    return;
                }
            }

            if ((nEvent < 0) || (nEvent >= MAX_EVENT))
            {
                Debug.Log("イベント番号がおかしいよ <Rpg.PartyTurn>");
                return;
            }

            if (this.m_EventCtr.GetEventRoot(nEvent) == null)
            {
                Debug.Log("イベントが存在しない <Rpg.PartyTurn>");
                return;
            }

            // GetRealEvent picks the active event under the root, and its current position is the
            // target.
            Event ev = this.GetRealEvent(this.m_EventCtr.GetEventRoot(nEvent));
            if (ev == null) { Debug.Log("有効なイベントが存在しない <Rpg.PartyTurn>"); return; }

            pt = ev.GetNowPos();

            Point ptDiff = new Point();
            // The member's own tile is the hero position plus that member's stored offset. pt2 is
            // the vector from the member to the target.
            ptDiff.x = this.m_ptNow.x + this.m_ptPartyDiff[nParty].x;
            ptDiff.y = this.m_ptNow.y + this.m_ptPartyDiff[nParty].y;

            Point pt2 = new Point(pt.x - ptDiff.x, pt.y - ptDiff.y);

            Size size = new Size();
            size.cx = (pt2.x > 0) ? pt2.x : -pt2.x;
            size.cy = (pt2.y > 0) ? pt2.y : -pt2.y;

            nDir = this.m_Party[nParty].Dir;
            // A shared row or column gives a straight facing; a zero vector falls to LEFT. For
            // diagonals, an axis whose distance is exactly 2 wins, with x checked last. For
            // example, (-2,-1) gives LEFT, while (-1,-1) keeps the current facing.
            if (pt2.y == 0)
            {
                if (pt2.x > 0) { nDir = RIGHT; }
                else { nDir = LEFT; }
            }
            else if (pt2.x == 0)
            {
                if (pt2.y > 0) { nDir = DOWN; }
                else { nDir = UP; }
            }
            else if (pt2.y < 0)
            {
                if (pt2.x < 0)
                {
                    if (size.cy == 2) { nDir = UP; }
                    if (size.cx == 2) { nDir = LEFT; }
                }
                else
                {
                    if (size.cy == 2) { nDir = UP; }
                    if (size.cx == 2) { nDir = RIGHT; }
                }
            }
            else
            {
                if (pt2.x < 0)
                {
                    if (size.cy == 2) { nDir = DOWN; }
                    if (size.cx == 2) { nDir = LEFT; }
                }
                else
                {
                    if (size.cy == 2) { nDir = DOWN; }
                    if (size.cx == 2) { nDir = RIGHT; }
                }
            }

            this.m_Party[nParty].Dir = nDir;
        }
    }

    private void CharaMoveParty()
    {
        if (this.m_nPartyNum == 0)
        {
            Debug.Log("仲間がいません <Rpg.CharaMoveParty>");
            return;
        }

        // Steps the hero one tile toward the first member along each axis where that member's
        // offset is nonzero. Diagonal offsets produce two moves.
        if (this.m_ptPartyDiff[0].y < 0) { this.ChrMoveUp(); }
        if (this.m_ptPartyDiff[0].x > 0) { this.ChrMoveRight(); }
        if (this.m_ptPartyDiff[0].y > 0) { this.ChrMoveDown(); }
        if (this.m_ptPartyDiff[0].x < 0) { this.ChrMoveLeft(); }
    }

    private void CharaTurnParty()
    {
        if (this.m_nPartyNum == 0)
        {
            Debug.Log("仲間がいません <Rpg.CharaTurnParty>");
            return;
        }

        // The hero turns to match the first party member's facing.
        int nDir = this.m_Party[0].Dir;

        if (nDir == UP) { this.ChrUp(); }
        if (nDir == RIGHT) { this.ChrRight(); }
        if (nDir == DOWN) { this.ChrDown(); }
        if (nDir == LEFT) { this.ChrLeft(); }
    }

    private void TurnToParty()
    {
        if (this.m_nPartyNum == 0)
        {
            Debug.Log("仲間がいません <Rpg.TurnToParty>");
            return;
        }

        // Turns the running event m_Event to face the first member. Only a shared column gives a
        // vertical facing; otherwise the facing is horizontal. For example, event (5,8) and member
        // (5,6) gives UP.
        Point pt = new Point(this.m_ptNow.x + this.m_ptPartyDiff[0].x, this.m_ptNow.y + this.m_ptPartyDiff[0].y);

        Point pt1 = this.m_Event.GetNowPos();

        if (pt1.x == pt.x)
        {
            if (pt1.y < pt.y) { this.m_Event.Dir = DOWN; }
            else { this.m_Event.Dir = UP; }
        }
        else if (pt1.x < pt.x)
        {
            this.m_Event.Dir = RIGHT;
        }
        else
        {
            this.m_Event.Dir = LEFT;
        }
    }

    private void Shopping()
    {
        this.m_nStoreItem = this.m_Now.Data();
        // Data2 packs two values: the quotient by 1000 says whether the shop sells weapons,
        // and the remainder is the price percentage, asserted to be between 100 and 500.
        this.m_bStoreWeapon = ((this.m_Now.Data2() / 1000) != 0) ? true : false;
        this.m_nPricePer = this.m_Now.Data2() % 1000;
        C.ASSERT((this.m_nPricePer >= 100) && (this.m_nPricePer <= 500));

        this.m_nStoreSelNum = 1;
        
        // Text is a comma list with a trailing element. For example, "3,7,12," splits into four
        // parts, and only the first three become item IDs, matching Data = 3 by the assert.
        string strItems = this.m_Now.Text();
        string[] strItem = strItems.Split(',');
        C.ASSERT(this.m_nStoreItem == (strItem.Length - 1));
        for (int i = 0; i < (strItem.Length - 1); i++)
        {
            this.m_StoreItemTbl[i] = int.Parse(strItem[i]);
        }

        // The state changes to MENU and the encounter gauge is hidden before shop menu 10 opens.
        this.m_State = STATE.MENU;

        this.EraseEncountGage();

        this.SelectMenu(10);
    }

    private void SetTopic()
    {
        C.ASSERT((this.m_Now.Data() >= 0) && (this.m_Now.Data() < MAX_SCENE));

        // Only scenes whose Type is 0 start a topic. For any other type the command does nothing,
        // and the text is left as it is.
        if (this.m_Scene[this.m_Now.Data()].Type == 0)
        {
	        this.EraseText();

	        Scene scene = this.m_Scene[this.m_Now.Data()];
	        this.m_Game.StartTopic(scene);
        }
    }

    private void Emotion()
    {
        int nEvent = this.m_Now.Data();
        int nEmotion = this.m_Now.Data2();
        // Data is the target event, with CHARA_EVENT_ID meaning the hero. Data2 is the emotion
        // number.
        C.ASSERT((nEvent >= CHARA_EVENT_ID) || (nEvent < MAX_EVENT));

        // Point x and y are in thousandths; for example, 1500 becomes a time count of 1.5 and 250
        // becomes a height of 0.25.
        float fTimeCnt = (float)this.m_Now.Point().x / 1000;
        float fHeight = (float)this.m_Now.Point().y / 1000;

        Event ev;
        if (nEvent != CHARA_EVENT_ID)
        {
	        C.ASSERT(this.m_EventCtr.GetEventRoot(nEvent) != null);
	        ev = this.GetRealEvent(this.m_EventCtr.GetEventRoot(nEvent));
	        C.ASSERT(ev != null);
        }
        else
        {
            ev = this.m_Chara;
        }

        this.m_EmotionManager.SetEmotion(ev, nEmotion, fTimeCnt, fHeight);
    }

    private void SetWaitPoint()
    {
        // Stores the current game time in m_WaitStart as the start of a wait.
        this.m_WaitStart = Time.time;
    }

    private void EvLoadBgm()
    {
        string strName = this.m_Now.Text();

        // Data is in milliseconds, so 2000 becomes 2.0 for SoundPlayer. The loaded name becomes
        // the current BGM.
        float fTime = (float)this.m_Now.Data() / 1000;

        Singleton<SoundPlayer>.instance.LoadBGM(strName, fTime);

        this.m_strNowBgm = strName;
    }

    private void EvLoadMapBgm()
    {
        // Reloads the map's own BGM m_strBgm with a zero time argument and records it as current.
        Singleton<SoundPlayer>.instance.LoadBGM(this.m_strBgm, 0.0f);

        this.m_strNowBgm = this.m_strBgm;
    }

    private void EvPlayBgm()
    {
        string strName = this.m_Now.Text();

        float fTime = (float)this.m_Now.Data() / 1000;

        // The name "bgm009" always gets 1.5 as its time argument, whatever Data holds. The public
        // PlayBgm(string) overload does the same.
        if (strName == "bgm009")
        {
            Singleton<SoundPlayer>.instance.PlayBGM(strName, 1.5f);
        }
        else
        {
            Singleton<SoundPlayer>.instance.PlayBGM(strName, fTime);
        }

        // An empty name leaves the recorded current BGM unchanged.
        if (strName.Length > 0) { this.m_strNowBgm = strName; }

    }

    private void EvPauseBgm()
    {
        Singleton<SoundPlayer>.instance.PauseBGM();
    }

    private void EvStopBgm()
    {
        float fTime = (float)this.m_Now.Data() / 1000;

        Singleton<SoundPlayer>.instance.StopBGM(fTime);

        this.m_strNowBgm = string.Empty;
    }

    private void EvPlaySE()
    {
        string strName = this.m_Now.Text();
        // A Data value of 0 passes true; any nonzero value passes false, the form EvLoadEnemy uses
        // when loading sound effects.
        bool bPlay = this.m_Now.Data() != 0 ? false : true;

        Singleton<SoundPlayer>.instance.PlaySE(strName, bPlay);
    }

    /// <summary>
    /// Public counterparts of the Ev* sound handlers for callers outside the script, keeping
    /// m_strNowBgm consistent in the same way.
    /// </summary>
    public void PlayBgm(string strName, float fTime)
    {
        Singleton<SoundPlayer>.instance.PlayBGM(strName, fTime);
        if (strName.Length > 0) { this.m_strNowBgm = strName; }
    }
    public void PlayBgm(string strName)
    {
        if (strName == "bgm009")
            PlayBgm(strName, 1.5f);
        else
            PlayBgm(strName, 0.0f);
    }
    public void PauseBgm()
    {
        Singleton<SoundPlayer>.instance.PauseBGM();
    }
    public void StopBgm(float fTime)
    {
        Singleton<SoundPlayer>.instance.StopBGM(fTime);
        this.m_strNowBgm = string.Empty;
    }
    public void StopBgm()
    {
        StopBgm(0.0f);
    }
    public void PlaySE(string strName, bool bPlay)
    {
        Singleton<SoundPlayer>.instance.PlaySE(strName, bPlay);
    }
    public void PlaySE(string strName)
    {
        PlaySE(strName, true);
    }


    private void EvChangeVolume()
    {
        // Data is a percentage and Data2 is in milliseconds; for example, 80 and 500 become volume
        // 0.8 over 0.5.
        float fVolume = (float)this.m_Now.Data() / 100;
        float fTime = (float)this.m_Now.Data2() / 1000;

        Singleton<SoundPlayer>.instance.ChangeVolume(fVolume, fTime);
    }

    private void SetBkgndFillter()
    {
        // Data packs the color as 0xRRGGBB, and Data2 is the alpha in percent. For example,
        // 0xFF8000 with 50 gives (1.0, about 0.502, 0.0, 0.5).
        int nData = this.m_Now.Data();
        int r = (nData >> 16) & 0x000000FF;
        int g = (nData >>  8) & 0x000000FF;
        int b = (nData >>  0) & 0x000000FF;

        int nAlpha = this.m_Now.Data2();

        this.m_CharaCtr.m_clrBkgnd = new Color(((float)r / 255), ((float)g / 255), ((float)b / 255), ((float)nAlpha / 100));
    }

    private void ResetBkgndFillter()
    {
        this.m_CharaCtr.m_clrBkgnd = new Color(1, 1, 1, 1);
    }

    private void SetNullCell()
    {
        // Stores Data in m_nNullCell. ResetNullCell sets it back to 0 and also removes the under
        // image.
        this.m_nNullCell = this.m_Now.Data();
    }

    private void ResetNullCell()
    {
        this.m_nNullCell = 0;

        this.m_strUnderImage = string.Empty;

        this.m_UnderImage.GetComponent<SpriteRenderer>().sprite = null;
        this.m_UnderImage.GetComponent<SpriteRenderer>().enabled = false;
    }

    private void SetUnderImage()
    {
        this.m_strUnderImage = this.m_Now.Text();
        // Text names a sprite under the Resources path "Image/". The sprite renderer is enabled
        // even if the load returned nothing.
        Sprite sprite = Resources.Load<Sprite>("Image/" + this.m_strUnderImage);
        this.m_UnderImage.GetComponent<SpriteRenderer>().sprite = sprite;
        this.m_UnderImage.GetComponent<SpriteRenderer>().enabled = true;
    }

    private void EvRecover()
    {
        // The recovery and HP/TP commands all act on the character selected by m_nNowChara.
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        chara.m_nHP = chara.MaxHP();
        chara.m_nTP = chara.MaxTP();
    }

    private void EvRecoverHP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        chara.m_nHP = chara.MaxHP();
    }

    private void EvRecoverMP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        chara.m_nTP = chara.MaxTP();
    }

    private void EvChangeHP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        // Adds the signed Data, then clamps the result to 0..MaxHP. For example, HP 30 with MaxHP
        // 50 and Data 40 gives 50.
        chara.m_nHP += this.m_Now.Data();
        if (chara.m_nHP > chara.MaxHP()) { chara.m_nHP = chara.MaxHP(); }
        if (chara.m_nHP < 0) { chara.m_nHP = 0; }
    }

    private void EvChangeMP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        chara.m_nTP += this.m_Now.Data();
        if (chara.m_nTP > chara.MaxTP()) { chara.m_nTP = chara.MaxTP(); }
        if (chara.m_nTP < 0) { chara.m_nTP = 0; }
    }

    private void EvSetHP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        // The SetHP and SetMP variants assign Data directly but clamp to the same range as the
        // Change variants.
        chara.m_nHP = this.m_Now.Data();
        if (chara.m_nHP > chara.MaxHP()) { chara.m_nHP = chara.MaxHP(); }
        if (chara.m_nHP < 0) { chara.m_nHP = 0; }
    }

    private void EvSetMP()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        chara.m_nTP = this.m_Now.Data();
        if (chara.m_nTP > chara.MaxTP()) { chara.m_nTP = chara.MaxTP(); }
        if (chara.m_nTP < 0) { chara.m_nTP = 0; }
    }

    private void EvChangeMoney()
    {
        int nMoney = this.m_CharaCtr.GetMoney();

        nMoney += this.m_Now.Data();

        // Money is clamped only at 0; no upper bound is applied here.
        if (nMoney < 0) { nMoney = 0; }

        this.m_CharaCtr.SetMoney(nMoney);
    }

    private void EvAddOwnItem()
    {
        ITEM_UNIT unit;

        // Adds one unit of item Data with no plus value. The result of AddOwnItem is not checked
        // here.
        unit.nID = this.m_Now.Data();
        unit.nNum = 1;
        unit.nPlus = 0;

        this.AddOwnItem(unit);
    }

    private void EvDeleteOwnItem()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;

        int i;
        // Finds the first slot holding item Data with plus 0. If the loop runs to MAX_OWN_ITEM, no
        // such slot exists.
        for(i = 0;i < Chara.MAX_OWN_ITEM;i ++)
        {
            if(ItemTbl[i].nID == -1)
                continue;

            if(this.m_Now.Data() == ItemTbl[i].nID && ItemTbl[i].nPlus == 0)
                break;
        }

        Item item = this.m_ItemCtr.GetItem(this.m_Now.Data());
        C.ASSERT(item.m_strName.Length > 0);
        if(i == Chara.MAX_OWN_ITEM)
        {
            Debug.Log("削除しようとしたアイテム[" + item.m_strName + "]を所有していない <Rpg.EvDeleteOwnItem>");
        }
        else
        {
            this.MinusOwnItem(i);
        }
    }

    /// <summary>
    /// Reports full only when no slot is marked empty with ID -1.
    /// </summary>
    private bool IsFullItemSlot()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;

        for(int i = 0;i < Chara.MAX_OWN_ITEM;i ++)
        {
            if(ItemTbl[i].nID == -1)
                return false;
        }

        return true;
    }

    private int AddOwnItem(ITEM_UNIT unit)
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);

        return chara.AddItem(unit);
    }

    /// <summary>
    /// Removes one unit, and marks the slot empty with ID -1 and count 0 once the count reaches 0.
    /// </summary>
    private void MinusOwnItem(int nPos)
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;
        
        ItemTbl[nPos].nNum--;

        if(ItemTbl[nPos].nNum <= 0)
        {
            ItemTbl[nPos].nID = -1;
            ItemTbl[nPos].nNum = 0;
        }
    }

    /// <summary>
    /// Matches on both ID and plus value and returns the first slot index, or -1 if none matches.
    /// </summary>
    private int GetOwnItemPos(ITEM_UNIT unit)
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;

        for(int i = 0;i < Chara.MAX_OWN_ITEM;i ++)
        {
            if(ItemTbl[i].nID == unit.nID && ItemTbl[i].nPlus == unit.nPlus)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// True when any single slot holds at least 5 of an item with ID 497, 498 or 499.
    /// </summary>
    private bool IsEnoughPiece()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;

        for(int i = 0;i < Chara.MAX_OWN_ITEM;i ++)
        {
            if(ItemTbl[i].nID == -1) { continue; }
            if((ItemTbl[i].nID >= 497 && ItemTbl[i].nID <= 499) && (ItemTbl[i].nNum >= 5)) { return true; }
        }

        return false;
    }

    /// <summary>
    /// Trades each group of 5 units in a slot with ID 497 to 499 for one unit of the item whose ID
    /// is 3 higher. For example, 12 units of 498 become two units of 501 with 2 left over.
    /// </summary>
    private void ExchangePiece()
    {
        Chara chara = this.m_CharaCtr.GetChara(this.m_nNowChara);
        ITEM_UNIT[] ItemTbl = chara.m_OwnItemTbl;

        for(int i = 0;i < Chara.MAX_OWN_ITEM;i ++)
        {
            if(ItemTbl[i].nID == -1) { continue; }

            if((ItemTbl[i].nID >= 497 && ItemTbl[i].nID <= 499))
            {
                // The full-slot check runs once for each qualifying slot before any exchange, and
                // a full inventory stops the whole method.
                if(this.IsFullItemSlot())
                {
                    //アイテム所持数がいっぱい
                    this.ErrorMsg("アイテムに空きがありません");
                    return;
                }

                while(ItemTbl[i].nNum >= 5)
                {
                    ITEM_UNIT unit;
                    unit.nID = ItemTbl[i].nID + 3;
                    unit.nNum = 1;
                    unit.nPlus = 0;

                    // The new item is added before the 5 units are removed. If the add fails, the
                    // method stops with the units still in place.
                    if(this.AddOwnItem(unit) < 0) { return; }

                    for(int j = 0;j < 5;j ++)
                        this.MinusOwnItem(i);
                }
            }
        }
    }

    private void EvSave()
    {
        int nFile = this.m_Now.Data();
        // Data is the save slot, and it must lie within SavePointCtr.MAX_SAVE.
        C.ASSERT((nFile >= 0) && (nFile < SavePointCtr.MAX_SAVE));

        this.SaveData(nFile);
    }

    /// <summary>
    /// Copies the first event list of common event Data into fresh nodes and splices that copy into
    /// the running script in place of the current node.
    /// </summary>
    private void EvInsertCommonEvent()
    {
        int nEvent = this.m_Now.Data();
        C.ASSERT((nEvent >= 0) && (nEvent < CommonEventCtr.MAX_COMMON_EVENT));

        EventRoot root = this.m_CommonEventCtr.GetEventRoot(nEvent);
        if (root == null)
        {
            Debug.Log("指定されたコモンイベントが存在しない <Rpg.EvInsertCommonEvent>");
            return;
        }

        Event ev = root.GetEvent(0);

        // The copy starts with an EV_WAIT head node. Copying starts at First.Next, so the source's
        // own first node is not copied.
        Node head = new Node(ID.EV_WAIT, 0);
        Node tail = head;
        tail.Next = null;

        int nJumpNum = 0;
        for (Node src = ev.First.Next; src != null; src = src.Next)
        {
            Node n = new Node(src);
            ID id = n.Exec();

            // Copied jump nodes are collected so their targets can be moved onto the copied labels
            // instead of the source list.
            if ((id == ID.EV_JUMP) || (id == ID.EV_JUDGE_JUMP) || (id == ID.EV_JUDGE_NOT_JUMP))
            {
                this.m_JumpTbl[nJumpNum] = n;
                nJumpNum++;
                // At the limit, the count is held at MAX_JUMP-1, so any further jumps overwrite
                // the last table entry.
                if (nJumpNum >= EventCtr.MAX_JUMP)
                {
                    C.Trace("１つのリスト内のジャンプ命令が最大数をオーバーしました ＜Rpg.EvInsertCommonEvent＞");
                    nJumpNum = EventCtr.MAX_JUMP - 1;
                }
            }

            tail.Next = n;
            tail = tail.Next;
            tail.Next = null;
        }

        if (nJumpNum > 0)
        {
            // Every jump first defaults to the first copied node. Each EV_LABEL then retargets the
            // jumps whose Text matches its own.
            Node pre = head;
            for (int i = 0; i < nJumpNum; i++)
            {
                Node jumper = this.m_JumpTbl[i];
                jumper.Jmp(0, pre.Next);
            }

            while ((pre = pre.Next) != null)
            {
                if (pre.Exec() == ID.EV_LABEL)
                {
                    bool bFlag = false;
                    for (int i = 0; i < nJumpNum; i++)
                    {
                        Node jumper = this.m_JumpTbl[i];
                        if (jumper.Text() == pre.Text())
                        {
                            jumper.Jmp(0, pre);
                            bFlag = true;
                        }
                    }

                    if (bFlag == false) { C.Trace("対応するジャンプ命令が見つからない！？ ＜Rpg.EvInsertCommonEvent＞"); }
                }
            }
        }

        // The splice makes m_Pre link to the copy and the copy's tail link to whatever followed
        // m_Now, so the script continues past the replaced command once the copy ends.
        this.m_Pre.Next = head;
        tail.Next = this.m_Now.Next;
        this.m_Now = head;
    }

    private void EvSetRevivalSpot()
    {
        // Data packs the facing in its low byte and a flag in the next byte. Data2 is the point
        // number, and Point is stored as an offset.
        int nDir = (this.m_Now.Data() >> 0) & 0x000000FF;
        bool bAumonn = ((this.m_Now.Data() >> 8) & 0x000000FF) != 0 ? true : false;
        int nEvent = this.m_Now.Data2();

        C.ASSERT((nDir >= 0) && (nDir < 4));
        // A nonzero flag makes revival type 0, indexed into the revival points. A zero flag makes
        // type 1, indexed into the save points.
        if (bAumonn == true)
        {
            C.ASSERT((nEvent >= 0) && (nEvent < RevivalPointCtr.MAX_REVIVAL));
            this.m_nRevivalType = 0;
        }
        else
        {
            C.ASSERT((nEvent >= 0) && (nEvent < SavePointCtr.MAX_SAVE));
            this.m_nRevivalType = 1;
        }

        this.m_nRevivalID = nEvent;
        this.m_nRevivalDIR = nDir;
        this.m_ptRevivalDiff = this.m_Now.Point();
    }

    private void EvSetEscape()
    {
        // Records an escape point; EvSetRevivalEscape can later make it the revival spot.
        this.m_nEscapeID = this.m_Now.Data();
        this.m_nEscapeDIR = this.m_Now.Data2();

        C.ASSERT((this.m_nEscapeID >= 0) && (this.m_nEscapeID < RevivalPointCtr.MAX_REVIVAL));
        C.ASSERT((this.m_nEscapeDIR >= 0) && (this.m_nEscapeDIR < 4));
    }

    private void EvSetRevivalEscape()
    {
        // An escape ID of -1, as written by EvResetEscape, means no escape point is set, so the
        // revival spot is left unchanged.
        if (this.m_nEscapeID == -1)
        {
            Debug.Log("脱出ポイントが無効になっています");
            return;
        }

        // Type 2 revives at the escape point with a zero offset.
        this.m_nRevivalType = 2;
        this.m_nRevivalID = this.m_nEscapeID;
        this.m_nRevivalDIR = this.m_nEscapeDIR;
        this.m_ptRevivalDiff = new Point(0, 0);
    }

    private void EvResetEscape()
    {
        this.m_nEscapeID = -1;
    }

    private void EvWarpON()
    {
        int nID = this.m_Now.Data();
        C.ASSERT((nID >= 0) && (nID < WarpCtr.MAX_WARP));

        // Data selects the warp slot in m_CharaCtr.m_bWarp. EvWarpON sets it to true, and
        // EvWarpOFF below sets it to false.
        this.m_CharaCtr.m_bWarp[nID] = true;
    }

    private void EvWarpOFF()
    {
        int nID = this.m_Now.Data();
        C.ASSERT((nID >= 0) && (nID < WarpCtr.MAX_WARP));

        this.m_CharaCtr.m_bWarp[nID] = false;
    }

    private void EvLimitWarp()
    {
        this.m_bLimitWarp = true;
    }

    private void EvResetLimitWarp()
    {
        this.m_bLimitWarp = false;
    }

    private void EvLoadEnemy()
    {
        // When m_nMinFree and m_nMaxFree are both 0, the method loads nothing.
        if ((this.m_nMinFree == 0) && (this.m_nMaxFree == 0)) { return; }

        bool[] bFlag = new bool[EmergeCtr.MAX_EMERGE];
        for (int i = 0; i < EmergeCtr.MAX_EMERGE; i++)
        {
            bFlag[i] = false;
        }

        // First pass: marks each emerge group that appears on any map tile, skipping NO_EMERGE
        // tiles.
        for (int nY = 0; nY < this.m_sizeMap.cy; nY++)
        {
            for (int nX = 0; nX < this.m_sizeMap.cx; nX++)
            {
                byte data = this.m_EmergeData[nY, nX];
                if (data == NO_EMERGE) { continue; }
                bFlag[data] = true;
            }
        }

        bool[] bFlag2 = new bool[EnemyCtr.MAX_ENEMY];
        for (int i = 0; i < EnemyCtr.MAX_ENEMY; i++)
        {
            bFlag2[i] = false;
        }

        // Second pass: marks every enemy listed in a used group, taken from GetRealEmerge with
        // first argument 0, so an enemy shared by several groups is marked once.
        for (int i = 0; i < EmergeCtr.MAX_EMERGE; i++)
        {
            if (bFlag[i] == true)
            {
                Emerge em = this.m_EmergeCtr.GetRealEmerge(0, i);
                C.ASSERT(em.nEnemy > 0);
                for (int j = 0; j < em.nEnemy; j++)
                {
                    bFlag2[em.nEnemyID[j]] = true;
                }
            }
        }
        
        Enemy enm;
        string strFile = string.Empty;

        int nCount2 = 0;
        for (int i = 0; i < EnemyCtr.MAX_ENEMY; i++)
        {
            if (bFlag2[i] == true)
            {
                enm = this.m_EnemyCtr.GetRealEnemy(i);

                strFile = enm.m_strFileName;

                // The prefab name is the enemy's file name with a .bmp or .png extension removed,
                // loaded from "Prefabs/Enemy/".
                strFile = strFile.Replace(".bmp", string.Empty);
                strFile = strFile.Replace(".png", string.Empty);

                this.m_strEnemyPrefab[nCount2] = strFile;
                this.m_EnemyPrefab[nCount2] = (GameObject)Resources.Load("Prefabs/Enemy/" + strFile);
                nCount2++;
                // Loading stops once MAX_MAP_ENEMY prefabs are stored. A "boss" entry also stores
                // boss_right and boss_left right after it.
                if (nCount2 >= MAX_MAP_ENEMY) { break; }
                if (strFile == "boss")
                {
                    this.m_strEnemyPrefab[nCount2] = "boss_right";
                    this.m_EnemyPrefab[nCount2] = (GameObject)Resources.Load("Prefabs/Enemy/boss_right");
                    nCount2++;
                    this.m_strEnemyPrefab[nCount2] = "boss_left";
                    this.m_EnemyPrefab[nCount2] = (GameObject)Resources.Load("Prefabs/Enemy/boss_left");
                    nCount2++;
                }
            }
        }

        this.m_nEnemyNum = nCount2;

        // SE のロード!!
        for (int i = 4; i <= 11; i++)
        {
            // Builds the names se004 through se011 and passes each with false.
            if (i < 10) { strFile = "se00" + i; } 
            else if (i <= 99) { strFile = "se0" + i; }

            this.PlaySE(strFile, false);
        }
    }

    private void EvMiniMap()
    {
        // Sets m_bMiniMap to true and then calls MiniMap.
        this.m_bMiniMap = true;

        this.MiniMap();
    }

    private void EvAutoSave()
    {
        this.AutoSave();
    }

    private void EvSetPurpose()
    {
        // Text becomes the current purpose string in m_strPurpose.
        this.m_strPurpose = this.m_Now.Text();
    }

    /// <summary>
    /// Data and Data2 give the character numbers for the two m_ElsePT events. Both face UP at the
    /// command's Point, and the second is then moved one tile below it.
    /// </summary>
    private void EvSetElsePT()
    {
        int[] nEvent = new int[2];

        nEvent[0] = this.m_Now.Data();
        nEvent[1] = this.m_Now.Data2();

        Point pt = this.m_Now.Point();            // 座標

        for (int i = 0; i < 2; i++)
        {
            this.m_ElsePT[i].Chara = nEvent[i];
            this.m_ElsePT[i].Dir = UP;
            this.m_ElsePT[i].SetNowPos(pt);
        }

        this.m_ElsePT[1].SetNowPos(new Point(pt.x, pt.y + 1));
    }
}
