/*
 * Runs one battle screen as a per-frame state machine: Awake and Start build every sprite, gauge,
 * text style and helper object once, Reset(enemy, sprite) prepares a fight, and Update dispatches
 * on m_State each frame. A fight opens with a message, passes through START into IDLE, where TP,
 * slip damage and runaway timers tick while the bow, shield and enemy-action components play.
 * Items, skills and enemy skills all go through StartAction, which rolls hit and value, then runs
 * message, effect animation and result message in turn. A win goes through Finish, Result, an
 * optional Levelup screen and Cleanup, a loss through Lose; both end in the EndBattle coroutine,
 * which reactivates the main scene. Temporary stat offsets live in m_nChangeTbl and are summed by
 * the Get* helpers, and SetMain must supply the character, item and skill controllers before
 * Reset, or Reset falls back to test data.
 */
using UnityEngine;
using System.Collections;

public class Battle : MonoBehaviour {
	/// <summary>
	/// Gauge and side-menu sprites at fixed slots set up in Start: 0 and 1 are the player HP and TP
	/// fills, 6 and 8 the enemy HP and TP fills, 10 and 11 the left and right menu tabs, 12 and 13
	/// the sliding menu panels, 14 to 19 the last-boss hand gauges, 20 the runaway button and 21
	/// the runaway banner.
	/// </summary>
	private GameObject[]	m_System = new GameObject[MAX_SYSTEM];
	private GameObject[]	m_Error = new GameObject[MAX_ERROR];
	private GameObject[]	m_MenuObject = new GameObject[15];
	private GameObject[]	m_Result = new GameObject[MAX_RESULT];
	/// <summary>
	/// Constants may be used in the field initializers above, because C# resolves const values at
	/// compile time whatever their textual order.
	/// </summary>
	private const int MAX_SYSTEM = 22;
	private const int MAX_ERROR = 5;
	private const int MAX_MSG = 5;
	private const int MAX_RESULT = 22;
	private const int MAX_NUM_SPT = 11;
	private bool	m_bTest = false;
	
	private Game	m_Game;
	private Rpg		m_Rpg;
	private GameBow m_GameBow;
	private Shield	m_Shield;
	private GameObject	m_MainPack;
	private GameObject	m_ResultPack;
	private GameObject	m_Bkgnd;
	private GameObject	m_Frame;
	private GameObject	m_Lose;
	private GameObject	m_LoseBkgnd;
	private GameObject	m_LoseBkgnd2;
	private GameObject	m_LastBoss;
	
	private Vector2		m_vtBossScale;
	private bool	m_bLeftMenu = true;
	private Menu	m_Menu;
	private bool	m_bSideOK = false;
	private bool	m_bSideMenu = false;
	private bool	m_bRunaway = false;
	private bool	m_bRunBye = false;
	private float	m_fRunTime = 0f;
	private bool	m_bCanRunaway = true;
	private bool	m_bRunawayOK = true;
	private float	m_fRunAlpha = 0f;
	private bool	m_bRunPlus = false;
	private float	m_fRunAlphaTime = 0f;
	
	private float	m_fItemTime = 0f;
	/// <summary>
	/// Zeroed in Start and passed to m_Menu.Update on every frame that an open side menu is polled.
	/// </summary>
	private int[]	m_Key = new int[7];

	private	Sprite[]	m_sptBattle;
	private	Sprite[]	m_sptMenu;
	private	Sprite[][]	m_sptNum = new Sprite[6][];	// 0=HP,1=TP,2=Lv,3=Miss,4=Damage,5=Exp

	private enum STATE
	{
		IDLE,
		START,
		MSG_RUN,
		MSG_WAIT,
		EFFECT,
		LOSE,
		RESULT,
		LEVELUP,
		START_MENU,
		MENU,
		END_MENU,
		BOSS_START,
		CLEANUP,
		END,
	};
	private const int FADE_IN = 0;
	private const int FADE_OUT = 1;
	private STATE	m_State;
	private int		m_nStep;
	private float	m_fTime;
	private bool	m_bStart = false;
	private bool	m_bPlay = false;
	public  bool	m_bLose = false;
	private bool	m_bFinish = false;
	private bool	m_bLevelup = false;
	private bool	m_bEndBattle = false;
	/// <summary>
	/// Per-row disabled flags for the side menu; filled only for the skill list, where a row is
	/// disabled when current TP is below the skill's cost.
	/// </summary>
	private bool[]	m_Disable = new bool[64];
	private bool	m_bEventBattle = false;
	/// <summary>
	/// Trigger chances in percent, checked by IsHawkeye and IsCounter against Random.Range(0, 100);
	/// Reset caps them at 100, so 100 always succeeds and any value of 0 or below never does.
	/// </summary>
	private	int		m_nHawkeyePer = 0;
	private	int		m_nCounterPer = 0;
	
	private NumSPT	m_NumHP;
	private NumSPT	m_NumTP;
	private CharaCtr	m_CharaCtr;
	private Chara	m_Chara = null;
	private Enemy	m_Enemy = null;
	private ItemCtr	m_ItemCtr;
	private SkillCtr	m_SkillCtr;
	private Skill	m_Skill = null;
	/// <summary>
	/// Battle variant read in several places: 1 runs RunEvent after the opening message, 2 forces
	/// the hawkeye opener in START, and 3 revives the player after a loss even when Rpg.EndBattle
	/// returns false.
	/// </summary>
	private int		m_nType = 0;
	
	private EnemyAction	m_EnemyAction;
	/// <summary>
	/// Row buffers handed to m_Menu; the item list stops at 100 rows to stay inside these arrays.
	/// </summary>
	private string[]		m_strMenu = new string[100];
	private Sprite[]		m_sptMenuIcon = new Sprite[100];
	private Sprite[]		m_sptMenuSkill = new Sprite[64];
	private string[]		m_strMenuAdd = new string[100];
	private string		m_strMsg = null;
	private bool		m_bItem = false;
	private TextGUI	m_MsgGUI = new TextGUI();
	private GUIStyle	m_styleMsg = new GUIStyle();
	/// <summary>
	/// TP held at the moment a skill was chosen; the recovery skill in SetActionValue turns the
	/// part above 100 into a heal bonus, so it expects a value from 100 to 200.
	/// </summary>
	private int					m_nSkillTP = 100;
	
	private NumSPT[]	m_ResultNum;
	private string[]		m_strItem = new string[2];
	private int				m_nItemNum = 0;
	private TextGUI[]	m_ItemGUI = new TextGUI[2];
	private GUIStyle	m_styleItem = new GUIStyle();
	private Color		m_clrItem = Color.white;
	private GameObject[]	m_ItemIcon = new GameObject[2];
	
	private TextGUI		m_ItemWaitGUI = new TextGUI();
	private GUIStyle	m_styleItemWait = new GUIStyle();
	
	/// <summary>
	/// Indices of the status icons currently shown: state-table slots 11 to 15 or change-table
	/// slots 22 to 24, at most MAX_ERROR of them.
	/// </summary>
	private int[]		m_nErrorTbl = new int[MAX_ERROR];
	private int			m_nErrorNum = 0;
	
	/// <summary>
	/// Cursor for timed enemy skills (pattern 1): only slots below it may fire next, and 5 lets the
	/// scan start again from the top slot.
	/// </summary>
	private int			m_nEnemySkill = 5;
	/// <summary>
	/// Last-boss hand cycle: 0 means the right hand acts next, 1 the left hand, 2 hands are done
	/// and normal skills follow, 3 waits until StartLastBossSkill sets it back to 0; EndMsg only
	/// chains hand actions while it is 2 or less.
	/// </summary>
	private int			m_nLastBossSkill = 3;
	/// <summary>
	/// Hand fade timers: index 0 holds the start time of a fade-in after a hand regrows, index 1
	/// that of a fade-out after a hand is destroyed; 0 means no fade is running.
	/// </summary>
	private float[]		m_fRightTime = new float[2];
	private float[]		m_fLeftTime = new float[2];
	/// <summary>
	/// Which hand the regrow skill targets (true means the left one); it also decides which words
	/// replace %bh1 and %bh2 in messages.
	/// </summary>
	private bool		m_bLostLeft = true;
	
	private GameObject	m_SealSkill;
	private GameObject	m_SealGuard;
	/// <summary>
	/// Seal flags: a sealed skill blocks the right menu tab in CheckTouch, and IsSealGuard exposes
	/// the guard seal to other components.
	/// </summary>
	private bool		m_bSealSkill = false;
	private bool		m_bSealGuard = false;

	/// <summary>
	/// Typing position and wait start for the message box; TickMsg adds one character per step and
	/// EndMsg times the pause after the text is complete.
	/// </summary>
	private int			m_nMsgPos = 0;
	private float		m_fMsgWait = 0f;
	
	/// <summary>
	/// Working copy of the action being resolved; its m_Type drops to NULL once the action has
	/// finished, which EndMsg uses to decide whether an effect is still pending.
	/// </summary>
	private Action		m_Action;
	private	GameObject	m_Effect;
	private Sprite[]	m_sptEffect;
	private int			m_nEffectPos = 0;
	private float		m_fEffectTime = 0f;
	private NumSPT		m_NumSPT;
	
	/// <summary>
	/// Per-battle log increments, added to row 0 of the character controller's grade table by
	/// SetGrade.
	/// </summary>
	private int[]		m_nPlusGrade = new int[20];

	/// <summary>
	/// Width scales of the enemy HP and TP bars at full value; RefreshEnemyGage multiplies the
	/// current fraction by them.
	/// </summary>
	private float		m_fEnemyHP = 1.62f;
	private float		m_fEnemyTP = 1.13f;
	/// <summary>
	/// Remember which TP bar sprite is shown, so the gauge refresh swaps sprites only when TP
	/// crosses its threshold.
	/// </summary>
	private bool		m_bNormalTP = true;
	private bool		m_bNormalEnemyTP = true;
	private float		m_fTPTime = 0f;
	private float		m_fEnemyTPTime = 0f;
	private float		m_fSlipTime = 0f;
	/// <summary>
	/// Scratch vectors reused by RefreshGage and as the starting values in the enemy and boss gauge
	/// refreshes.
	/// </summary>
	private Vector2[]	m_vtTemp = new Vector2[2];
	/// <summary>
	/// Temporary stat offsets, 3 rows by 128 target slots; the row is the integer value of the
	/// Action.TYPE that applied the change, and every getter sums all three rows for its slot.
	/// Slots used here include 22 to 26 for player AP, DP, resistance, speed and max HP, 28 for HP
	/// changed every 5 seconds, and 42 to 45 for enemy stats.
	/// </summary>
	private int[][]		m_nChangeTbl = new int[3][];

// 外部プロパティ ------------------------------------------------------------
	public int Type{ get{return m_nType;} }
	/// <summary>
	/// TP captured when the last skill was chosen, not the current TP.
	/// </summary>
	public int SkillTP{ get{return m_nSkillTP;} }

// イベント ------------------------------------------------------------

	void Awake()
	{
		// With no Game object in the scene the battle runs standalone: m_bTest is set, the Game
		// prefab is created here, and Start later switches the game to battle mode and calls
		// Reset().
		GameObject game = GameObject.Find("Game");
		if(game == null)
		{
			m_bTest = true;
			GameObject obj = Resources.Load<GameObject>("Prefabs/Game");
			game = (GameObject)Instantiate(obj, new Vector3(0, 0, 0), Quaternion.identity);
		}
		m_Game = game.GetComponent<Game>();
	
		// A camera is created from the prefab only when the scene lacks one, so the standalone
		// battle still renders.
		GameObject camera = GameObject.Find("Main Camera");
		if(camera == null)
		{
			GameObject obj = Resources.Load<GameObject>("Prefabs/Main Camera");
			Instantiate(obj, new Vector3(3.5f, 3.0f, -10.0f), Quaternion.identity );
		}
		
		// FindChild needs child objects named GameBow and Shield under this object; a missing one
		// throws here.
		game = this.gameObject.transform.FindChild("GameBow").gameObject;
		m_GameBow = game.GetComponent<GameBow>();
		
		game = this.gameObject.transform.FindChild("Shield").gameObject;
		m_Shield = game.GetComponent<Shield>();

		// The menu gets the two side panels and the back sprite, plus three cursor textures loaded
		// as cursor0 to cursor2.
		Sprite[] sptLeftMenu = new Sprite[3];
		sptLeftMenu[0] = Resources.Load<Sprite>("Menu/left_menu");
		sptLeftMenu[1] = Resources.Load<Sprite>("Menu/right_menu");
		sptLeftMenu[2] = Resources.Load<Sprite>("Menu/back");
		Texture2D[] texBack = new Texture2D[3];
		for(int i = 0; i < 3; ++i)
		{
			texBack[i] = Resources.Load<Texture2D>("Menu/cursor" + i);
		}
		m_Menu = new Menu(this.gameObject, sptLeftMenu, null, texBack);
		
		// The change table is allocated here, before Start, so Reset can clear it without checking
		// for null.
		for(int i = 0; i < 3; ++i)
		{
			m_nChangeTbl[i] = new int[128];
			for(int j = 0; j < 128; ++j)
			{
				m_nChangeTbl[i][j] = 0;
			}
		}
		
		// Two drop-item text areas and icons, matching the two possible drops shown by Result.
		for(int i = 0 ; i < 2; i++)
		{
			m_ItemGUI[i] = new TextGUI();
			m_ItemIcon[i] = new GameObject("Item");
			m_ItemIcon[i].transform.parent = this.gameObject.transform;
		}
		
		for(int i = 0; i < 2; ++i)
		{
			m_vtTemp[i] = new Vector2();
		}
	}

	void Start()
	{
		// Only a standalone scene sets battle mode itself; otherwise the owner of Game is expected
		// to have done it.
		if(m_bTest)
		{
			m_Game.SetMode(Game.MODE.BATTLE);
		}
		
		// Sprite sheets loaded with LoadAll; the indices into m_sptBattle and m_sptMenu used
		// throughout this class are positions in these sheets.
		m_sptBattle = Resources.LoadAll<Sprite>("Battle/battle");
		m_sptMenu = Resources.LoadAll<Sprite>("Battle/menu");
		for(int i = 0; i < 6; ++i)
		{
			m_sptNum[i] = Resources.LoadAll<Sprite>("Num/num" + i);
		}
		
		//--- 背景、フレーム、敗北、ラストボスの表示
		m_Bkgnd = new GameObject( "Bkgnd" );
		m_Bkgnd.transform.parent = this.gameObject.transform;
		Texture2D tex = Resources.Load<Texture2D>( "Bkgnd/ice" );
		// The background texture is cut at 336 by 432 pixels with 48 pixels per unit, so it spans
		// 7 by 9 world units from its bottom-left pivot.
		Sprite	spt = Sprite.Create(tex, new Rect(0, 0, 336, 432), new Vector2(0, 0), 48.0f);
		C.SetObject(m_Bkgnd, spt, 0, 0, 0, true);
		
		m_Frame = new GameObject( "Message" );
		m_Frame.transform.parent = this.gameObject.transform;
		Vector2 wp = C.ConvertWorldPos(-10, 330);
		C.SetObject(m_Frame, m_sptBattle[24], wp.x, wp.y, 25);
		
		// Loss screen layers and the last-boss splash are created empty here; TickLose and
		// TickStartBoss load their sprites when needed.
		m_Lose = new GameObject( "Lose" );
		m_LoseBkgnd = new GameObject( "Lose" );
		m_LoseBkgnd2 = new GameObject( "Lose" );
		m_LastBoss = new GameObject( "LastBoss" );
		m_Lose.transform.parent = this.gameObject.transform;
		m_LoseBkgnd.transform.parent = this.gameObject.transform;
		m_LoseBkgnd2.transform.parent = this.gameObject.transform;
		m_LastBoss.transform.parent = this.gameObject.transform;
		
		Vector2 v0 = C.ConvertWorldPos(270, 480);	// 画面の中心
		C.SetObject(m_Lose, null, v0.x, v0.y + 1, 26);
		C.SetObject(m_LoseBkgnd, null, v0.x, v0.y, 25);
		C.SetObject(m_LoseBkgnd2, null, v0.x, v0.y, 24);
		C.SetObject(m_LastBoss, null, v0.x, v0.y + 1.5f, 26);
		
		// Both seal markers share one sprite and start without a renderer being enabled by
		// ResetSeal until Seal turns them on.
		m_SealSkill = new GameObject("SealSkill");
		m_SealGuard = new GameObject("SealGuard");
		spt = Resources.Load<Sprite>("Battle/seal");
		C.SetObject(m_SealSkill, spt, 6.7f, 2.2f, 6);
		C.SetObject(m_SealGuard, spt, 1.3f, -0.9f, 22);
		m_SealSkill.transform.parent = this.gameObject.transform;
		m_SealGuard.transform.parent = this.gameObject.transform;
		C.SetScale(m_SealSkill, new Vector2(0.6f, 0.6f ));
		C.SetAlpha(m_SealSkill, 0.8f);
		C.SetAlpha(m_SealGuard, 0.8f);



		//--- 味方ゲージ、敵ゲージの表示
		GameObject obj = new GameObject( "System" );
		obj.transform.parent = this.gameObject.transform;
		// All MAX_SYSTEM gauge objects are created first so the SetObject calls below can address
		// any slot.
		for(int i = 0; i < MAX_SYSTEM; ++i)
		{
			m_System[i] = new GameObject( "System" );
			m_System[i].transform.parent = obj.transform;
		}
		
		obj = new GameObject( "Error" );
		obj.transform.parent = this.gameObject.transform;
		// Status icons sit in a row starting at x 0.95 and stepping 0.5 units, one per entry of
		// m_nErrorTbl.
		for(int i = 0; i < MAX_ERROR; ++i)
		{
			m_Error[i] = new GameObject( "Error" );
			m_Error[i].transform.parent = obj.transform;
			C.SetObject(m_Error[i], null, 0.95f + 0.5f * i, 1.0f, 7);
			C.SetScale(m_Error[i], new Vector2(1.5f, 1.5f));
		}
		
		obj = new GameObject( "Menu" );
		obj.transform.parent = this.gameObject.transform;
		for(int i = 0; i < m_MenuObject.Length; ++i)
		{
			m_MenuObject[i] = new GameObject( "Menu" );
			m_MenuObject[i].transform.parent = obj.transform;
			C.SetObject(m_MenuObject[i], null, 0, 0, 13);
		}
		
		// The key state array starts cleared before the menu first reads it.
		for(int i = 0; i < 7; ++i)
		{
			m_Key[i] = 0;
		}
		
		// Each player bar is a half-transparent backing at order 5 under a fill at order 6;
		// RefreshGage later scales the fills at slots 0 and 1.
		C.SetObject(m_System[2], m_sptBattle[7], 0.70f, 0.45f, 5, true);
		C.SetAlpha(m_System[2], 0.5f);
		C.SetObject(m_System[0], m_sptBattle[6], 0.70f, 0.45f, 6, true);
		C.SetAlpha(m_System[0], 0.8f);
		C.SetObject(m_System[3], m_sptBattle[17], 4.8f, 0.45f, 5, true);
		C.SetAlpha(m_System[3], 0.5f);
		C.SetObject(m_System[1], m_sptBattle[16], 4.8f, 0.45f, 6, true);
		C.SetAlpha(m_System[1], 0.8f);
		
		// All four player bar sprites share a 1.0 by 0.8 scale; RefreshGage keeps the 0.8 height
		// when it rescales the fills.
		Vector2 v = new Vector2(1.0f, 0.8f);
		for(int i = 0; i < 4; ++i)
		{
			C.SetScale(m_System[i], v);
		}
		
		C.SetObject(m_System[4], m_sptBattle[18], 0.86f, 0.62f, 7, true);
		C.SetScale(m_System[4], new Vector2(0.9f, 0.9f));
		C.SetObject(m_System[5], m_sptBattle[19], 4.86f, 0.62f, 7, true);
		C.SetScale(m_System[5], new Vector2(0.9f, 0.9f));
		
		// HP and TP digits are drawn with the same number sheet, index 0.
		m_NumHP = new NumSPT(this.gameObject);
		m_NumHP.Ready(m_sptNum[0]);
		m_NumTP = new NumSPT(this.gameObject);
		m_NumTP.Ready(m_sptNum[0]);
		
		float fy = 0.15f;
		// The enemy HP fill starts at its full-width scale m_fEnemyHP so it already looks full
		// before the first refresh.
		v = new Vector2(m_fEnemyHP, 1.0f);
		C.SetObject(m_System[6], m_sptBattle[29], 1.35f, 8.25f - fy, 5, true);
		C.SetAlpha(m_System[6], 0.8f);
		C.SetScale(m_System[6], v);
		
		v = new Vector2(m_fEnemyTP, 0.7f);
		C.SetObject(m_System[8], m_sptBattle[30], 1.33f, 7.93f - fy, 5, true);
		C.SetAlpha(m_System[8], 0.8f);
		C.SetScale(m_System[8], v);
		
		C.SetObject(m_System[7], m_sptBattle[28], 0.8f, 8.3f - fy, 6, true);
		C.SetAlpha(m_System[7], 0.8f);

		v = new Vector2(0.7f, 0.7f);
		C.SetObject(m_System[9], m_sptBattle[28], 0.95f, 7.97f - fy, 6, true);
		C.SetAlpha(m_System[9], 0.8f);
		C.SetScale(m_System[9], v);
		
		// Hand gauges use the boss scale times the HP width factor, so a full hand bar is 0.4 ×
		// 1.62 = 0.648 units wide and 0.7 high.
		m_vtBossScale = new Vector2(0.4f, 0.7f);
		v.x = m_vtBossScale.x * m_fEnemyHP;
		v.y = m_vtBossScale.y;

		C.SetObject(m_System[16], m_sptBattle[29], 1.345f, 7.6699996f - fy, 5, true);
		C.SetAlpha(m_System[16], 0.8f);
		C.SetScale(m_System[16], v);
		
		C.SetObject(m_System[17], m_sptBattle[29], 4.02f, 7.6699996f - fy, 5, true);
		C.SetAlpha(m_System[17], 0.8f);
		C.SetScale(m_System[17], v);
		
		C.SetObject(m_System[14], m_sptBattle[28], 1.125f, 7.72f - fy, 6, true);
		C.SetAlpha(m_System[14], 0.8f);
		C.SetScale(m_System[14], m_vtBossScale);
		
		C.SetObject(m_System[15], m_sptBattle[28], 3.8f, 7.72f - fy, 6, true);
		C.SetAlpha(m_System[15], 0.8f);
		C.SetScale(m_System[15], m_vtBossScale);
		
		C.SetObject(m_System[18], m_sptBattle[34], 0.68f, 7.71f - fy, 6, true);
		C.SetAlpha(m_System[18], 0.8f);
		C.SetObject(m_System[19], m_sptBattle[35], 3.37f, 7.71f - fy, 6, true);
		C.SetAlpha(m_System[19], 0.8f);
		
		C.SetObject(m_System[10], m_sptBattle[26], 0, 3.3f, 5, true);
		C.SetAlpha(m_System[10], 0.25f);
		
		C.SetObject(m_System[11], m_sptBattle[27], 6.4f, 3.3f, 5, true);
		C.SetAlpha(m_System[11], 0.25f);
		
		// The two side panels start off screen at x -6 and 7; TickMenu slides them in and out.
		Sprite spt1 = Resources.Load<Sprite>("Menu/left_menu");
		C.SetObject(m_System[12], spt1, -6, 7.95f, 5);
		v = new Vector2(1.29f, 1.29f);
		C.SetScale(m_System[12], v);
		C.SetAlpha(m_System[12], 0.6f);
		Sprite spt2 = Resources.Load<Sprite>("Menu/right_menu");
		C.SetObject(m_System[13], spt2, 7, 7.95f, 5);
		C.SetScale(m_System[13], v);
		C.SetAlpha(m_System[13], 0.6f);
		
		// Runaway button at slot 20 starts dim; CheckSide and the runaway timers change its alpha.
		C.SetObject(m_System[20], m_sptBattle[36], 0.3f, -2.6f, 5, true);
		C.SetAlpha(m_System[20], 0.25f);
		Sprite spt3 = Resources.Load<Sprite>("Battle/runaway");
		C.SetObject(m_System[21], spt3, 3.5f, -1.5f, 25);
		C.SetAlpha(m_System[21], 0.8f);
		
		obj = new GameObject( "Result" );
		obj.transform.parent = this.gameObject.transform;
		m_ResultPack = obj;
		// Result sprites get their SpriteRenderer here and stay hidden until Result or Levelup
		// place and fade them in.
		for(int i = 0; i < MAX_RESULT; ++i)
		{
			m_Result[i] = new GameObject( "Result" );
			m_Result[i].transform.parent = obj.transform;
			m_Result[i].AddComponent<SpriteRenderer>().sprite = null;
			m_Result[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		
		// Result screens use digit groups 0 to 3 in Result and 0 to 10 in Levelup.
		m_ResultNum = new NumSPT[MAX_NUM_SPT];
		for(int i = 0; i < MAX_NUM_SPT; ++i)
		{
			m_ResultNum[i] = new NumSPT(obj);
		}
		
		//--- テキストの初期設定
		m_styleMsg.fontSize = 20;
		// Message, drop and cooldown texts share a 20-point size; the drop text color is later
		// faded through m_clrItem.
		m_styleMsg.normal.textColor = Color.white;
		m_styleItem.fontSize = 20;
		m_styleItem.normal.textColor = m_clrItem;
		m_styleItemWait.fontSize = 20;
		m_styleItemWait.normal.textColor = new Color(1, 1, 1, 0.8f);
		// Fixed area for the item cooldown countdown drawn by OnGUI.
		m_ItemWaitGUI.SetArea(2, 640, 25, m_styleItemWait);
		
		
		m_Chara = null;
		m_Enemy = null;
		
		//--- 敵の動きの初期設定
		GameObject enemy = this.gameObject.transform.FindChild("Enemy").gameObject;
		// m_Rpg is assigned only in SetMain, so the value passed here is whatever SetMain stored
		// before Start ran.
		m_EnemyAction = enemy.GetComponent<EnemyAction>();
		m_EnemyAction.SetRpg(m_Rpg);
		
		m_Action = new Action();
		m_Action.m_Type = Action.TYPE.NULL;
		// One reusable effect object; StartAction and Effect change its sprite, position and scale
		// for each action.
		m_Effect = new GameObject("Effect");
		m_Effect.transform.parent = this.gameObject.transform;
		m_Effect.AddComponent<SpriteRenderer>().sprite = null;
		m_Effect.GetComponent<SpriteRenderer>().enabled = false;
		m_NumSPT = new NumSPT(this.gameObject);
		
		// A standalone scene starts a test fight at once with Reset().
		if(m_bTest)
		{
			Reset();
		}
		// Outside code can poll IsStart before calling Reset, which relies on the objects built
		// here.
		m_bStart = true;
	}
	
// 外部関数 ------------------------------------------------------------
	public bool IsStart()
	{
		return m_bStart;
	}
	public bool IsPlay()
	{
		return m_bPlay;
	}
	public int CharaHP()
	{
		return m_Chara.m_nHP;
	}
	public int EnemyHP()
	{
		return m_Enemy.m_nHP;
	}
	public int BossRightHP()
	{
		return m_Enemy.m_nBossHP[0];
	}
	public int BossLeftHP()
	{
		return m_Enemy.m_nBossHP[1];
	}
	public bool IsDark()
	{
		// State slot 12 marks darkness; any nonzero value counts.
		if(m_Chara.m_nStateTbl[12] == 0)
		{
			return false;
		}
		return true;
	}
	public bool IsSealGuard()
	{
		return m_bSealGuard;
	}
	public bool IsRunBye()
	{
		return m_bRunBye;
	}
	/// <summary>
	/// True only after the EndBattle coroutine has finished handing control back.
	/// </summary>
	public bool End{ get{return(m_State == STATE.END);} }
	public bool EventBattle{ get{return m_bEventBattle;} set{ m_bEventBattle = value; } }

	/// <summary>
	/// Must run before Reset for a real fight; m_Rpg comes from the main object, and the character
	/// controller decides whether Reset uses real or test data.
	/// </summary>
	public void SetMain(GameObject main, CharaCtr chara, ItemCtr item, SkillCtr skill)
	{
		m_MainPack = main;
		m_Rpg = m_MainPack.GetComponent<Rpg>();
		m_CharaCtr = chara;
		m_ItemCtr = item;
		m_SkillCtr = skill;
	}
	/// <summary>
	/// Prepares a new fight: clears per-battle flags and timers, works on a new Enemy built from
	/// the argument, derives trigger chances and grade logs, resets the helper components and
	/// gauges, and ends by showing the opening message or starting the last-boss intro.
	/// </summary>
	public void Reset(Enemy enemy, Sprite sprite)
	{
		//--- リセット
		if(m_CharaCtr != null)
		{
			// The battle always uses the first character of the controller.
			m_Chara = m_CharaCtr.GetChara(0);
		}
		else
		{
			m_Chara = null;
		}
		
		// With a null enemy the test branch further down builds a 1000-HP placeholder.
		if(enemy != null)
		{
			m_Enemy = new Enemy(enemy);
		}
		else
		{
			m_Enemy = null;
		}
		// IDLE here is followed at once by Message or StartBoss at the end of this method, which
		// replace it.
		m_State = STATE.IDLE;
		m_bSideMenu = false;
		m_bRunaway = false;
		m_bRunawayOK = true;
		m_bRunBye = false;
		// The runaway timer only matters after StartRunaway sets it to 0.
		m_fRunTime = 30f;
		m_fItemTime = 0;
		m_bPlay = false;
		m_bLose = false;
		m_bFinish = false;
		m_nItemNum = 0;
		m_bLevelup = false;
		m_bEndBattle = false;
		// Seals from the previous fight are cleared before anything reads them.
		ResetSeal();


		//--- ホークアイとカウンターチャンスの確認
		m_nHawkeyePer = 100;
		// Without a character controller the chance stays at 100, so a test fight always opens
		// with hawkeye unless it is turned off.
		if(m_CharaCtr != null)
		{
			m_nHawkeyePer = m_CharaCtr.m_nHawkeyePer;
			m_nHawkeyePer += m_Chara.GetHawkeyePlus();
			if(m_nHawkeyePer > 100)
			{
				m_nHawkeyePer = 100;
			}
			Debug.Log("ホークアイ発動率: " + m_nHawkeyePer + "％");
		}
		
		// The counter chance defaults to 30 and, like hawkeye, is the controller value plus the
		// character bonus, capped at 100.
		m_nCounterPer = 30;
		if(m_CharaCtr != null)
		{
			m_nCounterPer = m_CharaCtr.m_nCounterPer;
			m_nCounterPer += m_Chara.GetCounterPlus();
			if(m_nCounterPer > 100)
			{
				m_nCounterPer = 100;
			}
			Debug.Log("カウンターチャンス発動率: " + m_nCounterPer + "％");
		}
		m_nType = 0;
		
		
		//--- 戦闘の初期設定
		bool	bHawkeyeOK = true;
		// Counter and rapid fire come from the controller flags; hawkeye is always allowed at this
		// point.
		bool	bCounterOK = true;
		if(m_CharaCtr != null)
		{
			bCounterOK = m_CharaCtr.m_bCounter;
		}
		bool	bRapid = true;
		if(m_CharaCtr != null)
		{
			bRapid = m_CharaCtr.m_bRapid;
		}
		bool	bEnemyAttack = true;
		// Grade increments are cleared so each battle logs only its own values.
		for(int i = 0; i < 20; ++i)
		{
			m_nPlusGrade[i] = 0;
		}
		if(m_CharaCtr != null)
		{
			// The bow's target type is taken from the controller before the bow is reset below.
			m_GameBow.m_nTargetType = m_CharaCtr.m_nTarget;
			
			//--- 第1ターンログ「ゲームプレイ回数」
			m_nPlusGrade[0] = 1;
			
			// Play mode 1 is logged in slot 1 and scales enemy stats and rewards elsewhere in this
			// class.
			if(m_CharaCtr.m_nPlayMode == 1)
			{
				m_nPlusGrade[1] = 1;
			}
			
			//--- 逃げるが使えるか、ラストボス戦か
			m_bCanRunaway = true;
			// This reads m_Enemy, so a real controller needs a non-null enemy argument.
			if(m_Enemy.Kind == Enemy.TYPE.BOSS)
			{
				m_bCanRunaway = false;
				m_nPlusGrade[2] = 1;
			}
			
			//--- 第2ターンログ「負けずぎらい達成回数」
			if(m_CharaCtr.m_nPlayMode == 1 && m_Enemy.Kind == Enemy.TYPE.BOSS)
			{
				// Slot 16 counts boss fights in play mode 1.
				m_nPlusGrade[16] = 1;
			}
			
			//--- 第3ターンログ「戦闘中の敵レベル」
			m_nPlusGrade[3] = m_Enemy.m_nLV;
		}
		
		// 戦闘開始時刻
		m_fTime = Time.time;
		
		// No action is pending, so the first EndMsg call does not start an effect.
		m_Action.m_Type = Action.TYPE.NULL;		// ターン中の行動なし
		
		// The enemy action takes the original argument, not the copy in m_Enemy.
		m_EnemyAction.Reset(enemy);
		SetHawkeyeOK(bHawkeyeOK);	// ホークアイの発動
		SetCounterOK(bCounterOK);	// カウンターチャンス
		SetEnemyAttack(bEnemyAttack);
		// Hand gauge slots 14 to 19 are visible only in a last-boss fight.
		for(int i = 14; i <= 19; ++i)
		{
			m_System[i].GetComponent<SpriteRenderer>().enabled = m_EnemyAction.LastBoss;
		}
		
		// Bow and shield are reset before their play calls in START or after the boss intro.
		m_GameBow.Reset(bRapid);
		m_Shield.Reset();

		m_fTPTime = 0;
		m_fEnemyTPTime = 0;
		m_fSlipTime = 0;
		
		// Each TP flag and its bar sprite are reset together, because the gauge refresh only swaps
		// sprites when the flag disagrees with the TP value.
		m_bNormalTP = true;
		m_System[1].GetComponent<SpriteRenderer>().sprite = m_sptBattle[16];
		m_bNormalEnemyTP = true;
		m_System[8].GetComponent<SpriteRenderer>().sprite = m_sptBattle[30];
		
		
		//--- 戦闘の背景を変える場合
		if(sprite != null)
		{
			// A null sprite keeps the previous background; the controller's tint is applied only
			// together with a new sprite.
			m_Bkgnd.GetComponent<SpriteRenderer>().sprite = sprite;
			if(m_CharaCtr != null)
			{
				C.SetColor(m_Bkgnd, m_CharaCtr.m_clrBkgnd);
			}
		}

		// Status icon count and skill cursors start fresh; m_bLostLeft true makes the first regrow
		// text name the left hand.
		m_nErrorNum = 0;

		m_nEnemySkill = 5;
		m_nLastBossSkill = 3;
		m_bLostLeft = true;

		for(int i = 0; i < 2; ++i)
		{
			m_fRightTime[i] = 0;
			m_fLeftTime[i] = 0;
		}


		//--- テスト用初期情報
		if(m_CharaCtr == null)
		{
			// Test data is filled in only after the grade block above, which needs a real
			// controller.
			m_Chara = new Chara();
			m_Chara.TestMode();
		}
		if(m_Enemy == null)
		{
			m_Enemy = new Enemy();
			m_Enemy.m_nMaxHP = 1000;
			m_Enemy.m_nHP = m_Enemy.m_nMaxHP;
		}
		
		// Each hand gets a third of the enemy's max HP by integer division, for example 1000 gives
		// 333 per hand.
		if(m_EnemyAction.LastBoss)
		{
			for(int i = 0; i < 2; ++i)
			{
				m_Enemy.m_nMaxBossHP[i] = m_Enemy.m_nBossHP[i] = m_Enemy.m_nMaxHP / 3;
			}
			RefreshBossGage();
		}
		
		// All temporary stat offsets from the last fight are cleared before the charge time is
		// derived from speed.
		for(int j = 0; j < 3; ++j)
		{
			for(int k = 0; k < 128; ++k)
			{
				m_nChangeTbl[j][k] = 0;
			}
		}
		
		// With the table cleared the charge time uses the character's base speed.
		SetChargeTime();
		
		// Result hides gauge slots 0 to 11 and shows the result pack, so both are restored here
		// for the next fight.
		m_ResultPack.SetActive(false);
		for(int i = 0; i <= 11; ++i)
		{
			m_System[i].GetComponent<SpriteRenderer>().enabled = true;
		}
		RefreshGage();
		RefreshEnemyGage();
		
		
		//--- 戦闘開始のメッセージ
		if(!m_EnemyAction.LastBoss)
		{
			// The opening message leads, through EndMsg with m_bPlay still false, to the START
			// state or to RunEvent for type 1.
			string str = m_Enemy.m_strName + "が現れた！";
			Message(str);
		}
		else
		{
			// The last boss skips the opening message and plays its splash sequence instead.
			StartBoss();
		}
	}
	/// <summary>
	/// Starts a fight with no enemy and no background change, which leads to test data when no
	/// controller is set.
	/// </summary>
	public void Reset()
	{
		this.Reset(null, null);
	}
	/// <summary>
	/// The type is mirrored into the enemy action so both sides see the same variant.
	/// </summary>
	public void SetType(int nType)
	{
		m_nType = nType;
		m_EnemyAction.Type = nType;
	}
	public void SetHawkeyeOK(bool flag)
	{
		m_EnemyAction.HawkeyeOK = flag;
	}
	public void SetCounterOK(bool flag)
	{
		m_EnemyAction.CounterOK = flag;
	}
	public void SetEnemyAttack(bool flag)
	{
		m_EnemyAction.EnemyAttack = flag;
	}
	public void SetCanRunaway(bool flag)
	{
		m_bCanRunaway = flag;
	}
	/// <summary>
	/// Starts the last-boss hand cycle again with the right hand.
	/// </summary>
	public void StartLastBossSkill()
	{
		m_nLastBossSkill = 0;
	}
	public bool IsIdle()
	{
		if(m_State == STATE.IDLE)
		{
			return true;
		}
		return false;
	}
	/// <summary>
	/// Returns to IDLE and starts the enemy, bow and shield together.
	/// </summary>
	public void Play()
	{
		m_State = STATE.IDLE;
		m_EnemyAction.Play();
		m_GameBow.Play();
		m_Shield.Play();
	}
	/// <summary>
	/// Random.Range(0, 100) yields 0 to 99, so a chance of 30 succeeds on 30 of 100 values.
	/// </summary>
	public bool IsHawkeye()
	{
		if(Random.Range(0, 100) < m_nHawkeyePer)
		{
			return true;
		}
		return false;
	}
	public bool IsCounter()
	{
		if(Random.Range(0, 100) < m_nCounterPer)
		{
			return true;
		}
		return false;
	}

// 毎フレーム処理 ------------------------------------------------------------
	void Update()
	{
		// The sound player is advanced every frame, even while a fade or topic stops the rest of
		// the battle logic.
		Singleton<SoundPlayer>.instance.Update();
		// While the game is fading or showing a topic nothing else here runs, so every Time.time
		// based wait below is checked only after it ends.
		if(m_Game.Fade)
		{
			return;
		}
		if(m_Game.Topic)
		{
			return;
		}
		// Side-menu availability is refreshed before the touch check reads it.
		CheckSide();
		UpdateHand();
		
		if(m_State == STATE.IDLE)
		{
			// HP is checked every idle frame, so a loss also follows from damage dealt by other
			// components.
			if(m_Chara.m_nHP <= 0)
			{
				Lose();
				return;
			}
			
			// A touch that opens a menu or starts a runaway ends the frame, so no timer ticks on
			// that frame.
			if(m_bSideOK)
			{
				if(CheckTouch())
				{
					return;
				}
			}
			
			// Timers advance only while the enemy action reports its normal state; a frame longer
			// than 1 second skips the timers and the runaway banner entirely.
			if(m_EnemyAction.IsNormal())
			{
				if(Time.deltaTime > 1.0f)
				{
					return;
				}
				
				// TP回復1秒ごと
				m_fTPTime += Time.deltaTime;
				// After each accumulated second player and enemy gain 1 TP and the rapid charge
				// advances; the timer is set to 0, so any fraction beyond 1 second is dropped.
				if(m_fTPTime >= 1.0f)
				{
					ChangeTP(1);
					ChangeEnemyTP(1);
					m_GameBow.ChargeRapid(1.0f);
					m_fTPTime = 0;
				}
				
				// Item cooldown: when it runs out the left tab is brightened, but only if the side
				// menu is available.
				if(m_fItemTime > 0)
				{
					m_fItemTime -= Time.deltaTime;
					if(m_fItemTime <= 0)
					{
						m_fItemTime = 0;
						if(m_bSideOK)
						{
							C.SetAlpha(m_System[10], 0.8f);
						}
					}
				}
				
				// 5秒ごとにHPの変化
				m_fSlipTime += Time.deltaTime;
				// Every 5 seconds the summed slot 28 offset is applied to HP; a negative sum
				// drains HP and can trigger Lose through ChangeHP.
				if(m_fSlipTime >= 5.0f)
				{
					ChangeHP(GetChange(28));
					m_fSlipTime = 0;
				}
				
				// The runaway timer runs even when no escape is underway, because it also times
				// when the button becomes usable again.
				m_fRunTime += Time.deltaTime;
				// An escape attempt resolves 3 seconds after StartRunaway; on success EndMsg sees
				// m_bRunBye after the message and cleans up, on failure play resumes.
				if(m_bRunaway)
				{
					if(m_fRunTime >= 3.0f)
					{
						m_fRunTime = 0.0f;
						EndRunaway();

						int nPer = GetRunPer();
						if(Random.Range(0, 100) < nPer)
						{
							m_bRunBye = true;
							Singleton<SoundPlayer>.instance.PlaySE("se044");
							// Grade slot 17 counts successful escapes.
							m_CharaCtr.m_nGradeTbl[0][17]++;
							Message( "%nは逃げ出した…" );
						}
						else
						{
							Message("まわりこまれてしまった！");
						}
					}
				}
				else if(m_bCanRunaway && !m_bRunawayOK)
				{
					// After an attempt the button comes back 5 seconds after the roll, since the
					// timer was set to 0 when the roll was made.
					if(m_fRunTime >= 5.0f)
					{
						m_bRunawayOK = true;
						C.SetAlpha(m_System[20], 0.8f);
					}
				}
				
			}
			
			// The runaway banner keeps pulsing even on frames where the timers above were skipped.
			if(m_bRunaway)
			{
				UpdateRunaway();
			}
			return;
		}

		// START is entered from EndMsg, which sets m_fTime, so play begins 0.5 seconds after the
		// opening message closes.
		if(m_State == STATE.START)
		{
			if(Time.time - m_fTime < 0.5f)
			{
				return;
			}
			
			m_State = STATE.IDLE;
			// Type 2 always opens with hawkeye; otherwise the hawkeye chance is rolled only when
			// the enemy action allows it.
			if((m_EnemyAction.HawkeyeOK && IsHawkeye()) || m_nType == 2)
			{
				m_EnemyAction.HawkeyeEffect();
			}
			else
			{
				Play();
				m_GameBow.StartRapid();
			}
			return;
		}

		if(m_State == STATE.EFFECT)
		{
			// Step 0 animates the effect; step 1 waits for the number pop-up to finish before the
			// success message.
			if(m_Action.m_nStep == 0)
			{
				TickEffect();
			}
			// The number display is advanced every effect frame; a false result in step 1 is taken
			// as the pop-up having finished.
			bool bUpdate = m_NumSPT.Update();
			// This block has no return, so when Message switches to MSG_RUN here the message check
			// below starts typing in the same frame.
			if(m_Action.m_nStep == 1)
			{
				if(!bUpdate)
				{
					m_Action.m_Type = Action.TYPE.NULL;
					Message(m_Action.m_strMsg[1]);
				}
			}
		}
		if(m_State == STATE.MENU)
		{
			TickMenu();
			return;
		}
		
		if(m_State == STATE.BOSS_START)
		{
			TickStartBoss();
			return;
		}
		
		// EndBattle is started once: m_bEndBattle, set by Cleanup, is cleared as soon as the
		// coroutine starts.
		if(m_State == STATE.CLEANUP)
		{
			TickCleanup();
			if(m_bEndBattle)
			{
				StartCoroutine("EndBattle");
				m_bEndBattle = false;
			}
			return;
		}
		if(m_State == STATE.MSG_RUN)
		{
			TickMsg();
			return;
		}
		
		// MSG_WAIT covers both the pause after a message and the 0.5-second wait before Resume.
		if(m_State == STATE.MSG_WAIT)
		{
			EndMsg();
			return;
		}
		if(m_State == STATE.LOSE)
		{
			// A left click or the Return key counts as a push for the loss, result and level-up
			// screens.
			bool bPush = (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return));
			TickLose(bPush);
			return;
		}
		if(m_State == STATE.RESULT)
		{
			bool bPush = (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return));
			TickResult(bPush);
			return;
		}
		if(m_State == STATE.LEVELUP)
		{
			bool bPush = (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return));
			TickLevelup(bPush);
			return;
		}
	}

	/// <summary>
	/// Draws only text: the typed message, the item cooldown, drop or new-skill names, and the side
	/// menu once its panel has slid in.
	/// </summary>
	void OnGUI()
	{
		if(m_strMsg != null)
		{
			GUI.Label(m_MsgGUI.Area, m_strMsg, m_styleMsg);
		}

		if(m_fItemTime > 0 &&m_State == STATE.IDLE && m_EnemyAction.IsShowWait())
		{
			// The countdown is cut to tenths, so 12.37 seconds shows as 12.3.
			float fTime = (int)(m_fItemTime * 10) / 10f;
			GUI.Label(m_ItemWaitGUI.Area, fTime.ToString(), m_styleItemWait);
		}
		
		if(m_nItemNum > 0)
		{
			for(int i = 0; i < m_nItemNum; i++)
			{
				GUI.Label(m_ItemGUI[i].Area, m_strItem[i], m_styleItem);
			}
		}
		
		// The menu is drawn only in step 1, after the panel slide has finished and Menu() has
		// filled the rows.
		if(m_State == STATE.MENU && m_nStep == 1)
		{
			m_Menu.OnGUI();
		}
	}

// 関数 ------------------------------------------------------------
	private void SetChargeTime()
	{
		// Maps buffed speed to the bow's reload time: speed 0 gives 3.5 seconds, 150 gives 2.5,
		// 300 gives 1.5, 400 gives 1.25 and 500 or more gives 1.0.
		int nSPD = GetSPD();
		float fTime = 0;
		// The two linear pieces meet at 1.5 seconds at speed 300, so the time falls steadily as
		// speed rises.
		if(nSPD >= 300)
		{
			float fPer = (nSPD - 300) / (500-300.0f);
			if(fPer > 1.0f)
			{
				fPer = 1.0f;
			}
			if(fPer < 0.0f)
			{
				fPer = 0.0f;
			}
			fTime = 1.5f - 0.5f * fPer;
		}
		else
		{
			float fPer = nSPD / 300.0f;
			if(fPer > 1.0f)
			{
				fPer = 1.0f;
			}
			if(fPer < 0.0f)
			{
				fPer = 0.0f;
			}
			fTime = 3.5f - 2.0f * fPer;
		}
		
		
		// Called again whenever a speed change or a cure alters slot 25 of the change table.
		m_GameBow.ChargeTime = fTime;
		
		Debug.Log("矢の装填時間 = " + fTime + "秒、素早さ = " + m_Chara.GetSPD());
	}

	private void CheckSide()
	{
		// Side menus are available only in IDLE with the enemy in its normal state, the bow
		// allowing it and no escape underway.
		bool bSide = false;
		if(m_State == STATE.IDLE)
		{
			if(m_EnemyAction.IsNormal())
			{
				if(m_GameBow.IsSideMenuOK() && !m_bRunaway)
				{
					bSide = true;
				}
			}
		}
		
		// Alphas are written only when availability flips, so dimming done by item cooldown or the
		// runaway timer is not overwritten every frame.
		if(bSide != m_bSideOK)
		{
			m_bSideOK = bSide;
			if(m_bSideOK)
			{
				if(m_fItemTime > 0)
				{
					C.SetAlpha(m_System[10], 0.25f);
				}
				else
				{
					C.SetAlpha(m_System[10], 0.8f);
				}
				
				if(m_CharaCtr != null && m_CharaCtr.m_bSkill)
				{
					C.SetAlpha(m_System[11], 0.8f);
				}
				
				// The runaway button is bright only when escape is allowed for this fight and not
				// blocked by a recent attempt.
				if(m_bCanRunaway && m_bRunawayOK)
				{
					C.SetAlpha(m_System[20], 0.8f);
				}
				else
				{
					C.SetAlpha(m_System[20], 0.25f);
				}
			}
			else
			{
				C.SetAlpha(m_System[10], 0.25f);
				C.SetAlpha(m_System[11], 0.25f);
				C.SetAlpha(m_System[20], 0.25f);
			}
		}
	}

	/// <summary>
	/// Handles a click on the left tab, right tab or runaway button; returns true when the click
	/// opened a menu or started an escape, which ends the Update frame.
	/// </summary>
	private bool CheckTouch()
	{
		if(!m_bSideOK)
		{
			return false;
		}
		
		if(!Input.GetMouseButtonDown(0))
		{
			return false;
		}
		
		Vector2 m = Input.mousePosition;
		// Input.mousePosition counts y from the bottom, so it is flipped to count from the top
		// like the rectangles below.
		m.y = Screen.height - m.y;

		bool bMenu = false;
		Rect rSide;
		// The item tab reacts only when no item cooldown is running.
		if(m_fItemTime == 0)
		{
			//--- 左側メニューを開く
			rSide = C.DeviceRect(new RECT(0, 480, 40, 620));
			if(m.x >= rSide.x && m.x <= rSide.x + rSide.width)
			{
				if(m.y >= rSide.y && m.y <= rSide.y + rSide.height)
				{
					m_bLeftMenu = true;
					bMenu = true;
				}
			}
		}

		// The skill tab needs skills unlocked on the controller and no skill seal.
		if(m_CharaCtr != null && m_CharaCtr.m_bSkill && !m_bSealSkill)
		{
			//--- 右側メニューを開く
			rSide = C.DeviceRect(new RECT(500, 480, 540, 620));
			if(m.x >= rSide.x && m.x <= rSide.x + rSide.width)
			{
				if(m.y >= rSide.y && m.y <= rSide.y + rSide.height)
				{
					m_bLeftMenu = false;
					bMenu = true;
				}
			}
		}

		// An escape starts at once and skips the menu handling below.
		if(m_bCanRunaway && m_bRunawayOK)
		{
			//--- 逃げる
			rSide = C.DeviceRect(new RECT(18, 898, 198, 960));
			if(m.x >= rSide.x && m.x <= rSide.x + rSide.width)
			{
				if(m.y >= rSide.y && m.y <= rSide.y + rSide.height)
				{
					StartRunaway();
					return true;
				}
			}
		}
		
		if(!bMenu)
		{
			return false;
		}

		// Opening a menu enters MENU step 0, which slides the chosen panel in over 0.5 seconds.
		m_State = STATE.MENU;
		m_nStep = 0;
		m_fTime = Time.time;

		m_System[10].GetComponent<SpriteRenderer>().enabled = false;
		m_System[11].GetComponent<SpriteRenderer>().enabled = false;
		if(m_bLeftMenu)
		{
			m_System[12].GetComponent<SpriteRenderer>().enabled = true;
		}
		else
		{
			m_System[13].GetComponent<SpriteRenderer>().enabled = true;
		}
		
		// The enemy, bow and shield are held still while the menu is open; TickMenu or Resume
		// starts them again.
		m_EnemyAction.Pause();
		m_GameBow.Idle();
		m_Shield.Idle();

		return true;
	}

	/// <summary>
	/// Fades the last boss's hands in or out over 1 second each, driven by the timers set in
	/// TickEffect and ChangeBossHP.
	/// </summary>
	private void UpdateHand()
	{
		if(!m_EnemyAction.LastBoss)
		{
			return;
		}
		
		// Nothing to do when every hand timer is 0.
		bool bFlag = false;
		for(int i = 0; i < 2; ++i)
		{
			if(m_fRightTime[i] > 0 || m_fLeftTime[i] > 0)
			{
				bFlag = true;
				break;
			}
		}
		if(!bFlag)
		{
			return;
		}

		// Timer index 0 fades a hand in from 0 to 1 after it regrows; index 1 fades it out from 1
		// to 0, then hides it.
		for(int i = 0; i < 2; ++i)
		{
			if(m_fRightTime[i] > 0)
			{
				float fTime = (Time.time - m_fRightTime[i]) / 1.0f;
				if(fTime >= 1.0f)
				{
					m_fRightTime[i] = 0;
					if(i == 0)
					{
						m_EnemyAction.SetRightHandAlpha(1.0f);
					}
					else
					{
						m_EnemyAction.RightHand = false;
					}
					// Finishing one fade ends this frame's pass, so any other running fade
					// continues next frame.
					return;
				}

				if(i == 0)
				{
					m_EnemyAction.SetRightHandAlpha(fTime);
				}
				else
				{
					m_EnemyAction.SetRightHandAlpha(1.0f - fTime);
				}
			}
			if(m_fLeftTime[i] > 0)
			{
				float fTime = (Time.time - m_fLeftTime[i]) / 1.0f;
				if(fTime >= 1.0f)
				{
					m_fLeftTime[i] = 0;
					if(i == 0)
					{
						m_EnemyAction.SetLeftHandAlpha(1.0f);
					}
					else
					{
						m_EnemyAction.LeftHand = false;
					}
					return;
				}
				
				if(i == 0)
				{
					m_EnemyAction.SetLeftHandAlpha(fTime);
				}
				else
				{
					m_EnemyAction.SetLeftHandAlpha(1.0f - fTime);
				}
			}
		}
	}

	/// <summary>
	/// Starts an escape attempt: the banner pulses, bow, shield and button are disabled, and Update
	/// rolls the outcome 3 seconds later.
	/// </summary>
	private void StartRunaway()
	{
		m_bRunaway = true;
		m_bRunawayOK = false;
		m_fRunTime = 0f;

		m_System[21].GetComponent<SpriteRenderer>().enabled = true;
		C.SetAlpha(m_System[21], 0.8f);
		m_fRunAlpha = 0.8f;
		m_bRunPlus = false;
		// The pulse starts at full alpha and fades down first.
		m_fRunAlphaTime = Time.time;
		
		m_GameBow.Disable();
		m_Shield.Disable();
		m_System[20].GetComponent<SpriteRenderer>().enabled = false;
		
		m_bSideOK = false;
		C.SetAlpha(m_System[10], 0.25f);
		C.SetAlpha(m_System[11], 0.25f);
		
		m_GameBow.Idle();
		m_Shield.Idle();
	}
	/// <summary>
	/// Undoes StartRunaway; the button returns dim, because m_bRunawayOK stays false until the
	/// 5-second wait in Update has passed.
	/// </summary>
	private void EndRunaway()
	{
		m_bRunaway = false;
		m_System[21].GetComponent<SpriteRenderer>().enabled = false;
		m_GameBow.Enable();
		m_Shield.Enable();
		m_System[20].GetComponent<SpriteRenderer>().enabled = true;
		C.SetAlpha(m_System[20], 0.25f);
		m_GameBow.Play();
		m_Shield.Play();
	}
	/// <summary>
	/// Escape chance is 50 plus the speed level difference, kept between 20 and 80; a difference of
	/// +12 gives 62 and one of -40 gives 20.
	/// </summary>
	private int GetRunPer()
	{
		int nDiffLV = GetDiffSPDLV( GetSPD() );
		Debug.Log("nDiffLV = " + nDiffLV);
		int nPer = 50 + nDiffLV;
		if(nPer > 80)
		{
			nPer = 80;
		}
		if(nPer < 20)
		{
			nPer = 20;
		}
		Debug.Log("逃げるの成功率 " + nPer + "％");
		
		return nPer;
	}
	
	/// <summary>
	/// Pulses the banner alpha between 0.3 and 0.8 in steps of 0.02 every 0.04 seconds, 25 steps
	/// each way, about 2 seconds per full cycle.
	/// </summary>
	private void UpdateRunaway()
	{
		// Steps are timed, not per frame, so the pulse speed does not depend on frame rate above
		// 25 frames per second.
		if(Time.time - m_fRunAlphaTime < 0.04f)
		{
			return;
		}

		C.SetAlpha(m_System[21], m_fRunAlpha);
		if(m_bRunPlus)
		{
			m_fRunAlpha += 0.02f;
			if(m_fRunAlpha >= 0.8f)
			{
				m_fRunAlpha = 0.8f;
				m_bRunPlus = false;
			}
		}
		else
		{
			m_fRunAlpha -= 0.02f;
			if(m_fRunAlpha <= 0.3f)
			{
				m_fRunAlpha = 0.3f;
				m_bRunPlus = true;
			}
		}
		m_fRunAlphaTime = Time.time;
	}
	
	/// <summary>
	/// The boss splash sequence is run by TickStartBoss from this time.
	/// </summary>
	private void StartBoss()
	{
		m_State = STATE.BOSS_START;
		m_nStep = 0;
		m_fTime = Time.time;
	}
	
	/// <summary>
	/// Boss splash: wait 1.5 seconds, load and fade the image in over 1 second, hold 2 seconds,
	/// fade out over 1 second, wait 0.5 seconds, then start play with hawkeye.
	/// </summary>
	private void TickStartBoss()
	{
		// Steps fall through into each other, so a step that ends lets the next one start within
		// the same frame.
		if(m_nStep == 0)
		{
			if(Time.time - m_fTime < 1.5f)
			{
				return;
			}

			Sprite sprite = Resources.Load<Sprite>("Battle/boss" ); 
			m_LastBoss.GetComponent<SpriteRenderer>().sprite = sprite;
			m_LastBoss.GetComponent<SpriteRenderer>().enabled = true;
			C.SetAlpha(m_LastBoss, 0);
			m_nStep = 1;
			m_fTime = Time.time;
		}
		
		if(m_nStep == 1)
		{
			float fTime = (Time.time - m_fTime) / 1.0f;
			if(fTime >= 1.0f)
			{
				fTime = 1.0f;
				m_nStep = 2;
				m_fTime = Time.time;
			}
			C.SetAlpha(m_LastBoss, fTime);
		}
		
		if(m_nStep == 2)
		{
			if(Time.time - m_fTime < 2.0f)
			{
				return;
			}
			m_nStep = 3;
			m_fTime = Time.time;
		}
		
		if(m_nStep == 3)
		{
			float fTime = (Time.time - m_fTime) / 1.0f;
			if(fTime >= 1.0f)
			{
				fTime = 1.0f;
				m_LastBoss.GetComponent<SpriteRenderer>().enabled = false;
				m_nStep = 4;
				m_fTime = Time.time;
			}
			C.SetAlpha(m_LastBoss, 1.0f - fTime);
		}
		
		if(m_nStep == 4)
		{
			if(Time.time - m_fTime < 0.5f)
			{
				return;
			}
			// m_bPlay is set here, so later messages in a boss fight take the in-battle branch of
			// EndMsg.
			m_bPlay = true;
			m_State = STATE.IDLE;
			m_EnemyAction.HawkeyeEffect();
		}
	}

	/// <summary>
	/// Fills the side menu rows from the inventory or the learned skills and configures m_Menu; row
	/// order must match the walk in UseItem and UseSkill, which map the chosen index back the same
	/// way.
	/// </summary>
	private void Menu()
	{
		int nNum = 0;
		// In a standalone test the lists are skipped and the menu opens with no rows.
		if(!m_bTest)
		{
			Chara	chara = m_CharaCtr.GetChara(0);
			if(m_bLeftMenu)
			{
				ITEM_UNIT[] OwnItemTbl = chara.m_OwnItemTbl;
				Item	item;
				for(int i = 0; i < Chara.MAX_OWN_ITEM; ++i)
				{
					// Empty inventory slots hold ID -1.
					if(OwnItemTbl[i].nID == -1)
					{
						continue;
					}
					
					item = m_ItemCtr.GetItem(OwnItemTbl[i].nID);
					// Only items of type 5 whose use value is 1 or 2 are listed, the same filter
					// UseItem applies.
					if(item.m_nType != 5)
					{
						continue;
					}
					
					if(item.m_nUse != 1 && item.m_nUse != 2)
					{
						continue;
					}
					
					m_strMenu[nNum] = item.m_strName;

					// A count suffix appears only for stacks larger than one.
					if(OwnItemTbl[i].nNum > 1)
					{
						m_strMenuAdd[nNum] = OwnItemTbl[i].nNum + " ";
					}
					else
					{
						m_strMenuAdd[nNum] = null;
					}
					
					if(item.m_nIcon >= 0)
					{
						C.ASSERT (item.m_nIcon < 400);
						m_sptMenuIcon[nNum] = m_Rpg.GetItemIcon(item.m_nIcon);
					}
					else
					{
						m_sptMenuIcon[nNum] = null;
					}
					
					// Stops at 100 rows to stay inside the row buffers.
					nNum++;
					if(nNum >= 100)
					{
						break;
					}
				}
			}
			else
			{
				// Skills are learned per level: slot i of m_nSkillLV holds the skill gained at
				// level i, or -1 for none.
				for(int i = 1; i <= chara.m_nLV; ++i)
				{
					int nID = chara.m_nSkillLV[i];
					if(nID == -1)
					{
						continue;
					}
					
					C.ASSERT (nID >= 0 && nID < SkillCtr.MAX_SKILL);
					Skill	skill = m_SkillCtr.GetSkill(nID);
					// Skills with an empty name are skipped here and in UseSkill alike.
					if(skill.m_strName.Length == 0)
					{
						continue;
					}
					
					m_strMenu[nNum] = skill.m_strName;
					
					// A cost of 100 or more shows no TP text; such skills use up all TP in
					// TickEffect.
					if(skill.m_nTP < 100)
					{
						m_strMenuAdd[nNum] = "TP" + skill.m_nTP;
					}
					else
					{
						m_strMenuAdd[nNum] = string.Empty;
					}

					if(chara.m_nTP >= skill.m_nTP )
					{
						m_Disable[nNum] = false;
					}
					else
					{
						m_Disable[nNum] = true;
					}
					
					if(skill.m_nIcon >= 0)
					{
						C.ASSERT (skill.m_nIcon < 20);
						m_sptMenuIcon[nNum] = m_Rpg.GetSkillIcon(skill.m_nIcon);
					}
					else
					{
						m_sptMenuIcon[nNum] = null;
					}

					nNum++;
				}
			}
		}
		
		// The panel side, scroll setting, row layout, icons and suffix color are set before
		// DrawMenu renders them.
		m_Menu.SetSideMenu(m_bLeftMenu, m_MenuObject);
		m_Menu.SetSystem(false);
		m_Menu.SetSize(37, new Size(25, 25), new Size(8, 10));
		m_Menu.SetScroll(m_Rpg.GetScroll(), m_MenuObject );
		Point pt;
		if(m_bLeftMenu)
		{
			pt = new Point(120, 120);
		}
		else
		{
			pt = new Point(160, 120);
		}
		
		// The menu starts at x 120 on the left side and x 160 on the right.
		m_Menu.SetMultiMenu(pt, nNum, m_strMenu, new Size(1, 10), 230, new Size(8, 10));
		m_Menu.SetIcon(m_sptMenuIcon, m_MenuObject);
		m_Menu.SetAddItem(m_strMenuAdd, new Color(220.0f / 255, 1.0f, 1.0f ));

		// Only the skill list uses disabled rows.
		if(!m_bLeftMenu)
		{
			m_Menu.SetDisable(nNum, m_Disable);
		}
		m_Menu.SetFocus(false);
		m_Menu.DrawMenu();
	}
	
	/// <summary>
	/// Menu sequence: step 0 slides the panel in, step 1 polls the menu, step 2 slides it out and
	/// returns to IDLE.
	/// </summary>
	private void TickMenu()
	{
		if(m_nStep == 0)
		{
			// The slide takes 0.5 seconds; fTime is clamped to 1 so the panel stops exactly in
			// place.
			float fTime = (Time.time - m_fTime) / 0.5f;
			float xMove = 5.3f;
			if(fTime > 1)
			{
				fTime = 1;
			}
			
			if(m_bLeftMenu)
			{
				Vector2 v = m_System[12].transform.position;
				// The left panel moves from x -5.95 to -0.65.
				v.x = -xMove + xMove * fTime - 0.65f;
				m_System[12].transform.position = v;
			}
			else
			{
				Vector2 v = m_System[13].transform.position;
				// The right panel moves from x 7 to 1.7.
				v.x = 7 - xMove * fTime;
				m_System[13].transform.position = v;
			}
			
			if(fTime >= 1)
			{
				m_nStep = 1;
				m_fTime = Time.time;

				if(m_bLeftMenu)
				{
					m_System[12].GetComponent<SpriteRenderer>().enabled = false;
				}
				else
				{
					m_System[13].GetComponent<SpriteRenderer>().enabled = false;
				}
				
				// The rows are built only once the slide has finished.
				Menu();
			}
		}
		
		if(m_nStep == 1)
		{
			// A result of 0 or more is the chosen row index.
			int nResult = m_Menu.Update(m_Key);
			// Choosing a row leaves the panel hidden; StartAction moves on to a message, and
			// Resume restores tabs and play afterwards through m_bSideMenu.
			if(nResult >= 0)
			{
				if(m_bLeftMenu)
				{
					UseItem(nResult);
				}
				else
				{
					UseSkill(nResult);
				}
				m_Menu.EraseMenu();
			}
			else
			{
				// Without a choice, only a click on the panel's strip closes the menu.
				if(!Input.GetMouseButtonDown(0))
				{
					return;
				}
				Vector2 m = Input.mousePosition;
				// The click is flipped to top-left coordinates like in CheckTouch.
				m.y = Screen.height - m.y;
				
				Rect rMenu;
				if(m_bLeftMenu)
				{
					rMenu = C.DeviceRect(new RECT(0, 164, 58, 620));
				}
				else
				{
					rMenu = C.DeviceRect(new RECT(482, 164, 540, 620));
				}
				
				if(m.x < rMenu.x || m.x > rMenu.x + rMenu.width)
				{
					return;
				}
				if(m.y < rMenu.y || m.y > rMenu.y + rMenu.height)
				{
					return;
				}

				// Closing shows the panel sprite again so step 2 can slide it out.
				m_nStep = 2;
				m_fTime = Time.time;
				m_Menu.EraseMenu();
				if(m_bLeftMenu)
				{
					m_System[12].GetComponent<SpriteRenderer>().enabled = true;
				}
				else
				{
					m_System[13].GetComponent<SpriteRenderer>().enabled = true;
				}
			}
		}
		
		if(m_nStep == 2)
		{
			float fTime = (Time.time - m_fTime) / 0.5f;
			if(fTime > 1)
			{
				fTime = 1;
			}
			float xMove = 5.3f;
			
			if(m_bLeftMenu)
			{
				Vector2 v = m_System[12].transform.position;
				// The left panel moves back from x -0.65 to -5.95, the reverse of step 0.
				v.x = -xMove * fTime - 0.65f;
				m_System[12].transform.position = v;
			}
			else
			{
				Vector2 v = m_System[13].transform.position;
				v.x = 7 - xMove * (1 - fTime);
				m_System[13].transform.position = v;
			}

			// Returning to IDLE restarts the enemy, bow and shield directly, as no action was
			// taken.
			if(fTime >= 1)
			{
				m_State = STATE.IDLE;
				m_fTime = Time.time;
				m_System[10].GetComponent<SpriteRenderer>().enabled = true;
				m_System[11].GetComponent<SpriteRenderer>().enabled = true;
				m_System[12].GetComponent<SpriteRenderer>().enabled = false;
				m_System[13].GetComponent<SpriteRenderer>().enabled = false;
				m_EnemyAction.Resume();
				m_GameBow.Play();
				m_Shield.Play();
			}
		}
	}
	
	/// <summary>
	/// Finds the chosen item by repeating the filter from Menu() and counting matches up to the
	/// index, then takes one from the stack and starts the item's action.
	/// </summary>
	private void UseItem(int number)
	{
		Chara	chara = m_CharaCtr.GetChara(0);

		ITEM_UNIT[] OwnItemTbl = chara.m_OwnItemTbl;
		Item	item = null;
		int	nNum = 0;
		int i;
		// The loop leaves i at the matching inventory slot, or at MAX_OWN_ITEM when the index
		// matches nothing.
		for(i = 0; i < Chara.MAX_OWN_ITEM; i++)
		{
			if(OwnItemTbl[i].nID == -1)
			{
				continue;
			}
			
			item = m_ItemCtr.GetItem(OwnItemTbl[i].nID);
			if(item.m_nType != 5)
			{
				continue;
			}
			
			if(item.m_nUse != 1 && item.m_nUse != 2)
			{
				continue;
			}
			
			if(number == nNum)
			{
				break;
			}
			
			nNum++;
		}
		// With no match nothing is consumed and no action starts.
		if(i >= Chara.MAX_OWN_ITEM)
		{
			return;
		}
		
		//　アイテムを減らす
		OwnItemTbl[i].nNum--;
		// An emptied stack frees its slot by setting ID -1 and count 0.
		if(OwnItemTbl[i].nNum <= 0)
		{
			OwnItemTbl[i].nID = -1;
			OwnItemTbl[i].nNum = 0;
		}
		
		// m_bSideMenu makes Resume restore the tabs and restart bow and shield after the action.
		if(item != null)
		{
			m_bSideMenu = true;
			// The cooldown is 20 seconds minus the character's reduction, never below 0; at 0 the
			// item tab is usable again at once.
			m_fItemTime = 20 - m_Chara.GetMinusItemTime();
			
			if(m_fItemTime < 0)
			{
				m_fItemTime = 0;
			}

			StartAction(item.m_Action, Action.TYPE.ITEM);
		}
	}

	/// <summary>
	/// Finds the chosen skill with the same walk as Menu(), records TP and starts the skill's
	/// action; TP is spent later, when the effect ends.
	/// </summary>
	private void UseSkill(int number)
	{
		Chara	chara = m_CharaCtr.GetChara(0);
		
		Skill	skill = null;
		int	nNum = 0;
		for(int i = 1; i <= chara.m_nLV; ++i)
		{
			int nID = chara.m_nSkillLV[i];
			if(nID == -1)
			{
				continue;
			}
			
			C.ASSERT (nID >= 0 && nID < SkillCtr.MAX_SKILL);
			skill = m_SkillCtr.GetSkill(nID);
			if(skill.m_strName.Length == 0)
			{
				skill = null;
				continue;
			}
			if(number == nNum)
			{
				break;
			}
			
			nNum++;
		}
		if(skill != null)
		{
			m_bSideMenu = true;
			m_Skill = skill;
			// TP is captured before it is spent, for the recovery bonus in SetActionValue.
			m_nSkillTP = m_Chara.m_nTP;
			StartAction(skill.m_Action, Action.TYPE.SKILL);
		}
	}

	/// <summary>
	/// Picks and starts an enemy skill; the last boss first tries its hand cycle. Slots are scanned
	/// from 4 down to 0, and a chosen skill sets enemy TP to 0.
	/// </summary>
	public void EnemySkill()
	{
		EnemySkill	skill = null;

		// A hand action, when one starts, replaces normal skill selection for this call.
		if(m_EnemyAction.LastBoss)
		{
			if(LastBossHandSkill())
			{
				return;
			}
		}


		int	i, j;
		EnemySkill	eSkill;
		// nStart ends at the lowest slot holding a timed skill, because the downward scan
		// overwrites it at each match.
		int	nStart = 4;
		for(i = 4; i >= 0; --i)
		{
			eSkill = m_Enemy.m_EnemySkillTbl[i];
			if(eSkill == null)
			{
				continue;
			}
			if( eSkill.m_nEmergePtn == 1 )
			{
				nStart = i;
			}
		}
		
		//--- ダメージ率（ほぼ確実にダメージになる技を除く）
		for(j = 0; j < 2; ++j)
		{
			// Pass 0 rolls each candidate's chance; pass 1 takes the first candidate whose
			// conditions hold without a roll, so some skill fires whenever any qualifies.
			for(i = 4; i >= 0; --i)
			{
				if(m_Enemy.m_EnemySkillTbl[i] == null)
				{
					continue;
				}
				eSkill = m_Enemy.m_EnemySkillTbl[i];
				// Pattern 0 skills are always candidates.
				if(eSkill.m_nEmergePtn == 0)
				{
					//--- 2周目は確率判定なしで決定する
					if(j > 0)
					{
						skill = eSkill;
						break;
					}

					if(Random.Range(0, 100) < eSkill.m_nEmergeHitPer)
					{
						skill = eSkill;
						break;
					}
				}
				
				//--- 時限発動
				if(eSkill.m_nEmergePtn == 1)
				{
					// Timed skills fire in descending slot order, each below the last one used,
					// and fire without a chance roll. With timed skills in slots 3 and 1 the first
					// call uses 3 and moves the cursor to 3; the next uses 1, the lowest, and
					// resets the cursor to 5.
					if(i < m_nEnemySkill)
					{
						skill = eSkill;
						if(i > nStart)
						{
							m_nEnemySkill = i;
						}
						else
						{
							m_nEnemySkill = 5;
						}
						break;
					}
				}

				//--- HP の割合
				if(eSkill.m_nEmergePtn == 2)
				{
					// Pattern 2 checks current HP percent against an inclusive window, for example
					// 450 of 1000 gives 45, which fits a 30 to 50 window.
					int nNow = m_Enemy.m_nHP * 100 / m_Enemy.m_nMaxHP;
					if(nNow >= eSkill.m_nEmerge && nNow <= eSkill.m_nEmerge2)
					{
						//--- 2周目は確率判定なしで決定する
						if(j > 0)
						{
							skill = eSkill;
							break;
						}
						if(Random.Range(0, 100) < eSkill.m_nEmergeHitPer)
						{
							skill = eSkill;
							break;
						}
					}
				}
			}
			
			if(skill != null)
			{
				break;
			}
		}
		
		// With no qualifying skill nothing starts and enemy TP is kept.
		if(skill != null)
		{
			StartAction(skill.m_Action, Action.TYPE.ENEMY_SKILL);
			m_Enemy.m_nTP = 0;
			RefreshEnemyGage();
			// After a normal skill the boss's hand cycle waits at 3 until StartLastBossSkill
			// restarts it.
			if(m_EnemyAction.LastBoss)
			{
				m_nLastBossSkill = 3;
			}
		}
	}
	
	/// <summary>
	/// Runs one step of the last boss's hand cycle and returns true if it started an action; the
	/// right hand acts in step 0 and the left in step 1, each using slot 0 or 1 while both hands
	/// live, or slot 2 to regrow the other hand once it is gone.
	/// </summary>
	private bool LastBossHandSkill()
	{
		// At 2 the hands are done and normal skills take over.
		if(m_nLastBossSkill == 2)
		{
			return false;
		}

		EnemySkill	skill = null;
		bool	bHit = false;
		
		if(m_nLastBossSkill == 0)
		{
			// A destroyed right hand skips its step, moving on to the left hand's step.
			if(m_Enemy.m_nBossHP[0] > 0)
			{
				if(m_Enemy.m_nBossHP[1] > 0)
				{
					skill = m_Enemy.m_EnemySkillTbl[0];
				}
				else
				{
					// The right hand regrows the lost left hand; bHit then skips the left hand's
					// step, since that hand was just lost.
					skill = m_Enemy.m_EnemySkillTbl[2];
					m_bLostLeft = true;
					bHit = true;
				}
			}
			else
			{
				m_nLastBossSkill++;
			}
		}
		
		if(m_nLastBossSkill == 1)
		{
			if(m_Enemy.m_nBossHP[1] > 0)
			{
				if(m_Enemy.m_nBossHP[0] > 0)
				{
					skill = m_Enemy.m_EnemySkillTbl[1];
				}
				else
				{
					skill = m_Enemy.m_EnemySkillTbl[2];
					// The left hand regrows the right one; m_bLostLeft false sends TickEffect's
					// regrow to the right hand.
					m_bLostLeft = false;
				}
			}
			else
			{
				m_nLastBossSkill++;
			}
		}
		
		// Reached when both hands are gone, since each destroyed hand advanced the step once.
		if(m_nLastBossSkill == 2)
		{
			return false;
		}
		
		C.ASSERT(skill != null);
		StartAction(skill.m_Action, Action.TYPE.ENEMY_SKILL);
		// The cycle advances by one, or by two after a regrow in step 0, so a regrow ends the hand
		// steps.
		m_nLastBossSkill++;
		if(bHit)
		{
			m_nLastBossSkill++;
		}

		return true;
	}

	/// <summary>
	/// Starts any action: copies it, rolls hit and value, loads the effect frames and shows the
	/// opening message; EndMsg then starts Effect because the action type is not NULL.
	/// </summary>
	private void StartAction(Action action, Action.TYPE type)
	{
		// The action is copied so the per-use fields set below do not touch the source passed in.
		m_Action = new Action(action);
		m_Action.m_Type = type;
		m_Action.m_nStep = 0;
		
		//--- 効果音無しの場合は、m_fSE に関係なく、即再生する
		m_Action.m_bIsSE = false;
		// With no sound name the sound counts as already played, so TickEffect never waits on
		// m_fSE.
		if(m_Action.m_strSE.Length == 0)
		{
			m_Action.m_bIsSE = true;
		}
		
		// Hit and value are decided before the message, so %v in the opening text already shows
		// the rolled value.
		ActionHit();
		//--- アニメーションを用意する
		if(m_Action.m_strEffect.Length > 0)
		{
			// Effect names may end in .png; the extension is removed to build the Resources path
			// under Effect/.
			string strImage = m_Action.m_strEffect.Replace(".png", string.Empty);
			m_sptEffect = Resources.LoadAll<Sprite>("Effect/" + strImage);
		}
		else
		{
			m_sptEffect = null;
		}
		
		// 敵が逃げる
		if(m_Action.m_nTarget == 60)
		{
			// Target 60 makes the enemy flee: everything stops now and EndMsg cleans up after the
			// message.
			EnemyRunaway();
		}
		
		// The effect object is reset to the origin with order 23; Effect() places it later.
		C.SetObject(m_Effect, null, 0, 0, 23);
		Message(m_Action.m_strMsg[0]);
	}
	
	/// <summary>
	/// Stops the fight because the enemy fled: sets m_bRunBye, halts enemy and bow, clears the
	/// effect, numbers, status icons and seals, and counts the flight in grade slot 18.
	/// </summary>
	private void EnemyRunaway()
	{
		// m_bRunBye makes EndMsg call Cleanup after the flight message.
		m_bRunBye = true;
		Singleton<SoundPlayer>.instance.PlaySE("se044");
		m_EnemyAction.Pause();
		m_EnemyAction.Disable();
		EndRunaway();
		m_GameBow.Idle();
		m_GameBow.Cleanup();
		m_Shield.Idle();
		m_Effect.GetComponent<SpriteRenderer>().enabled = false;
		m_NumSPT.EraseNum();
		EraseError();
		ResetSeal();
		m_CharaCtr.m_nGradeTbl[0][18]++;
	}
	
	private void ActionHit()
	{
		//--- もし判定が出なかったら失敗メッセージを出して元に戻る
		int nPer = m_Action.m_nHitPer;
		
		//--- 値の調整
		int nValue = m_Action.m_nValue;
		// In play mode 1 enemy skill values are scaled by the mode percentage, for example 150 at
		// 120 percent gives 180.
		if(m_CharaCtr != null && m_CharaCtr.m_nPlayMode == 1 && m_Action.m_Type == Action.TYPE.ENEMY_SKILL)
		{
			nValue = m_CharaCtr.m_nModeSkill[0] * nValue / 100;
		}
		
		//--- 相手の抵抗力とのレベル差で値を調整
		if(m_Action.m_Type == Action.TYPE.ENEMY_SKILL && m_Action.m_nHitPer >= 100 && m_Action.m_nTarget == 20)
		{
			// Sure-hit enemy skills on target 20 shrink or grow with the resistance level
			// difference, capped at ±30 levels. A value of -40 with difference +15 gives a change
			// of 15 × -40 / 30 = -20, so -20 is applied.
			int nRDP = GetRDP();
			int nDiffLV = GetDiffRDPLV(nRDP);
			if(nDiffLV > 30)
			{
				nDiffLV = 30;
			}
			if(nDiffLV < -30)
			{
				nDiffLV = -30;
			}
			int nChange = nDiffLV * nValue / 30;
			Debug.Log(C.sprintf("nValue = %d, nDiffLV = %d, nChange = %d, 結果 = %d", new object[]{nValue, nDiffLV, nChange, nValue - nChange}));
			nValue -= nChange;
		}
		
		// A random spread of r gives an offset from -r to r-1 percent; with value 100 and spread
		// 10 the result is 90 to 109.
		if(m_Action.m_nValueRand == 0)
		{
			m_Action.m_nSetValue = nValue;
		}
		else
		{
			int nRand = Random.Range(0, m_Action.m_nValueRand * 2) - m_Action.m_nValueRand;
			m_Action.m_nSetValue = nValue + nRand * nValue / 100;
		}
		
		// A miss is the default; every success path below sets the flag and returns.
		m_Action.m_bHit = false;
		
		// 100%ヒット
		if(nPer >= 100)
		{
			// Cure items targeting states 10 to 15 count as hits only when there is something to
			// cure; otherwise the action ends with its failure message.
			if(m_Action.m_Type == Action.TYPE.ITEM)
			{
				if(m_Action.m_nTarget >= 10 && m_Action.m_nTarget <= 15)
				{
					if(m_Action.m_nTarget == 10)
					{
						// Target 10 cures everything, so it needs any of states 11 to 15 or a
						// negative offset in row 2 at slots 22 to 24.
						bool bFlag = false;
						for(int i = 11; i <= 15; ++i)
						{
							if(m_Chara.m_nStateTbl[i] != 0)
							{
								bFlag = true;
							}
						}
						for(int i = 22; i <= 24; ++i)
						{
							if(m_nChangeTbl[2][i] < 0)
							{
								bFlag = true;
							}
						}

						if(!bFlag)
						{
							return;
						}
					}
					else
					{
						// Targets 11 to 15 need their own state to be set.
						if(m_Chara.m_nStateTbl[m_Action.m_nTarget] == 0)
						{
							return;
						}
					}
				}
			}
			
			m_Action.m_bHit = true;
			return;
		}

		// Below 100 percent the chance is rolled once against Random.Range(0, 100).
		if(nPer < 100)
		{
			// 敵スキルのみ相手を確認
			if(m_Action.m_Type == Action.TYPE.ENEMY_SKILL)
			{
				// Enemy skills lose 2 percent of hit chance per level of resistance advantage, so
				// 60 percent against +5 levels becomes 50, kept between 0 and 100.
				int nRDP = GetRDP();
				int nDiffLV = GetDiffRDPLV(nRDP);
				int newPer = m_Action.m_nHitPer - nDiffLV * 20/10;	// 1LVで2%ぐらい変動させる
				if(newPer < 0)
				{
					newPer = 0;
				}
				if(newPer > 100)
				{
					newPer = 100;
				}
				Debug.Log(C.sprintf("m_Action.m_nHitPer = %d, nDiffLV = %d, nPer = %d", new object[]{m_Action.m_nHitPer, nDiffLV, newPer}));
				
				int nRand = Random.Range(0, 100);
				if(nRand < newPer)
				{
					m_Action.m_bHit = true;
					return;
				}
			}
			else
			{
				int nRand = Random.Range(0, 100);
				if(nRand < nPer)
				{
					m_Action.m_bHit = true;
					return;
				}
			}
		}
		
		return;
	}
	
	/// <summary>
	/// Expresses current resistance as a level offset from the character's own resistance at enemy
	/// level + 5 in its ability table. For example, if the table holds 40, 44 and 48 at the
	/// reference level and the two above, resistance 45 returns 1; a value at or just above the
	/// level below the reference returns 0.
	/// </summary>
	private int GetDiffRDPLV(int nRDP)
	{
		int	i;
		
		int nLevel = m_Enemy.m_nLV + 5;
		int nOrg = m_Chara.m_Ability[nLevel].nRES;
		Debug.Log(C.sprintf("現在の抵抗力 = %d, 想定抵抗力 = %d", new object[]{nRDP, nOrg}));
		
		// Above the reference the scan climbs until a level's resistance exceeds the value or the
		// level would pass MAX_LV, returning the last level still matched.
		if(nRDP > nOrg)
		{
			for(i = 1; i <= 99; i++)
			{
				if((nLevel + i) > Chara.MAX_LV)
				{
					break;
				}
				if(nRDP < m_Chara.m_Ability[nLevel + i].nRES)
				{
					break;
				}
			}
			return i-1;
		}
		
		// At or below the reference the scan descends until the value exceeds a level's resistance
		// or the level would drop below 1, returning a zero or negative offset.
		for(i = -1; i >= -99; i--)
		{
			if((nLevel + i) < 1)
			{
				break;
			}
			if(nRDP > m_Chara.m_Ability[nLevel + i].nRES)
			{
				break;
			}
		}
		return i+1;
	}

	/// <summary>
	/// Same level-offset scan as GetDiffRDPLV, but on speed with a reference of enemy level + 8;
	/// GetRunPer adds the result to a 50 percent base.
	/// </summary>
	private int GetDiffSPDLV(int nSPD)
	{
		int	i;
		
		int nLevel = m_Enemy.m_nLV + 8;
		int nOrg = m_Chara.m_Ability[nLevel].nSPD;
		Debug.Log(C.sprintf("現在のすばやさ = %d, 想定すばやさ = %d", new object[]{nSPD, nOrg}));
		
		if(nSPD > nOrg)
		{
			for(i = 1; i <= 99; i++)
			{
				if((nLevel + i) > Chara.MAX_LV)
				{
					break;
				}
				if(nSPD < m_Chara.m_Ability[nLevel + i].nSPD)
				{
					break;
				}
			}
			return i-1;
		}
		
		for(i = -1; i >= -99; i--)
		{
			if((nLevel + i) < 1)
			{
				break;
			}
			if(nSPD > m_Chara.m_Ability[nLevel + i].nSPD)
			{
				break;
			}
		}
		return i+1;
	}
	
	/// <summary>
	/// Enters EFFECT and places, scales and shows the first frame of the effect; with no frames
	/// loaded it only sets the timers, and TickEffect handles the action after a short wait.
	/// </summary>
	private void Effect()
	{
		m_State = STATE.EFFECT;
		m_fTime = Time.time;
		m_fEffectTime = Time.time;
		m_nEffectPos = 0;
		
		if(m_sptEffect == null)
		{
			return;
		}
		
		//--- 表示位置
		Point pt = m_Action.m_ptEffect;
		// A coordinate of -1 falls back to 270 or 480, the screen centre used in Start.
		if(pt.x == -1)
		{
			pt.x = 270;
		}
		if(pt.y == -1)
		{
			pt.y = 480;
		}
		
		Vector2 v = C.ConvertWorldPos(pt.x, pt.y);
		
		// A coordinate of -2 is replaced after conversion by the enemy's centre on that axis.
		if(pt.x == -2)
		{
			v.x = m_EnemyAction.EnemyCenter().x;
		}
		if(pt.y == -2)
		{
			v.y = m_EnemyAction.EnemyCenter().y;
		}
		C.SetPosition(m_Effect, v.x, v.y);
		
		// Scale is given in percent, so 150 gives 1.5 on both axes.
		Vector2 s = new Vector2(m_Action.m_nScale / 100.0f, m_Action.m_nScale / 100.0f);
		C.SetScale(m_Effect, s);
		
		if(m_sptEffect != null && m_sptEffect.Length > 0)
		{
			m_Effect.GetComponent<SpriteRenderer>().sprite = m_sptEffect[0];
		}
		m_Effect.GetComponent<SpriteRenderer>().enabled = true;
		
		// ラストボス左右の手
		if(m_EnemyAction.LastBoss && m_Action.m_nTarget == 90)
		{
			// Target 90 on the last boss is the regrow effect, drawn over the hand that is
			// missing.
			if(m_bLostLeft)
			{
				C.SetPosition(m_Effect, m_EnemyAction.LeftHandPos.x, m_EnemyAction.LeftHandPos.y + 1.0f);
			}
			else
			{
				C.SetPosition(m_Effect, m_EnemyAction.RightHandPos.x, m_EnemyAction.RightHandPos.y + 1.5f);
			}
		}
	}

	/// <summary>
	/// Advances the effect one frame per m_fWait seconds, plays the sound once, pops the number at
	/// the midpoint, and at the end applies the action and shows the success or failure message.
	/// </summary>
	private void TickEffect()
	{
		// m_fTime is reset at each frame change, so m_fWait is the delay between frames.
		if(Time.time - m_fTime < m_Action.m_fWait)
		{
			return;
		}
		
		//--- エフェクト画像なしで、スキル処理じゃないなら、0.5秒待ってから処理する
		if(m_sptEffect == null && m_Action.m_Type != Action.TYPE.SKILL)
		{
			// Actions without frames, other than skills, still pause 0.5 seconds before resolving.
			if(Time.time - m_fTime < 0.5f)
			{
				return;
			}
		}

		// 効果音
		if(!m_Action.m_bIsSE)
		{
			// The sound is timed from the start of the effect, not from the current frame.
			if(Time.time - m_fEffectTime > m_Action.m_fSE)
			{
				m_Action.m_bIsSE = true;
				Singleton<SoundPlayer>.instance.PlaySE(m_Action.m_strSE);
			}
		}
		
		m_nEffectPos++;
		
		// Numeric targets pop their number at half the frame count, for example at frame 5 of 10.
		if(m_sptEffect != null && m_nEffectPos == m_sptEffect.Length / 2)
		{
			if(m_Action.m_nTarget == 20 || m_Action.m_nTarget == 21 || m_Action.m_nTarget == 40)
			{
				ActionNum();
			}
		}

		// The end is reached after the last frame, or on the first pass when there are no frames.
		if(m_sptEffect == null || m_nEffectPos >= m_sptEffect.Length)
		{
			m_Effect.GetComponent<SpriteRenderer>().enabled = false;
			//--- ヒットしたならメッセージ
			if(m_Action.m_bHit)
			{
				if(m_Action.m_Type != Action.TYPE.SKILL)
				{
					// Non-skill hits apply their effect as soon as the animation ends.
					SetActionValue();
					
					//--- 数値変更なら後でメッセージ
					if(m_Action.m_nTarget == 20 || m_Action.m_nTarget == 21 || m_Action.m_nTarget == 40)
					{
						// Numeric changes wait in step 1 until the number pop-up ends; Update then
						// shows the success message.
						m_Action.m_nStep = 1;
					}
					else
					{
						m_Action.m_Type = Action.TYPE.NULL;
						Message(m_Action.m_strMsg[1]);
						
						// ラストボス左右の手
						if(m_EnemyAction.LastBoss && m_Action.m_nTarget == 90)
						{
							// A regrown hand starts invisible with a fade-in timer and gets its
							// full HP back, and its gauge is redrawn.
							if(m_bLostLeft)
							{
								m_EnemyAction.LeftHand = true;
								m_EnemyAction.SetLeftHandAlpha(0);
								m_fLeftTime[0] = Time.time;
								m_fLeftTime[1] = 0f;
								ResetBossHP(1);
							}
							else
							{
								m_EnemyAction.RightHand = true;
								m_EnemyAction.SetRightHandAlpha(0);
								m_fRightTime[0] = Time.time;
								m_fRightTime[1] = 0;
								ResetBossHP(0);
							}
							RefreshBossGage();
						}
					}
				}
				else
				{
					//--- TP の減少
					if(m_Skill.m_nTP >= 100)
					{
						// Costs of 100 or more reset TP; smaller costs are subtracted.
						ResetTP();
					}
					else
					{
						ChangeTP(m_Skill.m_nTP * -1);
					}

					// For skills the base value selects what happens: 0 starts hawkeye, 1 and 5 to
					// 7 set a bow skill, 10 heals, 20 and 21 apply through SetActionValue.
					int nValue = m_Action.m_nValue;
					
					// ホークアイ
					if(nValue == 0)
					{
						m_State = STATE.IDLE;
						m_EnemyAction.HawkeyeEffect();
					}
					if(nValue == 1)
					{
						m_GameBow.SetSkill(1);
					}
					if(nValue == 5)
					{
						m_GameBow.SetSkill(5);
					}
					if(nValue == 6)
					{
						m_GameBow.SetSkill(6);
					}
					if(nValue == 7)
					{
						m_GameBow.SetSkill(7);
					}
					
					// Heals wait for the number display like numeric actions, keeping the skill
					// type until the message.
					if(nValue == 10)
					{
						SetActionValue();
						m_Action.m_nStep = 1;
						return;
					}
					if(nValue == 20)
					{
						SetActionValue();
					}
					if(nValue == 21)
					{
						SetActionValue();
					}
					
					m_Action.m_Type = Action.TYPE.NULL;
				}
			}
			else
			{
				// A miss shows the action's failure text.
				m_Action.m_Type = Action.TYPE.NULL;
				Message(m_Action.m_strMsg[2]);
			}
			return;
		}
		
		m_fTime = Time.time;
		m_Effect.GetComponent<SpriteRenderer>().sprite = m_sptEffect[m_nEffectPos];
	}
	
	/// <summary>
	/// Applies a hit action: cures, skill effects, status changes, HP and TP changes and stat
	/// offsets, then refreshes the status icons where the state tables changed.
	/// </summary>
	private void SetActionValue()
	{
		if(m_Action.m_Type == Action.TYPE.ITEM && m_Action.m_nTarget >= 10 && m_Action.m_nTarget <= 15 )
		{
			// Cure-all clears states 11 to 15, negative row-2 offsets at 22 to 25 and 28, darkened
			// targets, seals, and recomputes reload time from the restored speed.
			if(m_Action.m_nTarget == 10 )
			{
				for(int i = 11; i <= 15; ++i)
				{
					m_Chara.m_nStateTbl[i] = 0;
				}
				for(int i = 22; i <= 25; ++i)
				{
					if(m_nChangeTbl[2][i] < 0)
					{
						m_nChangeTbl[2][i] = 0;
					}
				}
				
				if(m_nChangeTbl[2][28] < 0)
				{
					m_nChangeTbl[2][28] = 0;
				}
				
				m_GameBow.ResetTarget();
				ResetSeal();
				SetChargeTime();
			}
			else
			{
				// A single cure also undoes the linked effect: 11 the slot 28 offset, 12 the bow
				// target, 15 the seals, 13 the speed offset and reload time.
				m_Chara.m_nStateTbl[m_Action.m_nTarget] = 0;
				
				if(m_Action.m_nTarget == 11)
				{
					m_nChangeTbl[2][28] = 0;
				}
				if(m_Action.m_nTarget == 12)
				{
					m_GameBow.ResetTarget();
				}
				if(m_Action.m_nTarget == 15)
				{
					ResetSeal();
				}
				if(m_Action.m_nTarget == 13)
				{
					m_nChangeTbl[2][25] = 0;
					SetChargeTime();
				}
			}

			RefreshError();
			return;
		}
		
		if(m_Action.m_Type == Action.TYPE.SKILL)
		{
			//--- 回復系は値の調整
			if(m_Action.m_nValue == 10)
			{
				// Heal is half of max HP plus up to 70 percent more from TP above 100; max HP 200
				// with 150 TP gives 100 + 100 × 0.35 = 135.
				m_Action.m_nSetValue = (int)(m_Chara.MaxHP() * 0.5f);
				int nComp = m_nSkillTP - 100;
				C.ASSERT (nComp >= 0 && nComp <= 100);
				m_Action.m_nSetValue += (int)(m_Action.m_nSetValue * ( nComp * 0.7f / 100 ));
				ChangeHP(m_Action.m_nSetValue);
			}
			
			//--- 敵の能力上昇の解除
			if(m_Action.m_nValue == 20)
			{
				// Removes only positive enemy stat offsets in row 2, slots 42 to 47.
				for(int i = 42; i <= 47; ++i)
				{
					if(m_nChangeTbl[2][i] > 0)
					{
						m_nChangeTbl[2][i] = 0;
					}
				}
			}
			
			//--- 状態異常解除
			if(m_Action.m_nValue == 21)
			{
				// Same full cure as the cure-all item.
				for(int i = 11; i <= 15; ++i)
				{
					m_Chara.m_nStateTbl[i] = 0;
				}
				for(int i = 22; i <= 25; ++i)
				{
					if(m_nChangeTbl[2][i] < 0)
					{
						m_nChangeTbl[2][i] = 0;
					}
				}
				if(m_nChangeTbl[2][28] < 0)
				{
					m_nChangeTbl[2][28] = 0;
				}
				
				m_GameBow.ResetTarget();
				ResetSeal();
				SetChargeTime();
			}
			RefreshError();
			return;
		}
		
		if(m_Action.m_Type == Action.TYPE.ENEMY_SKILL && m_Action.m_nTarget >= 10 && m_Action.m_nTarget <= 15 )
		{
			// Target 10 on an enemy skill sets all five states at once.
			if(m_Action.m_nTarget == 10)
			{
				for(int i = 11; i <= 15; ++i)
				{
					m_Chara.m_nStateTbl[i] = 1;
				}
			}
			else
			{
				m_Chara.m_nStateTbl[m_Action.m_nTarget] = 1;
			}
			
			RefreshError();
			// Darkness is passed to the bow at once.
			if(IsDark())
			{
				m_GameBow.DarkTarget();
			}
			// State 15 also adds a seal on skills or guard.
			if(m_Action.m_nTarget == 15)
			{
				Seal();
			}
			return;
		}
		
		// Numeric targets: 20 player HP, 21 player TP, 40 enemy HP, 41 enemy TP; each uses the
		// rolled value.
		if(m_Action.m_nTarget == 20)
		{
			ChangeHP(m_Action.m_nSetValue);
			return;
		}
		if(m_Action.m_nTarget == 21)
		{
			ChangeTP(m_Action.m_nSetValue);
			return;
		}
		if(m_Action.m_nTarget == 40)
		{
			ChangeEnemyHP(m_Action.m_nSetValue);
			return;
		}
		if(m_Action.m_nTarget==41)
		{
			ChangeEnemyTP(m_Action.m_nSetValue);
			return;
		}
		
		// Stat-offset targets are 22 to 29, 34 and 42 to 47; others reaching here change nothing.
		bool	bChange = false;
		if( m_Action.m_nTarget>=22 && m_Action.m_nTarget<=29 )
		{
			bChange = true;
		}
		if( m_Action.m_nTarget==34 )
		{
			bChange = true;
		}
		if( m_Action.m_nTarget>=42 && m_Action.m_nTarget<=47 )
		{
			bChange = true;
		}
		
		// An enemy change to slot 28 also sets state 11, which is the state that curing clears
		// along with slot 28.
		if(m_Action.m_Type == Action.TYPE.ENEMY_SKILL && m_Action.m_nTarget == 28)
		{
			m_Chara.m_nStateTbl[11] = 1;
		}
		
		// A negative enemy speed change also sets state 13, linked to slot 25 by the cure.
		if(m_Action.m_Type == Action.TYPE.ENEMY_SKILL && m_Action.m_nTarget == 25 && m_Action.m_nSetValue < 0)
		{
			m_Chara.m_nStateTbl[13] = 1;
		}
		
		if(bChange)
		{
			int nType = (int)m_Action.m_Type;
			// The offset replaces any earlier one from the same action type rather than adding to
			// it.
			m_nChangeTbl[nType][m_Action.m_nTarget] = m_Action.m_nSetValue;
			if(m_Action.m_nTarget == 25)	// 素早さは矢のチャージ
			{
				SetChargeTime();
			}
			RefreshError();
		}
	}
	
	/// <summary>
	/// Starts the floating number for a numeric target: beside the HP or TP gauge or above the
	/// enemy, drawn from the damage sheet or, for negative base values, the miss sheet with the
	/// sign removed.
	/// </summary>
	private void ActionNum()
	{
		Vector2 v = new Vector2();
		if(m_Action.m_nTarget == 20)
		{
			v = new Vector2(2.3f, 0.8f);
		}
		if(m_Action.m_nTarget == 21)
		{
			v = new Vector2(5.3f, 0.8f);
		}
		if(m_Action.m_nTarget == 40)
		{
			v = m_EnemyAction.EnemyCenter();
			v.y += 1.0f;
		}
		
		Sprite[] sptNum;
		int nValue;
		if(m_Action.m_nValue >= 0)
		{
			sptNum = m_sptNum[4];
			nValue = m_Action.m_nSetValue;
		}
		else
		{
			sptNum = m_sptNum[3];
			nValue = m_Action.m_nSetValue * -1;
		}
		m_NumSPT.Ready(sptNum);
		// The number floats upward with the motion values given to SetMove and is drawn at order
		// 24, above the effect.
		m_NumSPT.SetNum(nValue, v, new Vector2(0.4f, 0.6f), 2);
		m_NumSPT.SetOrder(24);
		m_NumSPT.SetMove(0.5f, 0.8f);
	}
	
	/// <summary>
	/// Adds one seal: if one seal is already set the other is added, otherwise skills or guard is
	/// chosen at 50 percent each.
	/// </summary>
	private void Seal()
	{
		int nPtn = Random.Range(0, 2);
		
		if(m_bSealSkill)
		{
			m_bSealGuard = true;
		}
		else if(m_bSealGuard)
		{
			m_bSealSkill = true;
		}
		else if(nPtn == 0)
		{
			m_bSealSkill = true;
		}
		else
		{
			m_bSealGuard = true;
		}
		
		if(m_bSealSkill)
		{
			m_SealSkill.GetComponent<SpriteRenderer>().enabled = true;
		}
		if(m_bSealGuard)
		{
			m_SealGuard.GetComponent<SpriteRenderer>().enabled = true;
		}
	}
	
	/// <summary>
	/// Clears both seals and hides their markers; called at every fight reset, cure and battle end.
	/// </summary>
	private void ResetSeal()
	{
		m_bSealSkill = false;
		m_bSealGuard = false;
		m_SealSkill.GetComponent<SpriteRenderer>().enabled = false;
		m_SealGuard.GetComponent<SpriteRenderer>().enabled = false;
	}

	/// <summary>
	/// Called when the enemy is defeated; the last boss ends the fight at once, others show the
	/// defeat message, and EndMsg then opens the result screen through m_bFinish.
	/// </summary>
	public void Finish()
	{
		//--- ラストボス１匹目なら即次へ進める
		if(m_EnemyAction.LastBoss)
		{
			EraseError();
			ResetSeal();
			Cleanup();
			return;
		}
		
		//--- 終了
		m_bFinish = true;
		
		// The defeat text is the enemy name followed by a fixed suffix.
		string str = m_Enemy.m_strName;
		str += "を倒した";
		
		m_EnemyAction.ResetCameraCollider();
		Message(str);
		
		Singleton<SoundPlayer>.instance.PlaySE("se001");
		Singleton<SoundPlayer>.instance.StopBGM(0.5f);
	}

	/// <summary>
	/// Starts typing a message; an empty string skips straight to MSG_WAIT with the wait already 2
	/// seconds old, so EndMsg moves on at once.
	/// </summary>
	private void Message(string str)
	{
		if(str.Length == 0)
		{
			m_State = STATE.MSG_WAIT;
			m_nStep = 0;
			m_fMsgWait = Time.time - 2;
			m_nMsgPos = 0;
			return;
		}
		// The frame is shown again because EndMsg hides it when each message ends.
		m_Frame.GetComponent<SpriteRenderer>().enabled = true;
		
		m_State = STATE.MSG_RUN;
		m_nMsgPos = 0;
		// TickMsg builds the visible text one character at a time from the text stored in
		// m_MsgGUI.
		m_strMsg = string.Empty;

		C.SetScale(m_Frame, new Vector2(1.1f, 0.9f));
		C.SetAlpha(m_Frame, 0.8f);
		
		// Placeholders: %n character name, %e enemy name, %bh1 and %bh2 the hand names swapped by
		// m_bLostLeft, %v the rolled value without its sign.
		str = str.Replace("%n", m_Chara.m_strName);
		str = str.Replace("%e", m_Enemy.m_strName);
		
		string	left, right;
		if(m_bLostLeft)
		{
			left = "右手";
			right = "左手";
		}
		else
		{
			left = "左手";
			right = "右手";
		}
		str = str.Replace("%bh1", left);
		str = str.Replace("%bh2", right);

		int nValue = m_Action.m_nSetValue;
		if(nValue < 0)
		{
			nValue *= -1;
		}
		str = str.Replace("%v", nValue + string.Empty );

		m_MsgGUI.Text = str;
		m_MsgGUI.SetAreaCenter(368, 25, m_styleMsg);
	}
	/// <summary>
	/// Closes a message after 1.5 seconds or a click and decides what follows: the start of play,
	/// cleanup after an escape, the result screen, the pending effect, the next boss hand action,
	/// or a 0.5-second wait before Resume.
	/// </summary>
	private void EndMsg()
	{
		if(m_nStep == 0)
		{
			// 1.5秒か、画面が押されたら次
			if(!Input.GetMouseButtonDown(0))
			{
				// A click ends the wait early; without one the message stays at least 1.5 seconds.
				if(Time.time - m_fMsgWait < 1.5f)
				{
					return;
				}
			}
			
			m_fTime = Time.time;
			m_Frame.GetComponent<SpriteRenderer>().enabled = false;
			m_strMsg = null;
			
			// The first message of a fight only starts play; m_bPlay then sends every later
			// message through the branch below.
			if(!m_bPlay)
			{
				m_bPlay = true;
				if(m_nType == 1 )
				{
					m_State = STATE.IDLE;
					RunEvent();
				}
				else
				{
					m_State = STATE.START;
				}
			}
			else
			{
				// Any effect image and number from the finished action are cleared first.
				m_Effect.GetComponent<SpriteRenderer>().enabled = false;
				m_NumSPT.EraseNum();
				
				if(m_bRunBye)
				{
					m_EnemyAction.Pause();
					EraseError();
					ResetSeal();
					Cleanup();
					return;
				}
				
				// Defeat comes before the pending-action check, so a finished fight goes to the
				// result screen.
				if(m_bFinish)
				{
					EraseError();
					ResetSeal();
					Result();
				}
				else if(m_Action.m_Type != Action.TYPE.NULL)
				{
					Effect();
				}
				else
				{
					// Each ended boss message chains the next hand action while the cycle is at 2
					// or below.
					if(m_EnemyAction.LastBoss && m_nLastBossSkill <= 2)
					{
						EnemySkill();
						return;
					}
					m_nStep = 1;
					m_fTime = Time.time;
				}
			}
		}
		
		// Step 1 waits 0.5 seconds before play resumes.
		if(m_nStep == 1)
		{
			if(Time.time - m_fTime < 0.5f)
			{
				return;
			}
			Resume();
		}
	}

	/// <summary>
	/// Returns to IDLE and resumes the enemy; tabs, bow and shield are restored only after a
	/// side-menu action, because CheckTouch stopped them.
	/// </summary>
	public void Resume()
	{
		m_State = STATE.IDLE;
		if(m_bSideMenu)
		{
			m_bSideMenu = false;
			m_System[10].GetComponent<SpriteRenderer>().enabled = true;
			m_System[11].GetComponent<SpriteRenderer>().enabled = true;
			m_GameBow.Play();
			m_Shield.Play();
		}
		m_EnemyAction.Resume();
	}

	/// <summary>
	/// Time of the last typing step; 0 means typing has not started, and it is not cleared between
	/// messages.
	/// </summary>
	private float s_MessageTime;
	private void TickMsg(bool bNormal = true)
	{
		if(m_State != STATE.MSG_RUN)
		{
			return;
		}

		if(s_MessageTime == 0)
		{
			s_MessageTime = Time.time;
		}
		// One character is added every 0.03 seconds, so a 20-character message takes about 0.6
		// seconds.
		if(bNormal && (Time.time - s_MessageTime) < 0.03f)
		{
			return;
		}
		
		s_MessageTime = Time.time;
		
		// With bNormal false the whole text appears at once and the wait starts.
		if(!bNormal)
		{
			m_strMsg = m_MsgGUI.Text;
			m_State = STATE.MSG_WAIT;
			m_nStep = 0;
			m_fMsgWait = Time.time;
			m_nMsgPos = 0;
			return;
		}

		// After the last character the state moves to MSG_WAIT and the 1.5-second wait starts from
		// now.
		if(m_nMsgPos < m_MsgGUI.Text.Length)
		{
			m_strMsg += m_MsgGUI.Text[m_nMsgPos++];
		}
		else
		{
			m_State = STATE.MSG_WAIT;
			m_nStep = 0;
			m_fMsgWait = Time.time;
			m_nMsgPos = 0;
		}
	}
	
	/// <summary>
	/// Shows the main scene for an event during battle: activates the main object, deactivates all
	/// its children, reactivates only the one named Common, then tells Rpg that play has started.
	/// </summary>
	public void RunEvent()
	{
		// メインアクティブ
		m_MainPack.SetActive(true);
		
		// 親の子オブジェクトの数（＝フォルダ＝ｍａｉｎ以下にあるフォルダの数）を計算する。
		var num = m_MainPack.transform.childCount;
		// childObj にそれぞれ切り替えた子オブジェクトを代入しながら ｆｏｒで繰り返し。
		for (var i = 0; i < num; i++) {
			// 親のGetchildメソッドで、取得した順番「ｉ」の子オブジェクトのトランスフォームを取得。
		    var childTransform = m_MainPack.transform.GetChild(i);
		    // childTransform(トランスフォーム)をゲームオブジェクトに切り替えて、childObj() に代入。
		    var childObj = childTransform.gameObject;
			// Every child is turned off first so only Common stays active.
			childObj.SetActive(false);
		}
		GameObject obj = m_MainPack.transform.FindChild("Common").gameObject;
		obj.SetActive(true);
		
		// ボタン禁止
		m_Rpg.Playing();
	}
	
	/// <summary>
	/// Ends an event: hides the main object, restarts play and sets the battle type back to 0.
	/// </summary>
	public void StopEvent()
	{
		m_MainPack.SetActive(false);
		Play();
		m_nType = 0;
	}
	
	/// <summary>
	/// Enters the loss sequence: stops every component, clears effects, icons and seals, and counts
	/// the loss in grade slot 11.
	/// </summary>
	private void Lose()
	{
		m_State = STATE.LOSE;
		m_bLose = true;
		m_nStep = 0;
		m_fTime = Time.time;

		m_EnemyAction.Pause();
		m_GameBow.Idle();
		m_Shield.Idle();
		m_Effect.GetComponent<SpriteRenderer>().enabled = false;
		m_NumSPT.EraseNum();
		EraseError();
		ResetSeal();
		// m_CharaCtr is used here, so a loss in a standalone test with no controller throws.
		m_CharaCtr.m_nGradeTbl[0][11]++;
	}
	
	/// <summary>
	/// Loss sequence: wait 1.5 seconds, fade to black, show the loss images and fade back, hold 2
	/// seconds, wait for a push, fade out the loss text, optionally show a topic, then clean up.
	/// </summary>
	private void TickLose(bool bPush)
	{
		if(m_nStep == 0)
		{
			if(Time.time - m_fTime < 1.5f)
			{
				return;
			}
			m_nStep = 1;
			m_fTime = Time.time;
			// The 1-second fade runs in m_Game; Update stops calling this while it lasts.
			m_Game.FadeOut(1.0f, new Color(0, 0, 0));
		}

		if(m_nStep == 1)
		{
			float fTime = (Time.time - m_fTime) / 1.0f;
			if(fTime >= 1.0f)
			{
				// Behind the black screen the bow is disabled and the three loss layers are loaded
				// and shown at full alpha.
				m_nStep = 2;
				m_fTime = Time.time;
				
				// 用意したものを外しておく
				m_GameBow.Disable();
				
				Sprite sprite;
				sprite = Resources.Load<Sprite>("Battle/lose");
				m_Lose.GetComponent<SpriteRenderer>().sprite = sprite;
				sprite = Resources.Load<Sprite>("Battle/lose_bg");
				m_LoseBkgnd.GetComponent<SpriteRenderer>().sprite = sprite;
				sprite = Resources.Load<Sprite>("Image/fillter");
				m_LoseBkgnd2.GetComponent<SpriteRenderer>().sprite = sprite;
				
				m_Lose.GetComponent<SpriteRenderer>().enabled = true;
				m_LoseBkgnd.GetComponent<SpriteRenderer>().enabled = true;
				m_LoseBkgnd2.GetComponent<SpriteRenderer>().enabled = true;
				
				C.SetAlpha(m_Lose, 1.0f);
				C.SetAlpha(m_LoseBkgnd, 1.0f);
				C.SetAlpha(m_LoseBkgnd2, 1.0f);
				
				Singleton<SoundPlayer>.instance.PlaySE("se012");
				Singleton<SoundPlayer>.instance.StopBGM(1);

				
				// Fades back in on the loss screen.
				m_Game.FadeIn(1.0f, new Color(0, 0, 0));
				return;
			}
		}
		
		// The loss screen is held 2 seconds before a push is accepted.
		if(m_nStep == 2)
		{
			float fTime = (Time.time - m_fTime) / 2.0f;
			if(fTime >= 1.0f)
			{
				m_nStep = 3;
				m_fTime = Time.time;
			}
		}
		
		if(m_nStep == 3)
		{
			if(!bPush)
			{
				return;
			}
			
			m_nStep = 4;
			m_fTime = Time.time;
		}
		
		if(m_nStep == 4)
		{
			float fTime = (Time.time - m_fTime) / 1.0f;
			if(fTime > 1.0f)
			{
				fTime = 1.0f;
			}
			C.SetAlpha(m_Lose, 1.0f - fTime);
			if(fTime >= 1.0f)
			{
				m_nStep = 5;
				m_fTime = Time.time;
				
				// The topic from scene 3 is shown only while the total loss count is 3 or less.
				int nNum = m_CharaCtr.TotalGrade(CharaCtr.GRADE.LOSE);
				if(nNum > 3)
				{
					m_nStep = 6;
				}
			}
		}
		
		if(m_nStep == 5)
		{
			// Update stops while the topic runs, so step 6 cleans up once the topic has ended.
			m_Game.StartTopic(m_Rpg.GetScene(3));
			m_nStep = 6;
			return;
		}
		
		if(m_nStep == 6)
		{
			Cleanup();
		}
	}
	
	/// <summary>
	/// Builds the victory screen: hides gauges, places headings, experience, money and drops,
	/// updates the experience gauge, grants experience, level, drops and money, records grades,
	/// then sets every element transparent for TickResult to fade in.
	/// </summary>
	private void Result()
	{
		m_State = STATE.RESULT;
		m_nStep = 0;
		m_fTime = Time.time;

		// ゲージは消してしまう
		EraseGage();
		
		// Every result sprite is hidden and rescaled and every digit group erased, since Levelup
		// reuses the same objects.
		m_ResultPack.SetActive(true);
		Vector2 v = new Vector2(1.0f, 1.0f);
		for(int i = 0; i < MAX_RESULT; ++i)
		{
			m_Result[i].GetComponent<SpriteRenderer>().enabled = false;
			C.SetScale(m_Result[i], v);
		}
		for(int i = 0; i < MAX_NUM_SPT; ++i)
		{
			m_ResultNum[i].EraseNum();
		}
		
		//--- 見出し
		Point ptAfter = new Point(30, 75);

		// Rows step down 80 layout units from the heading: experience at 155, money at 235, drops
		// at 315.
		Vector2 vt = C.ConvertWorldPos(ptAfter.x-10, ptAfter.y+18);
		C.SetObject(m_Result[3], m_sptBattle[0], vt.x, vt.y, 13, true);
		
		//--- 獲得経験値
		ptAfter.y += 80;
		vt = C.ConvertWorldPos(0, ptAfter.y);
		C.SetObject(m_Result[0], m_sptMenu[0], vt.x, vt.y, 13, true);
		C.SetAlpha(m_Result[0], 0.6f);
		
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y + 18);
		C.SetObject(m_Result[4], m_sptBattle[8], vt.x, vt.y, 14, true);
		
		m_ResultNum[0].Ready(m_sptNum[0]);
		// The displayed experience is the enemy's raw value, before the reduction from level 42
		// applied below.
		m_ResultNum[0].SetNumRight(m_Enemy.m_nExp, new Point(ptAfter.x + 230, ptAfter.y + 21), new Size(18, 26));
		
		//--- 獲得おかね
		ptAfter.y += 80;
		vt = C.ConvertWorldPos(0, ptAfter.y);
		C.SetObject(m_Result[1], m_sptMenu[0], vt.x, vt.y, 13, true);
		C.SetAlpha(m_Result[1], 0.6f);
		
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y + 18);
		C.SetObject(m_Result[5], m_sptBattle[9], vt.x, vt.y, 14, true);
		
		m_ResultNum[1].Ready(m_sptNum[0]);
		// Money shown is the enemy's value, 1.5 times in play mode 1, then scaled by the
		// character's money percent: 100 becomes 150, and 165 at 110 percent.
		int nMoney = m_Enemy.m_nMoney;
		if(m_CharaCtr.m_nPlayMode == 1)
		{
			nMoney = (int)(m_Enemy.m_nMoney * 1.5f);
		}
		nMoney = nMoney * m_Chara.GetMoneyPer() / 100;
		m_ResultNum[1].SetNumRight(nMoney, new Point(ptAfter.x + 230, ptAfter.y + 21), new Size(18, 26));
		
		//--- ドロップ品
		ptAfter.y += 80;
		vt = C.ConvertWorldPos(0, ptAfter.y);
		C.SetObject(m_Result[2], m_sptMenu[1], vt.x, vt.y, 13, true);
		C.SetAlpha(m_Result[2], 0.6f);
		
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y + 24);
		C.SetObject(m_Result[6], m_sptBattle[10], vt.x, vt.y, 14, true);
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y + 62);
		C.SetObject(m_Result[7], m_sptBattle[11], vt.x, vt.y, 14, true);
		
		// Layout rows for up to two drop names.
		int[] nItemTbl = new int[2];
		nItemTbl[0] = ptAfter.y + 24;
		nItemTbl[1] = ptAfter.y + 62;
		
		//--- 主人公情報
		ptAfter.y += 160;
		vt = C.ConvertWorldPos(ptAfter.x + 30, ptAfter.y + 8);
		C.SetObject(m_Result[8], m_sptBattle[4], vt.x, vt.y, 13, true);
		C.SetScale(m_Result[8], new Vector2(0.75f, 0.75f));
		
		m_ResultNum[2].Ready(m_sptNum[2]);
		Point pt = new Point(ptAfter.x + 80, ptAfter.y + 8);
		m_ResultNum[2].SetNum(m_Chara.m_nLV, pt, new Size(18, 26));
		
		ptAfter.y += 15;
		vt = C.ConvertWorldPos(ptAfter.x + 20, ptAfter.y);
		C.SetObject(m_Result[9], m_sptBattle[15], vt.x, vt.y, 13, true);
		C.SetScale(m_Result[9], new Vector2(1.62f, 1.62f));
		
		// The experience bar rectangle is 200 by 18 layout units.
		ptAfter.y += 162;
		RECT r = new RECT(ptAfter.x, ptAfter.y, ptAfter.x + 200, ptAfter.y + 18);
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y);
		C.SetObject(m_Result[10], m_sptBattle[12], vt.x, vt.y, 14, true);
		
		//--- 経験値ゲージ
		int nLeftExp = 0;
		
		// The gauge and experience gain are skipped at the level cap or when the ability table has
		// no experience values.
		if((m_Chara.m_nLV < Chara.MAX_LV) && (m_Chara.m_Ability[2].nExp > 0))	// 99はカンストのため変更なし
		{
			// From level 42 on, only a tenth of the experience is granted.
			int nAdd = m_Enemy.m_nExp;
			if(m_Chara.m_nLV >= 42)
			{
				nAdd = nAdd / 10;
			}
			
			// Progress within the current level: with 30 of 100 gained the fill starts at 0.3.
			int nNow = m_Chara.m_nExp - m_Chara.m_Ability[m_Chara.m_nLV].nExp;
			int nMax = m_Chara.m_Ability[m_Chara.m_nLV + 1].nExp - m_Chara.m_Ability[m_Chara.m_nLV].nExp;
			
			// The fill area is shrunk by 1 and 2 units on each side.
			r.DeflateRect(1, 2);
			float fGauge = (float)nNow / nMax;
			if(fGauge < 0.0f)
			{
				fGauge = 0.0f;
			}
			if(fGauge > 1.0f)
			{
				fGauge = 1.0f;
			}
			
			vt = C.ConvertWorldPos(r.left, r.top);
			C.SetObject(m_Result[11], m_sptBattle[13], vt.x, vt.y, 15, true);
			C.SetScale(m_Result[11], new Vector2(fGauge, 1.0f));

			float fGaugeViewPos = r.left + C.DeviceW(r.Width()) * fGauge;
			// The gain bar starts where the current fill ends.
			vt = C.ConvertWorldPos(r.left + (int)((r.Width() - 2) * fGauge), r.top);
			// If the gain reaches the next level the gain bar fills the rest of the gauge;
			// otherwise its width is gain over the level span, so 30 of 100 with 50 gained gives
			// 0.3 plus 0.5.
			if(m_Chara.m_nExp + nAdd >= m_Chara.m_Ability[m_Chara.m_nLV + 1].nExp)
			{
				m_bLevelup = true;
				fGauge = 1.0f - fGauge;
			}
			else
			{
				fGauge = (float)nAdd / nMax;
				if(fGauge < 0.0f)
				{
					fGauge = 0.0f;
				}
				if(fGauge > 1.0f)
				{
					fGauge = 1.0f;
				}
			}

			C.SetObject(m_Result[12], m_sptBattle[14], vt.x, vt.y, 15, true);
			C.SetScale(m_Result[12], new Vector2(fGauge, 1.0f));
			
			// Experience is added before LevelUp; the level shown is updated only when a level was
			// gained.
			m_Chara.Win(nAdd);
			if(m_bLevelup)
			{
				m_Chara.LevelUp();
				
				vt = C.ConvertWorldPos(r.right - 183 - 5, r.top - 10);
				C.SetObject(m_Result[13], m_sptBattle[2], vt.x, vt.y, 16, true);
				m_ResultNum[2].SetNum(m_Chara.m_nLV, pt, new Size(18, 26));
			}
			else
			{
				vt = C.ConvertWorldPos(r.left + 5, r.top - 10);
				C.SetObject(m_Result[13], m_sptBattle[1], vt.x, vt.y, 16, true);
				// Experience left to the next level is shown times 10 from level 42, matching the
				// tenth granted.
				nLeftExp = m_Chara.m_Ability[m_Chara.m_nLV + 1].nExp - m_Chara.m_nExp;
				if(m_Chara.m_nLV >= 42)
				{
					nLeftExp *= 10;
				}
				
				m_ResultNum[3].Ready(m_sptNum[5]);
				m_ResultNum[3].SetNumRight(nLeftExp, new Point(r.right - 5, r.top - 10), new Size(15, 22));
			}
		}

		//--- アイテムとお金
		m_nItemNum = 0;
		// Drop slots fill in order, so a second drop takes slot 0 when the first roll fails.
		int[]	iGetItem = new int[2];
		iGetItem[0] = -1;
		iGetItem[1] = -1;
		Debug.Log("m_Enemy.m_fItemPer = " + m_Enemy.m_fItemPer);
		// The first drop's chance is scaled by the character's item percent; the second uses its
		// raw chance.
		float fItemPer = m_Enemy.m_fItemPer * m_Chara.GetItemPer() / 100;
		Debug.Log("fItemPer = " + fItemPer);
		if(m_Enemy.m_nItem >= 0 && m_Enemy.m_fItemPer > 0 && Random.Range(0, 100) < fItemPer)
		{
			iGetItem[0] = m_Enemy.m_nItem;
			m_nItemNum++;
		}
		if(m_Enemy.m_nItem2 >= 0 && m_Enemy.m_fItemPer2 > 0 && Random.Range(0, 100) < m_Enemy.m_fItemPer2)
		{
			iGetItem[m_nItemNum] = m_Enemy.m_nItem2;
			m_nItemNum++;
		}
		
		// Drop text and icons start transparent and fade in with the screen.
		if(m_nItemNum > 0)
		{
			m_clrItem.a = 0;
			m_styleItem.normal.textColor = m_clrItem;
			Point ptItem = new Point(220, nItemTbl[0] + (nItemTbl[1] - nItemTbl[0]) / 2);

			Vector2 w;
			for(int i = 0; i < m_nItemNum; i++)
			{
				Item	item = m_ItemCtr.GetItem(iGetItem[i]);
				m_strItem[i] = item.m_strName;
				m_ItemGUI[i].SetArea(ptItem.x, nItemTbl[i], 25, m_styleItem);
				
				Sprite sptItem = null;
				if(item.m_nIcon >= 0)
				{
					C.ASSERT (item.m_nIcon < 400);
					sptItem = m_Rpg.GetItemIcon(item.m_nIcon);
				}
				
				w = C.ConvertWorldPos(ptItem.x - 18, nItemTbl[i] + 13);
				C.SetObject(m_ItemIcon[i], sptItem, w.x, w.y, 20, true);
				C.SetAlpha(m_ItemIcon[i], 0.0f);
				
				// Each drop is added to the inventory at once as a single item.
				ITEM_UNIT	unit;
				unit.nID = iGetItem[i];
				unit.nNum = 1;
				unit.nPlus = 0;
				m_Chara.AddItem(unit);
			}
			
			// A single drop is moved to the middle between the two drop rows.
			if(m_nItemNum == 1)
			{
				m_ItemGUI[0].SetArea(ptItem.x, ptItem.y, 26, m_styleItem);
				
				w = C.ConvertWorldPos(ptItem.x - 18, ptItem.y + 13);
				C.SetPosition(m_ItemIcon[0], w.x, w.y);
				C.SetAlpha(m_ItemIcon[0], 0.0f);
			}
		}
		
		Debug.Log("m_Enemy.m_nMoney = " + m_Enemy.m_nMoney);
		// The same money rule as the display above is applied again to award the money.
		nMoney = m_Enemy.m_nMoney;
		if(m_CharaCtr.m_nPlayMode == 1)
		{
			nMoney = (int)(m_Enemy.m_nMoney * 1.5f);
		}
		nMoney = nMoney * m_Chara.GetMoneyPer() / 100;
		Debug.Log("Money = " + nMoney);
		m_CharaCtr.AddMoney(nMoney);
		
		//--- グレード設定
		SetGrade();
		// Grades are recorded and the character's state is recomputed once rewards are in place.
		m_Chara.RefreshState();
		
		for(int i = 0; i <= 2; ++i)
		{
			m_ResultNum[i].SetOrder(14);
		}
		m_ResultNum[3].SetOrder(16);
		
		// Everything placed above starts fully transparent.
		for(int i = 0; i <= 14; ++i)
		{
			C.SetAlpha(m_Result[i], 0.0f);
		}
		for(int i = 0; i < 4; ++i)
		{
			m_ResultNum[i].SetAlpha(0.0f);
		}
	}

	/// <summary>
	/// Fades the result screen in over 0.5 seconds, panels to 0.6 alpha and the rest to 1, then
	/// waits for a push to go to the level-up screen or clean up.
	/// </summary>
	private void TickResult(bool bPush)
	{
		if(m_nStep == 0)
		{
			float ft = (Time.time - m_fTime) / 0.5f;
			if(ft > 1.0f)
			{
				ft = 1.0f;
			}
			
			for(int i = 0; i <= 2; i++)
			{
				C.SetAlpha(m_Result[i], 0.6f * ft);
			}
			for(int i = 3; i <= 14; i++)
			{
				C.SetAlpha(m_Result[i], 1.0f * ft);
			}
			for(int i = 0; i < 4; i++)
			{
				m_ResultNum[i].SetAlpha(1.0f * ft);
			}
			
			if(m_nItemNum > 0)
			{
				m_clrItem.a = ft;
				m_styleItem.normal.textColor = m_clrItem;
				for(int i = 0; i < m_nItemNum; i++)
				{
					C.SetAlpha(m_ItemIcon[i], ft);
				}
			}
			
			if(ft >= 1.0f)
			{
				m_nStep = 1;
				m_fTime = Time.time;
			}
		}

		if(m_nStep == 1)
		{
			if(!bPush)
			{
				return;
			}
			
			// On a level-up the drop icons are hidden before the level-up screen reuses the
			// layout.
			if(m_bLevelup)
			{
				for(int i = 0; i < m_nItemNum; i++)
				{
					m_ItemIcon[i].GetComponent<SpriteRenderer>().enabled = false;
				}
				m_nItemNum = 0;
				Singleton<SoundPlayer>.instance.PlaySE("se029");
				Levelup();
			}
			else
			{
				Cleanup();
			}
		}
	}
	
	/// <summary>
	/// Parameterless form that runs a step with no push.
	/// </summary>
	private void TickResult()
	{
		TickResult(false);
	}

	/// <summary>
	/// Adds the battle counters to grade row 0; when row 0 reaches 100 battles, row 1 is added into
	/// row 2, row 0 moves to row 1 and row 0 is cleared.
	/// </summary>
	private void SetGrade()
	{
		//--- グレード
		//[0] = ゲームプレイ回数
		//[1] = 負けずぎらい達成回数
		//[2] = ラストボス戦回数
		//[3] = 戦闘中の敵レベル
		//[4] = 矢の命中数
		//[5] = クリティカル数
		//[6] = 応対力によるカウンター数
		//[7] = 矢の空振り数
		//[8] = SWヒット数
		//[9] = SWクリティカル数
		//[10] = SW応対力によるカウンター数
		//[11] = 死亡回数
		//[12] = 完全防御数
		//[13] = 半防御回数
		//[14] = 防御失敗回数
		//[16] = 負けずぎらいでのラストボス戦回数
		//[17] = ゲーム中逃げ出し
		//[18] = 敵の逃げ出し
		
		//--- ログ加算
		m_nPlusGrade[4] = m_GameBow.m_nHitNum;
		// Bow and guard counters are read at battle end, after every hit and guard has been
		// counted.
		m_nPlusGrade[5] = m_GameBow.m_nCriticalNum;
		m_nPlusGrade[6] = m_GameBow.m_nCounterNum;
		m_nPlusGrade[7] = m_GameBow.m_nMissNum;
		m_nPlusGrade[8] = m_GameBow.m_nSuperHit;
		m_nPlusGrade[9] = m_GameBow.m_nSuperCritical;
		m_nPlusGrade[10] = m_GameBow.m_nSuperCounter;
		m_nPlusGrade[12] = m_EnemyAction.m_nGuardNum;
		m_nPlusGrade[13] = m_EnemyAction.m_nGuardHalfNum;
		m_nPlusGrade[14] = m_EnemyAction.m_nGuardMiss;
		
		
		C.Trace("ヒット数 = %d, クリティカル数 = %d, カウンター数 = %d, ミス数 = %d", m_GameBow.m_nHitNum, m_GameBow.m_nCriticalNum, m_GameBow.m_nCounterNum, m_GameBow.m_nMissNum);
		C.Trace("Sヒット数 = %d, Sクリティカル数 = %d, Sカウンター数 = %d", m_GameBow.m_nSuperHit, m_GameBow.m_nSuperCritical, m_GameBow.m_nSuperCounter);
		C.Trace("完全ガード数 = %d, 半ガード数 = %d, ガード失敗数 = %d", m_EnemyAction.m_nGuardNum, m_EnemyAction.m_nGuardHalfNum, m_EnemyAction.m_nGuardMiss);
		
		//--- グレードを一時メモリに記録
		for(int i = 0; i < 20; ++i)
		{
			// All 20 slots are added, including the unused slot 15 and the counters updated
			// directly during the fight.
			m_CharaCtr.m_nGradeTbl[0][i] += m_nPlusGrade[i];
		}
		
		//--- 一定数に達したら記録を更新
		if(m_CharaCtr.m_nGradeTbl[0][0] >= 100)
		{
			// Row 1 thus holds the last complete block of 100 battles and row 2 the totals before
			// it.
			for(int i = 0; i < 20; ++i)
			{
				m_CharaCtr.m_nGradeTbl[2][i] += m_CharaCtr.m_nGradeTbl[1][i];
			}
			for(int i = 0; i < 20; ++i)
			{
				m_CharaCtr.m_nGradeTbl[1][i] = m_CharaCtr.m_nGradeTbl[0][i];
			}
			for(int i = 0; i < 20; ++i)
			{
				m_CharaCtr.m_nGradeTbl[0][i] = 0;
			}
		}
	}

	/// <summary>
	/// Builds the level-up screen on the result objects: new level, five stat rows with gain and
	/// new total, and any skill or characteristic learned at this level, all set transparent for
	/// TickLevelup.
	/// </summary>
	private void Levelup()
	{
		m_State = STATE.LEVELUP;
		m_nStep = 0;
		m_fTime = Time.time;
		
		Vector2 v = new Vector2(1.0f, 1.0f);
		for(int i = 0; i < MAX_RESULT; ++i)
		{
			m_Result[i].GetComponent<SpriteRenderer>().enabled = false;
			C.SetScale(m_Result[i], v);
		}
		
		for(int i = 0; i < MAX_NUM_SPT; ++i)
		{
			m_ResultNum[i].EraseNum();
		}
		
		//--- レベルアップ
		Point ptAfter = new Point(30, 85);

		// The heading is placed on slot 7, one of the slots Result used, as every slot is rebuilt
		// here.
		Vector2 vt = C.ConvertWorldPos(ptAfter.x - 10, ptAfter.y + 10);
		C.SetObject(m_Result[7], m_sptBattle[3], vt.x, vt.y, 13, true);
		
		//--- レベル
		ptAfter.y += 80;
		vt = C.ConvertWorldPos(0, ptAfter.y);
		C.SetObject(m_Result[0], m_sptMenu[2], vt.x, vt.y, 13, true);
		
		vt = C.ConvertWorldPos(ptAfter.x, ptAfter.y + 14);
		C.SetObject(m_Result[8], m_sptBattle[4], vt.x, vt.y, 14, true);
		
		m_ResultNum[0].Ready(m_sptNum[2]);
		m_ResultNum[0].SetNum(m_Chara.m_nLV, new Point(ptAfter.x + 90, ptAfter.y + 14), new Size(24, 36));
		
		//--- あがるもの５種
		int[] nUp = new int[5];
		int[] nLevel = new int[5];
		
		// New values of max HP, attack, defence, resistance and speed.
		nLevel[0] = m_Chara.MaxHP();
		nLevel[1] = m_Chara.GetAP();
		nLevel[2] = m_Chara.GetDP();
		nLevel[3] = m_Chara.GetRDP();
		nLevel[4] = m_Chara.GetSPD();
		
		// Gains are new values minus the matching fields of m_UpState.
		nUp[0] = nLevel[0] - m_Chara.m_UpState.nHP;
		nUp[1] = nLevel[1] - m_Chara.m_UpState.nSTR;
		nUp[2] = nLevel[2] - m_Chara.m_UpState.nTGH;
		nUp[3] = nLevel[3] - m_Chara.m_UpState.nRES;
		nUp[4] = nLevel[4] - m_Chara.m_UpState.nSPD;
		
		// Rows are 53 units apart, with 8 extra after the first and the last.
		ptAfter.y += 73;
		Point pt = new Point();
		for(int i = 0; i < 5; ++i)
		{
			vt = C.ConvertWorldPos(0, ptAfter.y);
			C.SetObject(m_Result[i + 1], m_sptMenu[3], vt.x, vt.y, 13, true);
			
			pt.x = ptAfter.x;
			pt.y = ptAfter.y + 7;
			
			// HP uses label sprite 18, the other four use 20 to 23.
			int nLabel = 18 + i;
			if(i == 0)
			{
				vt = C.ConvertWorldPos(pt.x + 2, pt.y + 3);
			}
			else
			{
				vt = C.ConvertWorldPos(pt.x, pt.y + 3);
				nLabel++;
			}
			C.SetObject(m_Result[i + 9], m_sptBattle[nLabel], vt.x, vt.y, 14, true);
			
			m_ResultNum[i + 1].Ready(m_sptNum[0]);
			m_ResultNum[i + 1].SetNumRight(nUp[i], new Point(pt.x + 200, pt.y + 3), new Size(18, 26));
			
			// Gains use number sheet 0 and totals sheet 1, placed 200 and 350 units to the right.
			m_ResultNum[i + 6].Ready(m_sptNum[1]);
			m_ResultNum[i + 6].SetNumRight(nLevel[i], new Point(pt.x + 350, pt.y + 3), new Size(18, 26));
			
			vt = C.ConvertWorldPos(pt.x + 230, pt.y + 5);
			C.SetObject(m_Result[i + 14], m_sptBattle[5], vt.x, vt.y, 16, true);
			C.SetAlpha(m_Result[i + 14], 0.8f);
			
			ptAfter.y += 53;
			if(i == 0 || i == 4)
			{
				ptAfter.y += 8;
			}
		}
		
		//--- 新しく使えるようになったもの
		vt = C.ConvertWorldPos(0, ptAfter.y);
		C.SetObject(m_Result[6], m_sptMenu[4], vt.x, vt.y, 13, true);
		C.SetAlpha(m_Result[6], 0.6f);
		
		// 追加分をクリア
		m_nItemNum = 0;
		// Only what is learned at the new level is shown.
		int	nSkillLV = -1;
		int	nCharaticLV = -1;

		{
			nSkillLV = m_Chara.m_nSkillLV[m_Chara.m_nLV];
			nCharaticLV = m_Chara.m_nCharaticLV[m_Chara.m_nLV];
		}
		// A characteristic tied to counters or to target 37 is hidden when the controller lacks
		// counters or rapid fire.
		if(nSkillLV != -1 || nCharaticLV != -1)
		{
			bool bView = true;
			
			if(nCharaticLV != -1)
			{
				//--- 対応力を持たないならスキップ
				Charatic charatic = m_Chara.m_CharaticCtr.GetCharatic(nCharaticLV);
				if(!m_CharaCtr.m_bCounter && charatic.m_strName.IndexOf("対応力") >= 0)
				{
					bView = false;
				}
				//--- 光速撃ちを持たないならスキップ
				if(!m_CharaCtr.m_bRapid && charatic.m_nTarget == 37)
				{
					bView = false;
				}
			}
			
			// A skill is shown in preference to a characteristic when both are learned at this
			// level.
			if(bView)
			{
				pt.x = ptAfter.x;
				pt.y = ptAfter.y + 15;

				vt = C.ConvertWorldPos(pt.x, pt.y);
				C.SetObject(m_Result[19], m_sptBattle[10], vt.x, vt.y, 14, true);
				
				vt = C.ConvertWorldPos(pt.x + 65, pt.y);
				if(nSkillLV != -1)
				{
					C.SetObject(m_Result[20], m_sptBattle[32], vt.x, vt.y, 14, true);
					
					C.ASSERT (nSkillLV >= 0 && nSkillLV < SkillCtr.MAX_SKILL);
					Skill	skill = m_Chara.m_SkillCtr.GetSkill(nSkillLV);
					if(skill.m_strName.Length > 0)
					{
						m_nItemNum = 1;
						m_clrItem.a = 0;
						m_styleItem.normal.textColor = m_clrItem;
						m_strItem[0] = skill.m_strName;
						m_ItemGUI[0].SetArea(ptAfter.x + 170, pt.y, 30, m_styleItem);
					}
				}
				else if(nCharaticLV != -1)
				{
					C.SetObject(m_Result[20], m_sptBattle[33], vt.x, vt.y, 14, true);
					
					C.ASSERT (nCharaticLV >= 0 && nCharaticLV < CharaticCtr.MAX_CHARATIC);
					Charatic	charatic = m_Chara.m_CharaticCtr.GetCharatic(nCharaticLV);
					if(charatic.m_strName.Length > 0)
					{
						m_nItemNum = 1;
						m_clrItem.a = 0;
						m_styleItem.normal.textColor = m_clrItem;
						m_strItem[0] = charatic.m_strName;
						m_ItemGUI[0].SetArea(ptAfter.x + 170, pt.y, 30, m_styleItem);
					}
				}
			}
		}
		
		// Digit groups 0 to 10 and result slots 0 to 20 start transparent.
		for(int i = 0; i <= 10; ++i)
		{
			m_ResultNum[i].SetOrder(14);
		}
		
		for(int i = 0; i <= 20; ++i)
		{
			C.SetAlpha(m_Result[i], 0.0f);
		}
		for(int i = 0; i <= 10; ++i)
		{
			m_ResultNum[i].SetAlpha(0.0f);
		}
	}

	/// <summary>
	/// Fades the level-up screen in over 0.5 seconds, panels 0 to 6 to 0.6 alpha and the rest to 1,
	/// and cleans up on the next push.
	/// </summary>
	private void TickLevelup(bool bPush)
	{
		if(m_nStep == 0)
		{
			float ft = (Time.time - m_fTime) / 0.5f;

			if(ft > 1.0f)
			{
				ft = 1.0f;
			}
			
			for(int i = 0; i <= 6; i++)
			{
				C.SetAlpha(m_Result[i], 0.6f * ft);
			}
			for(int i = 7; i <= 20; i++)
			{
				C.SetAlpha(m_Result[i], 1.0f * ft);
			}
			for(int i = 0; i <= 10; i++)
			{
				m_ResultNum[i].SetAlpha(1.0f * ft);
			}
			
			if(m_nItemNum > 0)
			{
				m_clrItem.a = ft;
				m_styleItem.normal.textColor = m_clrItem;
			}
			
			if(ft >= 1.0f)
			{
				m_nStep = 1;
				m_fTime = Time.time;
			}
		}

		if(m_nStep == 1)
		{
			if(!bPush)
			{
				return;
			}
			
			Cleanup();
		}
	}
	
	/// <summary>
	/// Parameterless form that runs a step with no push.
	/// </summary>
	private void TickLevelup()
	{
		TickLevelup(false);
	}
	
	/// <summary>
	/// Ends a battle from any path: enters CLEANUP, recomputes the character, stops the enemy and
	/// bow and fades to black; Update then starts EndBattle once the fade no longer blocks it.
	/// </summary>
	private void Cleanup()
	{
		m_State = STATE.CLEANUP;
		m_fTime = Time.time;
		// Update reads this flag to start the EndBattle coroutine once.
		m_bEndBattle = true;
		
		// バトルの終了時にステータスを再計算しておく
		m_Chara.RefreshState();
		m_EnemyAction.Cleanup();
		m_GameBow.Cleanup();
		m_Game.FadeOut(0.5f, new Color(0, 0, 0));
	}
	
	/// <summary>
	/// Hides drop icons still shown, except after a level-up, where TickResult already hid them.
	/// </summary>
	private void TickCleanup()
	{
		if(!m_bLevelup)
		{
			for(int i = 0; i < m_nItemNum; i++)
			{
				m_ItemIcon[i].GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		m_nItemNum = 0;
	}
	
	/// <summary>
	/// Hands control back to the main scene behind the black screen: frees unused assets, waits 0.3
	/// seconds, hides the battle, reactivates every main child, ends the battle in Rpg and fades
	/// back in.
	/// </summary>
	private IEnumerator EndBattle()
	{
		//--- ここで黒画面化しつつ情報を渡す
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(0.3f);
		
		// No yield follows, so the rest of this step still runs after the object is deactivated.
		this.gameObject.SetActive(false);
		
		// メインアクティブ
		m_MainPack.SetActive(true);
		
		// 親の子オブジェクトの数（＝フォルダ＝ｍａｉｎ以下にあるフォルダの数）を計算する。
		int num = m_MainPack.transform.childCount;
		// childObj にそれぞれ切り替えた子オブジェクトを代入しながら ｆｏｒで繰り返し。
		for (int i = 0; i < num; i++) 
		{
			// 親のGetchildメソッドで、取得した順番「ｉ」の子オブジェクトのトランスフォームを取得。
			Transform childTransform = m_MainPack.transform.GetChild(i);
			// childTransform(トランスフォーム)をゲームオブジェクトに切り替えて、childObj() に代入。
			GameObject childObj = childTransform.gameObject;
			childObj.SetActive(true);
		}

		m_Game.SetMode(Game.MODE.GAME);
		// The result of EndBattle decides, together with type 3, whether the player is revived
		// after a loss.
		bool bNormal = m_Rpg.EndBattle();
		
		// After a loss the loss layers are hidden and the fade back takes 1 second; a win fades
		// back in 0.2 seconds.
		if(m_bLose)
		{
			m_Lose.GetComponent<SpriteRenderer>().enabled = false;
			m_LoseBkgnd.GetComponent<SpriteRenderer>().enabled = false;
			m_LoseBkgnd2.GetComponent<SpriteRenderer>().enabled = false;
			
			if(bNormal || m_nType == 3)
			{
				m_Rpg.GameRevival();
				m_Rpg.ResetNode();
			}
			
			m_Game.FadeIn(1.0f, new Color(0, 0, 0));
		}
		else
		{
			m_Game.FadeIn(0.2f, new Color(0, 0, 0));
		}
		
		// End becomes true only here, after the hand-over.
		m_State = STATE.END;
	}
	
	/// <summary>
	/// Battle stats are the character's value plus the offsets in all three rows of the change
	/// table; slot 22 attack, 23 defence, 24 resistance, 25 speed, 26 max HP.
	/// </summary>
	private int GetAP()
	{
		int	nAP = m_Chara.GetAP();
		for(int i = 0; i < 3; ++i)
		{
			nAP += m_nChangeTbl[i][22];
		}
		return nAP;
	}
	
	private int GetDP()
	{
		int	nDP = m_Chara.GetDP();
		for(int i = 0; i < 3; ++i)
		{
			nDP += m_nChangeTbl[i][23];
		}
		return nDP;
	}
	
	private int GetRDP()
	{
		int	nRDP = m_Chara.GetRDP();
		for(int i = 0; i < 3; ++i)
		{
			nRDP += m_nChangeTbl[i][24];
		}
		return nRDP;
	}
	
	private int GetSPD()
	{
		int	nSPD = m_Chara.GetSPD();
		for(int i = 0; i < 3; ++i)
		{
			nSPD += m_nChangeTbl[i][25];
		}
		return nSPD;
	}
	
	private int GetMaxHP()
	{
		int	nMaxHP = m_Chara.MaxHP();
		for(int i = 0; i < 3; ++i)
		{
			nMaxHP += m_nChangeTbl[i][26];
		}
		return nMaxHP;
	}
	
	/// <summary>
	/// True when a skill could be chosen now: any chance or timed skill, or an HP-window skill
	/// whose window holds the current HP percent; the timed cursor is not checked.
	/// </summary>
	public bool IsEnemySkill()
	{
		bool bFlag = false;
		for(int i = 0; i < 5; ++i)
		{
			if(m_Enemy.m_EnemySkillTbl[i] == null)
			{
				continue;
			}
			
			EnemySkill eSkill = m_Enemy.m_EnemySkillTbl[i];
			if(eSkill.m_nEmergePtn == 0 || eSkill.m_nEmergePtn == 1)
			{
				bFlag = true;
				break;
			}
			if(eSkill.m_nEmergePtn == 2)
			{
				int nNow = m_Enemy.m_nHP * 100 / m_Enemy.m_nMaxHP;
				if(nNow >= eSkill.m_nEmerge && nNow <= eSkill.m_nEmerge2)
				{
					bFlag = true;
					break;
				}
			}
		}
		return bFlag;
	}
	
	public int GetEnemyTP()
	{
		return m_Enemy.m_nTP;
	}
	
	/// <summary>
	/// Sums one slot of the change table over all three rows.
	/// </summary>
	private int GetChange(int nTarget)
	{
		int	nChange = 0;
		for(int i = 0; i < 3; ++i)
		{
			nChange += m_nChangeTbl[i][nTarget];
		}

		return nChange;
	}
	
	/// <summary>
	/// Enemy attack is scaled by the play mode 1 percentage, then slot 42 is added; defence does
	/// the same with slot 43.
	/// </summary>
	private int GetEnemyAP()
	{
		int	nAP = m_Enemy.m_nAP;
		if(m_CharaCtr != null && m_CharaCtr.m_nPlayMode == 1)
		{
			nAP = m_CharaCtr.m_nModeAP[0] * nAP / 100;
		}
		
		nAP += GetChange(42);
		return nAP;
	}
	
	private int GetEnemyDP()
	{
		int	nDP = m_Enemy.m_nDP;
		if(m_CharaCtr != null && m_CharaCtr.m_nPlayMode == 1)
		{
			nDP = m_CharaCtr.m_nModeDP[0] * nDP / 100;
		}
		nDP += GetChange(43);
		return nDP;
	}
	
	/// <summary>
	/// Enemy resistance and speed are not scaled by play mode, only offset by slots 44 and 45.
	/// </summary>
	private int GetEnemyRDP()
	{
		int	nRES = m_Enemy.m_nRDP;
		nRES += GetChange(44);
		return nRES;
	}

	private int GetEnemySPD()
	{
		int	nSPD = m_Enemy.m_nSPD;
		nSPD += GetChange(45);
		return nSPD;
	}

	/// <summary>
	/// Changes player HP and redraws the gauge; reaching 0 starts the loss at once, from whichever
	/// state made the change.
	/// </summary>
	public void ChangeHP(int value)
	{
		m_Chara.ChangeHP(value);
		RefreshGage();
		if(m_Chara.m_nHP <= 0)
		{
			Lose();
		}
	}
	
	public void ChangeTP(int value)
	{
		m_Chara.ChangeTP(value);
		RefreshGage();
	}
	
	public void ResetTP()
	{
		m_Chara.ResetTP();
		RefreshGage();
	}
	
	public void ChangeEnemyHP(int value)
	{
		m_Enemy.ChangeHP(value);
		RefreshEnemyGage();
	}
	
	public void ChangeEnemyTP(int value)
	{
		m_Enemy.ChangeTP(value);
		RefreshEnemyGage();
	}
	
	/// <summary>
	/// Changes one hand's HP; further damage to a destroyed hand is ignored, so the break sound and
	/// fade-out start only once.
	/// </summary>
	public void ChangeBossHP(int nID, int value)
	{
		if(m_Enemy.m_nBossHP[nID] == 0 && value < 0)
		{
			return;
		}
		
		m_Enemy.ChangeBossHP(nID, value);
		// A hand reaching 0 starts its fade-out timer and cancels any fade-in still running.
		if(m_Enemy.m_nBossHP[nID] == 0)
		{
			if(nID == 0)
			{
				m_fRightTime[1] = Time.time;
				m_fRightTime[0] = 0;
			}
			else
			{
				m_fLeftTime[1] = Time.time;
				m_fLeftTime[0] = 0;
			}
			Singleton<SoundPlayer>.instance.PlaySE("se028");
		}
	}
	
	public void ResetBossHP(int nID)
	{
		m_Enemy.m_nBossHP[nID] = m_Enemy.m_nMaxBossHP[nID];
	}
	
	/// <summary>
	/// Scales the player HP and TP fills, redraws both numbers and swaps the TP sprite when TP
	/// crosses 100.
	/// </summary>
	private void RefreshGage()
	{
		// Zero max HP would divide by zero, so nothing is drawn.
		if(m_Chara.MaxHP() == 0)
		{
			return;
		}
		
		float fGage = (float)m_Chara.m_nHP / (float)m_Chara.MaxHP();
		m_vtTemp[0].x = fGage;
		m_vtTemp[0].y = 0.8f;
		C.SetScale(m_System[0], m_vtTemp[0]);
		
		// The TP fill stops at 100 while the number shows the real TP.
		int temp = m_Chara.m_nTP;

		if (temp > 100)
		{
			temp = 100;
		}

		fGage = temp / 100.0f;
		m_vtTemp[0].x = fGage;
		m_vtTemp[0].y = 0.8f;
		C.SetScale(m_System[1], m_vtTemp[0]);

		m_vtTemp[0].x = 3.42f;
		m_vtTemp[0].y = 0.64f;
		m_vtTemp[1].x = 0.22f;
		m_vtTemp[1].y = 0.32f;
		m_NumHP.SetNumRight(m_Chara.m_nHP, m_vtTemp[0], m_vtTemp[1]);
		m_NumHP.SetOrder(7);
		
		m_vtTemp[0].x = 6.62f;
		m_vtTemp[0].y = 0.64f;
		m_vtTemp[1].x = 0.22f;
		m_vtTemp[1].y = 0.32f;
		m_NumTP.SetNumRight(m_Chara.m_nTP, m_vtTemp[0], m_vtTemp[1]);
		m_NumTP.SetOrder(7);
		
		// The sprite changes only on the crossing, tracked by m_bNormalTP.
		if(m_bNormalTP && m_Chara.m_nTP >= 100)
		{
			m_bNormalTP = false;
			m_System[1].GetComponent<SpriteRenderer>().sprite = m_sptBattle[25];
		}
		
		if(!m_bNormalTP && m_Chara.m_nTP < 100)
		{
			m_bNormalTP = true;
			m_System[1].GetComponent<SpriteRenderer>().sprite = m_sptBattle[16];
		}
	}
	
	/// <summary>
	/// Scales the enemy HP and TP fills and swaps the TP sprite when TP crosses 80.
	/// </summary>
	public void RefreshEnemyGage()
	{
		Vector2 v = m_vtTemp[0];
		if(m_Enemy.m_nMaxHP > 0)
		{
			// HP 500 of 1000 gives a width of 0.5 × 1.62 = 0.81.
			v.x = m_Enemy.m_nHP * m_fEnemyHP / m_Enemy.m_nMaxHP;
			v.y = 1;
		}
		else
		{
			v.x = m_fEnemyHP;
			v.y = 1;
		}
		C.SetScale(m_System[6], v);
		
		// TP is read as percent of 100, so 50 TP gives 0.565.
		v.x = m_Enemy.m_nTP * m_fEnemyTP / 100.0f;
		v.y = 0.7f;
		C.SetScale(m_System[8], v);
		
		if(m_bNormalEnemyTP && m_Enemy.m_nTP >= 80)
		{
			m_bNormalEnemyTP = false;
			m_System[8].GetComponent<SpriteRenderer>().sprite = m_sptBattle[31];
		}
		
		if(!m_bNormalEnemyTP && m_Enemy.m_nTP < 80)
		{
			m_bNormalEnemyTP = true;
			m_System[8].GetComponent<SpriteRenderer>().sprite = m_sptBattle[30];
		}
	}

	/// <summary>
	/// Scales both hand HP bars; 150 of 300 gives 0.5 × 0.4 × 1.62 = 0.324.
	/// </summary>
	public void RefreshBossGage()
	{
		Vector2 v = m_vtTemp[0];
		for(int i = 0; i < 2; ++i)
		{
			if(m_Enemy.m_nMaxBossHP[i] > 0)
			{
				v.x = m_Enemy.m_nBossHP[i] * m_vtBossScale.x * m_fEnemyHP / m_Enemy.m_nMaxBossHP[i];
			}
			else
			{
				v.x = m_vtBossScale.x * m_fEnemyHP;
			}
			v.y = m_vtBossScale.y;
			C.SetScale(m_System[16 + i], v);
		}
	}
	
	/// <summary>
	/// Hides gauge slots 0 to 11 and both numbers for the result screen; Reset turns them back on.
	/// </summary>
	private void EraseGage()
	{
		for(int i = 0; i <= 11; ++i)
		{
			m_System[i].GetComponent<SpriteRenderer>().enabled = false;
		}
		m_NumHP.EraseNum();
		m_NumTP.EraseNum();
	}
	
	/// <summary>
	/// Rebuilds the status icons: set states 11 to 15 first, then negative row-2 offsets at slots
	/// 22 to 24, at most MAX_ERROR in all.
	/// </summary>
	private void RefreshError()
	{
		int nPos = 0;
		
		//--- 状態異常
		for(int i = 11; i <= 15; ++i)
		{
			if(m_Chara.m_nStateTbl[i] > 0)
			{
				if(nPos >= MAX_ERROR)
				{
					break;
				}
				m_nErrorTbl[nPos] = i;
				nPos++;
			}
		}
		
		//--- 攻防素の弱体化
		for(int i = 22; i <= 24; ++i)
		{
			if(m_nChangeTbl[2][i] < 0)
			{
				if(nPos >= MAX_ERROR)
				{
					break;
				}
				m_nErrorTbl[nPos] = i;
				nPos++;
			}
		}
		m_nErrorNum = nPos;

		// All icons are hidden first so icons beyond the new count disappear.
		EraseError();
		for(int i = 0; i < m_nErrorNum; ++i)
		{
			// States 11 to 15 use skill icons 10 to 14; offsets 22 to 24 use skill icons 15 to 17.
			if(m_nErrorTbl[i] >= 11 && m_nErrorTbl[i] <= 15)
			{
				int nPos2 = m_nErrorTbl[i] - 11;
				m_Error[i].GetComponent<SpriteRenderer>().sprite = m_Rpg.GetSkillIcon(10 + nPos2);
			}

			if(m_nErrorTbl[i] >= 22 && m_nErrorTbl[i] <= 24)
			{
				int nPos2 = m_nErrorTbl[i] - 22;
				m_Error[i].GetComponent<SpriteRenderer>().sprite = m_Rpg.GetSkillIcon(15 + nPos2);
			}
			m_Error[i].GetComponent<SpriteRenderer>().enabled = true;
		}
	}
	
	private void EraseError()
	{
		for(int i = 0; i < MAX_ERROR; ++i)
		{
			m_Error[i].GetComponent<SpriteRenderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// True gives damage to the player from enemy attack against player defence, false damage to
	/// the enemy from player attack against enemy defence.
	/// </summary>
	public int GetDamage(bool bChara)
	{
		int	nAP;
		int	nDP;
		if(bChara)
		{
			nAP = GetEnemyAP();
			nDP = GetDP();
		}
		else
		{
			nAP = GetAP();
			nDP = GetEnemyDP();
		}
		return GetDamage(nAP, nDP);
	}
	public int GetDamage()
	{
		return GetDamage(true);
	}
	/// <summary>
	/// Base damage is half of attack minus half of defence; attack 100 against defence 80 gives 30
	/// before AddRandom.
	/// </summary>
	private int GetDamage(int nAP, int nDP)
	{
		int	nDif = (nAP - nDP / 2) / 2;
		
		// ダメージが入らない場合
		if(nDif <= 0)
		{
			// When attack falls short, the shortfall d decides the chance of 0 damage, 20 + 80 × d
			// / 15 percent, or 100 above 15; d = 6 gives 52.
			int	nPer;
			int	nDif2 = nDif * -1;
			if(nDif2 > 15)
			{
				nPer = 100;
			}
			else
			{
				nPer = 20 + (80 * nDif2 / 15);
			}
			
			int	p = Random.Range(0, 100);
			// The roll uses at most, so 0 to 52 of the 100 values give 0 damage when the chance is
			// 52, and the rest give 1.
			if(p <= nPer)
			{
				nDif = 0;
			}
			else
			{
				nDif = 1;
			}
			
			// 参考値・差が２以下ならクリティカルを出す
			if(nDif2 <= 2)
			{
				// A shortfall of 0, 1 or 2 gives 2 damage when the same roll lands in the top 30,
				// 20 or 10 values; with d = 0, 0 to 20 gives 0, 21 to 69 gives 1, 70 to 99 gives
				// 2.
				if(nDif2 == 0)
				{
					nPer = 30;
				}
				if(nDif2 == 1)
				{
					nPer = 20;
				}
				if(nDif2 == 2)
				{
					nPer = 10;
				}
				
				if(p >= 100 - nPer)
				{
					nDif = 2;
				}
			}
			return nDif;
		}
		
		// Positive damage gets a spread that grows with its size.
		nDif = AddRandom(nDif);
		return nDif;
	}
	
	/// <summary>
	/// Adds a random spread by band, mostly from -1 upward: 42 or more gains 0 to 20 percent minus
	/// 1, so 50 becomes 49 to 59; 37 to 41 gains -1 to +7; and so on down to 0 and 1, which gain 0
	/// or 1.
	/// </summary>
	private int AddRandom(int nDif)
	{
		if(nDif >= 42)
		{
			int n = Random.Range(0, 21);
			// The percent spread is truncated to whole points before the 1 is subtracted.
			nDif = nDif + (int)((nDif * n) / 100.0f) -1;
			return nDif;
		}
		if(nDif >= 37)
		{
			int n = Random.Range(0, 9);
			nDif = nDif + n -1;
			return nDif;
		}
		if(nDif >= 31)
		{
			int n = Random.Range(0, 8);
			nDif = nDif + n -1 ;
			return nDif;
		}
		if(nDif >= 25)
		{
			int n = Random.Range(0, 7);
			nDif = nDif + n -1 ;
			return nDif;
		}
		if(nDif >= 18)
		{
			int n = Random.Range(0, 6);
			nDif = nDif + n -1;
			return nDif;
		}
		if(nDif >= 12)
		{
			int n = Random.Range(0, 5);
			nDif = nDif + n -1 ;
			return nDif;
		}
		if(nDif >= 6)
		{
			int n = Random.Range(0, 4);
			nDif = nDif + n -1;
			return nDif;
		}
		if(nDif >= 4)
		{
			int n = Random.Range(0, 4);
			nDif = nDif + n -1;
			return nDif;
		}
		if(nDif >= 2)
		{
			int n = Random.Range(0, 3);
			nDif = nDif + n -1;
			return nDif;
		}
		// Values 0 and 1 are never reduced, so positive base damage stays at least 1.
		if(nDif >= 0)
		{
			int n = Random.Range(0, 2);
			nDif = nDif + n;
			return nDif;
		}
		return nDif;
	}
}
