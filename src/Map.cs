/*
 * Loads game-wide data and individual map files from Unity text assets and draws the map as a grid
 * of sprite objects that follows a scrolling view. Awake reads the game data file into stat,
 * switch, scene and table fields. Start builds the grid and the upper-layer and footprint
 * managers. Load reads one map's buffers and event table, then the chip movability files, and
 * rebuilds the cell tables. Ready loads the sprites named by the loaded map, and Refresh then
 * fills the grid from the map buffers around m_ptLeftup. Update shifts the grid by the shared view
 * offset and animates the upper layer and footprints.
 */
using System;
using UnityEngine;
using System.IO;

public class Map : MonoBehaviour {
    protected Game      m_Game;
    protected GameObject m_MainPack;
    /// <summary>
    /// Sized [SCREEN_CY + 2, SCREEN_CX + 2], leaving one extra ring around the view; view cell (i,
    /// j), counted from -1, lives at m_Map[j + 1, i + 1].
    /// </summary>
    protected GameObject[,] m_Map = new GameObject[11, 9];
    protected Sprite[]  m_Cell;
    protected Sprite[]  m_sptGage;                  // ゲージ用アニメ
    protected Sprite[]  m_sptAsiato;                // 足跡
    protected UpperManager m_UpperManager;          // 上層アニメ画像
    protected AsiatoManager m_AsiatoManager;        // 足跡管理

    /// <summary>
    /// m_sizeView must stay within these two values, because Update and the refresh loops index
    /// m_Map using m_sizeView.
    /// </summary>
    protected const int SCREEN_CX = 7;
    protected const int SCREEN_CY = 9;
    protected const int MAP_WIDTH_LIMIT = 256;
    protected const int MAP_HEIGHT_LIMIT = 256;
    protected const int PARTS_SIZE = 32;                // チップサイズ
    protected const int CHR_PARTS_SIZE = 32;            // キャラチップのchipサイズ
    protected const int CELL_MAX = 1024;        // セル数
    protected const int CELL_MAX2 = 256;        // ２層目セル数
    /// <summary>
    /// A value of 255 in m_UpperData marks a cell with no upper-layer chip; RefreshUpper skips such
    /// cells.
    /// </summary>
    protected const int NO_UPPER = 255;         // 上のレイヤーに描画なし
    protected const int NO_EMERGE = 255;        // エメラルド領域無し
    protected const int NO_AREA = 255;          // 該当エリアなし
    protected const int BORDER_AREA = 254;      // 境界エリアは強制タイトル・メニュー表示非表示

    // ２層目セルの移動値（0:不可 1:可）
    public enum Move { MOVE_ALWAYS = 2 };       // 移動可能で上層に描画

    // 足跡条件
    protected const int ACTION2P = 0;
    protected const int ACTION3P = 1;

    protected const int MAX_SCENE = 50;         // シーンログ数
    protected const int MAX_EFFECT_STOCK = 100; // エフェクトストック数

    // エフェクトストック
    public int[,] m_nAbilityHP = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilityTP = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilitySTR = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilityTGH = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilityRES = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilitySPD = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nAbilityEXP = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    public int[,] m_nNeedCount = new int[4, MAX_EFFECT_STOCK];		// エフェクトがストック
    /// <summary>
    /// Two rows of MAX_EFFECT_STOCK values, read from the game file right after the four-row
    /// ability and count tables.
    /// </summary>
    public int[,] m_nEquipData = new int[2, MAX_EFFECT_STOCK];

    // マップ関連情報
    protected string   m_strStartMap;       // ゲーム開始マップ名
    protected Point    m_ptStart;           // 開始座標
    protected Point    m_ptStartLeftup;     // 開始時左上座標
    protected int      m_nStartID;          // 開始向き
    protected string   m_strMapName;        // マップ名
    protected string   m_strAreaName;       // エリア名
    protected string   m_strBgm;            // BGM名
    protected COLOR    m_clrBkgnd;          // 背景色
    protected string   m_strMapChip;        // マップチップ
    protected string   m_strMapChip2;       // マップチップ２層目
    protected string   m_strCharaChip;      // キャラチップ
    protected string   m_strCharaChip2;     // キャラチップ２
    protected string   m_strBigCharaChip;   // 大キャラティップ
    /// <summary>
    /// These stay 0 × 0 until Load reads them from a map file.
    /// </summary>
    protected Size     m_sizeMapCell = new Size(0, 0);// マップセル数
    protected Size     m_sizeMapCell2 = new Size(0, 0);// マップセル２数
    protected Size     m_sizeCharaCell = new Size(0, 0);// キャラセル数
    protected int      m_nChrArea;          // キャラ踏みしめエリア番号
    protected int[]    m_ChrAction = new int[2]; // 2P, 3Pキャラが足跡が付く場合の動きタイプ
    protected Point    m_ptLeftup = new Point(0, 0); // 表示左上座標

    protected CELL[]   m_CellTbl = new CELL[CELL_MAX];      // セルテーブル
    protected CELL[]   m_CellTbl2 = new CELL[CELL_MAX2];    // ２層目セルテーブル
    protected bool[] m_bMoveTbl = new bool[CELL_MAX];       // セルの移動可能テーブル
    /// <summary>
    /// Sized CELL_MAX, but LoadMapChipInfo2 writes only the first CELL_MAX2 entries, and SetCellTbl
    /// reads only those.
    /// </summary>
    protected int[] m_nMoveTbl2 = new int[CELL_MAX];        // ２層目の移動可能テーブル
    protected string[] m_strBkgnd = new string[C.MAX_BKGND];			// 背景セルイベント画像
    /// <summary>
    /// LoadMapChipInfo replaces this array with the bytes it reads, so its length follows the file
    /// rather than this initializer.
    /// </summary>
    protected byte[] m_byBkgndTbl = new byte[CELL_MAX];		// 背景テーブル
    protected bool[] m_bSwitch = new bool[1000];			// スイッチＯＮ−ＯＦＦ
    /// <summary>
    /// Awake fills this with identity values (entry i holds i); LoadWorkFile then overwrites every
    /// entry from the game file.
    /// </summary>
    protected int[] m_nSwitchID = new int[1000];			// スイッチＩＤ
    protected Text m_SwitchText = new Text(1000);			// スイッチテキスト
    protected bool[] m_bLocalSwitch = new bool[C.MAX_LOCAL_SWITCH];	// ローカルスイッチ

    /// <summary>
    /// Holds twice the map size on each axis, [cy * 2, cx * 2]; drawing and GetCellID read only the
    /// even-indexed entries [y * 2, x * 2]. Values may carry 5000 or 10000 offsets, which are
    /// removed before use.
    /// </summary>
    protected short[,]  m_MapData;       // マップデータバッファ
    protected byte[,] m_UpperData;       // 上層レイヤーセットされているIDと参照しているパーツ
    protected bool[,] m_AsiatoData;      // 歩いた後
    protected int  m_nBkgndNum;			// 背景数
    protected byte[,] m_EmergeData;      // エメラルド（セーブポイント）位置
    protected byte[,] m_AreaData;        // エリア領域

    protected EventCtr  m_EventCtr = new EventCtr();    // イベントテーブル
    protected EnemyCtr  m_EnemyCtr = new EnemyCtr();    // 敵テーブル
    protected ItemCtr   m_ItemCtr = new ItemCtr();      // アイテムテーブル
    protected SkillCtr  m_SkillCtr = new SkillCtr();    // スキルテーブル
    protected CharaticCtr m_CharaticCtr = new CharaticCtr(); // キャラクターテーブル
    protected TreasureCtr m_TreasureCtr = new TreasureCtr(); // 宝箱テーブル
    protected EmergeCtr m_EmergeCtr = new EmergeCtr();  // エメラルドテーブル
    protected FaceCtr   m_FaceCtr = new FaceCtr();      // 顔テーブル
    protected SavePointCtr m_SavePointCtr = new SavePointCtr(); // セーブポイントテーブル
    protected RevivalPointCtr m_RevivalPointCtr = new RevivalPointCtr(); // 復活ポイントテーブル
    protected WarpCtr m_WarpCtr = new WarpCtr();        // ワープポイントテーブル
    protected CommonEventCtr m_CommonEventCtr = new CommonEventCtr(); // コモンイベントテーブル
    protected Chara m_StartChara = new Chara();         // ゲーム開始キャラKP
    protected Scene[] m_Scene = new Scene[MAX_SCENE];   // シーンログテーブル
    protected int[]  m_nSceneID = new int[MAX_SCENE];   // シーンログIDテーブル
    protected Action[] m_EffectStock = new Action[MAX_EFFECT_STOCK];// エフェクトストック

    // スプライトテーブル
    protected string[] m_strFace = new string[FaceCtr.MAX_REGIST_FACE];      // 登録されている顔テーブルファイル名
    protected Sprite[][] m_FaceSpriteTbl = new Sprite[FaceCtr.MAX_REGIST_FACE][]; // 顔の絵
    protected int m_nRegistFace;  // 登録されている顔数

    // 描画に関連する領域
    protected Size      m_sizeView = new Size(7, 9);    // 表示セル数
    /// <summary>
    /// Static, so every Map instance shares one view offset; Update, GetPosition and GetAsiatoPos
    /// all add it.
    /// </summary>
    protected static Point2 m_ptView = new Point2(0.0f, 0.0f); // 表示セルに対するオフセット

    // 配置オフセット調整
    protected int vx = -1;                          // 配置オフセット調整 x
    protected int vy = 1;                           // 配置オフセット調整 y
    protected int plus_x;
    protected int plus_y;

    // マップ移動速度
    protected float    m_ChrDot;        // キャラ移動単位
    /// <summary>
    /// Start sets these to 3.75, and each Load resets the character and map values to 2.8125 or
    /// 3.75 depending on the map name.
    /// </summary>
    protected float    m_InitialChrDot; // キャラ移動単位初期値
    protected float    m_EventDot;      // イベント移動単位
    protected float    m_InitialEventDot;// イベント移動単位初期値
    protected float    m_NowMapDot;     // マップ移動単位
    protected float    m_MapDot;        // マップ移動単位
    protected float    m_InitialMapDot; // マップ移動単位初期値

    // 最大、最小の自由度
    protected int      m_nMinFree;      // 最小自由度
    protected int      m_nMaxFree;      // 最大自由度

    //プロパティ

    protected Size     m_sizeMap;       // マップサイズ
    public Sprite[]  MapSprite { get { return m_Cell; } }  // マップ画像テーブル
    public Sprite[]  UpperSprite { get { return m_UpperManager.Cell; } }  // 上層レイヤー画像テーブル
    /// <summary>
    /// Map size minus view size, computed at the end of a successful Load.
    /// </summary>
    protected Point    m_ptLimit;       // 表示限界座標
    protected bool     m_bMiniMap;      // ミニマップ
    public EventCtr EventCtr { get { return m_EventCtr; } } // イベントテーブル

    protected int      m_nCharaEventID; // キャラの上に乗った場所にあるセットされたイベントのID
    protected Point    m_ptCharaEvent;  // キャラの上に乗った場所にあるセットされたイベントの座標
    protected int      m_nPartyEventID; // パーティ1番目の上に乗った場所にあるセットされたイベントのID
    protected Point    m_ptPartyEvent;  // パーティ1番目の上に乗った場所にあるセットされたイベントの座標
    public int PartsSize { get { return PARTS_SIZE; } }    // パーツサイズ
    public string MapChip { get { return m_strMapChip; } } // マップチップ名
    public string MapChip2 { get { return m_strMapChip2; } }// マップチップ２層名
    public string CharaChip { get { return m_strCharaChip; } } // キャラチップ名
    public Size MapCell { get { return m_sizeMapCell; } }   // マップセルサイズ
    public Size MapCell2 { get { return m_sizeMapCell2; } } // マップセル２サイズ
    public Size CharaCell { get { return m_sizeCharaCell; } }   // キャラチップセルサイズ
    public Point Leftup { get { return m_ptLeftup; } }      // 表示されている左上座標
    public Size MapSize { get { return m_sizeMap; } }       // マップのサイズ
    public Size ViewSize { get { return m_sizeView; } }     // 表示セルサイズ
    public Point2 GetView() { return m_ptView.Clone(); }    // 表示オフセット座標


    /**
     * initialize
     */
    public virtual void Awake() {
        GameObject obj = GameObject.Find("Game");
        // A scene object named "Game" with a Game component must exist, or this throws.
        m_Game = obj.GetComponent<Game>();

        m_MainPack = GameObject.Find("Main");
        m_ptStart = new Point(0, 0);
        m_ptStartLeftup = new Point(-1, -1);
        m_nStartID = 0;

        //カスタマイズ変数の初期値を設定
        for (int i = 0; i < 4; i++) {
            // Resets every stock slot to 0 so that these values hold if LoadWorkFile fails
            // partway.
            for (int j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityHP[i, j] = 0;
                m_nAbilityTP[i, j] = 0;
                m_nAbilitySTR[i, j] = 0;
                m_nAbilityTGH[i, j] = 0;
                m_nAbilityRES[i, j] = 0;
                m_nAbilitySPD[i, j] = 0;
                m_nAbilityEXP[i, j] = 0;
                m_nNeedCount[i, j] = 0;
            }
        }
        for (int i = 0; i < 2; i++) {
            for (int j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nEquipData[i, j] = 0;
            }
        }

        // スイッチＯＦＦ−ＯＮでＯＦＦ
        for (int i = 0; i < 1000; i++)
        {
            m_bSwitch[i] = false;
            m_nSwitchID[i] = i;
        }
        for (int i = 0; i < C.MAX_LOCAL_SWITCH; i++)
        {
            m_bLocalSwitch[i] = false;
        }
        for (int i = 0; i < MAX_SCENE; i++)
        {
            // The scene and effect-stock objects must exist before LoadWorkFile, which calls Load
            // on each of them.
            m_Scene[i] = new Scene();
            m_nSceneID[i] = i;
        }
        for (int i = 0; i < MAX_EFFECT_STOCK; i++)
        {
            m_EffectStock[i] = new Action();
        }

        // 開始マップとパーティを取得
        TextAsset text = Resources.Load<TextAsset>("Data/game");

        // The whole game file is read from the asset's bytes. Any exception from LoadWorkFile is
        // only logged, so fields read before the failure keep their new values and the rest keep
        // the defaults set above.
        MemoryStream stream = new MemoryStream(text.bytes);
        using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
        {
            try
            {
                LoadWorkFile(br);
            }
            catch (System.Exception)
            {
                Debug.Log("File Open Error <Map.Awake>");
            }
        }
    }

    /**
     * start
     * 座標は左下が(0, 0)なので注意
     */
    public virtual void Start() {
        // Both managers are created here, so Ready, Update and RefreshUpper can only be used after
        // Start has run.
        m_UpperManager = new UpperManager(m_MainPack, this);
        m_AsiatoManager = new AsiatoManager(m_MainPack, this, m_sptAsiato[2]);  // 2番目の歩いた後

        // デフォルトはＰ２と３が歩数カウント
        m_ChrAction[0] = ACTION2P;
        m_ChrAction[1] = ACTION3P;
        // These defaults hold until Load reads the map's own values.
        m_nChrArea = 3;             // 領域

        // キャラチップの移動速度
        m_InitialChrDot = m_ChrDot = 3.75f;			// 移動量
        m_InitialEventDot = m_EventDot = 3.75f;		// 移動量
        m_InitialMapDot = m_MapDot = m_NowMapDot = 3.75f;	// 移動量

        // 表示左上座標
        m_ptLeftup.x = 10;
        // The first visible map cell stays at (10, 55) until other code changes m_ptLeftup.
        m_ptLeftup.y = 55;

        int i, j;
        string strTmp;
        int nCnt = 0;

        // キャラを格納
        GameObject MapPack = new GameObject("Map");
        MapPack.transform.parent = m_MainPack.transform;

        // マップ
        for (j = 0; j < (SCREEN_CY + 2); j++)
        {
            // Creates 11 × 9 = 99 sprite objects named Map0 to Map98 in row-major order. The
            // positions set here are only initial, because Update repositions every one each
            // frame.
            for (i = 0; i < (SCREEN_CX + 2); i++)
            {
                strTmp = C.sprintf("Map%d", nCnt++);

                m_Map[j, i] = new GameObject(strTmp);
                m_Map[j, i].transform.parent = MapPack.transform;

                // sprite renderer
                m_Map[j, i].AddComponent<SpriteRenderer>().sprite = null;
                m_Map[j, i].GetComponent<SpriteRenderer>().sortingOrder = 1;

                // 可視範囲
                Vector2 pos = m_Map[j, i].transform.position;
                pos.x = i;
                pos.y = (9 - j);
                m_Map[j, i].transform.position = pos;
            }
        }
    }

    /**
     * update
     */
    public virtual void Update() {

        // 表示オフセット座標更新
        {
            // Walks view rows and columns from -1 through the view size inclusive, covering the
            // whole m_Map grid. Screen y falls as j rises, so row j sits at 8 - j. For example, j
            // = -1 and i = -1 places m_Map[0, 0] at (-1, 9) plus the view offset, just outside the
            // top-left corner.
            for (int j = -1; j <= m_sizeView.cy; j++)
            {
                for (int i = -1; i <= m_sizeView.cx; i++)
                {
                    Vector2 pos = m_Map[j + 1, i + 1].transform.position;
                    pos.x = i + m_ptView.x;
                    pos.y = ((9 - j - 1)) + m_ptView.y;
                    m_Map[j + 1, i + 1].transform.position = pos;
                }
            }
        }

        // 上層レイヤーアニメ処理
        m_UpperManager.Update();

        // 足跡アニメ処理
        if (m_AsiatoData != null) m_AsiatoManager.Update();
    }

    /**
     * マップ、キャラ表示用意
     */
    public virtual void Ready() {
        // Ready depends on Load having set the chip names and face list, and on Start having
        // created the managers.
        m_bMiniMap = false;

        string strFile;

        // Load MapChip.prf
        strFile = "Chip/" + m_strMapChip;
        // Resources paths carry no extension, so ".bmp" and ".png" are stripped. LoadAll returns
        // every sprite sliced from the sheet, and a chip ID is used directly as an index into that
        // array.
        strFile = strFile.Replace(".bmp", string.Empty);
        strFile = strFile.Replace(".png", string.Empty);
        m_Cell = Resources.LoadAll<Sprite>(strFile);

        // Load UpperChip.prf
        m_UpperManager.Initialize();

        // Load AsiatoChip
        m_AsiatoManager.Initialize();

        // Load FaceChip
        for (int i = 0; i < FaceCtr.MAX_REGIST_FACE; i++) { m_FaceSpriteTbl[i] = null; }
        // Every slot was cleared first, so faces from a previously loaded map do not remain. Slot
        // i here matches the nPos that Load gave the face.
        for (int i = 0; i < m_nRegistFace; i++) {
           strFile = "Face/" + m_strFace[i];
           SetFaceSprite(m_FaceSpriteTbl, i, strFile);
        }
    }

    /**
     * パーティファイルロード
     */
    public virtual bool LoadWorkFile(System.IO.BinaryReader br) {
        int i, j;

        // ヘッダー情報＆ファイルバージョン
        Conv.ReadInt(br);
        Conv.ReadInt(br);
        Conv.ReadBool(br);
        Conv.ReadInt(br);

        m_strStartMap = Conv.ReadStr(br);
        m_ptStart = Conv.ReadPoint(br);
        m_ptStartLeftup = Conv.ReadPoint(br);
        m_nStartID = Conv.ReadInt(br);

        Conv.ReadBool(br);

        // カスタマイズ配列
        for (i = 0; i < 4; i++) {
            // For each of the four rows, eight runs of MAX_EFFECT_STOCK ints follow in turn (HP,
            // TP, STR, TGH, RES, SPD, EXP, need count) before the next row begins.
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityHP[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityTP[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilitySTR[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityTGH[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityRES[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilitySPD[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nAbilityEXP[i, j] = Conv.ReadInt(br);
            }
            for ( j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nNeedCount[i, j] = Conv.ReadInt(br);
            }
        }
        for (i = 0; i < 2; i++) {
            for (j = 0; j < MAX_EFFECT_STOCK; j++) {
                m_nEquipData[i, j] = Conv.ReadInt(br);
            }
        }

        // スイッチID
        for (i = 0; i < 1000; i++) {
            m_nSwitchID[i] = Conv.ReadInt(br);
        }

        // The tables load in this fixed order from the same stream, each consuming its own
        // section.
        m_EnemyCtr.Load(br);
        m_ItemCtr.Load(br);
        m_SkillCtr.Load(br);
        m_CharaticCtr.Load(br);
        m_TreasureCtr.Load(br);
        m_EmergeCtr.Load(br);
        m_FaceCtr.Load(br);
        m_SavePointCtr.Load(br);
        m_RevivalPointCtr.Load(br);
        m_WarpCtr.Load(br);
        m_CommonEventCtr.Load(br);

        // スタートキャラ
        m_StartChara.InitialLoad(br, this);

        // The start character is linked to the item, skill and characteristic tables only after
        // all of them have been loaded above.
        m_StartChara.SetItem(m_ItemCtr);
        m_StartChara.SetSkill(m_SkillCtr);
        m_StartChara.SetCharatic(m_CharaticCtr);

        // キャラ3
        Chara work = new Chara();
        // A second character record is read into a local and discarded, which keeps the stream
        // aligned for the scene data that follows.
        work.Load(br);

        // シーンログ
        for (i = 0; i < MAX_SCENE; i++)
        {
            m_Scene[i].Load(br);
        }
        for (i = 0; i < MAX_SCENE; i++) {
            m_nSceneID[i] = Conv.ReadInt(br);
        }

        for (i = 0; i < MAX_SCENE; i++)
        {
            // MAX_SCENE strings are read and discarded.
            Conv.ReadStr(br);
        }

        // エフェクトストック
        for (i = 0; i < MAX_EFFECT_STOCK; i++)
        {
            m_EffectStock[i].Load(br);
        }

        // スイッチテキスト
        m_SwitchText.Load(br);

        // Returns true whenever it completes; a read failure throws instead, and Awake catches it.
        return true;
    }

    /**
     * マップファイル読込
     */
    public virtual bool Load(string strFile, bool bInit) {
        m_strMapName = strFile;

        // For example, "town.mmp" becomes "town" and is loaded from "Data/town". The stripped name
        // is kept in m_strMapName for the "field" check in the reader overload.
        m_strMapName = m_strMapName.Replace(".mmp", string.Empty);
        string strMap = "Data/" + m_strMapName;

        Debug.Log("strMap = " + strMap);
        TextAsset text = Resources.Load<TextAsset>(strMap);

        MemoryStream stream = new MemoryStream(text.bytes);
        using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
        {
            // The bool result of the reader overload is not passed on; this method returns true
            // once reading completes.
            Load(br, bInit);
        }

        return true;
    }

    public virtual bool Load(System.IO.BinaryReader br, bool bInit)
    {
        // The face count is reset before this map's face list is collected below.
        m_nRegistFace = 0;    // 登録された顔数

        try
        {
            // A leading double is read and discarded.
            Conv.ReadDouble(br);
            m_strAreaName = Conv.ReadStr(br);
            m_strBgm = Conv.ReadStr(br);
            m_clrBkgnd = Conv.ReadColor(br);
            m_strMapChip = Conv.ReadStr(br);
            m_strMapChip2 = Conv.ReadStr(br);
            m_strCharaChip = Conv.ReadStr(br);
            m_strBigCharaChip = Conv.ReadStr(br);
            m_sizeMapCell = Conv.ReadSize(br);
            m_sizeMapCell2 = Conv.ReadSize(br);
            m_sizeCharaCell = Conv.ReadSize(br);
            for (int i = 0; i < 2; i++) { m_ChrAction[i] = Conv.ReadInt(br); }
            m_nChrArea = Conv.ReadInt(br);
            m_sizeMap = Conv.ReadSize(br);

            // マップバッファ読み込み
            byte[] work = br.ReadBytes(m_sizeMap.cx * 2 * m_sizeMap.cy * 2 * 2);
            m_MapData = new short[m_sizeMap.cy * 2, m_sizeMap.cx * 2];
            int w = 0;
            for (int y = 0; y < (m_sizeMap.cy * 2); y++) {
                for (int x = 0; x < (m_sizeMap.cx * 2); x++) {
                    m_MapData[y, x] = BitConverter.ToInt16(work, w);
                    w += 2;
                }
            }

            // 上層レイヤーセットされているIDと参照しているパーツ
            m_UpperData = new byte[m_sizeMap.cy, m_sizeMap.cx];
            // The upper layer has one byte per map cell, stored row by row.
            work = br.ReadBytes(m_sizeMap.cx * m_sizeMap.cy);
            w = 0;
            for (int y = 0; y < m_sizeMap.cy; y++) {
                for (int x = 0; x < m_sizeMap.cx; x++) {
                    m_UpperData[y, x] = work[w++];
                }
            }

            // 歩いた後
            m_nMinFree = Conv.ReadInt(br);
            m_nMaxFree = Conv.ReadInt(br);

            // Without bInit, the existing footprint buffer is kept as it was, so walked cells
            // survive a reload.
            if (bInit) {
                if (m_nMinFree != 0 || m_nMaxFree != 0) {
                    // 歩いた後管理バッファ作成
                    m_AsiatoData = new bool[m_sizeMap.cy, m_sizeMap.cx];
                    for (int i = 0; i < m_sizeMap.cy; i++) {
                        for (int j = 0; j < m_sizeMap.cx; j++) {
                            m_AsiatoData[i, j] = false;  // リセット
                        }
                    }
                }
                else {
                    m_AsiatoData = null;
                }
            }

            // エメラルド（セーブポイント）位置
            m_EmergeData = new byte[m_sizeMap.cy, m_sizeMap.cx];
            work = br.ReadBytes(m_sizeMap.cx * m_sizeMap.cy);
            w = 0;
            for (int y = 0; y < m_sizeMap.cy; y++) {
                for (int x = 0; x < m_sizeMap.cx; x++) {
                    m_EmergeData[y, x] = work[w++];
                }
            }

            // エリア領域
            m_AreaData = new byte[m_sizeMap.cy, m_sizeMap.cx];	// 初期化
            work = br.ReadBytes(m_sizeMap.cx * m_sizeMap.cy);
            w = 0;
            for (int y = 0; y < m_sizeMap.cy; y++) {
                for (int x = 0; x < m_sizeMap.cx; x++) {
                    m_AreaData[y, x] = work[w++];
                }
            }

            // The event table is given the map size before it loads its own section.
            m_EventCtr.SetMapSize(m_sizeMap);
            // A failed event load is only traced; reading continues with the face list.
            if (!m_EventCtr.Load(br)) {
                C.Trace("Loadでエラー発生 ＜Map.Load＞\n");
            }

            // 顔フラグを見て、画像ファイルをロード
            bool[] bFaceTbl = m_EventCtr.GetFaceTbl();
            // The face flag table is indexed up to FaceCtr.MAX_FACE entries. m_strFace has only 10
            // slots, so more than 10 flagged faces overruns it. The ASSERT below only reports this
            // after the write has already happened.
            for (int i = 0; i < FaceCtr.MAX_FACE; i++) {
                if (bFaceTbl[i]) {

                    // The face's nPos is set to its slot in m_strFace, which Ready also uses as
                    // the index into m_FaceSpriteTbl.
                    Face face = m_FaceCtr.GetRealFace(i);
                    m_strFace[m_nRegistFace] = face.strFileName;
                    face.nPos = m_nRegistFace;

                    // 読み込んだグラフィック数＋１
                    m_nRegistFace++;
                    C.ASSERT(m_nRegistFace <= FaceCtr.MAX_REGIST_FACE);
                }
            }

            // シーン文字列読み込み
            Text scene = new Text(MAX_SCENE);
            // The scene strings are read into a local and discarded.
            scene.Load(br);

            // 表示側の限界　マップサイズから表示サイズを引く
            m_ptLimit = new Point(m_sizeMap.cx - m_sizeView.cx, m_sizeMap.cy - m_sizeView.cy);
        }
        catch (System.Exception)
        {
            // Any read error returns false before the speeds, event IDs and chip tables are
            // updated, so those keep their values from the previous map.
            Debug.Log("File Read Error");
            return false;
        }

        // Any map name containing "field" moves at 2.8125, three quarters of the usual 3.75. The
        // event speed is not changed here.
        if (m_strMapName.IndexOf("field") >= 0) {
            m_InitialChrDot = m_ChrDot = 2.8125f;			   // 移動量
            m_InitialMapDot = m_MapDot = m_NowMapDot = 2.8125f; // 移動量
        }
        else {
            m_InitialChrDot = m_ChrDot = 3.75f;			   // 移動量
            m_InitialMapDot = m_MapDot = m_NowMapDot = 3.75f; // 移動量
        }

        // -1 means no event is currently under the character or the first party member.
        m_nCharaEventID = -1;			// キャラの上に乗った場所にあるセットされたイベントのID
        m_ptCharaEvent = new Point(0, 0);	// キャラの上に乗った場所にあるセットされたイベントの座標
        m_nPartyEventID = -1;			// パーティ1番目の上に乗った場所にあるセットされたイベントのID
        m_ptPartyEvent = new Point(0, 0);	// パーティ1番目の上に乗った場所にあるセットされたイベントの座標

        // SetCellTbl copies from both movability tables, so it must run after both loaders
        // succeed.
        if (!LoadMapChipInfo()) return false;                       // マップチップ情報取得
        if (!LoadMapChipInfo2()) return false;                      // マップチップ２層目情報取得
        SetCellTbl();   // セルに移動可能フラグを設定

        return true;
    }

    /**
     * マップチップ情報取得
     */
    public bool LoadMapChipInfo() {

        string strFile;
        // For example, a chip sheet "town.png" gives the asset path "Move/town". If that asset is
        // missing, text is null and text.bytes throws outside the try, so the exception reaches
        // the caller instead of a false return.
        strFile = "Move/" + m_strMapChip;
        strFile = strFile.Replace(".bmp", string.Empty);
        strFile = strFile.Replace(".png", string.Empty);

        TextAsset text = Resources.Load<TextAsset>(strFile);

        MemoryStream stream = new MemoryStream(text.bytes);
        using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
        {
            try
            {
                // 1024個分の int値を読み込み
                byte[] jmp = br.ReadBytes(CELL_MAX * 4);
                // A nonzero int marks the cell as passable. If the file is shorter than CELL_MAX *
                // 4 bytes, ReadBytes returns fewer bytes, ToInt32 throws, and the catch returns
                // false.
                for (int i = 0; i < CELL_MAX; i++) m_bMoveTbl[i] = BitConverter.ToInt32(jmp, i * 4) != 0 ? true : false;

                m_nBkgndNum = Conv.ReadInt(br);	// 背景数

                // File layout after the movability flags: a background count, MAX_BKGND strings,
                // five unused ints, a CELL_MAX-byte background table, and 4096 skipped bytes.
                for (int i = 0; i < C.MAX_BKGND; i++) m_strBkgnd[i] = Conv.ReadStr(br);	//背景イメージ用の文字列

                for (int i = 0; i < 5; i++) Conv.ReadInt(br);

                m_byBkgndTbl = br.ReadBytes(CELL_MAX);		    // 背景テーブル
                br.ReadBytes(4096);
            }
            catch (System.Exception)
            {
                C.Trace("File Read Error <Map.LoadMapChipInfo>\n");
                return false;
            }
        }
        return true;
    }

    /**
     * マップチップ情報取得２層目
     */
    public bool LoadMapChipInfo2() {

        string strFile;
        strFile = "Move/" + m_strMapChip2;
        strFile = strFile.Replace(".bmp", string.Empty);
        strFile = strFile.Replace(".png", string.Empty);

        TextAsset text = Resources.Load<TextAsset>(strFile);

        MemoryStream stream = new MemoryStream(text.bytes);
        using (System.IO.BinaryReader br = new System.IO.BinaryReader(stream))
        {
            try
            {
                //２５６個分の int値を読み込み
                byte[] jmp = br.ReadBytes(CELL_MAX2 * 4);

                // The raw ints are kept rather than reduced to bool, because a second-layer value
                // of 2 is treated differently by RefreshUpper.
                for (int i = 0; i < CELL_MAX2; i++) m_nMoveTbl2[i] = BitConverter.ToInt32(jmp, 4 * i);
            }
            catch (System.Exception) {
                C.Trace("ファイル読み込みエラー発生 <Map.LoadMapChipInfo2>\n");
                return false;
            }
        }

        return true;
    }

    /**
     * 顔の絵をよみこむ
     */
    void SetFaceSprite(Sprite[][] table, int nID, string strFace) {
        string work;
        work = strFace;

        // Only ".png" is stripped here, while map chip paths also strip ".bmp".
        work = work.Replace(".png", string.Empty);
        table[nID] = Resources.LoadAll<Sprite>(work);
    }

    /**
     * 描画リフレッシュ
     */
    public virtual void Refresh() {
        // The base layer is drawn before the upper layer.
        RefreshMap();
        RefreshUpper();
    }

    /**
     * マップのみ描画リフレッシュ
     */
    public virtual void RefreshMap() {

        // Covers (cx + 2) × (cy + 2) view cells, from -1 to the view size on each axis. Cells
        // outside the map are skipped, so their grid object keeps the sprite it had before.
        Point pt = new Point();
        {
            int id;
            // スクリーンループ。-1は描画のずれ幅の調整のため
            for (int j = -1; j <= m_sizeView.cy; j++) {
                for (int i = -1; i <= m_sizeView.cx; i++) {

                    // チップ参照のためのマップバッファ
                    pt.x = m_ptLeftup.x + i;
                    pt.y = m_ptLeftup.y + j;

                    if (pt.x >= 0 && pt.x < m_sizeMap.cx
                        && pt.y >= 0 && pt.y < m_sizeMap.cy) {

                        // The modulo removes the flag offsets, for example 5012 becomes 12.
                        id = m_MapData[pt.y * 2, pt.x * 2] % 5000;

                        // 表示チップ用セッター
                        SetMap(i, j, id); // 表示チップ

                    }
                }
            }
        }
    }

    /**
     * 上層レイヤー描画リフレッシュ
     */
    public virtual void RefreshUpper() {
        // Every visible upper chip is marked during the loop; RemoveNonCheckUpper then handles the
        // chips that were not marked this pass.
        Point pt = new Point();
        // アップパーチェックをリセット
        m_UpperManager.ResetUpperCheck();

        {
            int id;
            // スクリーンループ。-1は描画のずれ幅の調整のため
            for (int j = -1; j <= m_sizeView.cy; j++) {
                for (int i = -1; i <= m_sizeView.cx; i++) {

                    // チップ参照のためのマップバッファ
                    pt.x = m_ptLeftup.x + i;
                    pt.y = m_ptLeftup.y + j;

                    if (pt.x >= 0 && pt.x < m_sizeMap.cx && pt.y >= 0 && pt.y < m_sizeMap.cy) {

                        // 上層レイヤーセットされているIDを取得
                        id = m_UpperData[pt.y, pt.x];

                        if (id != NO_UPPER) {
                            // Chips whose second-layer move value is 2 (MOVE_ALWAYS) are not added
                            // to the upper layer.
                            if (m_CellTbl2[id].move != 2) {
                                // 上層レイヤーをセット
                                m_UpperManager.AddUpper(pt.x, pt.y, id);
                            }
                        }

                        // 歩いた後　足元レイヤー
                        if(m_AsiatoData != null){
                            if (m_AsiatoData[pt.y, pt.x])
                                m_AsiatoManager.AddAsiato(pt.x, pt.y);
                        }
                    }
                }
            }
        }
        //上層において配置しなかった上層チェックがついていたら普通の表示。これにより、配置されていない上層に関しては表示されるわけです。
        m_UpperManager.RemoveNonCheckUpper();

        // 描く状態にするまえに画面外の歩いた後消去
        RECT viewP = new RECT(m_ptLeftup.x - 1, m_ptLeftup.y - 1, m_ptLeftup.x + m_sizeView.cx, m_ptLeftup.y + m_sizeView.cy);
        // The rectangle matches the looped range. With m_ptLeftup (10, 55) and a 7 × 9 view, it
        // runs from (9, 54) to (17, 64).
        if (m_AsiatoData != null) m_AsiatoManager.RemoveOutRangeAsiato(viewP);
    }

    /**
     * キャラの位置（オフセット）
     */
    public Vector2 GetPosition(Unit unit) {
        // Only the returned value is changed; the unit's transform is not moved. For example, with
        // m_ptLeftup (10, 55), a view height of 9 and a unit at (12, 58), this returns (2, 9 - 3 -
        // 1 = 5) plus the view offset.
        Vector2 vector = unit.GameObject.transform.position;

        // 左端からの移動のため m_ptLeftup 分引く
        vector.x = (unit.X - m_ptLeftup.x);
        vector.y = (m_sizeView.cy - (unit.Y - m_ptLeftup.y)) - 1;

        // 画面が動いたときも動かす
        vector.x += m_ptView.x;
        vector.y += m_ptView.y;

        return vector;
    }

    /**
     * 足跡の位置（オフセット）
     */
    public Vector2 GetAsiatoPos(Unit unit) {
        // Same mapping as GetPosition, shifted by (0.35, 0.5) so the footprint sits inside the
        // cell.
        Vector2 vector = unit.GameObject.transform.position;

        // 左端からの移動のため m_ptLeftup 分引く
        vector.x = (unit.X - m_ptLeftup.x);
        vector.y = (m_sizeView.cy - (unit.Y - m_ptLeftup.y)) - 1;

        // 画面が動いたときも動かす
        vector.x += m_ptView.x + 0.35f;
        vector.y += m_ptView.y + 0.5f;

        return vector;
    }

    /**
     * 表示マップ位置設定
     */
    public virtual void SetMap(int x, int y, int nCell) {
        // x and y are view coordinates starting at -1, so both are shifted by one. nCell must be
        // below the number of sprites loaded into m_Cell.
        var map = m_Map[y + 1, x + 1];
        map.GetComponent<SpriteRenderer>().sprite = m_Cell[nCell];
    }

    /**
     * セル情報テーブルの初期化
     */
    public void SetCellTbl() {

        // Each entry's chip number equals its index, no event is set, and move is 1 for passable
        // or 0 for blocked, taken from m_bMoveTbl.
        for (int i = 0; i < CELL_MAX; i++)
        {
            m_CellTbl[i].bmp = i;						//チップ番号設定
            m_CellTbl[i].evt = 0;						//イベント無し指定
            m_CellTbl[i].move = (m_bMoveTbl[i]) ? 1 : 0;
        }

        // The second-layer move value is copied as read (0, 1 or 2).
        for (int i = 0; i < CELL_MAX2; i++) {
            m_CellTbl2[i].bmp = i;						//チップ番号設定
            m_CellTbl2[i].evt = 0;						//イベント無し指定
            m_CellTbl2[i].move = m_nMoveTbl2[i];
        }
    }

    /**
     * セルＩＤ取得
     */
    public int GetCellID(int x, int y) {
        // x and y are map-cell coordinates, doubled to index the base buffer. 10000 and above is
        // reduced modulo 10000, and 5000 to 9999 has 5000 subtracted: 10007 and 5007 both give 7,
        // and 7 stays 7.
        int id = m_MapData[y * 2, x * 2];
        if (id >= 10000) id %= 10000;   // 5000,10000 フラグは削除
        else if (id >= 5000) id -= 5000;
        return id;
    }

}
