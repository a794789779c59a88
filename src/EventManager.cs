/*
 * Manages the on-screen sprites for map events and a separate list of auto-start event roots.
 * m_EventList and m_ObjectList are parallel lists: slot i of the event list, when not null, is
 * drawn by the pre-created sprite object at slot i. Both lists grow together in steps of ten when
 * GetEmptyID finds no free slot. A frame can run ResetEventCheck, then AddEvent for each event
 * still present, then RemoveNonCheckEvent to free and hide the slots that were not re-added. The
 * auto list follows the same pattern with ResetAutoEventCheck, CaptureAutoEvent and
 * RemoveNonCheckAutoEvent, while Update refreshes sprites and positions from Rpg.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class EventManager
{
    // メンバー変数
    private GameObject m_Parent;
    private Rpg m_Rpg;
    /// <summary>
    /// Event shown in each slot, or null when the slot is free; its index matches the sprite object
    /// at the same index in m_ObjectList.
    /// </summary>
    private List<Event> m_EventList;
    private List<GameObject> m_ObjectList;
    /// <summary>
    /// Auto-start event roots captured by CaptureAutoEvent; null entries are free slots.
    /// </summary>
    private List<EventRoot> m_AutoList;
    /// <summary>
    /// Tint for sprites created later by SetList; white means no tint is applied to them.
    /// </summary>
    private Color m_Color = Color.white; //イベント画像フィルター


    // コンストラクタ
    public EventManager(GameObject parent, Rpg rpg)
    {
        m_Parent = parent;

        m_Rpg = rpg;

        m_EventList = new List<Event>();
        m_ObjectList = new List<GameObject>();
        m_AutoList = new List<EventRoot>();
    }

    /// <summary>
    /// Static, so growth by GetEmptyID carries over to later Initialize calls and to every
    /// EventManager instance; the loops below use these as the slot counts.
    /// </summary>
    private static int LIST_NUM = 30;
    private static int AUTO_NUM = 10;

    // 初期化する
    public void Initialize()
    {
        // Clears both lists and destroys every sprite object before SetList and SetAutoList
        // rebuild LIST_NUM and AUTO_NUM empty slots, so Event.GameObject links set by earlier
        // AddEvent calls point at destroyed objects.
        m_EventList.Clear();

        // マス目オブジェクトを削除する
        for (int i = 0; i < m_ObjectList.Count; ++i)
        {
            m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
            UnityEngine.Object.Destroy(m_ObjectList[i]);
        }
        m_ObjectList.Clear();

        // AUTO用を消去する
        m_AutoList.Clear();
        
        // 定数でマス目リストを初期化
        SetList(LIST_NUM);

        // 定数でAUTO用リストを初期化
        SetAutoList(AUTO_NUM);
    }

    public void Enabled(bool flag)
    {
        // Only objects whose event slot is occupied are switched; free slots keep the hidden state
        // given by SetList or RemoveNonCheckEvent.
        for (int i = 0; i < m_ObjectList.Count; i++)
        {
            if (m_EventList[i] != null)
            {
                m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = flag;
            }
        }
    }

    // マス目の色を設定する
    public void SetColor(Color color)
    {
        // イベント画像フィルター色を記憶して新規登録に備える
        m_Color = color;
        // Existing objects, free or occupied, are tinted here; objects added later get m_Color in
        // SetList.
        for (int i = 0; i < m_ObjectList.Count; ++i)
        {
            C.SetColor(m_ObjectList[i], color);
        }
    }

    // マス目リスト用を作成する
    public void SetList(int num)
    {
        // Starting at the current length makes the number passed for each new object's name equal
        // its slot index, e.g. after 30 slots the next ten get 30 to 39.
        int nIndex = m_EventList.Count;

        GameObject evObject;
        string name;

        // イベント親オブジェクトを作成する
        GameObject evParent;
        // The "Event" child under m_Parent is created once and then reused, so every growth step
        // puts its objects under the same parent.
        Transform find = m_Parent.transform.FindChild("Event");
        if (find == null)
        {
            evParent = new GameObject("Event");
            evParent.transform.parent = m_Parent.transform;
        }
        else
        {
            evParent = find.gameObject;
        }

        // イベント画像フィルター色が指定されているか？
        bool flag = false;
        if (m_Color != Color.white)
        {
            flag = true;
        }

        // 指定された数だけ雛形を作成する
        for (int i = 0; i < num; ++i)
        {
            // One null event slot per object keeps the two lists at the same length and indices.
            m_EventList.Add(null);

            // オブジェクトを作成する
            name = C.sprintf("Event%d", nIndex++);
            evObject = new GameObject(name);
            evObject.transform.parent = evParent.transform;
            evObject.AddComponent<SpriteRenderer>().sprite = null;

            // イベント画像フィルター色指定あり
            if (flag == true)
            {
                evObject.GetComponent<SpriteRenderer>().color = m_Color;
            }

            // 前面に表示して
            evObject.GetComponent<SpriteRenderer>().sortingOrder = 6;

            // 可視属性を不可視にして
            evObject.GetComponent<SpriteRenderer>().enabled = false;

            // リストに追加する
            m_ObjectList.Add(evObject);
        }
    }

    // AUTO用リストを作成する
    public void SetAutoList(int num)
    {
        // 指定された数だけ雛形を作成する
        for (int i = 0; i < num; ++i)
        {
            m_AutoList.Add(null);
        }
    }

    // リストのデータを変化する
    public void Change()
    {
        // Each live event is flagged so the next Update reloads its sprite; save points also turn
        // one step per call, at most once per second.
        for (int i = m_EventList.Count, j = 0; j < i; ++j)
        {
            if (m_EventList[j] != null)
            {
                m_EventList[j].Change = true;

                // 汎用セーブポイントである
                if (m_EventList[j].Type == Event.TYPE.SAVE_POINT)
                {
                    // 向きを変える
                    if (Time.time - m_EventList[j].Time > 1.0f)
                    {
                        // Direction cycles 0, 1, 2, 3 and wraps, e.g. 3 becomes 0; Time records
                        // the turn so the one-second wait starts again.
                        int nDir = m_EventList[j].Dir + 1;
                        if (nDir > 3)
                        {
                            nDir = 0;
                        }
                        m_EventList[j].Dir = nDir;
                        m_EventList[j].Time = Time.time;
                    }
                }
            }
        }
    }

    // リストの保留モードを設定する
    public void Hold(bool flag)
    {
        for (int i = m_EventList.Count, j = 0; j < i; ++j)
        {
            if (m_EventList[j] != null)
            {
                m_EventList[j].Hold = flag;
            }
        }
    }

    // リストのチェックをクリアする
    public void ResetEventCheck()
    {
        // Uses LIST_NUM as the slot count, so Initialize must run before this and the other
        // LIST_NUM loops, or indexing the still empty list throws.
        for (int i = 0; i < LIST_NUM; i++)
        {
            if (m_EventList[i] != null)
            {
                m_EventList[i].Check = false;
            }
        }
    }

    public void ResetAutoEventCheck()
    {
        for (int i = 0; i < AUTO_NUM; i++)
        {
            if (m_AutoList[i] != null)
            {
                m_AutoList[i].Check = false;
            }
        }
    }

    // イベント投入する
    public void AddEvent(Event e, bool bNormal)
    {

        // Events with Chara -1 are not shown unless they are treasures.
        if (e.Chara == -1 && e.Type != Event.TYPE.TREASURE)
            return;

        // -1 means the event is registered now and takes a free slot, with the lists growing when
        // none is left; otherwise the slot's existing object is reused.
        int nIndex = m_EventList.IndexOf(e);

        GameObject eventObject;

        // 存在してない
        if (nIndex == -1)
        {
            // 新規登録
            e.Check = true;

            // リストからイベントを探す
            int nListID = GetEmptyID();

            // データを記憶する
            m_EventList[nListID] = e;

            // リストからオブジェクトを取り出す
            eventObject = m_ObjectList[nListID];

            // 表示状態にする
            eventObject.GetComponent<SpriteRenderer>().enabled = true;

            // ゲームオブジェクトを記憶する
            e.GameObject = eventObject;

            // 最前面に表示させる
            if (bNormal == true)
            {
                // Order 6 draws above 4 and 5, the values ChangeOrder swaps between a character
                // and the party; with bNormal false the event takes 4 instead.
                eventObject.GetComponent<SpriteRenderer>().sortingOrder = 6;
            }
            
            // ２Ｄゲームはすでにパーティが表示されているから順番を変える
            else
            {
                eventObject.GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
        }

        // 存在している
        else
        {
            // 更新
            m_EventList[nIndex].Check = true;

            // 既存オブジェクトを取得する
            eventObject = m_EventList[nIndex].GameObject;
        }

        // 移動中は保留が外れる
        // しかし追加されたイベントは移動しない
        if (m_Rpg.State == Rpg.STATE.NORMAL)
        {
            // Hold follows the Rpg state on every call, for new and already registered events
            // alike: released in NORMAL, set otherwise.
            e.Hold = false;
        }

        // 停止状態の時は保留をかけて完全に止める
        // 押した時はイベント側で止める
        else
        {
            e.Hold = true;
        }

        // イベント画像を読み込む
        eventObject.GetComponent<SpriteRenderer>().sprite = m_Rpg.GetEventSprite(e);

        // 表示位置を修正する
        eventObject.transform.position = m_Rpg.GetEventPosition(e);

    }
    /// <summary>
    /// Overload that always uses the front sorting order 6.
    /// </summary>
    public void AddEvent(Event e)
    {
        // 最前面に表示させる
        AddEvent(e, true);
    }

    // キャラとパーティの優先順位を変更する イベントマネージャー
    public void ChangeOrder(Event chara, Event party, bool bForward)
    {

        // Forward puts the character at 5 over the party at 4, otherwise the reverse; events not
        // in the list are skipped.
        int nIndex = m_EventList.IndexOf(chara);
        if (nIndex >= 0)
        {
            if (bForward == true)
            {
                m_EventList[nIndex].GameObject.GetComponent<SpriteRenderer>().sortingOrder = 5;
            }
            else
            {
                m_EventList[nIndex].GameObject.GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
        }

        nIndex = m_EventList.IndexOf(party);
        if (nIndex >= 0)
        {
            if (bForward == true)
            {
                m_EventList[nIndex].GameObject.GetComponent<SpriteRenderer>().sortingOrder = 4;
            }
            else
            {
                m_EventList[nIndex].GameObject.GetComponent<SpriteRenderer>().sortingOrder = 5;
            }
        }
    }


    // オートボタン用リストを登録する
    public void CaptureAutoEvent(EventRoot root)
    {

        // 念のためにデータのトレース元を調べる
        EventCtr ec = m_Rpg.EventCtr;

        // データ参照は元データを指すアドレスをルートとして保存する
        if (root.m_nType == EventRoot.REFER)
        {
            // A REFER root's m_nData names the root it points to, and that target is what gets
            // checked and stored, so two references to one root share one slot.
            int nData = root.m_nData;
            C.ASSERT(ec.GetEventRoot(nData) != null);
            root = ec.GetEventRoot(nData);
        }

        // 先頭イベントが自動起動かどうか
        if (ec.IsBeAutoEvent(root) == true)
        {
            // リストに登録されているかどうか
            bool bFlag = true;

            // Scans every slot so a root is stored only once; one already present is still marked
            // as checked below.
            for (int i = 0; i < AUTO_NUM; i++)
            {
                if (root == m_AutoList[i])
                {
                    bFlag = false;
                }
            }

            // チェックを入れて
            root.Check = true;

            // 登録していて更新するから
            if (bFlag == true)
            {
                // リストのIDを拾う
                int nListID = GetEmptyAutoID();

                // リストに登録する
                m_AutoList[nListID] = root;
            }

        }

    }



    // リストから空いている場所を探す
    public int GetEmptyID()
    {

        // 空いている場所を探す
        int i;
        // Returns the first free index; when all LIST_NUM are taken, ten slots and objects are
        // appended and the first new index is returned, e.g. 30 full slots give index 30 and a
        // length of 40.
        for (i = 0; i < LIST_NUM; ++i)
        {
            // 空きがあれば処理脱出
            if (m_EventList[i] == null)
            {
                return i;
            }
        }

        // 空きがないので拡張する
        Debug.Log(string.Format("EventManager LIST_NUM {0} => {1}", LIST_NUM, LIST_NUM + 10));
        SetList(10);
        LIST_NUM += 10;
        return i;
    }

    // リストから空いている場所を探す
    public int GetEmptyAutoID()
    {

        // 空いている場所を探す
        int i;
        for (i = 0; i < AUTO_NUM; ++i)
        {
            // 空きがあれば処理脱出
            if (m_AutoList[i] == null)
            {
                return i;
            }
        }

        // 空きがないので拡張する
        Debug.Log(string.Format("EventManager AUTO_NUM {0} => {1}", AUTO_NUM, AUTO_NUM + 10));
        SetAutoList(10);
        AUTO_NUM += 10;
        return i;
    }


    // チェックを入れていないイベントがあれば消去する
    public void RemoveNonCheckEvent()
    {
        for (int i = 0; i < LIST_NUM; i++)
        {
            if (m_EventList[i] != null)
            {
                if (m_EventList[i].Check == false)
                {
                    // Freeing a slot hides its object but leaves its sprite, which AddEvent
                    // replaces when the slot is reused.
                    m_EventList[i] = null;
                    m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }
    }

    // チェックを入れていないイベントがあれば消去する
    public void RemoveNonCheckAutoEvent()
    {
        for (int i = 0; i < AUTO_NUM; i++)
        {
            if (m_AutoList[i] != null)
            {
                if (m_AutoList[i].Check == false)
                {
                    m_AutoList[i] = null;
                }
            }
        }
    }

    // イベントを更新する
    public void Update()
    {
        // Sprites are reloaded only for flagged events, while positions are recomputed from Rpg on
        // every call.
        for (int i = 0; i < LIST_NUM; i++)
        {
            if (m_EventList[i] != null)
            {
                // スプライトが変化した時はイメージを切り替える
                if (m_EventList[i].Change == true)
                {
                    // イベント画像を読み込む
                    m_EventList[i].GameObject.GetComponent<SpriteRenderer>().sprite = m_Rpg.GetEventSprite(m_EventList[i]);
                    m_EventList[i].Change = false;
                }

                // 表示位置を修正する
                m_EventList[i].GameObject.transform.position = m_Rpg.GetEventPosition(m_EventList[i]);
            }
        }
    }


    // 自動起動イベントが見つかるかどうか
    public Event CheckAutoEvent()
    {
        for (int i = 0; i < AUTO_NUM; i++)
        {
            if (m_AutoList[i] != null)
            {

                Event ev;
                // Each stored root is turned into its current event by Rpg; roots giving null are
                // skipped, the first AUTO_BOOT one in slot order is returned, else null.
                ev = m_Rpg.GetRealEvent(m_AutoList[i]);

                if (ev == null)
                {
                    continue;
                }

                if (ev.Boot == Event.BOOT.AUTO_BOOT)
                {
                    return ev;
                }
            }
        }

        return null;
    }


}
