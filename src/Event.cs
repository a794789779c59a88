/*
 * Describes one map event: its look, when it appears, how it starts, its type data and its
 * positions, plus the commands it runs. The commands are a singly linked list of Node objects
 * behind a sentinel head. m_First is a dummy whose Next is the first real command, and m_Last is
 * the tail, or the sentinel itself when the list is empty. Add, insert, delete and get all count
 * positions from that sentinel. Each mutation keeps m_Last.Next null, so walking Next until null
 * visits exactly the commands.
 */
using UnityEngine;

public class Event {
	// ==============================
	//
	// enum
	//
	// ==============================
	public enum EMERGE {
		NOT_EMERGE = 0,			// 出現しない
		SWITCH_EMERGE = 1,		// スイッチ出現
		LOCAL_SWITCH_EMERGE,	// ローカルスイッチ出現
		ITEM_EMERGE				// アイテム出現
	};
	public enum BOOT {
		RETURN_BOOT = 0,		// 後方起動
		ON_BOOT = 1,			// 起動
		AUTO_BOOT = 2			// 自動起動
	};
	public enum TYPE {
		NORMAL = 0,				// 通常
		TREASURE,				// 宝箱
		MOVE_PASS,				// 移動可能
		MOVE_OK,				// 起動後移動可能	(ジャンプさせる)
		MOVE_NO,				// 移動不可			(起動させない)
		UPPER,					// より上位のイベントを実行してください
		BIG_CHARA,				// 2マス以上占有
		SAVE_POINT				// セーブポイント
	};

	/// <summary>
	/// Direction values 0..3; a new event faces DOWN.
	/// </summary>
	public const int UP = 0;
	public const int RIGHT = 1;
	public const int DOWN = 2;
	public const int LEFT = 3;
	
	// ======
	//
	// ---
	public static int EMERGE_NUM = 4;
	public static int BOOT_NUM = 3;
	public static int CHARA_NUM = 40;

	// ---------------------------------
	//
	// リンク数取得
	//
	// ---------------------------------
	public int GetLinkNum () {
		// Counts the commands by walking from the node after the sentinel, so an empty list gives
		// 0. The insert, delete and get asserts each call this, which makes every one of them walk
		// the list once before the real work.
		Node p;
		int sum;
		p = m_First.Next;
		sum = 0;
		while (p != null) {
			p = p.Next;
			sum++;
		}
		return sum;
	}
	
	// ================================
	//
	// 変数
	//
	// ================================
	// イベント画像関係
	private GameObject m_GameObject;
	private bool m_bCheck;
	private bool m_bChange;		// イベント外観が変化したかどうか
	// 話しかけ判定状態かどうか
	private bool m_bHold;	
	
	// ------------------
	//
	// リストのメンバー
	//
	// ------------------
	private EventRoot m_Parent;	// この個体が属するイベントルートクラスへのポインタ
	// リストを構成するスタート・エンド
	private Node m_First;
	/// <summary>
	/// Tail pointer: it equals m_First when the list is empty, so AddTail can always link after
	/// m_Last.
	/// </summary>
	private Node m_Last;
	
	// 外観情報
	private int m_nChara;	// 外観キャラクター
	private int m_nDir;		// 外観方向
	// 出現情報
	private EMERGE m_Emerge;		// 出現条件種別
	private int m_nEmergeData;		// 出現条件種別に応じたデータ(スイッチ or アイテム)
	// ---
	private BOOT m_Boot;	// 起動条件
	// 固有情報
	private TYPE m_Type;	// イベントの固有情報
	private int m_nTypeData;		// Typeによって違う
	private Point m_ptTypeData;	// Typeによって違う
	// 位置情報
	private Point m_Pos;		// このイベントの位置
	private Point m_ptNowPos;	// 今いる位置
	// 停止
	private bool m_bStopPattern;		// イベント画像のパターン停止
	private bool m_bMoveEvent;			// 自動歩行イベント中かどうか
	private bool m_bParty;		// パーティーかどうか
	private Point2 m_ptSlip;

	private float m_fTime;
	
	public Event () {
		m_Parent = null;

		// Starts with only the sentinel, so the list is empty and m_First and m_Last are the same
		// node.
		m_First = m_Last = new Node ();
		m_Last.Next = null;
		
		// 外観情報
		m_nChara = -1;
		m_nDir = DOWN;
		// 出現情報
		m_Emerge = EMERGE.NOT_EMERGE;
		m_nEmergeData = -1;
		// 起動条件
		m_Boot = BOOT.RETURN_BOOT;
		// 固有情報
		m_Type = TYPE.NORMAL;
		m_nTypeData = -1;		// Typeによって違う
		m_ptTypeData = new Point ();		// Typeによって違う
		// 位置情報
		m_Pos = new Point ();
		m_ptNowPos = new Point ();
		// 停止
		m_bStopPattern = false;
		m_bMoveEvent = false;
		m_bParty = false;
		m_ptSlip = new Point2 ();
	}
	// ---------------------------------------------------
	//
	// コピーコンストラクタ
	//
	// ---------------------------------------------------
	public Event (Event e) {
		// m_GameObject, m_bCheck and m_fTime are not copied and keep their defaults in the new
		// event.
		m_bChange = e.m_bChange;
		m_bHold = e.m_bHold;
		// The parent reference is shared, so both events point to the same EventRoot.
		m_Parent = e.m_Parent;

		// 外観情報
		m_nChara = e.m_nChara;
		m_nDir = e.m_nDir;
		// 出現情報
		m_Emerge = e.m_Emerge;
		m_nEmergeData = e.m_nEmergeData;
		// 起動条件
		m_Boot = e.m_Boot;
		// 固有情報
		m_Type = e.m_Type;
		m_nTypeData = e.m_nTypeData;		// Typeによって違う
		// Points are cloned so that moving one event does not move the other.
		m_ptTypeData = e.m_ptTypeData.Clone ();		// Typeによって違う
		// 位置情報
		m_Pos = e.m_Pos.Clone ();
		m_ptNowPos = e.m_ptNowPos.Clone ();
		// 停止
		m_bStopPattern = e.m_bStopPattern;
		m_bMoveEvent = e.m_bMoveEvent;
		m_bParty = e.m_bParty;
		m_ptSlip = e.m_ptSlip.Clone ();
		
		// ---
		// リストを生成し、要素をコピー
		// ---
		m_First = m_Last = new Node ();
		m_Last.Next = null;
		// ---
		for (Node nd = e.First.Next; nd != null; nd = nd.Next) {
			AddTail (nd);
		}
	}

	// =====================================
	//
	// プロパティー
	//
	// =====================================
	public GameObject GameObject {
		get { return m_GameObject; }
		set { m_GameObject = value; }
	}
	public bool Check {
		get { return m_bCheck; }
		set { m_bCheck = value; }
	}
	public bool Change {
		set { m_bChange = value; }
		get { return m_bChange; }
	}

	// 話しかけ判定状態をセット・取得する
	public bool Hold {
		set { m_bHold = value; }
		get { return m_bHold; }
	}
	
	public EventRoot Parent {
		get { return m_Parent; }
		set { m_Parent = value; }
	}
	
	public Node First {
		get { return m_First; }
		set { m_First = value; }
	}
	
	public Node Last {
		get { return m_Last; }
		set { m_Last = value; }
	}
	
	public int Chara {
		get { return m_nChara; }
		// Only Chara and Dir mark m_bChange, so only these setters flag an appearance change.
		set { m_nChara = value; m_bChange = true; }
	}
	
	public int Dir {
		get { return m_nDir; }
		set { m_nDir = value; m_bChange = true; }
	}
	
	public EMERGE Emerge {
		get { return m_Emerge; }
		set { m_Emerge = value; }
	}
	
	public BOOT Boot {
		get { return m_Boot; }
		set { m_Boot = value; }
	}
	
	public TYPE Type {
		get { return m_Type; }
		set { m_Type = value; }
	}
	
	public int TypeData {
		get { return m_nTypeData; }
		set { m_nTypeData = value; }
	}
	
	public float SlipX {
		get { return m_ptSlip.x; }
		set { m_ptSlip.x = value; }
	}
	public float SlipY {
		get { return m_ptSlip.y; }
		set { m_ptSlip.y = value; }
	}
	
	public float Time {
		get { return m_fTime; }
		set { m_fTime = value; }
	}
	
	public void SetTypeData2 (Point pos) {
		// The stored point is a clone, and the getter returns another clone, so callers can't
		// alter it through a kept reference. SetPos and SetNowPos below work the same way.
		m_ptTypeData = pos.Clone();
	}
	public Point GetTypeData2 () {
		return m_ptTypeData.Clone ();
	}
	
	public void SetPos (Point pos) {
		m_Pos = pos.Clone();
	}
	public Point GetPos () {
		return m_Pos.Clone ();
	}
	public void SetNowPos (Point pos) {
		m_ptNowPos = pos.Clone();
	}
	public Point GetNowPos () {
		return m_ptNowPos.Clone ();
	}
	
	public int EmergeData {
		get { return m_nEmergeData; }
		set { m_nEmergeData = value; }
	}
	
	public bool StopPattern {
		get { return m_bStopPattern; }
		set { m_bStopPattern = value; }
	}
	
	public bool MoveEvent {
		get { return m_bMoveEvent; }
		set { m_bMoveEvent = value; }
	}
	
	public bool Party {
		get { return m_bParty; }
		set { m_bParty = value; }
	}
	
	// ================================
	//
	// メソッド
	//
	// ================================
	// ---------------------------
	//
	// リストの初期化
	//
	// ---------------------------
	public void InitList () {
		// Leaves an empty list with a fresh sentinel, the same end state as Clear.
		Clear ();
		m_First = m_Last = new Node ();
		m_Last.Next = null;
	}

	// ---------------------------------
	//
	// リスト末尾に要素を追加
	//
	// ---------------------------------
	public Event AddTail (Node x) {
	
		// 新しいノードを作り m_Last->next に繋ぐ
		Node nd = new Node (x);
		// Links a new Node built from x after the tail and moves the tail to it. For example, on
		// an empty list the sentinel's Next becomes the new node and m_Last moves from the
		// sentinel to it. The method returns this so calls can be chained.
		m_Last.Next = nd;

		// m_Last を更新する
		m_Last = nd;
		m_Last.Next = null;

		return this;
	}
	// -----
	public Event AddTail (ID nExec, int nData, int nData2) {
		// These overloads build a Node and pass it through the single-node AddTail, which wraps it
		// once more in new Node.
		return AddTail (new Node (nExec, nData, nData2));
	}
	// -----
	public Event AddTail (ID nExec, string str) {
		return AddTail (new Node (nExec, str));
	}
	// -----
	public Event AddTail (ID nExec, int nData, int nData2, Point pos, string str) {
		return AddTail (new Node (nExec, nData, nData2, pos, str));
	}
	// -----
	public Event AddTail (Node first, Node last) {
		
		// この２点をm_Last.nextへ繋げる！
		m_Last.Next = first;
		m_Last = last;
		
		m_Last.Next = null;

		return this;
	}

	// ---------------------------------
	//
	// ノード挿入
	//
	// ---------------------------------
	public Event InsertNode (int number, Node x) {
		// Valid positions run from 0 to the count. After number steps from the sentinel, ptr is
		// the node before the insert point. With list A,B, InsertNode(1,X) stops at A and gives
		// A,X,B. When number equals the count the node is appended, which updates m_Last.
		C.ASSERT (number >= 0 && number <= GetLinkNum ());

		Node ptr = m_First;

		for (int i = 0; i < number; i++) {
			ptr = ptr.Next;
		}

		Node node = new Node (x);
		node.Next = ptr.Next;
		ptr.Next = node;

		if (node.Next == null)
			m_Last = node;

		return this;
	}
	// -----
	public Event InsertNode (int number, ID nExec, int nData, int nData2) {
		return InsertNode (number, new Node (nExec, nData, nData2));
	}
	// -----
	public Event InsertNode (int number, ID nExec, string str) {
		return InsertNode (number, new Node (nExec, str));
	}
	// -----
	public Event InsertNode (int number, ID nExec, int nData, int nData2, Point pos, string str) {
		return InsertNode (number, new Node (nExec, nData, nData2, pos, str));
	}

	
	// ---------------------------
	//
	// ノード削除
	//
	// ---------------------------
	public Event DeleteNode (int number) {
		// ptr ends as the node before the one being removed, so removal only relinks ptr.Next.
		C.ASSERT (number >= 0 && number < GetLinkNum ());
		
		Node ptr = m_First;
		
		for (int i = 0; i < number; i++) {
			ptr = ptr.Next;
		}
		
		Node ptr2 = ptr.Next;
		
		C.ASSERT (ptr2 != null);

		// ---
		// 選択肢消去なら…
		// ---
		if (ptr2.Exec () == ID.EV_SELECT) {
			// Deleting an EV_SELECT unlinks every node up to and including the first EV_SEL_END
			// after it, so an EV_SEL_END must follow in the list.
			while (ptr2.Exec () != ID.EV_SEL_END) {
				ptr.Next = ptr2.Next;
				ptr2 = ptr.Next;
			}
			ptr.Next = ptr2.Next;
		} else {
			ptr.Next = ptr2.Next;
		}

		// If the removed nodes were at the end, the predecessor becomes the tail; for position 0
		// that is the sentinel.
		if (ptr.Next == null)
			m_Last = ptr;
		
		return this;
	}

	// -------------------
	//
	// ノード取得
	//
	// -------------------
	public Node GetNode (int number) {
		C.ASSERT (number >= 0 && number < GetLinkNum ());

		Node ptr = m_First;

		// The loop runs number+1 times because it starts at the sentinel, so GetNode(0) returns
		// the first real command.
		for (int i = 0; i <= number; i++) {
			ptr = ptr.Next;
		}
		return ptr;
	}

	// ---------------------------------
	//
	// リンクリスト構成要素のクリア
	//
	// ---------------------------------
	public Event Clear () {
		// Replacing the sentinel detaches the whole old chain; nodes held elsewhere are not
		// modified.
		m_First = m_Last = new Node ();
		m_Last.Next = null;

		return this;
	}
}
