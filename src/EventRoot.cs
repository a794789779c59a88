/*
 * Holds a fixed table of up to MAX_NUM events of which the first m_nChildNum are live, each
 * pointing back to this root through Parent. A REFER root stands for another root named by m_nData
 * and counts as one event that is never empty.
 */
using System;

public class EventRoot
{

    // メンバー変数

    // イベントバッファの最大数
    public const int MAX_NUM = 20;

    // イベントテーブル
    public Event[] m_Event = new Event[MAX_NUM];

    // フラグ
    private bool m_bCheck;

    // 種類
    public int m_nType;

    // データ
    public int m_nData;

    // 座標調整
    public Point m_ptModify;

    // ワーク
    public const int MAX_WORK = 5;
    public int[] m_nWork = new int[MAX_WORK];

    // （予約）
    public int m_nReserved;

    // 種類
    public const int NORMAL = 0;
    /// <summary>
    /// REFER roots are resolved by EventManager.CaptureAutoEvent through
    /// EventCtr.GetEventRoot(m_nData).
    /// </summary>
    public const int REFER = 1;

    // 有効なイベント数
    public int m_nChildNum;


    // 生成処理
    public EventRoot()
    {

        // 初期化する
        for (int i = 0; i < MAX_NUM; i++)
        {
            m_Event[i] = null;
        }

        // A new root always starts with one blank event in slot 0.
        m_nChildNum = 1;
        m_Event[0] = new Event();
        m_Event[0].Parent = this;

        m_nType = NORMAL;
        m_nData = 0;
        m_ptModify = new Point(0, 0);
        m_nReserved = 0;
        for (int i = 0; i < MAX_WORK; i++)
        {
            m_nWork[i] = 0;
        }

    }


    // 生成処理
    public EventRoot(EventRoot eventRoot)
    {

        // 初期化する
        for (int i = 0; i < MAX_NUM; i++)
        {
            m_Event[i] = null;
        }

        m_nChildNum = eventRoot.m_nChildNum;
        for (int i = 0; i < m_nChildNum; i++)
        {
            // Copies the first m_nChildNum events through Event's copy constructor and points
            // their Parent at the new root, so the two roots hold separate Event objects.
            m_Event[i] = new Event(eventRoot.m_Event[i]);
            m_Event[i].Parent = this;
        }

        m_nType = eventRoot.m_nType;
        m_nData = eventRoot.m_nData;
        m_ptModify = eventRoot.m_ptModify.Clone();
        m_nReserved = eventRoot.m_nReserved;

        for (int i = 0; i < MAX_WORK; i++)
        {
            m_nWork[i] = eventRoot.m_nWork[i];
        }


    }


    // チェックフラグ操作
    public bool Check
    {
        get
        {
            return m_bCheck;
        }
        set
        {
            m_bCheck = value;
        }
    }


    // イベントの取得
    public Event GetEvent(int number)
    {
        return m_Event[number];
    }

    // イベントItemバッファの作成
    public void NewEvent(int num)
    {

        // 初期化する
        for (int i = 0; i < MAX_NUM; i++)
        {
            m_Event[i] = null;
        }


        // num must not exceed MAX_NUM or the array index throws; slots past num stay null.
        m_nChildNum = num;
        for (int i = 0; i < num; i++)
        {
            m_Event[i] = new Event();
            m_Event[i].Parent = this;
        }
    }

    // イベントItemバッファのクリア
    public bool IsEmpty(int number)
    {

        // 参照データの場合は絶対に空きイベントではない
        if (m_nType == REFER)
        {
            return false;
        }

        // 空の場合
        if (m_Event[number] == null)
        {
            // Null slots are empty; a filled slot with no character, nothing after First,
            // NOT_EMERGE and NORMAL type also counts as empty.
            return true;
        }

        // データも空の場合
        return m_Event[number].Chara == -1 &&
            m_Event[number].First.Next == null &&
            m_Event[number].Emerge == Event.EMERGE.NOT_EMERGE &&
            m_Event[number].Type == Event.TYPE.NORMAL;
    }


    // イベントバッファの有効な数を数える
    public int GetValidNum()
    {

        // Slot 0 always exists, so the count starts at 1 and the loop counts the other non-empty
        // slots.
        int nValid = 1;

        // 参照データの場合は常に１で良い
        if (m_nType == REFER)
        {
            return 1;
        }

        // Slot 0 is never tested, so slot 0 plus non-empty slots 1 and 4 give 3.
        for (int i = 1; i < MAX_NUM; i++)
        {
            if (!IsEmpty(i))
            {
                nValid++;
            }
        }

        return nValid;
    }

    // イベントの歩行グラフの停止状態を設定する
    public void StopPattern(bool bStop)
    {
        // Only the live events are touched, so null slots past m_nChildNum are never dereferenced.
        for (int i = 0; i < m_nChildNum; i++)
        {
            m_Event[i].StopPattern = bStop;
        }
    }

}
