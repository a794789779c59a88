/*
 * Manages a menu of up to five sprite buttons laid out in a grid, each with a shadow sprite and a
 * touch rectangle, and reports which button the player confirmed. The constructor creates every
 * sprite object once, hidden. After that the caller runs Initialize to set the count and layout,
 * SetAttach to assign images, and Render to show the buttons and accept input. Update then moves
 * the focus with keys or taps and returns the chosen index, -1 on cancel or -2 otherwise. Disable
 * hides the buttons and makes Update ignore input until the next Render.
 */
using UnityEngine;

public class Button
{
    /// <summary>
    /// Caps every per-slot array; Initialize cuts a larger count down to this.
    /// </summary>
    const int MAX_NUM = 5;              //ボタンの最大数

    Menu m_Menu;                        //メニュー
    bool m_bValid;                      //有効性

    int m_nNum;                         //ボタン数
    int m_nFocus;                       //フォーカス

    int m_nWNum;                        //横のボタン数
    int m_nHNum;						//縦のボタン数

    Sprite[] m_sptButton;               //ボタン画像
    /// <summary>
    /// Button faces, drawn at sorting order 14; created once in the constructor and reused by every
    /// Initialize.
    /// </summary>
    GameObject[] m_Object = new GameObject[MAX_NUM];   //描画オブジェクト
    /// <summary>
    /// Shadows, drawn at order 13 so they sit under the faces.
    /// </summary>
    GameObject[] m_Object2 = new GameObject[MAX_NUM];  //描画オブジェクト
    RECT[]   m_rcArea = new RECT[MAX_NUM];	//ボタンの位置
    /// <summary>
    /// Touch areas in device pixels measured from the top of the screen, built by Initialize and
    /// hit-tested by Update.
    /// </summary>
    Rect[] m_rcTouch = new Rect[MAX_NUM];	//ボタンのタッチオブジェクト
    /// <summary>
    /// Unfocused image for each slot.
    /// </summary>
    Sprite[] m_Attach = new Sprite[MAX_NUM];			//ボタンにくっつける画像
    /// <summary>
    /// Focused image for each slot; the focused slot shows this in place of its m_Attach sprite.
    /// </summary>
    Sprite[] m_Attach2 = new Sprite[MAX_NUM];		//ボタンにくっつける画像
    Sprite m_AttachShadow;		//ボタンの影部分

    public Button(GameObject parent, Sprite[] menu, Sprite[] sys, Texture2D[] cursor)
    {
        m_bValid = false;
        m_nNum = 0;
        m_nFocus = 0;

        m_Menu = new Menu(parent, menu, sys, cursor);

        GameObject footer;

        for (int i = 0; i < MAX_NUM; i++)
        {
            // All slots share one "Button" container under the parent. Only the first pass can
            // create it, and later passes find it.
            var footerTransform = parent.transform.FindChild("Button");
            if (footerTransform == null)
            {
                footer = new GameObject("Button");
                footer.transform.parent = parent.transform;                             //親に設定
            }
            else
            {
                footer = footerTransform.gameObject;
            }

            m_Object[i] = new GameObject("Button");
            m_Object[i].transform.parent = footer.transform;                             //親に設定
            // The five-argument SetObject leaves the renderer disabled, so slots stay hidden until
            // Render.
            C.SetObject(m_Object[i], null, 0, 0, 14);

            m_Object2[i] = new GameObject("Button Shadow");
            m_Object2[i].transform.parent = footer.transform;                             //親に設定
            C.SetObject(m_Object2[i], null, 0, 0, 13);
        }
    }

    //ボタンの初期化
    //num    … ボタンの数
    //cx     … 横に並ぶボタンの数
    //ptStart… 最初のボタンの位置
    //sizeBtn… ボタンのサイズ
    //sizeGap… ボタンの隙間
    public void Initialize(int num, int cx, Point ptStart, Size sizeBtn, Size sizeGap)
    {
        // Runs before the new count is stored, so all five slots are hidden, including ones a
        // smaller layout no longer uses.
        Clear();

        if (num > MAX_NUM)
        {
            num = MAX_NUM;
        }

        m_nNum = num;

        m_nWNum = cx;

        // Row count is the ceiling of num / cx; for example, 5 buttons with cx = 2 give 2 rows
        // plus 1 for the remainder, so 3. cx must be above zero because it is a divisor.
        m_nHNum = m_nNum / m_nWNum;

        if ((m_nNum % m_nWNum) != 0)
        {
            m_nHNum++;
        }

        RECT rc = new RECT();

        rc.left = ptStart.x;
        rc.top = ptStart.y;
        rc.right = rc.left + sizeBtn.cx;
        // The menu frame is one button wide and tall enough for num buttons stacked vertically,
        // with gaps between them.
        rc.bottom = rc.top + sizeBtn.cy * num + sizeGap.cy * (num - 1);

        m_Menu.SetFrameGap(new RECT(18, 25, 23, 25));
        m_Menu.ResetSystem(1);
        m_Menu.SetMenu(rc, 0, null);

        Point point = new Point();
        bool jumpflag = false;
        int j = 0;

        // Fills slots row by row, left to right. j counts the slots placed so far.
        for (int i = 0; (i < m_nHNum); i++)
        {
            for (int k = 0; k < m_nWNum; k++)
            {
                // Reached only in the last row when num is not a multiple of cx, for example at
                // the sixth cell of a 3×2 grid holding 5 buttons.
                if (j >= m_nNum)
                {
                    jumpflag = true;
                    break;
                }

                point.x = ptStart.x + (k * (sizeBtn.cx + sizeGap.cx));
                point.y = ptStart.y + (i * (sizeBtn.cy + sizeGap.cy));

                m_rcArea[j] = new RECT(point.x, point.y, point.x + sizeBtn.cx, point.y + sizeBtn.cy);
                // Stores the same area in device pixels so taps can be compared against it
                // directly.
                m_rcTouch[j] = C.DeviceRect(m_rcArea[j]);

                j++;
            }

            if (jumpflag)
            {
                break;
            }
        }
    }

    //ボタン画像の設定
    //sprite button  … ボタン画像
    public void SetAttach(Sprite[] button)
    {
        // Expects button to hold m_nNum unfocused images, then m_nNum focused images, then one
        // shadow. With 3 buttons that is indexes 0–2, 3–5 and 6, so at least 7 entries. Initialize
        // must run first to set m_nNum.
        for(var i = 0; i < m_nNum; i++)
        {
            m_Attach[i] = button[i];
            m_Attach2[i] = button[i + m_nNum];
        }


        m_AttachShadow = button[m_nNum * 2];


        for (int i = 0; (i < m_nNum); i++)
        {
            // The shadow is offset 5 game units right and down from its button.
            Vector2 ptWorld = C.ConvertWorldPos(m_rcArea[i].left + 5, m_rcArea[i].top + 5);
            C.SetObject(m_Object2[i], m_AttachShadow, ptWorld.x, ptWorld.y, 13);
            ptWorld = C.ConvertWorldPos(m_rcArea[i].left, m_rcArea[i].top);

            // Focus starts at slot 0, so that slot gets its focused image.
            if (i == 0)
            {
                C.SetObject(m_Object[i], m_Attach2[i], ptWorld.x, ptWorld.y, 14);
            }
            else
            {
                C.SetObject(m_Object[i], m_Attach[i], ptWorld.x, ptWorld.y, 14);
            }

            // Faces and shadows are partly transparent. SetObject has left them disabled until
            // Render.
            C.SetAlpha(m_Object[i], 0.8f);
            C.SetAlpha(m_Object2[i], 0.6f);
        }
    }

    //ボタンの初期化
    void Clear()
    {
        m_nNum = 0;
        m_nFocus = 0;

        for (int i = 0; i < MAX_NUM; i++)
        {
            // Hides all MAX_NUM slots, not just the ones in use.
            m_Object[i].GetComponent<SpriteRenderer>().enabled = false;
            m_Object2[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    //フォーカスの初期化	
    public void ResetFocus()
    {
        // Returns slot 0's image to focused and the previously focused slot's image to unfocused.
        int oldFocus = m_nFocus;

        m_nFocus = 0;

        m_Object[oldFocus].GetComponent<SpriteRenderer>().sprite = m_Attach[oldFocus];
        m_Object[m_nFocus].GetComponent<SpriteRenderer>().sprite = m_Attach2[m_nFocus];
    }

    //描画
    public void Render()
    {
        // Update returns -2 until this has run.
        m_bValid = true;

        m_Menu.DrawMenu();

        for (int i = 0; (i < m_nNum); i++)
        {
            m_Object[i].GetComponent<SpriteRenderer>().enabled = true;
            m_Object2[i].GetComponent<SpriteRenderer>().enabled = true;
        }
    }

    //更新
    //key… キー情報
    //返り値：０以上… フォーカスしているボタン
    //				-1 … 右クリックorキャンセル
    //                -2 ... 何もしない
    public int Update(int[] key)
    {
        // Not active yet, or disabled after a cancel.
        if (!m_bValid)
        {
            return (-2);
        }

        int oldfocus = m_nFocus;

        //カーソル操作
        if (key[0] == 1)
        {
            //上
            m_nFocus--;
        }

        // Up from slot 0 wraps to the last slot. If up and down are both pressed in one call, they
        // cancel out.
        if (m_nFocus < 0)
        {
            m_nFocus = m_nNum - 1;
        }

        if (key[2] == 1)
        {
            //下
            m_nFocus++;
        }

        if (m_nFocus >= m_nNum)
        {
            m_nFocus = 0;
        }

        // key[4] confirms and returns the focus, including any movement made earlier in this call.
        if (key[4] == 1)
        {
            //テンキー入力
            Singleton<SoundPlayer>.instance.PlaySE("se015");
            return (m_nFocus);
        }

        //入力操作

        if ((m_Menu.Update(key) == (-1)) || (key[5] == 1) || (Input.GetMouseButtonDown(1)))
        {
            //キャンセル
            Disable();
            // Reached when the menu's own update returns -1, key[5] is 1, or the right mouse
            // button is pressed. Disable runs first, so later calls return -2.
            return (-1);
        }

        if (Input.GetMouseButtonDown(0))
        {
            //ポイントタッチ
            Vector2 point = (Vector2)Input.mousePosition;
            // Input.mousePosition counts y from the bottom of the screen. Flipping it matches the
            // top-down device pixels of m_rcTouch.
            point.y = Screen.height - point.y;

            for (int i = 0; (i < m_nNum); i++)
            {
                Rect rc = m_rcTouch[i];

                // Edges are inclusive. The first slot containing the point wins.
                if ((point.x >= rc.x) && (point.x <= (rc.x + rc.width)))
                {
                    if ((point.y >= rc.y) && (point.y <= (rc.y + rc.height)))
                    {
                        m_nFocus = i;

                        // A tap moves the focus, swaps the images and confirms in a single call.
                        m_Object[oldfocus].GetComponent<SpriteRenderer>().sprite = m_Attach[oldfocus];
                        m_Object[m_nFocus].GetComponent<SpriteRenderer>().sprite = m_Attach2[m_nFocus];
                        Singleton<SoundPlayer>.instance.PlaySE("se015");
                        return (m_nFocus);
                    }
                }
            }
        }

        // The images change only when the focus moved by key, so an unchanged focus does no
        // renderer work.
        if (oldfocus != m_nFocus)
        {
            m_Object[oldfocus].GetComponent<SpriteRenderer>().sprite = m_Attach[oldfocus];
            m_Object[m_nFocus].GetComponent<SpriteRenderer>().sprite = m_Attach2[m_nFocus];
        }
        return (-2);
    }

    //無効化
    public void Disable()
    {
        // Hides only the m_nNum slots in use; the rest were already hidden by Clear.
        m_bValid = false;

        m_Menu.EraseMenu();

        for (int i = 0; (i < m_nNum); i++)
        {
            m_Object[i].GetComponent<SpriteRenderer>().enabled = false;
            m_Object2[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }
}
