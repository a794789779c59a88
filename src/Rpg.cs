/*
 * Holds the shared state of the Rpg partial class, its direction and limit constants, its
 * read-only accessors, and its one-time setup in Awake. The fields cover map position and
 * scrolling, the player and party, event scripting, menus, status pages, on-screen images and ads,
 * and the other Rpg methods read and write them. Awake must run base.Awake first because
 * everything after it hangs off m_MainPack. It then builds the managers, loads sprite sheets from
 * Resources, creates hidden GameObjects to be shown later, fills the direction table and calls
 * Initialize. Only after that does it register and start the banner and full-screen ads.
 */
using UnityEngine;

public partial class Rpg : Map
{
    private AsyncOperation m_Async;

    // Spriteデータ
    private Sprite[] m_CharaCell;
    private EventManager m_EventManager;
    private ThroughManager m_ThroughManager;
    private MiniMapManager m_MiniMapManager;
    private RouteManager m_RouteManager;
    private Size m_sizeEmotionCell = new Size(15, 10);
    private Sprite[] m_EmotionCell;
    private EmotionManager m_EmotionManager;
    private Size m_sizeSkillCell = new Size(10, 2);
    private Sprite[] m_SkillCell;
    private Sprite[] m_IconCell;

    // 戦闘関係
    private GameObject m_BattlePack;
    private Battle m_Battle;

    // GUI
    private GameObject m_GamePad;
    private GameObject m_PadMenu;
    private TextGUI m_NameGUI = new TextGUI();
    /// <summary>
    /// Sized by LABEL_NUM (26); every slot stays null until the loop in Awake fills it with a new
    /// TextGUI.
    /// </summary>
    private TextGUI[] m_TextGUI = new TextGUI[LABEL_NUM];
    private string[] m_strDrawText = new string[3];
    /// <summary>
    /// Five styles, indexes 0 to 4, each created empty in Awake.
    /// </summary>
    private GUIStyle[] m_styleText = new GUIStyle[5];
    private GameObject m_UnderImage;
    private GameObject m_Frame;
    private Sprite m_FrameSprite;
    private GameObject m_FaceFrame;
    private Sprite m_FaceFrameSprite;
    private GameObject m_Face;
    private GameObject m_Tap;
    private Sprite[] m_sptTap;
    private bool m_bGoalIn;
    private int m_nTap;
    private float m_fTapTime;
    private bool m_bTapEvent;
    private float m_fTapEventTime;
    private Vector2 m_ptDrawText;
    private TextGUI m_MenuTopicGUI = new TextGUI();
    private GUIStyle m_styleMenuTopic = new GUIStyle();
    private Vector2 m_ptMenuTopic;
    private int m_nTextPos;      //!< テキスト描写先頭位置
    private int m_nTextLine;     //!< テキスト行数
    /// <summary>
    /// Error display state: Awake gives m_styleError a 1x1 red texture at 60% alpha as its
    /// background, and sets m_clrError to white for the text.
    /// </summary>
    private float m_fErrorTime = 0.0f;
    private Color m_clrError = new Color();
    private TextGUI m_ErrorGUI = new TextGUI();
    private GUIStyle m_styleError = new GUIStyle();

    private string m_strGuid;
    private Event m_Chara;
    /// <summary>
    /// Fixed at three slots to match MAX_PARTY_NUM. Awake creates Event objects only for indexes
    /// below m_nPartyNum as it stands at that moment; the other slots stay null until something
    /// assigns them.
    /// </summary>
    private Event[] m_Party = new Event[3];
    /// <summary>
    /// Awake sets this to (0, 0). GetNowView subtracts m_ptLeftup from it to get a screen-relative
    /// cell.
    /// </summary>
    private Point m_ptNow;            //!< マップ位置
    private Point m_ptNew;
    private Point m_ptPre;
    /// <summary>
    /// Set in Awake to SCROLL_AREA_CX by SCROLL_AREA_CY, giving 3 by 4 cells.
    /// </summary>
    private Size m_sizeScrollArea;
    private int m_nPreSmooth = 4;        //!< スクロールスムーズ値
    private bool m_bCharaMove;
    private int[] m_KeyState = new int[7];
    /// <summary>
    /// Holds one of the direction constants; STOP (8) means no movement.
    /// </summary>
    private int m_Move = STOP;
    private int m_MapMove = STOP;
    private bool m_bAutoMoveMap;
    /// <summary>
    /// Last facing direction; it starts as DOWN.
    /// </summary>
    private int m_OldDir = DOWN;
    private Point2 m_ptSlip = new Point2(0, 0);

    private Point m_ptReferModify = new Point();

    private bool m_bChrForward;
    private int m_nPartyNum;
    private Point[] m_ptParty = new Point[3];
    private Point2[] m_ptPartySlip = new Point2[3];
    private Point[] m_ptPartyDiff = new Point[3];
    private int[] m_PartyMove = new int[3];
    private bool m_bMoveLapParty;
    private int m_nTempPt;            //!< 仮ポイント(ラストまで書き込まれたままのCODEで停止を防ぐ為)
    /// <summary>
    /// -1 means no event is captured.
    /// </summary>
    private int m_nCaptureEvent = -1;
    private int m_nPattern;
    private int[] m_nTempEventPt = new int[2];          //!< 仮ポイント(イベントターン用)
    private int[] m_nEventPattern = new int[2];
    private int[] m_nHoldEventPattern = new int[2];
    private int[] m_nHoldTempEventPt = new int[2];
    private int m_nNowChara;
    private int m_nMoveStep;
    private int m_nMoveNow;
    private int m_nEmergeCount;
    private bool m_bExecLoop;
    private CharaCtr m_CharaCtr = new CharaCtr();
    private bool m_bStopScroll;
    private bool m_bStartBattle;
    private Enemy.TYPE m_EnemyType;
    private int[] m_nEnemyID = new int[2];
    private bool m_bInitLoad = true;            //!< 最初のロードかどうか
    private int m_nRevivalType;                 //!< 復活地点の種類(-1→復活ポイントなし)
    private int m_nRevivalID;
    private int m_nRevivalDIR = DOWN;
    private Point m_ptRevivalDiff;
    private string m_strPurpose = string.Empty;
    /// <summary>
    /// -1 means no escape party is set.
    /// </summary>
    private int m_nEscapeID = -1;              //!< 脱出パーティ
    private int m_nEscapeDIR = DOWN;
    private int m_nWarpNum;                     //!< ワープ数
    /// <summary>
    /// Room for 30 entries; m_nWarpNum holds how many are in use.
    /// </summary>
    private int[] m_WarpTbl = new int[30];        //!< ワープ変更テーブル
    private bool m_bLimitWarp;                  //!< ワープ制限
    private int m_nNullCell;                    //!< ワンタイム時に消した画像番号
    private string m_strUnderImage = string.Empty;
    private int m_nLastSave;                    //!< ラストロード番号(SaveLoad時に使用)
    private GameObject m_Toggle;
    private Sprite[] m_sptToggle;
    private bool m_bToggle;
    private bool m_bToggleON;
    private GameObject[] m_Radio = new GameObject[2];
    private Sprite[] m_sptRadio;
    private string m_strRadio = string.Empty;
    private bool m_bRadio;
    private Point[] m_ptRadio = new Point[2];
    private int m_nSelRadio;
    private Event[] m_ElsePT = new Event[2];
    private int m_nCodeNum;                     //!< 改行CODE数
    private string[] m_strCode = new string[C.MAX_CODE];
    private int[] m_nReserved = new int[C.RESERVED_NUM];
    private string[] m_strReserved = new string[C.RESERVED_STR];
    // ピンチ状態管理用
    bool m_bPinch;
    float m_fPinchTime;
    float m_fPinchDist;
    PINCH m_PinchState;
    bool m_bTouchOK;

    // 状態
    private STATE m_State;
    private int m_nStep;
    private float m_fTime;
    private int m_nLoadType;
    private bool m_bStopExec;

    // デバッグ用
    private float s_RenderTextTime;
    private int s_nPre;
    private bool bModify;
    private float s_PassCharaTime;
    private float s_LastCharaTime;
    private float s_PassEventTime;
    private float s_LastEventTime;
    private float s_PassMapTime;
    private float s_LastMapTime;
    private float s_CheckPtnChara;
    private int s_nChrMove;
    private int s_nTestCmd;
    private int s_nTestCmd2;

    // メニュー
    private Menu[] m_Menu = new Menu[5];
    private int[] m_DepthTbl = new int[5];
    private int m_nDepth;
    /// <summary>
    /// -1 means no item is selected; the same sentinel is used by m_nTreasurePos, m_nEnhance and
    /// m_nSelEquip.
    /// </summary>
    private int m_nSelItem = -1;           //!< 選択アイテム
    private Menu m_CheckMenu;                   //!< 確認メニュー
    private Menu m_SelMenu;                     //!< 選択メニュー
    private int m_nSellKind;                    //!< 売るアイテムの種類
    private int m_nSellNum;                     //!< 売るアイテムの番号
    private int m_nSellMoney;                   //!< 売るアイテムの値段
    private bool m_bEraseText = true;
    private bool m_bMenuClip;                   //!< メニュークリップ
    private int m_nMenuData;                    //!< メニューデータ
    private int m_nMenuTest;                    //!< メニューテスト
    private int m_nTestArea;                    //!< テスト範囲
    private bool m_bGameEnd;                    //!< ゲーム終了
    private GameObject[] m_Purpose = new GameObject[2];               //!< メニュー目的
    /// <summary>
    /// Caps the number of left-page strings; m_strLeftPage is sized by it.
    /// </summary>
    const int MAX_LEFT_PAGE = 10;
    private string[] m_strLeftPage = new string[MAX_LEFT_PAGE];
    private int m_nLeftPageNum;
    private int m_nNowLeftPage;
    private Button m_Button;
    private int m_nTreasurePos = -1;       //!< 宝箱の位置
    private GameObject m_MenuBkgnd;             //!< メニューの背景
    private Sprite[] m_sptMenu;                 //!< メニュー用のSprite
    private Sprite[] m_sptMenuSys;              //!< メニュー用のSprite
    private Sprite[] m_sptScroll;               //!< スクロールバー用のSprite
    /// <summary>
    /// This array and the next six each have 100 entries that run in parallel, so index i in each
    /// describes the same menu row.
    /// </summary>
    private ITEM_UNIT[] m_EquipItemTbl = new ITEM_UNIT[100];
    private string[] m_strMenu = new string[100];
    private Sprite[] m_sptMenuIcon = new Sprite[100];
    private string[] m_strMenuAdd = new string[100];
    private int[] m_nMenuMark = new int[100];
    private bool[] m_bMenuDisable = new bool[100];
    private int[] m_nMenuColor = new int[100];
    /// <summary>
    /// Three cursor textures, loaded in Awake from Menu/cursor0 to Menu/cursor2 and handed to every
    /// Menu and to the Button.
    /// </summary>
    private Texture2D[] m_texCursor = new Texture2D[3];
    /// <summary>
    /// Color takes channels from 0 to 1, so each 0-255 byte is divided by 255. For example, 251/255
    /// gives about 0.984 for blue.
    /// </summary>
    private Color m_clrMenu = new Color(86.0f / 255.0f, 115.0f / 255.0f, 251.0f / 255.0f);  // ウィンドウ背景色（メニュー用）
    private Sprite[] m_sptSystem;
    /// <summary>
    /// MAX_SYSTEM (35) objects, each created in Awake with an empty, disabled SpriteRenderer.
    /// </summary>
    private GameObject[] m_System = new GameObject[MAX_SYSTEM];
    private Sprite[] m_sptTab;                  //!< タブ
    private Rect[] m_rcTab = new Rect[3];

    private Sprite[] m_sptBorder;               //!< 枠
    private Sprite[] m_sptEnhance;              //!< 能力の強化
    private Sprite[] m_sptEnhance2;             //!< 能力の強化
    RECT[] m_rcSysFocus = new RECT[5];          //!< 横へ移動する項目の範囲を求め判定する
    // 番号
    private GameObject[] m_ChangeNum = new GameObject[2];
    private bool m_bChangeNum;
    // ゲージ
    private GameObject[] m_Gage = new GameObject[3];
    private bool m_bNormalGage = true;         //!< 通常ゲージと検証用MAXゲージのどちらを使うか
    // あしあと
    private GameObject m_Asiato;
    private bool m_bAsiatoON;
    // 背景
    private Sprite[] m_sptBkgnd;
    // メルド用
    private Rect[][] m_rcSysWorld = new Rect[5][];
    private int m_nNextMinFree;         //!< 獲得可能ステータスポイント残数の次の最小値
    private int m_nFreePlus;            //!< 最小値-残数のプラス値(減る時の数値処理に使う為)
    private int[] m_StoreItemTbl = new int[MAX_STORE_ITEM];
    /// <summary>
    /// MAX_NUM_SPT (5) slots. Awake pairs each slot i with the sprite sheet Num/num i stored in
    /// m_sptNum[i].
    /// </summary>
    private NumSPT[] m_NumSPT = new NumSPT[MAX_NUM_SPT];
    private Sprite[][] m_sptNum;

    private bool m_bStatus;                 //!< ステータスページ
    private bool m_bEnhance;                //!< 能力強化
    private int m_nStatusPage;              //!< ステータスページの位置
    private int m_nLabelNum;                //!< ラベルの数
    private int m_nStoreItem;               //!< お店のアイテム数
    private int m_nEnhance = -1;       //!< 能力強化
    private int m_nStoreSelNum;             //!< お店のアイテムのカーソル番号
    private int m_nSelEquip = -1;      //!< 装備アイテム
    private bool m_bStoreWeapon;            //!< 武器（武器屋）
    private int m_nEnhancePer = 100;            //!< 強化の倍率
    private int m_nPricePer = 100;              //!< 値段の倍率
    private bool m_bMeldEquip;                  //!< メルトダウン装備
    private bool m_bMeldSave;                   //!< メルトダウンセーブ

    #region 敵の生成
    /// <summary>
    /// The count of used entries in the two parallel arrays below, which hold at most MAX_MAP_ENEMY
    /// (15) entries.
    /// </summary>
    public int m_nEnemyNum = 0;
    public GameObject[] m_EnemyPrefab = new GameObject[MAX_MAP_ENEMY];
    public string[] m_strEnemyPrefab = new string[MAX_MAP_ENEMY];
    #endregion

    private NamePad m_NamePad;
    private TouchScreenKeyboard m_Keyboard;

    private bool m_bDontResetImage;             //!< イメージの再描画をしない
    private bool m_bJudgeFlag;                  //!< 判定
    private int m_nLocalCount;                  //!< カウンタセーブ用

    // 広告
    private int m_nBannerID;
    private float m_fFullAdTime = -180f;

    // 画像
    private GameObject[] m_GameImage = new GameObject[MAX_IMAGE];
    private int[] m_nFadeAlpha = new int[MAX_IMAGE];
    private int[] m_nFadeAlpha2 = new int[MAX_IMAGE];
    private float[] m_FadeImageTime = new float[MAX_IMAGE];
    private float[] m_StartImageTime = new float[MAX_IMAGE];

    // FileInfo用
    private FileInfo m_FileInfo = new FileInfo();
    private string m_strNowBgm = string.Empty;
    private int[] m_Count = new int[10];
    private bool m_bBattleWin = true;
    private GameObject[] m_Image = new GameObject[2];
    private Node[] m_JumpTbl = new Node[100];
    private Event m_Event;
    private Event m_ShowEvent;          //!< 表示イベント
    private Event m_PickEvent;
    private float m_Wait;
    private float m_WaitStart;
    private Node m_Now;
    private Node m_Pre;
    private Node m_Keep;
    private MoveEventCtr m_MoveEventCtr;
    private UndoDirCtr m_UndoDirCtr;

    // イベント
    private Point[] m_ptTemp = new Point[10];
    private Point2[] m_ptTemp2 = new Point2[10];
    private Vector2[] m_vtTemp = new Vector2[10];
    private int[] m_nTemp = new int[10];
    private bool[] m_bTemp = new bool[10];

    // CheckPt検証関数
    private float[] s_CheckPtnEvent = new float[2];

    // 疑似暗転タイム
    private float SLIP = 0.04f;
    private float SLIP_TIME = 0.1f;

    // マップ番号(0か1の二択)
    private int[] s_Buffer = new int[4] { 0, 0, 0, 0 };

    // マップ経路
    private int[] s_MapPath = new int[50];

    // 起動イベント位置
    private Point s_ptBootEvent = new Point(-1, -1);

    // 画面向き
    private int s_Dir = STOP;

    // 向き
    private Point[] m_ptDir = new Point[8];
    #region 定数周り
    /// <summary>
    /// Indexes 0 to 3 are the four straight directions going clockwise from up, and 4 to 7 are the
    /// diagonals. STOP (8) lies one past the end of m_ptDir, so it must never be used to index that
    /// table.
    /// </summary>
    public const int UP = 0;
    public const int RIGHT = 1;
    public const int DOWN = 2;
    public const int LEFT = 3;
    public const int UP_RIGHT = 4;
    public const int DOWN_RIGHT = 5;
    public const int DOWN_LEFT = 6;
    public const int UP_LEFT = 7;
    public const int STOP = 8;

    // スクロール可能限界マス数
    const int SCROLL_AREA_CX = 3;
    const int SCROLL_AREA_CY = 4;

    const int CHARA_EVENT_ID = -10;
    const int PARTY_EVENT_ID = -11;

    const int CHARA_ID = -2;

    // 画像最大表示枚数
    const int MAX_IMAGE = 4;
    // システム画像
    const int MAX_SYSTEM = 35;
    // 数字表示
    const int MAX_NUM_SPT = 5;
    // ラベル
    const int LABEL_NUM = 26;
    // パーティ最大
    public const int MAX_PARTY_NUM = 3;
    // 特殊機能数
    const int VIEW_FUNC_NUM = 20;
    // イベント最大数
    const int MAX_EVENT = 1000;
    // キャラ最大数
    const int MAX_CHARA = 210;
    // ショップのアイテム数
    const int MAX_STORE_ITEM = 50;
    // アイテムアイコン
    const int MAX_ITEM_ICON = 400;
    // マップ上の敵の最大数
    const int MAX_MAP_ENEMY = 15;
    // フルスクリーン広告(IMOBILE)のスプライトのサイズ
    private const float FF_SCALE = 2.5f;

    // 広告ID
    private const string IMOBILE_BANNER_PID = "YOUR_PUBLISHER_ID";
    private const string IMOBILE_BANNER_MID = "YOUR_MEDIA_ID";
    private const string IMOBILE_BANNER_SID = "YOUR_BANNER_SPOT_ID";
    private const string IMOBILE_FULLSCREENAD_PID = "YOUR_PUBLISHER_ID";
    private const string IMOBILE_FULLSCREENAD_MID = "YOUR_MEDIA_ID";
    private const string IMOBILE_FULLSCREENAD_SID = "YOUR_FULLSCREEN_SPOT_ID";
#endregion

    /// <summary>
    /// Does no work; all setup is done in Awake.
    /// </summary>
    public Rpg() { }

    // 状態参照
    public STATE State { get { return m_State; } }
    public Point Now { get { return m_ptNow; } }
    public Point Next { get { return m_ptNew; } }
    public int Move { get { return m_Move; } }
    public Sprite[] CharaSprite { get { return m_CharaCell; } }
    public Sprite[] Border { get { return m_sptBorder; } }
    public Scene GetScene(int nID) { return m_Scene[nID]; }
    public Sprite[] GetScroll() { return m_sptScroll; }
    public Sprite GetItemIcon(int nID) { return m_IconCell[nID]; }
    public Sprite GetSkillIcon(int nID) { return m_SkillCell[nID]; }
    /// <summary> 視点番号座標を求める</summary>
    private Point GetNowView()
    {
        // With m_ptNow at (12, 7) and m_ptLeftup at (10, 5), the result is (2, 2), the cell
        // relative to the top-left of the view.
        return new Point(m_ptNow.x - m_ptLeftup.x, m_ptNow.y - m_ptLeftup.y);
    }
    /// <summary> 復帰 </summary>
    public void Playing()
    {
        // Returns the state to PLAYING without resetting any other field.
        m_State = STATE.PLAYING;
    }

    /// <summary> 初期化 </summary>
    override public void Awake()
    {
        // Must come first: every object created below depends on m_MainPack, and later steps use
        // m_sptGage, m_sptAsiato and m_TreasureCtr.
        base.Awake();

        // 宣言
        m_EventManager = new EventManager(m_MainPack, this);
        m_ThroughManager = new ThroughManager(m_MainPack, this);
        // RouteManager is built before MiniMapManager because the minimap manager takes it as a
        // constructor argument.
        m_RouteManager = new RouteManager(this);
        m_MiniMapManager = new MiniMapManager(m_MainPack, this, m_RouteManager);
        m_FrameSprite = Resources.Load<Sprite>("System/frame");
        m_FaceFrameSprite = Resources.Load<Sprite>("System/face_frame");

        // パッド
        m_GamePad = m_MainPack.transform.FindChild("GamePad").gameObject;
        m_PadMenu = m_GamePad.transform.FindChild("Pad_Menu").gameObject;

		// フレーム
        m_ptDrawText = new Vector2(-1.0f, -0.14f);
        m_ptMenuTopic = new Vector2(-1.0f, -1.39f);

		// 背景画像の描画オブジェクト生成
		m_UnderImage = new GameObject("UnderImage"); 

		m_Frame = new GameObject("Frame");
        m_FaceFrame = new GameObject("FaceFrame");
        m_Face = new GameObject("Face");
        m_Tap = new GameObject("Tap");

        // 表示オブジェクトをまとめる
        var obj = new GameObject("Common");
        obj.transform.parent = m_MainPack.transform;

        // リソースからスプライト作成
        var parent = m_MainPack.transform.FindChild("System");
        GameObject objParent;
        if (parent == null)
        {
            objParent = new GameObject("System");
            objParent.transform.parent = m_MainPack.transform;
        }
        else
        {
            objParent = parent.gameObject;
        }

        // 指マーク
        C.SetObject(m_Tap, null, 0, 0, 10);
        m_Tap.transform.parent = objParent.transform;
        // 指マーク用Sprite
        m_sptTap = Resources.LoadAll<Sprite>("Effect/Effect_p034s");

        // This sheet must be loaded before the SetIcon call below, which reads index 73 and so
        // needs at least 74 sprites.
        m_EmotionCell = Resources.LoadAll<Sprite>("System/emotion");
        m_EmotionManager = new EmotionManager(objParent, this);
        m_SkillCell = Resources.LoadAll<Sprite>("System/skill");
        m_IconCell = Resources.LoadAll<Sprite>("Item/item");

        // 背景画像
        C.SetObject(m_UnderImage, null, 0, 0, 0);
        m_UnderImage.transform.parent = m_MainPack.transform;

        // フレーム
        C.SetObject(m_Frame, m_FrameSprite, m_ptDrawText.x, m_ptDrawText.y, 11);
        C.SetObject(m_FaceFrame, m_FaceFrameSprite, -0.1f, 2.2f, 11);
        C.SetObject(m_Face, null, 0.0f, 2.3f, 12);

        // 透過
        C.SetAlpha(m_FaceFrame, 0.5f);

        m_Frame.transform.parent = obj.transform;
        m_FaceFrame.transform.parent = obj.transform;
        m_Face.transform.parent = obj.transform;

        for (int i = 0; i < LABEL_NUM; i++)
        {
            m_TextGUI[i] = new TextGUI();
        }

        // フォント制御
        for (int i = 0; i < 5; i++)
        {
            m_styleText[i] = new GUIStyle();
        }

        // A 1x1 texture used as a flat fill. Apply is required, because SetPixel alone does not
        // change what is drawn.
        Texture2D backTexture = new Texture2D(1, 1);
        Color backColor = new Color(1, 0, 0, 0.6f);
        backTexture.SetPixel(0, 0, backColor);
        backTexture.Apply();

        m_styleError.normal.background = backTexture;

        // エラーの文字色
        m_clrError = new Color(1, 1, 1);

        // プレイヤー
        m_Chara = new Event();
        for (int i = 0; i < m_nPartyNum; ++i)
        {
            m_Party[i] = new Event();
        }

        // メニュー用のマップを生成する座標
        m_ptNow = new Point(0, 0);

        // スクロール可能領域
        m_sizeScrollArea = new Size(SCROLL_AREA_CX, SCROLL_AREA_CY);

        m_MoveEventCtr = new MoveEventCtr();
        m_UndoDirCtr = new UndoDirCtr();
        m_CharaCtr.SetTreasureCtr(m_TreasureCtr);

        // メニュー用のSprite
        m_sptMenu = Resources.LoadAll<Sprite>("Menu/menu");
        m_sptMenuSys = Resources.LoadAll<Sprite>("Menu/sys");
        m_sptScroll = Resources.LoadAll<Sprite>("Menu/scroll");
        for (int i = 0; i < 3; i++)
        {
            m_texCursor[i] = Resources.Load<Texture2D>("Menu/cursor" + i);
        }

        // メニュー
        for (int i = 0; i < 5; i++)
        {
            // Five general menus, with the check menu, select menu and button below built from the
            // same sprites and cursors.
            m_Menu[i] = new Menu(m_MainPack, m_sptMenu, m_sptMenuSys, m_texCursor);
        }
        m_CheckMenu = new Menu(m_MainPack, m_sptMenu, m_sptMenuSys, m_texCursor);
        m_SelMenu = new Menu(m_MainPack, m_sptMenu, m_sptMenuSys, m_texCursor);
        m_Button = new Button(m_MainPack, m_sptMenu, m_sptMenuSys, m_texCursor);

        // 記事の目的
        var spt = Resources.LoadAll<Sprite>("System/purpose");
        for (int i = 0; i < 2; i++)
        {
            m_Purpose[i] = new GameObject("Purpose");
            m_Purpose[i].transform.parent = objParent.transform;
        }
        C.SetObject(m_Purpose[0], spt[0], 0.8f, 1.3f, 20);
        C.SetObject(m_Purpose[1], spt[1], 2.45f, 1.25f, 21);
        C.SetAlpha(m_Purpose[0], 0.9f);

        // メニューの背景
        m_MenuBkgnd = new GameObject("Menu Bkgnd");
        m_MenuBkgnd.transform.parent = objParent.transform;

		Texture2D tex;
        Sprite spr;

        tex = Resources.Load<Texture2D>("Image/raf");
        // Crops a 500x500 region starting at pixel (20, 100), so the texture must be at least 520
        // wide and 600 tall. The pivot (0, 0) is the bottom-left corner, and at 52 pixels per unit
        // the sprite spans about 9.6 world units.
        spr = Sprite.Create(tex, new Rect(20, 100, 500, 500), new Vector2(0, 0), 52.0f);
        C.SetObject(m_MenuBkgnd, spr, -1, 0, 10);

        // SpriteRenderer.color is a struct, so it is copied, its alpha is changed to 0.8, and then
        // it is assigned back; changing the copy alone would have no effect.
        var clr = m_MenuBkgnd.GetComponent<SpriteRenderer>().color;
        clr.a = 0.8f;
        m_MenuBkgnd.GetComponent<SpriteRenderer>().color = clr;

        // ステータスページ用
        m_sptSystem = Resources.LoadAll<Sprite>("System/sys");
        m_sptTab = Resources.LoadAll<Sprite>("System/tab");
        m_sptGage = Resources.LoadAll<Sprite>("System/gage");
        m_sptBorder = Resources.LoadAll<Sprite>("System/border");

        // 強化
        m_sptEnhance = Resources.LoadAll<Sprite>("System/enhance");
        m_sptEnhance2 = Resources.LoadAll<Sprite>("System/enhance2");

        // あしあと
        m_sptAsiato = new Sprite[3];
        for (int i = 0; i < 3; i++)
        {
            m_sptAsiato[i] = m_sptGage[i + 4];
        }
        // ミニマップにのみ表示
        m_MiniMapManager.SetIcon(m_sptAsiato[2],m_EmotionCell[73]);

        for (int i = 0; i < MAX_SYSTEM; i++)
        {
            m_System[i] = new GameObject("System");
            m_System[i].transform.parent = objParent.transform;
            m_System[i].AddComponent<SpriteRenderer>().sprite = null;
            m_System[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        // 番号用オブジェクト
        for (int i = 0; i < 2; i++)
        {
            // The names are fixed by index: 0 is always "Minus" and 1 is always "Plus".
            if (i == 0) m_ChangeNum[i] = new GameObject("Minus");
            else m_ChangeNum[i] = new GameObject("Plus");

            m_ChangeNum[i].transform.parent = m_MainPack.transform;
            m_ChangeNum[i].AddComponent<SpriteRenderer>().sprite = null;
            m_ChangeNum[i].GetComponent<SpriteRenderer>().enabled = false;
            m_ChangeNum[i].AddComponent<CircleCollider2D>().enabled = false;
        }

        // ゲージ用オブジェクト
        for (int i = 0; i < 3; i++)
        {
            m_Gage[i] = new GameObject("Gage");
            m_Gage[i].transform.parent = m_MainPack.transform;
            m_Gage[i].AddComponent<SpriteRenderer>().sprite = null;
            m_Gage[i].GetComponent<SpriteRenderer>().enabled = false;
        }

        // あしあと
        m_Asiato = new GameObject("Asiato");
        m_Asiato.transform.parent = m_MainPack.transform;
        m_Asiato.AddComponent<SpriteRenderer>().sprite = null;
        m_Asiato.GetComponent<SpriteRenderer>().enabled = false;
        var circle = m_Asiato.AddComponent<CircleCollider2D>();
        circle.enabled = false;
        circle.isTrigger = true;
        // The radius is half the width of the first footprint sprite, so that sprite must exist.
        // For a width of 0.64 the radius is 0.32 and the offset (0.32, -0.32) puts the circle's
        // center one radius right of and one radius below the object's position.
        circle.radius = m_sptAsiato[0].bounds.size.x / 2;
        circle.offset = new Vector2(circle.radius, -circle.radius);

		for (int i = 0; i < MAX_NUM_SPT; i++)
		{
			m_NumSPT[i] = new NumSPT(m_MainPack);
		}

		m_sptNum = new Sprite[MAX_NUM_SPT][];
		for (int i = 0; i < MAX_NUM_SPT; i++)
		{
			m_sptNum[i] = Resources.LoadAll<Sprite>("Num/num" + i);
		}

        // トグル
        {
            m_Toggle = new GameObject("Toggle");
            m_Toggle.transform.parent = m_MainPack.transform;
            m_Toggle.AddComponent<SpriteRenderer>().sprite = null;
            m_Toggle.GetComponent<SpriteRenderer>().enabled = false;
            // Reuses the circle variable. The toggle collider starts with zero radius and
            // disabled, so it cannot register hits until it is sized and enabled.
            circle = m_Toggle.AddComponent<CircleCollider2D>();
            circle.enabled = false;
            circle.isTrigger = true;
            circle.radius = 0.0f;
            circle.offset = new Vector2(0.0f, 0.0f);

            for (int i = 0; i < 2; i++)
            {
                m_Radio[i] = new GameObject("Radio" + i);
                m_Radio[i].transform.parent = m_MainPack.transform;
                m_Radio[i].AddComponent<SpriteRenderer>().sprite = null;
                m_Radio[i].GetComponent<SpriteRenderer>().enabled = false;
                // The radio colliders start disabled with zero size, like the toggle collider.
                var boxCol = m_Radio[i].AddComponent<BoxCollider2D>();
                boxCol.enabled = false;
                boxCol.isTrigger = true;
                boxCol.size = new Vector2(0.0f, 0.0f);
                boxCol.offset = new Vector2(0.0f, 0.0f);
            }
        }

        // 画像
        for (int i = 0; i < 2; i++)
        {
            m_Image[i] = new GameObject("Image");
            m_Image[i].transform.parent = obj.transform;
            C.SetObject(m_Image[i], null, 0, 0, 20);
        }

        // 変数初期化
        for (int i = 0; i < 5; i++)
        {
            m_ptTemp[i] = new Point();
            m_ptTemp2[i] = new Point2();
            m_vtTemp[i] = new Vector2();
        }

        // Y grows downward here: UP is (0, -1) and DOWN is (0, 1). For example, DOWN_RIGHT (5)
        // maps to (1, 1), so adding m_ptDir[dir] to a cell gives its neighbor in that direction.
        Point[] ptDir = new Point[8] { 
            new Point(0, -1), new Point(1, 0), new Point(0, 1), new Point(-1, 0),
            new Point(1, -1), new Point(1, 1), new Point(-1, 1), new Point(-1, -1) 
        };
        for (int i = 0; i < 8; i++)
        {
            m_ptDir[i] = ptDir[i];
        }

        // 初期化
        Initialize();


        // --- 広告 ---
        // 登録：バナー
        IMobileSdkAdsUnityPlugin.registerInline(IMOBILE_BANNER_PID,IMOBILE_BANNER_MID,IMOBILE_BANNER_SID);
        IMobileSdkAdsUnityPlugin.start(IMOBILE_BANNER_SID);
        // 登録：フルスクリーン
        IMobileSdkAdsUnityPlugin.registerFullScreen(IMOBILE_FULLSCREENAD_PID,IMOBILE_FULLSCREENAD_MID,IMOBILE_FULLSCREENAD_SID);
        IMobileSdkAdsUnityPlugin.addObserver(gameObject.name);
        IMobileSdkAdsUnityPlugin.start(IMOBILE_FULLSCREENAD_SID);
    }
}
