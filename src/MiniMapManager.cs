/*
 * Draws a 21×27 cell mini map as a grid of sprite objects under a "MiniMap" child of the parent.
 * It also keeps a growable pool of overlay sprites for UPPER, THROUGH, EVENT and ASIATO entries,
 * up to 96 border pieces, a message sprite and a cross marker. Callers fill grid cells with
 * SetMiniMap, overlays with Add (which takes a slot from GetEmptyID) and borders with SetBorder,
 * then show or hide everything with Enabled; Reset empties overlay slots and borders. Every piece
 * uses one mapping, cell (x, y) to world (x/3, 9 − (y+1)/3), and Touch inverts it to turn a tap
 * into a route search goal.
 */
using UnityEngine;
using System.Collections.Generic;

//------------------------------------------------------------------------
// ミニマップ
//------------------------------------------------------------------------
public class Mini
{
	/// <summary>
	/// Type codes held in m_nType; MiniMapManager.Add picks sprite source and sorting order from
	/// them, and SetColor keeps EVENT and ASIATO entries white.
	/// </summary>
	public const int MAP     = 0;            // マップ
	public const int UPPER   = 1;            // 上層
	public const int EVENT   = 2;            // イベント
	public const int THROUGH = 3;            // すり抜け可能トリガー
	public const int ASIATO  = 4;            // アトリマップ

	private GameObject m_GameObject;         // 画面オブジェクト
	private int        m_nType;              // タイプ
	private int        m_X;                  // X座標
	private int        m_Y;                  // Y座標
	private int        m_nID;                // ID
	/// <summary>
	/// 1 unless given; for THROUGH entries MiniMapManager.Add draws from MapSprite when this is 0
	/// and from UpperSprite otherwise.
	/// </summary>
	private int        m_nThroughType;       // すり抜け可能か
	/// <summary>
	/// Set only by the event constructor and null otherwise; Add passes it to GetEventSprite for
	/// EVENT entries.
	/// </summary>
	private Event      m_Event;              // イベント
	
	// 通常
	public Mini(int nType, int x, int y, int nID)
	{
		m_nType        = nType;              // マップ or 上層
		m_X            = x;                  // X座標
		m_Y            = y;                  // Y座標
		m_nID          = nID;                // ID
		m_nThroughType = 1;                  // 通常
		m_Event        = null;               // 通常
	}

	// 「すり抜け可能トリガー」マップ or 上層
	public Mini(int nType, int x, int y, int nID, int nThroughType)
	{
		m_nType        = nType;              // マップ or 上層
		m_X            = x;                  // X座標
		m_Y            = y;                  // Y座標
		m_nID          = nID;                // ID
		m_nThroughType = nThroughType;       // すり抜け可能か
		m_Event        = null;               // 上層or通常
	}

	// イベント
	public Mini(int nType, int x, int y, Event e)
	{
		m_nType        = nType;              // イベントのみ
		m_X            = x;                  // X座標
		m_Y            = y;                  // Y座標
		// ID is not read for events, because Add takes the sprite from the event instead.
		m_nID          = 0;                  // イベント
		m_nThroughType = 1;                  // 通常
		m_Event        = e;                  // イベントのみ
	}
	
	/// <summary>
	/// Set by MiniMapManager.Add to the pooled overlay object that draws this entry.
	/// </summary>
	public GameObject GameObject
	{
		set { m_GameObject = value; }
		get { return m_GameObject; }
	}
	
	public int Type { get { return m_nType; } }
	public int ThroughType { get { return m_nThroughType; } }

	public int X
	{
		set { m_X = value; }
		get { return m_X; }
	}
	public int Y
	{
		set { m_Y = value; }
		get { return m_Y; }
	}
	public int ID
	{
		set { m_nID = value; }
		get { return m_nID; }
	}
	public Event Event { get { return m_Event; } }
}

//------------------------------------------------------------------------
// ミニマップ
//------------------------------------------------------------------------
public class MiniMapManager
{
	/// <summary>
	/// One cell spans 1/MINI_SCALE world units, so placement divides by it and Touch multiplies by
	/// it.
	/// </summary>
	public const int MINI_SCALE = 3;	// ミニマップの拡大倍率
	private const int MINI_MAP_CX = 21;
	private const int MINI_MAP_CY = 27;
	/// <summary>
	/// 2 × (21 + 27) = 96 pieces, one per cell along each of the four edges.
	/// </summary>
	private const int MAX_BORDER = 2 * (MINI_MAP_CX + MINI_MAP_CY);     // 上下左右１行

	private GameObject	m_Parent;				// 表示先
	private Rpg			m_Rpg;					// RPG
	private RouteManager m_RouteManager;		// ルート検索クラス

	/// <summary>
	/// Count of border pieces in use; SetBorder fills m_Border from index 0 upward, and Reset and
	/// Enabled only touch this many.
	/// </summary>
	private int			m_nBorder;				// 境界線の数
	private bool		m_bBorderOK;			// 境界線を表示するか？

	private Size    m_sizeMiniMap = new Size(MINI_MAP_CX,MINI_MAP_CY);	// ミニマップのサイズ
	/// <summary>
	/// Close to 1/MINI_SCALE, so sprites shrink by the same factor as the cell spacing.
	/// </summary>
	private Vector2 m_vtScale   = new Vector2(0.33343333f, 0.33343333f);
	private Vector2 m_vtScale2  = new Vector2(1, 1);

	private GameObject[,] m_MiniMap  = new GameObject[MINI_MAP_CY, MINI_MAP_CX];	// ミニマップ
	private GameObject    m_Msg;												// 左下に飛ばせません
	private GameObject    m_Cross;												// ジャンプ禁止
	private GameObject[]  m_Border        = new GameObject[MAX_BORDER];			// 境界線

	private List<Mini>         m_List;                // リスト
	private List<GameObject>   m_ObjectList;          // リストオブジェクト
	private Mini[]             m_BorderData = new Mini[MAX_BORDER];
	/// <summary>
	/// Current tint; SetList applies it to pool objects created after SetColor when it isn't white.
	/// </summary>
	private Color m_Color = Color.white;
	
	// 表示が見切れている部分をチェックテーブル
	private int[,]        m_nValidTbl = new int[MINI_MAP_CY, MINI_MAP_CX];	// ミニマップチップの有効テーブル
	/// <summary>
	/// Map cell shown at mini map cell (0, 0); Touch adds it to the tapped cell to get the route
	/// goal in map coordinates.
	/// </summary>
	private Point         m_ptLeftup  = new Point();                        // ミニマポ左上座標
	private Sprite        m_sptAsiato;
	private Sprite        m_sptCross;
	/// <summary>
	/// Time.time when the cross was shown; 0 means no hide is pending in Update.
	/// </summary>
	private float         m_fCrossTime;
	
	/// <summary>
	/// Pool size; it is static, so growth in GetEmptyID carries over to later instances, whose
	/// constructors then build that many slots.
	/// </summary>
	private static int LIST_NUM = 100;

	public Size MiniMapSize { get { return m_sizeMiniMap; } }
	
	public int[,] GetValidTbl() { return m_nValidTbl; }
	
	public void SetLeftup(int x, int y)
	{
		m_ptLeftup.x = x;
		m_ptLeftup.y = y;
	}
	
	/// <summary>
	/// Counts occupied overlay slots, not the pool size.
	/// </summary>
	public int GetNum()
	{
		int nNum = 0;
		for(int i = 0; i < m_List.Count; i++){
			if(m_List[i] != null) nNum++;
		}
		return nNum;
	}

	// 初期化
	public MiniMapManager(GameObject parent, Rpg rpg, RouteManager route)
	{
		m_Parent = parent;
		m_Rpg = rpg;
		m_RouteManager = route;

		string name;
		
		int nID = 0;
		GameObject obj = new GameObject("MiniMap");
		obj.transform.parent = parent.transform;

		// ミニマップ
		for(int y = 0; y < m_sizeMiniMap.cy; y++){
			for(int x = 0; x < m_sizeMiniMap.cx; x++){
				name = C.sprintf("MiniMap%d", nID++);
				m_MiniMap[y, x] = new GameObject(name);
				m_MiniMap[y, x].transform.parent = obj.transform;
				m_MiniMap[y, x].AddComponent<SpriteRenderer>().sprite = null;
				m_MiniMap[y, x].GetComponent<SpriteRenderer>().sortingOrder = 8;
				m_MiniMap[y, x].GetComponent<SpriteRenderer>().enabled = false;

				// 座標補正
				Vector2 vtPosition = m_MiniMap[y, x].transform.position;
				// Example: cell (3, 0) lands at world (1.0, 9 − 1/3 ≈ 8.67); rows go downward from
				// y = 9.
				vtPosition.x = x / (float)MINI_SCALE;
				vtPosition.y = 9 - ((y + 1) / (float)MINI_SCALE);
				m_MiniMap[y, x].transform.position = vtPosition;
				
				// スケール補正
				C.SetScale(m_MiniMap[y, x], m_vtScale);
			}
		}

		// 境界線
		m_nBorder = 0;
		m_bBorderOK = true;
		for(int i = 0; i < MAX_BORDER; i++){
			name = C.sprintf("Border%d", i);
			m_Border[i] = new GameObject(name);
			m_Border[i].transform.parent = obj.transform;
			m_Border[i].AddComponent<SpriteRenderer>().sprite = null;
			m_Border[i].GetComponent<SpriteRenderer>().sortingOrder = 12;
			m_Border[i].GetComponent<SpriteRenderer>().enabled = false;

			// スケール補正
			C.SetScale(m_Border[i], m_vtScale);
			// Borders are drawn half transparent over the grid (order 12 above the grid's 8).
			C.SetAlpha(m_Border[i], 0.5f);
		}

		// 左下に飛ばせません
		m_Msg = new GameObject("Msg");
		m_Msg.transform.parent = obj.transform;
		Sprite sprite = Resources.Load<Sprite>("System/mini");
		C.SetObject(m_Msg, sprite, 6.8f, 0.2f, 14, false);

		// ジャンプ不可能
		m_Cross = new GameObject("Cross");
		m_Cross.transform.parent = obj.transform;
		m_Cross.AddComponent<SpriteRenderer>().sprite = null;
		m_Cross.GetComponent<SpriteRenderer>().sortingOrder = 13;
		m_Cross.GetComponent<SpriteRenderer>().enabled = false;

		C.SetScale(m_Cross, new Vector2(0.5f, 0.5f));

		m_List = new List<Mini>();
		m_ObjectList = new List<GameObject>();
		SetList(LIST_NUM);
	}
	
	// 全リセット
	public void Reset()
	{
		// マップチップ
		for(int i = 0; i < LIST_NUM; i++){
			m_List[i] = null;
			m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
			m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = false;
		}

		// 境界
		for(int i = 0; i < m_nBorder; i++){
			m_Border[i].GetComponent<SpriteRenderer>().sprite = null;
			m_Border[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		m_nBorder = 0;
	}

	// 表示
	public void Enabled(bool flag)
	{
		// ミニマップ
		for(int y = 0; y < m_sizeMiniMap.cy; y++){
			for(int x = 0; x < m_sizeMiniMap.cx; x++){
				m_MiniMap[y, x].GetComponent<SpriteRenderer>().enabled = flag;

				if (!flag)
				{
					m_MiniMap[y, x].GetComponent<SpriteRenderer>().sprite = null;
				}
			}
		}

		// マップチップ
		for(int i = 0; i < m_ObjectList.Count; i++){
			if(m_List[i] != null){
				m_ObjectList[i].GetComponent<SpriteRenderer>().enabled = flag;
				
				if (!flag)
				{
					m_ObjectList[i].GetComponent<SpriteRenderer>().sprite = null;
				}
			}
		}

		// 境界
		for(int i = 0; i < m_nBorder; i++){
			// A border shows only when the map is shown and EnableBorder allowed it.
			if(flag && m_bBorderOK){
				m_Border[i].GetComponent<SpriteRenderer>().enabled = true;
			}
			else {
				m_Border[i].GetComponent<SpriteRenderer>().enabled = false;
			}

			if (!flag)
			{
				m_Border[i].GetComponent<SpriteRenderer>().sprite = null;
			}
		}

		// メッセージ
		m_Msg.GetComponent<SpriteRenderer>().enabled = flag;
		// The cross is hidden on both show and hide; only Touch turns it on.
		m_Cross.GetComponent<SpriteRenderer>().enabled = false;
	}
	
	// 境界線が使えるか
	public void EnableBorder(bool flag)
	{
		m_bBorderOK = flag;
	}
	
	public void SetIcon(Sprite asiato, Sprite cross)
	{
		m_sptAsiato = asiato;
		m_sptCross = cross;
	}

	// 色
	public void SetColor(Color color)
	{
		m_Color = color;
		
		for(int y = 0; y < m_sizeMiniMap.cy; y++){
			for(int x = 0; x < m_sizeMiniMap.cx; x++){
				C.SetColor(m_MiniMap[y, x], color);
			}
		}
		
		for(int i = 0; i < m_ObjectList.Count; i++){
			Mini mini = m_List[i];
			// Empty slots, events and ASIATO marks are set to white; other overlays take the tint.
			if(mini != null && mini.Type != Mini.EVENT && mini.Type != Mini.ASIATO){
				C.SetColor(m_ObjectList[i], color);
			}
			else {
				C.SetColor(m_ObjectList[i], Color.white);
			}
		}
	}

	// リスト初期化
	public void SetList(int num)
	{
		int nCount = m_List.Count;
		string name;
		GameObject obj;
		// Needs the "MiniMap" child made in the constructor. Names continue from the current
		// count, so a second batch starts at Upper100.
		GameObject parent = m_Parent.transform.FindChild("MiniMap").gameObject;
		bool bColor = false;
		
		if(m_Color != Color.white) bColor = true;
		
		for(int i = 0; i < num; i++){
			m_List.Add(null);
			name = C.sprintf("Upper%d", nCount++);
			obj = new GameObject(name);
			obj.transform.parent = parent.transform;
			obj.AddComponent<SpriteRenderer>().sprite = null;
			if(bColor) obj.GetComponent<SpriteRenderer>().color = m_Color;
			obj.GetComponent<SpriteRenderer>().sortingOrder = 9;
			obj.GetComponent<SpriteRenderer>().enabled = false;
			C.SetScale(obj, m_vtScale);
			m_ObjectList.Add(obj);
		}
	}

	// ジャンプ禁止専用
	public void Update()
	{
		// Hides the cross once more than one second has passed since Touch showed it, so this has
		// to run every frame.
		if(m_fCrossTime != 0.0f){
			if((Time.time - m_fCrossTime) > 1.0f){
				m_Cross.GetComponent<SpriteRenderer>().enabled = false;
				m_fCrossTime = 0.0f;
			}
		}
	}
	
	// タッチ
	public void Touch(Vector2 point)
	{
		// While CheckAsiato is true, a tap only refreshes the mini map and no route is searched.
		if(m_Rpg.CheckAsiato()){
			m_Rpg.RefreshMiniMap();
			return;
		}

		Vector2 vt = Camera.main.ScreenToWorldPoint(point);
		Point pt = new Point();
		// Inverse of the placement formula: world (1.2, 8.8) gives cell (3.6 → 3, 0.6 → 0).
		pt.x = (int)(vt.x * MINI_SCALE);
		pt.y = (int)((9 - vt.y) * MINI_SCALE);
		// Taps outside the 21×27 grid are ignored.
		if(pt.x < 0 || pt.x >= m_sizeMiniMap.cx || pt.y < 0 || pt.y >= m_sizeMiniMap.cy){
			return;
		}
		if(m_nValidTbl[pt.y, pt.x] == 0){
			return;
		}
		Point posNow;
		// While Move is STOP the search starts from the current cell; otherwise from the cell being
		// moved to.
		if(m_Rpg.Move == Rpg.STOP) posNow = m_Rpg.Now.Clone();
		else                posNow = m_Rpg.Next.Clone();
		Point posGoal = new Point();
		posGoal.x = pt.x + m_ptLeftup.x;
		posGoal.y = pt.y + m_ptLeftup.y;
		m_RouteManager.Search(posNow, posGoal);
		// When no route is found the cross is drawn 0.23 left of and below the tap, and its time
		// is stored for Update to hide it.
		if(!m_RouteManager.IsHit()){
			C.SetObject(m_Cross, m_sptCross, (vt.x - 0.23f), (vt.y - 0.23f), 13, true);
			m_fCrossTime = Time.time;
		}
	}

	// ミニマップ追加
	public void Add(Mini mini)
	{
		// Takes the first free pool slot, growing the pool if needed; the entry stays until Reset
		// clears it.
		int nID = GetEmptyID();
		m_List[nID] = mini;
		GameObject obj = m_ObjectList[nID];
		
		// 上層
		if(mini.Type == Mini.UPPER){
			obj.GetComponent<SpriteRenderer>().sprite = m_Rpg.UpperSprite[mini.ID];
			obj.GetComponent<SpriteRenderer>().sortingOrder = 9;
		}
		
		// トリガー
		if(mini.Type == Mini.THROUGH){
			if(mini.ThroughType == 0){
				obj.GetComponent<SpriteRenderer>().sprite = m_Rpg.MapSprite[mini.ID];
			}
			else {
				obj.GetComponent<SpriteRenderer>().sprite = m_Rpg.UpperSprite[mini.ID];
			}
			obj.GetComponent<SpriteRenderer>().sortingOrder = 12;
		}
		
		// イベント
		if(mini.Type == Mini.EVENT){
			Sprite sprite = m_Rpg.GetEventSprite(mini.Event);
			obj.GetComponent<SpriteRenderer>().sprite = sprite;
			obj.GetComponent<SpriteRenderer>().sortingOrder = 11;
		}
		
		// アシトリマップ
		if(mini.Type == Mini.ASIATO){
			obj.GetComponent<SpriteRenderer>().sprite = m_sptAsiato;
			obj.GetComponent<SpriteRenderer>().sortingOrder = 10;
		}
		
		obj.GetComponent<SpriteRenderer>().enabled = true;
		Vector2 vt = obj.transform.position;
		vt.x = mini.X / (float)MINI_SCALE;
		vt.y = 9 - ((mini.Y + 1) / (float)MINI_SCALE);
		
		// アシトリマップだけ位置補正
		if(mini.Type == Mini.ASIATO){
			vt.x += 0.1f;
			vt.y += 0.2f;
		}
		
		obj.transform.position = vt;
		mini.GameObject = obj;
	}

	// 空きスロット検索
	public int GetEmptyID()
	{
		int i;

		// Scans from slot 0 for the first null entry.
		for(i = 0; i < LIST_NUM; i++){
			if(m_List[i] == null){
				return i;
			}
		}
		
		// When full, i equals the old LIST_NUM, which is the index of the first of the 20 slots
		// SetList appends: for 100, slots 100–119 are added and 100 is returned.
		Debug.Log("MiniMapManager LIST_NUM " + LIST_NUM + " => " + (LIST_NUM + 20));
		SetList(20);                // リストがいっぱいになったので20個追加
		LIST_NUM += 20;             // 個数加算
		return i;                   // 空きスロットを返す
	}

	// ミニマップチップ読み込み
	public void SetMiniMap(int x, int y, int nCell)
	{
		// x and y index the grid directly and must lie in 0..20 and 0..26; -1 clears the cell.
		GameObject obj = m_MiniMap[y, x];
		if(nCell == -1){
			obj.GetComponent<SpriteRenderer>().sprite = null;
		}
		else {
			obj.GetComponent<SpriteRenderer>().sprite = m_Rpg.MapSprite[nCell];
		}
	}
	
	public void SetBorder(int x, int y, int nBorder)
	{
		// Appends the next border piece; calls after 96 pieces are dropped.
		if(m_nBorder >= MAX_BORDER)
			return;

		GameObject obj = m_Border[m_nBorder];
		C.ASSERT(nBorder >= 2 && nBorder <= 13);
		// nBorder 2..13 selects m_Rpg.Border[0..11].
		obj.GetComponent<SpriteRenderer>().sprite = m_Rpg.Border[nBorder - 2];
		Vector2 v = obj.transform.position;
		v.x = x / (float)MINI_SCALE;
		v.y = 9 - ((y + 1) / (float)MINI_SCALE);
		obj.transform.position = v;
		m_nBorder++;
	}
}
