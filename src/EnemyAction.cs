/*
 * Runs one battle enemy as a mode machine driven by Update. In NORMAL mode it replays scripted
 * physics pushes that SetCmd parses from a command string. When the rush timer and position allow,
 * it steps through COUNTER_EFFECT (optional), SOUND, RUSH and SWING, then returns to NORMAL. Reset
 * must run before Play, because it loads the sprite and collider prefabs, parses the script and
 * places the body. During RUSH the shield's shadow decides a full, half or missed guard, which
 * scales the damage and enemy TP sent to Battle. FadeOut ends the fight and calls Battle.Finish
 * once the sprite is transparent.
 */
using UnityEngine;

public class EnemyAction : MonoBehaviour {
	/// <summary>
	/// Capacity of the parallel force, wait and block arrays that SetCmd fills by index.
	/// </summary>
	private const int MAX_CMD = 100;
	/// <summary>
	/// Scale the body grows to by the end of a rush; GetGuard multiplies the guard offset and
	/// radius by it so the hit test matches the enlarged body.
	/// </summary>
	private const float RUSH_SCALE = 1.3f;
	/// <summary>
	/// Seconds in one full sway cycle of the boss hands in UpdateBoss; the boss fade-out lasts this
	/// plus 2 s.
	/// </summary>
	private const float BOSS_TIME = 3f;

	/// <summary>
	/// Command script read by SetCmd; Reset replaces the Awake default with the Enemy's own string
	/// when an Enemy is passed.
	/// </summary>
	public string m_strCmd;

	//Unity側接続
	private Enemy m_Enemy = null;		//戦闘対象
	private Rpg m_Rpg = null;	//参照用
	private Battle m_Battle = null;
	private GameBow m_GameBow = null;
	private Shield m_Shield = null;
	private GameObject m_BattlePack = null;
	private GameObject m_Bottom = null;
	private GameObject m_Guard = null;
	private GameObject m_Weak = null;
	private GameObject m_Counter = null;
	private GameObject m_Message = null;
	private GameObject m_Right = null;
	private GameObject m_Left = null;
	private GameObject m_List = null;
	private GameObject m_Polygon = null;
	/// <summary>
	/// Collider prefabs created under the right [0] and left [1] hand objects, filled only for the
	/// boss and destroyed by Cleanup.
	/// </summary>
	private GameObject[] m_BossPolygon = new GameObject[2];
	private Sprite[] m_sptMsg = null;
	private NumSPT m_NumSPT = null;
	private Sprite[] m_sptNum = null;

	//状態
	private bool m_bPlay = false;
	/// <summary>
	/// IDLE and PAUSE make Update do nothing beyond the number sprites; every mode except NORMAL
	/// sends Update to its own handler and returns early.
	/// </summary>
	private enum MODE {
		IDLE,
		NORMAL,
		PAUSE,

		SOUND,
		RUSH,
		SWING,
		COUNTER_EFFECT,
		HAWKEYE_EFFECT,
		FADE_OUT,
	};
	private MODE m_Mode = MODE.IDLE;
	/// <summary>
	/// Sub-step counter shared by the hawkeye, counter and sound sequences; each entry method
	/// resets it to 0.
	/// </summary>
	private int m_nStep = 0;
	/// <summary>
	/// A value of 2 makes the end of a hawkeye effect run before the first Play start a battle
	/// event instead of starting play.
	/// </summary>
	private int m_nType = 0;
	public int Type {
		set { m_nType = value; }
		get { return m_nType; }
	}
	private bool m_bHawkeyeOK = false;
	public bool HawkeyeOK {
		set { m_bHawkeyeOK = value; }
		get { return m_bHawkeyeOK; }
	}
	private bool m_bCounterOK = false;
	public bool CounterOK {
		set { m_bCounterOK = value; }
		get { return m_bCounterOK; }
	}
	private bool m_bEnemyAttack = false;
	/// <summary>
	/// Setting false also zeroes the rush interval, and Update only rushes when that interval is
	/// above 0, so this turns rushes off until SetCmd sets it again.
	/// </summary>
	public bool EnemyAttack {
		set { 
			m_bEnemyAttack = value;
			if( m_bEnemyAttack == false ){
				m_fRushInterval = 0f;
			}
		}
		get { return m_bEnemyAttack; }
	}
	private bool m_bHawkeye = false;
	private bool m_bCounter = false;
	private bool m_bLastBoss = false;
	public bool LastBoss {
		get { return m_bLastBoss; }
	}
	/// <summary>
	/// Position within the current BOSS_TIME sway cycle, wrapped to 0 once it exceeds BOSS_TIME.
	/// </summary>
	private float m_fBossTime = 0f;
	/// <summary>
	/// Number of movement commands after SetCmd, including '*' copies; Update wraps m_nNow to 0
	/// when it reaches this.
	/// </summary>
	private int m_nCmdNum = 0;
	/// <summary>
	/// Size and center offset of the body's box collider, set by the 'cl' token; IsRushArea and
	/// Sound measure the body's edges from them.
	/// </summary>
	private Vector2 m_vtSize;
	private Vector2 m_vtCenter;
	/// <summary>
	/// Guard circle offset and radius relative to the body, set by the 'g' token and used by
	/// GetGuard.
	/// </summary>
	private Vector2 m_vtGuard;
	private float m_fGuardR;
	private Vector2 m_vtWeak;
	private Vector2 m_vtCounter;
	private float m_fBottom;
	/// <summary>
	/// Command index the script starts from after Reset ('s' token); the wrap in Update goes back
	/// to 0, not to this.
	/// </summary>
	private int m_nStart;
	private int m_nNow;
	/// <summary>
	/// Time of the last push; the next push waits until m_fNowWait seconds have passed since then.
	/// </summary>
	private float m_fMoveTime;
	private float m_fTime;
	private float m_fNowWait;
	/// <summary>
	/// Seconds of accumulated idle time (m_fRushTime) needed before a rush; 0 disables rushing.
	/// </summary>
	private float m_fRushInterval;
	private float m_fRushTime;
	/// <summary>
	/// Margin inside the 0..7 x range that the body's box must stay within for a rush to start.
	/// </summary>
	private float m_fRushCut;
	private Vector2 m_vtRush;
	private Vector2 m_vtRushRight;
	private Vector2 m_vtRushLeft;
	/// <summary>
	/// Corners of the rectangle from which Rush picks a random slide offset; when all four values
	/// are zero the body does not slide.
	/// </summary>
	private Vector2 m_vtSlipLeftup;
	private Vector2 m_vtSlipRightdown;
	private Vector2 m_vtSlip;
	/// <summary>
	/// Adjust state: whether a return-to-home step is pending, whether one already ran this pass,
	/// the home x, the x where the current adjustment began, and the steps taken.
	/// </summary>
	private bool m_bAdjust;
	private bool m_bAlreadyAdjust;
	private float m_fAdjustPos;
	private float m_fAdjustNow;
	private int m_nAdjustCount;
	/// <summary>
	/// Pushes Adjust uses to bring the body back toward its home x; doubled when the body is more
	/// than 1 unit away.
	/// </summary>
	private Vector2 m_vtLeftForce;
	private Vector2 m_vtRightForce;
	/// <summary>
	/// Pulse state for the weak-point marker alpha, which swings between 0.2 and 0.4 in UpdateWeak.
	/// </summary>
	private float m_fWeakAlpha;
	private bool m_bWeakPlus;
	private float m_fWeakTime;
	private Balloon m_LeftBalloon;
	private Balloon m_RightBalloon;
	private Vector2 m_vtBalloon;
	private string m_strBalloon;
	private string m_strBalloon2;
	private int m_nGuard;
	private int m_nSwing;
	private Vector3 m_vtCamera;
	private float m_fCameraSize;
	private bool m_bPause;
	private Vector2 m_velocity;
	private float m_angularVelocity;
	/// <summary>
	/// Counts of full guards, half guards and misses, incremented in UpdateRush and zeroed by
	/// Reset.
	/// </summary>
	public int m_nGuardNum;
	public int m_nGuardHalfNum;
	public int m_nGuardMiss;
	/// <summary>
	/// Per-command push force, wait after the push, and a flag that stops the command from being
	/// replaced by a rush or skill.
	/// </summary>
	private Vector2[] m_vtForce = new Vector2[MAX_CMD];
	private float[] m_fWait = new float[MAX_CMD];
	private bool[] m_bBlock = new bool[MAX_CMD];
	public Vector2 RightHandPos {
		get { return (Vector2)m_Right.transform.position; }
	}
	public Vector2 LeftHandPos {
		get { return (Vector2)m_Left.transform.position; }
	}
	public bool RightHand {
		set { m_Right.GetComponent<SpriteRenderer>().enabled = value; }
		get { return m_Right.GetComponent<SpriteRenderer>().enabled; }
	}
	public bool LeftHand {
		set { m_Left.GetComponent<SpriteRenderer>().enabled = value; }
		get { return m_Left.GetComponent<SpriteRenderer>().enabled; }
	}
	public void SetRightHandAlpha( float f ){  C.SetAlpha( m_Right, f );  }
	public void SetLeftHandAlpha( float f ){  C.SetAlpha( m_Left, f );  }
	public bool IsNormal(){  return ( m_Mode == MODE.NORMAL );  }
	public bool IsShowWait()
	{
		// True in every mode where a wait is being played out, as opposed to RUSH, SWING,
		// FADE_OUT, PAUSE or IDLE.
		return ( m_Mode == MODE.NORMAL || m_Mode == MODE.SOUND ||
			m_Mode == MODE.COUNTER_EFFECT || m_Mode == MODE.HAWKEYE_EFFECT );
	}
	public Vector2 EnemyCenter(){  return (Vector2)this.gameObject.transform.position;  }
	/// <summary>
	/// Needs a scene object named Battle with children GameBow, Shield, Wall/Bottom, List and
	/// Enemy, and Enemy needs children Guard, Weak, Counter, Right and Left.
	/// </summary>
	void Awake()
	{
		m_BattlePack = GameObject.Find( "Battle" );
		m_Battle = m_BattlePack.GetComponent<Battle>();
		GameObject bow = m_BattlePack.transform.FindChild( "GameBow" ).gameObject;
		m_GameBow = bow.GetComponent<GameBow>();
		GameObject shield = m_BattlePack.transform.FindChild( "Shield" ).gameObject;
		m_Shield = shield.GetComponent<Shield>();
		GameObject wall = m_BattlePack.transform.FindChild( "Wall" ).gameObject;
		m_Bottom = wall.transform.FindChild( "Bottom" ).gameObject;
		GameObject enemy = m_BattlePack.transform.FindChild( "Enemy" ).gameObject;
		m_Guard = enemy.transform.FindChild( "Guard" ).gameObject;
		m_Weak = enemy.transform.FindChild( "Weak" ).gameObject;
		m_Counter = enemy.transform.FindChild( "Counter" ).gameObject;
		m_Right = enemy.transform.FindChild( "Right" ).gameObject;
		m_Left = enemy.transform.FindChild( "Left" ).gameObject;
		// The message sprite object is created here at run time and hung under Battle; the effects
		// and rush results put their sprites on it.
		m_Message = new GameObject( "Message" );
		C.SetObject( m_Message, null, 0f, 0f, 10, false );
		m_Message.transform.parent = m_BattlePack.transform;
		m_List = m_BattlePack.transform.FindChild( "List" ).gameObject;
		m_sptMsg = Resources.LoadAll<Sprite>( "Battle/msg" );
		m_NumSPT = new NumSPT( m_BattlePack );
		m_sptNum = Resources.LoadAll<Sprite>( "Num/num3" );
		// Default script used when Reset gets no Enemy; SetCmd splits it on ',' and '/'.
		m_strCmd = "cl2.7,3.05,0,0,b1.6,w-0.44,0.39,g-0.42,-0.02,0,ct-0.43,-0.07,l0.5,-0.0,アイ,アイ,at10,ac1,m0.1,d1,s2,/10,20,1.5/*3/0,0,1/-10,20,1.5/*3/0,0,1/";
		for( int i = 0; i < MAX_CMD; i ++ ){
			m_vtForce[i] = new Vector2();
		}
		m_vtSize = new Vector2();
		m_vtCenter = new Vector2();
		m_vtGuard = new Vector2();
		m_vtWeak = new Vector2();
		m_vtCounter = new Vector2();
		m_vtRush = new Vector2();
		m_vtRushRight = new Vector2();
		m_vtRushLeft = new Vector2();
		m_vtSlipLeftup = new Vector2();
		m_vtSlipRightdown = new Vector2();
		m_vtSlip = new Vector2();
		m_vtLeftForce = new Vector2( -5f, 0f );
		m_vtRightForce = new Vector2( 5f, 0f );
		m_LeftBalloon = new Balloon( m_BattlePack );
		m_RightBalloon = new Balloon( m_BattlePack );
		m_vtBalloon = new Vector2();
		m_velocity = new Vector2();
	}
	/// <summary>
	/// Caches the camera's resting position and size so the swing shake can offset from them and
	/// ResetCameraCollider can restore them.
	/// </summary>
	void Start()
	{
		m_Mode = MODE.IDLE;
		m_vtCamera = Camera.main.transform.position;
		m_fCameraSize = Camera.main.orthographicSize;
	}
	public void SetRpg( Rpg rpg )
	{
		m_Rpg = rpg;
	}
	/// <summary>
	/// Returns the enemy to a fresh idle state for the given Enemy, or for the current sprite when
	/// enemy is null. It rebuilds the collider polygons, reparses the script and places the body,
	/// so it must run before Play.
	/// </summary>
	public void Reset( Enemy enemy )
	{
		m_Enemy = enemy;
		m_bPlay = false;
		m_Mode = MODE.IDLE;
		m_nType = 0;
		m_bHawkeyeOK = true;
		m_bCounterOK = true;
		m_bEnemyAttack = true;
		m_bHawkeye = false;
		m_bCounter = false;
		this.gameObject.GetComponent<SpriteRenderer>().enabled = true;
		m_Guard.GetComponent<SpriteRenderer>().enabled = false;
		m_Weak.GetComponent<SpriteRenderer>().enabled = false;
		m_Weak.GetComponent<Collider2D>().enabled = false;
		m_Counter.GetComponent<SpriteRenderer>().enabled = false;
		m_Counter.GetComponent<Collider2D>().enabled = false;
		m_Message.GetComponent<SpriteRenderer>().enabled = false;
		m_LeftBalloon.Erase();
		m_RightBalloon.Erase();
		C.SetColor( this.gameObject, Color.white );
		C.SetColor( m_Right, Color.white );
		C.SetColor( m_Left, Color.white );	
		Vector2 vt = (Vector2)this.gameObject.transform.localScale;
		vt.x = 1f; vt.y = 1f;
		this.gameObject.transform.localScale = (Vector3)vt;
		m_Right.transform.localScale = (Vector3)vt;
		m_Left.transform.localScale = (Vector3)vt;
		// Floor height used when the script has no 'b' token.
		m_fBottom = 1.3f;
		m_nNow = 0;
		m_nStart = 0;
		m_fMoveTime = Time.time;
		m_fTime = Time.time;
		m_fNowWait = 1f;		//ダミー
		m_fRushInterval = 0f;
		m_fRushTime = 0f;
		m_fRushCut = 0f;
		// Defaults taken from the current Guard transform; a 'g' token in the script overrides
		// them during SetCmd.
		m_vtGuard.x = m_Guard.transform.localPosition.x;
		m_vtGuard.y = m_Guard.transform.localPosition.y;
		// Reference radius: the guard sprite is scaled by m_fGuardR divided by this value, so a
		// radius equal to it gives scale 1.
		m_fGuardR = 0.67391306f;
		m_vtSlipLeftup.x = 0f; m_vtSlipLeftup.y = 0f;
		m_vtSlipRightdown.x = 0f; m_vtSlipRightdown.y = 0f;
		m_bAdjust = false;
		m_bAlreadyAdjust = false;
		m_fAdjustPos = 0f;
		m_fAdjustNow = 0f;
		m_nAdjustCount = 0;
		m_fWeakAlpha = 0.4f;
		m_bWeakPlus = false;
		m_fWeakTime = Time.time;
		m_bPause = false;
		m_angularVelocity = 0f;
		m_nGuardNum = 0;
		m_nGuardHalfNum = 0;
		m_nGuardMiss = 0;

		// Destroys the polygons from the previous enemy before new ones are made.
		Cleanup();

		string strEnemy;
		// The file name without .bmp or .png is both the sprite resource name and the prefab key,
		// e.g. "boss.png" becomes "boss".
		if( m_Enemy != null ){
			strEnemy = m_Enemy.m_strFileName;
			strEnemy = strEnemy.Replace( ".bmp", string.Empty );
			strEnemy = strEnemy.Replace( ".png", string.Empty );
			Sprite spt = Resources.Load<Sprite>( "Enemy/" + strEnemy );
			this.gameObject.GetComponent<SpriteRenderer>().sprite = spt;
			m_strCmd = m_Enemy.m_strCmd;
		}else{
			strEnemy = this.gameObject.GetComponent<SpriteRenderer>().sprite.name;
		}
		GameObject prefab = null;
		// Prefers a prefab registered in Rpg with the same name and falls back to Resources under
		// Prefabs/Enemy.
		if( m_Rpg != null && m_Rpg.m_nEnemyNum > 0 ){
			for( int i = 0; i < m_Rpg.m_nEnemyNum; i ++ ){
				if( strEnemy == m_Rpg.m_strEnemyPrefab[i] ){
					prefab = m_Rpg.m_EnemyPrefab[i];
					break;
				}
			}
		}
		if( prefab == null ){
			prefab = (GameObject)Resources.Load( "Prefabs/Enemy/" + strEnemy );
		}
		m_Polygon = (GameObject)Instantiate( prefab, this.gameObject.transform.position, Quaternion.identity );
		m_Polygon.transform.parent = this.gameObject.transform;
		C.SetScale( m_Polygon, new Vector2( 1f, 1f ) );

		m_bLastBoss = false;
		// The boss alone shows both hands, places them, and gives each its own collider prefab
		// looked up the same way as the body's.
		if( strEnemy == "boss" ){
			m_bLastBoss = true;
			m_fBossTime = 0f;
			m_Right.GetComponent<SpriteRenderer>().enabled = true;
			m_Left.GetComponent<SpriteRenderer>().enabled = true;
			m_Right.transform.localPosition = new Vector2( -0.99f, 0.36f );
			m_Left.transform.localPosition = new Vector2( 0.87f, 0.08f );
			C.SetColor( m_Right, Color.white );
			C.SetColor( m_Left, Color.white );
			Sprite[] arrSpt = new Sprite[2];
			arrSpt[0] = m_Right.GetComponent<SpriteRenderer>().sprite;
			arrSpt[1] = m_Left.GetComponent<SpriteRenderer>().sprite;
			string[] arrBoss = new string[2] { "boss_right", "boss_left"};
			for( int i = 0; i < 2; i ++ ){
				prefab = null;
				if( m_Rpg != null && m_Rpg.m_nEnemyNum > 0 ){
					for( int j = 0; j < m_Rpg.m_nEnemyNum; j ++ ){
						if( arrBoss[i] == m_Rpg.m_strEnemyPrefab[j] ){
							prefab = m_Rpg.m_EnemyPrefab[j];
							break;
						}
					}
				}
				if( prefab == null ){
					prefab = (GameObject)Resources.Load( "Prefabs/Enemy/" + arrBoss[i] );
				}
				GameObject goData;
				if( i == 0 ){
					goData = m_Right;
				}else{
					goData = m_Left;
				}
				m_BossPolygon[i] = (GameObject)Instantiate( prefab, goData.transform.position, Quaternion.identity );
				m_BossPolygon[i].transform.parent = goData.transform;
				C.SetScale( m_BossPolygon[i], new Vector2( 1f, 1f ) );
				PolygonCollider2D collider = m_BossPolygon[i].GetComponent<PolygonCollider2D>();
				if( i == 0 ){
					// Right hand collider is shifted left and up by the sprite's half extents, and
					// left hand collider right by its half width.
					collider.offset = new Vector2( -arrSpt[i].bounds.extents.x, arrSpt[i].bounds.extents.y );
				}else{
					collider.offset = new Vector2( arrSpt[i].bounds.extents.x, 0f );
				}
			}
			// With m_fBossTime at 0 this sets both hands to the starting angle of -15 degrees.
			UpdateBoss( 0f );

		}else{
			m_Right.GetComponent<SpriteRenderer>().enabled = false;
			m_Left.GetComponent<SpriteRenderer>().enabled = false;
		}
		// SetCmd runs after the guard defaults so a 'g' token overrides them; m_nNow then starts
		// from the parsed 's' index.
		SetCmd();
		m_nNow = m_nStart;
		m_Guard.transform.localPosition = (Vector3)m_vtGuard;
		if( m_fGuardR == 0f ){
			m_fGuardR = 0.67391306f;
		}
		// Example: a radius of 1.0 gives a guard scale of about 1.484.
		float guardscale = m_fGuardR / 0.67391306f;
		C.SetScale( m_Guard, new Vector2( guardscale, guardscale ) );
		C.SetAlpha( m_Guard, 0.5f );
	}
	public void Disable()
	{
		this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
	}
	/// <summary>
	/// Restarts the move, mode and pulse timers. Only the first Play after Reset zeroes the rush
	/// timer; later calls, e.g. after a hawkeye effect, keep the accumulated time.
	/// </summary>
	public void Play()
	{
		m_Mode = MODE.NORMAL;
		m_fMoveTime = Time.time;
		m_fTime = Time.time;
		m_fWeakTime = Time.time;
		if( m_bPlay == false ){
			m_fRushTime = 0f;  //初回攻撃のため
		}
		m_bPlay = true;
	}
	/// <summary>
	/// Saves the body's velocity and sleeps it; Update applies no pushes while m_bPause is set.
	/// </summary>
	public void Pause()
	{
		m_bPause = true;
		m_velocity = this.GetComponent<Rigidbody2D>().velocity;
		m_angularVelocity = this.GetComponent<Rigidbody2D>().angularVelocity;
		this.GetComponent<Rigidbody2D>().Sleep();
	}
	/// <summary>
	/// Does nothing unless paused. It restores the saved velocities and restarts the move timer, so
	/// the pending wait begins again.
	/// </summary>
	public void Resume()
	{
		if( m_bPause == false ){
			return;
		}
		m_bPause = false;
		this.GetComponent<Rigidbody2D>().WakeUp();
		m_fMoveTime = Time.time;
		this.GetComponent<Rigidbody2D>().velocity = m_velocity;
		this.GetComponent<Rigidbody2D>().angularVelocity = m_angularVelocity;
	}
	/// <summary>
	/// Destroys the instantiated polygons and hides every marker and balloon; Reset calls this
	/// before building new ones.
	/// </summary>
	public void Cleanup()
	{
		if( m_Polygon != null ){
			Destroy( m_Polygon );
		}
		m_Polygon = null;
		for( int i = 0; i < 2; i ++ ){
			if( m_BossPolygon[i] != null ){
				Destroy( m_BossPolygon[i] );
			}
			m_BossPolygon[i] = null;
		}
		m_Guard.GetComponent<SpriteRenderer>().enabled = false;
		m_Weak.GetComponent<SpriteRenderer>().enabled = false;
		m_Counter.GetComponent<SpriteRenderer>().enabled = false;
		m_Message.GetComponent<SpriteRenderer>().enabled = false;
		m_LeftBalloon.Erase();
		m_RightBalloon.Erase();
	}
	/// <summary>
	/// Undoes what Rush changed: camera position and size, all enemy colliders, and gravity.
	/// </summary>
	public void ResetCameraCollider()
	{
		Camera.main.transform.position = m_vtCamera;
		Camera.main.orthographicSize = m_fCameraSize;
		m_Polygon.GetComponent<Collider2D>().enabled = true;
		for( int i = 0; i < 2; i ++ ){
			if( m_BossPolygon[i] != null ){
				m_BossPolygon[i].GetComponent<Collider2D>().enabled = true;
			}
		}
		this.GetComponent<Collider2D>().enabled =true;
		this.GetComponent<Rigidbody2D>().gravityScale = 1f;
	}
	/// <summary>
	/// Advances the active mode. In NORMAL it counts rush time while Battle is idle and, each time
	/// the current wait expires, chooses in order between a rush, the boss skill, an adjust step
	/// and the next scripted push.
	/// </summary>
	void Update()
	{
		m_NumSPT.Update();

		if( m_Mode == MODE.IDLE || m_Mode == MODE.PAUSE ) return;
		else if( m_Mode == MODE.FADE_OUT ){  UpdateFadeOut();  return;  }
		else if( m_Mode == MODE.HAWKEYE_EFFECT ){  UpdateHawkeyeEffect();  return;  }
		else if( m_Mode == MODE.COUNTER_EFFECT ){  UpdateCounter();  return;  }
		else if( m_Mode == MODE.SOUND ){  UpdateSound();  return;  }
		else if( m_Mode == MODE.RUSH ){  UpdateRush();  return;  }
		else if( m_Mode == MODE.SWING ){	UpdateSwing();  return;  }
		if( m_Battle.IsIdle() && m_Mode == MODE.NORMAL && m_bPause == false ){
			// A frame longer than 1 s ends the whole Update, so a hitch cannot add a large jump to
			// the rush timer.
			if( Time.deltaTime > 1f ) return;
			m_fRushTime = m_fRushTime + Time.deltaTime;
			UpdateBoss( Time.deltaTime );
		}
		UpdateWeak();
		if( m_Battle.IsIdle() && Time.time - m_fMoveTime >= m_fNowWait ){
			if( m_bPause == true ){
				return;
			}
			bool bRushMove = true;
			// A push made less than 0.2 s ago, or a command marked with '=', blocks both the rush
			// and the skill for this step.
			if( Time.time - m_fMoveTime < 0.2f ) bRushMove = false;
			if( m_bBlock[m_nNow] ) bRushMove = false;
			// A rush needs a positive interval, enough idle time and the body fully inside the
			// rush area.
			if( bRushMove && m_fRushInterval > 0f && 
				m_fRushTime > m_fRushInterval && IsRushArea() == true ){
				m_Weak.GetComponent<SpriteRenderer>().enabled = false;
				m_Weak.GetComponent<Collider2D>().enabled = false;
				m_Guard.GetComponent<SpriteRenderer>().enabled = true;
				// Counter needs permission from this enemy and from Battle; otherwise the attack
				// goes straight to the balloon sequence.
				if( m_bCounterOK == true && m_Battle.IsCounter() == true ){
					CounterEffect();
				}else{
					Sound();
				}
				return;
			}
			// The boss skill needs full enemy TP (100), and more than 1 s
			// since the last charge.
			if( bRushMove && m_Battle.IsEnemySkill() == true && m_Battle.GetEnemyTP() >= 100 && m_fRushTime > 1f ){
				m_Weak.GetComponent<SpriteRenderer>().enabled = false;
				m_Weak.GetComponent<Collider2D>().enabled = false;
				m_Battle.StartLastBossSkill();
				m_Battle.EnemySkill();
				return;
			}
			// A pending adjust step replaces the scripted push until Adjust clears m_bAdjust.
			if( m_bAdjust == true ){
				Adjust();
				return;
			}
			if( m_bHawkeye == true ){
				m_Weak.GetComponent<SpriteRenderer>().enabled = true;
				m_Weak.GetComponent<Collider2D>().enabled = true;
			}
			// Applies the current push, then waits that command's own time before the next step.
			this.GetComponent<Rigidbody2D>().AddForce( m_vtForce[m_nNow] );
			m_fMoveTime = Time.time;
			m_fNowWait = m_fWait[m_nNow];
			m_nNow++;
			// Once per pass, adjust is queued when the last command is a zero push about to run or
			// the list has just been passed. Example with 4 commands: after index 2 runs, m_nNow
			// is 3, and if command 3 is (0,0) adjust steps run before it.
			if( m_bAlreadyAdjust == false && m_nNow >= m_nCmdNum - 1 ){
				if( m_nNow == m_nCmdNum - 1 ){
					if( m_vtForce[m_nNow].x == 0f && m_vtForce[m_nNow].y == 0f ){
						m_bAdjust = true;
					}
				}else{
					m_bAdjust = true;
				}
				if( m_bAdjust == true )
					m_nAdjustCount = 0;
			}
			// After the last command the list restarts at 0, not at m_nStart, and adjust is
			// allowed again for the new pass.
			if( m_nNow >= m_nCmdNum ) {
				m_nNow = 0;
				m_bAlreadyAdjust = false;
			}
		}
	}
	void OnGUI()
	{
		m_LeftBalloon.OnGUI();
		m_RightBalloon.OnGUI();
	}
	/// <summary>
	/// Pushes the body back toward its home x. The first run with m_fAdjustPos at 0 only records
	/// the current x as home and stops. Later runs record the start x and then push every wait
	/// until the body crosses home. Example: home 3.0 and start 4.5 gives a (-10,0) push with a 0.5
	/// s wait, then at 3.6 a (-5,0) push with a 0.3 s wait, and it stops once x &lt; 3.0.
	/// </summary>
	private void Adjust()
	{
		m_bAlreadyAdjust = true;
		Vector2 vtEnemy = (Vector2)this.gameObject.transform.position;
		if( m_nAdjustCount == 0 ){
			if( m_fAdjustPos == 0f ){
				m_fAdjustPos = vtEnemy.x;
			}else{
				m_fAdjustNow = vtEnemy.x;
			}
		}
		if( m_fAdjustNow != 0f ){
			// Stops when the body has moved past home from the side it started on.
			if( ( m_fAdjustNow <= m_fAdjustPos && vtEnemy.x > m_fAdjustPos ) ||
				( m_fAdjustNow >= m_fAdjustPos && vtEnemy.x < m_fAdjustPos ) ){
				m_bAdjust = false;
				return;
			}
			bool bLong = true;
			if( vtEnemy.x > m_fAdjustPos ){
				if( vtEnemy.x > m_fAdjustPos + 1f ){
					bLong = false;
					this.GetComponent<Rigidbody2D>().AddForce( m_vtLeftForce * 2f );
				}else{
					this.GetComponent<Rigidbody2D>().AddForce( m_vtLeftForce );
				}
			}else{
				if( vtEnemy.x < m_fAdjustPos - 1f ){
					bLong = false;
					this.GetComponent<Rigidbody2D>().AddForce( m_vtRightForce * 2f );
				}else{
					this.GetComponent<Rigidbody2D>().AddForce( m_vtRightForce );
				}
			}
			m_fMoveTime = Time.time;
			if( bLong == true ){
				m_fNowWait = 0.3f;
			}else{
				m_fNowWait = 0.5f;
			}
			m_nAdjustCount++;
		}else{
			m_bAdjust = false;
		}
	}
	/// <summary>
	/// Starts the fade that ends the fight; hides markers and balloons and returns colors and scale
	/// to normal so the fade starts from the plain sprite.
	/// </summary>
	public void FadeOut()
	{
		m_Shield.Idle();
		m_Mode = MODE.FADE_OUT;
		m_fTime = Time.time;
		m_Guard.GetComponent<SpriteRenderer>().enabled = false;
		m_Weak.GetComponent<SpriteRenderer>().enabled = false;
		m_Counter.GetComponent<SpriteRenderer>().enabled = false;
		m_Message.GetComponent<SpriteRenderer>().enabled = false;
		m_LeftBalloon.Erase();
		m_RightBalloon.Erase();
		C.SetColor( this.gameObject, Color.white );
		if( m_bLastBoss == true ){
			Singleton<SoundPlayer>.instance.StopBGM( 1f );
			Singleton<SoundPlayer>.instance.PlaySE( "se046" );
			C.SetColor( m_Right, Color.white );
			C.SetColor( m_Left, Color.white );
		}
		Vector2 vt = (Vector2)this.gameObject.transform.localScale;
		vt.x = 1f; vt.y = 1f;
		this.gameObject.transform.localScale = (Vector3)vt;
		if( m_bLastBoss == true ){
			m_Right.transform.localScale = (Vector3)vt;
			m_Left.transform.localScale = (Vector3)vt;
		}
	}
	/// <summary>
	/// Fades over 1 s, or 5 s for the boss. Example: 2.5 s into a boss fade gives alpha 0.5. At
	/// full fade it goes IDLE and tells Battle the fight is finished.
	/// </summary>
	private void UpdateFadeOut()
	{
		float fTime = 1f;
		if( m_bLastBoss == true ){
			fTime = BOSS_TIME + 2f;
		}
		float fAlpha = ( Time.time - m_fTime ) / fTime;
		if( fAlpha > 1f ) fAlpha = 1f;
		C.SetAlpha( this.gameObject, 1f - fAlpha );
		if( m_bLastBoss == true ){
			C.SetAlpha( m_Right, 1f - fAlpha );
			C.SetAlpha( m_Left, 1f - fAlpha );
		}
		if( fAlpha >= 1f ){
			m_Mode = MODE.IDLE;
			m_fTime = Time.time;
			m_Battle.Finish();
		}
	}
	/// <summary>
	/// Swings both boss hands on a triangle wave between -15 and +10 degrees. Example: at 0.75 s
	/// the angle is 0.75/1.5*25-15 = -2.5, and at 1.5 s it peaks at +10.
	/// </summary>
	private void UpdateBoss( float delta )
	{
		if( m_bLastBoss == false ) return;
		m_fBossTime = m_fBossTime + delta;
		if( m_fBossTime > BOSS_TIME ) m_fBossTime = 0f;
		float fAngle;
		if( m_fBossTime < BOSS_TIME / 2f ){
			fAngle = m_fBossTime / ( BOSS_TIME / 2f ) * 25f - 15f;
		}else{
			fAngle = ( BOSS_TIME - m_fBossTime ) / ( BOSS_TIME / 2f ) * 25f - 15f;
		}
		Vector3 vtAngle = m_Right.transform.localEulerAngles;
		vtAngle.z = fAngle;
		m_Right.transform.localEulerAngles = vtAngle;
		vtAngle = m_Left.transform.localEulerAngles;
		vtAngle.z = fAngle;
		m_Left.transform.localEulerAngles = vtAngle;
	}
	/// <summary>
	/// Once hawkeye is on, steps the weak marker alpha by 0.01 every 0.04 s, so each sweep between
	/// 0.2 and 0.4 takes about 0.8 s.
	/// </summary>
	private void UpdateWeak()
	{
		if( m_bHawkeye == true && Time.time - m_fWeakTime >= 0.04f ){
			C.SetAlpha( m_Weak, m_fWeakAlpha );
			if( m_bWeakPlus == true ){
				m_fWeakAlpha = m_fWeakAlpha + 0.01f;
				if( m_fWeakAlpha >= 0.4f ){
					m_fWeakAlpha = 0.4f;
					m_bWeakPlus = false;
				}
			}else{
				m_fWeakAlpha = m_fWeakAlpha - 0.01f;
				if( m_fWeakAlpha <= 0.2f ){
					m_fWeakAlpha = 0.2f;
					m_bWeakPlus = true;
				}
			}
			m_fWeakTime = Time.time;
		}
	}
	/// <summary>
	/// Shows message sprite 0 and prepares the weak marker at triple size and faint alpha for
	/// UpdateHawkeyeEffect to shrink.
	/// </summary>
	public void HawkeyeEffect()
	{
		m_Mode = MODE.HAWKEYE_EFFECT;
		m_nStep = 0;
		m_bHawkeye = true;
		m_fTime = Time.time;
		Vector2 vtMsg = C.ConvertWorldPos( 270, 350 );
		C.SetObject( m_Message, m_sptMsg[0], vtMsg.x, vtMsg.y, 10, true );
		m_Weak.GetComponent<SpriteRenderer>().enabled = false;
		Vector2 vt = (Vector2)m_Weak.transform.localScale;
		vt.x = 3f; vt.y = 3f;
		m_Weak.transform.localScale = (Vector3)vt;
		C.SetAlpha( m_Weak, 0.1f );
		Singleton<SoundPlayer>.instance.PlaySE( "se025" );
	}
	/// <summary>
	/// Waits 0.5 s, then over 0.5 s shrinks the weak marker from scale 3 to 1 and raises alpha from
	/// 0.1 to 0.4, which matches UpdateWeak's upper bound.
	/// </summary>
	private void UpdateHawkeyeEffect()
	{
		if( m_nStep == 0 ){
			if( Time.time - m_fTime < 0.5f ) return;
			m_nStep++;
			m_fTime = Time.time;
			m_Weak.GetComponent<SpriteRenderer>().enabled = true;
		}else{
			float fAlpha = ( Time.time - m_fTime ) / 0.5f;
			if( fAlpha > 1f ) fAlpha = 1f;
			Vector2 vt = (Vector2)m_Weak.transform.localScale;
			vt.x = 3f - 2f * fAlpha; vt.y = 3f - 2f * fAlpha;
			m_Weak.transform.localScale = (Vector3)vt;
			float fColor = 0.1f + 0.3f * fAlpha;
			C.SetAlpha( m_Weak, fColor );
			if( fAlpha >= 1f ){
				m_Message.GetComponent<SpriteRenderer>().enabled = false;
				// During a fight it resumes play. Before the first Play, type 2 hands control to a
				// battle event, while other types start the enemy, bow and shield; in both cases
				// rapid fire is started.
				if( m_bPlay == true ){
					Play();
					m_Battle.Resume();
				}else{
					if( m_nType == 2 ){
						m_Mode = MODE.IDLE;
						m_Battle.RunEvent();
					}else{
						Play();
						m_GameBow.Play();
						m_Shield.Play();
					}
					m_GameBow.StartRapid();
				}
			}
		}
	}
	/// <summary>
	/// Like HawkeyeEffect, but it uses message sprite 1 and the counter marker, and it marks the
	/// coming rush as counterable.
	/// </summary>
	private void CounterEffect()
	{
		m_Mode = MODE.COUNTER_EFFECT;
		m_nStep = 0;
		m_bCounter = true;
		m_fTime = Time.time;
		Vector2 vtMsg = C.ConvertWorldPos( 270, 350 );
		C.SetObject( m_Message, m_sptMsg[1], vtMsg.x, vtMsg.y, 10, true );
		m_Counter.GetComponent<SpriteRenderer>().enabled = false;
		Vector2 vt = (Vector2)m_Counter.transform.localScale;
		vt.x = 3f; vt.y = 3f;
		m_Counter.transform.localScale = (Vector3)vt;
		C.SetAlpha( m_Counter, 0.2f );
	}
	private void UpdateCounter()
	{
		if( m_nStep == 0 ){
			if( Time.time - m_fTime < 0.5f ) return;
			m_nStep++;
			m_fTime = Time.time;
			m_Counter.GetComponent<SpriteRenderer>().enabled = true;
		}else{
			float fAlpha = ( Time.time - m_fTime ) / 0.5f;
			if( fAlpha > 1f ) fAlpha = 1f;
			// The counter target becomes hittable once the shrink is half done.
			if( fAlpha > 0.5f && m_Counter.GetComponent<Collider2D>().enabled == false ){
				m_Counter.GetComponent<Collider2D>().enabled = true;
			}
			Vector2 vt = (Vector2)m_Counter.transform.localScale;
			vt.x = 3f - 2f * fAlpha; vt.y = 3f - 2f * fAlpha;
			m_Counter.transform.localScale = (Vector3)vt;
			float fColor = 0.2f + 0.3f * fAlpha;
			C.SetAlpha( m_Counter, fColor );
			if( fAlpha >= 1f ){
				m_Message.GetComponent<SpriteRenderer>().enabled = false;
				Sound();
			}
		}
	}
	/// <summary>
	/// True when the body's box lies within [m_fRushCut, 7 - m_fRushCut]. Example: x 3.5, center 0,
	/// width 2.7 and cut 1 give edges 2.15 and 4.85, which lie inside 1..6.
	/// </summary>
	private bool IsRushArea()
	{
		Vector2 vt = (Vector2)this.gameObject.transform.position;
		if( vt.x + m_vtCenter.x - m_vtSize.x / 2f < m_fRushCut ){
			return false;
		}
		if( vt.x + m_vtCenter.x + m_vtSize.x / 2f > 7f - m_fRushCut ){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Places the two balloons at the body's left and right box edges, moved inward by the balloon
	/// offset; UpdateSound draws them later.
	/// </summary>
	private void Sound()
	{
		m_Mode = MODE.SOUND;
		m_nStep = 0;
		Vector2 vt = (Vector2)this.gameObject.transform.position;
		Vector2 vtLeft = new Vector2();
		Vector2 vtRight = new Vector2();
		vtLeft.x = vt.x + m_vtCenter.x - m_vtSize.x / 2f + m_vtBalloon.x;
		vtLeft.y = vt.y + m_vtCenter.y + m_vtBalloon.y;
		vtRight.x = vt.x + m_vtCenter.x + m_vtSize.x / 2f - m_vtBalloon.x;
		vtRight.y = vt.y + m_vtCenter.y + m_vtBalloon.y;
		m_LeftBalloon.SetBalloon( vtLeft, true, new Size2( 1.5f, 0.9f ), m_strBalloon );
		m_RightBalloon.SetBalloon( vtRight, false, new Size2( 1.5f, 0.9f ), m_strBalloon2 );
		m_fTime = Time.time;
	}
	/// <summary>
	/// Draws the left balloon and shows the counter target after 0.5 s, draws the right balloon 0.8
	/// s later, then rushes after 0.8 s more, about 2.1 s in all.
	/// </summary>
	private void UpdateSound()
	{
		if( m_nStep == 0 ){
			if( Time.time - m_fTime < 0.5f ) return;
			m_nStep++;
			if( m_bCounter == true ){
				m_Counter.GetComponent<SpriteRenderer>().enabled = true;
				m_Counter.GetComponent<Collider2D>().enabled = true;
			}
			m_LeftBalloon.Draw();
			m_fTime = Time.time;
		}
		if( m_nStep == 1 ){
			if( Time.time - m_fTime < 0.8f ) return;
			m_nStep++;
			m_RightBalloon.Draw();
			m_fTime = Time.time;
		}
		if( m_nStep == 2 ){
			if( Time.time - m_fTime < 0.8f ) return;
			Rush();
		}
	}
	/// <summary>
	/// Cancels the attack only while the counter effect or balloons are showing; any other mode is
	/// logged and ignored. The rush timer is zeroed so the next rush waits a full interval.
	/// </summary>
	public void CounterHit()
	{
		if( m_Mode != MODE.COUNTER_EFFECT &&  m_Mode != MODE.SOUND ){
			Debug.Log( "m_Mode = " + m_Mode );
			return;
		}
		m_Mode = MODE.NORMAL;
		m_Message.GetComponent<SpriteRenderer>().enabled = false;
		m_Guard.GetComponent<SpriteRenderer>().enabled = false;
		if( m_bCounter == true ){
			m_bCounter = false;
			m_Counter.GetComponent<SpriteRenderer>().enabled = false;
			m_Counter.GetComponent<Collider2D>().enabled = false;
		}
		m_LeftBalloon.Erase();
		m_RightBalloon.Erase();
		m_fRushTime = 0f;
	}
	/// <summary>
	/// Stores the start positions so UpdateSwing can put everything back. It picks a slide offset,
	/// disables colliders and gravity so physics leaves the body alone, and tints the body red.
	/// </summary>
	private void Rush()
	{
		m_Mode = MODE.RUSH;
		m_fRushTime = 0f;
		m_fTime = Time.time;
		m_vtRush = (Vector2)this.gameObject.transform.position;
		if( m_bLastBoss == true ){
			m_vtRushRight = (Vector2)m_Right.transform.position;
			m_vtRushLeft = (Vector2)m_Left.transform.position;
		}
		m_vtSlip.x = 0f; m_vtSlip.y = 0f;
		// Leftup holds the larger y and Rightdown the smaller, so fX is the width and fY the
		// height of the rectangle.
		if( m_vtSlipLeftup.x != 0f || m_vtSlipLeftup.y != 0f ||  m_vtSlipRightdown.x != 0f || m_vtSlipRightdown.y != 0f ){
			float fX = m_vtSlipRightdown.x - m_vtSlipLeftup.x;
			float fY = m_vtSlipLeftup.y - m_vtSlipRightdown.y;
			float rndX = Random.Range( 0f, fX );
			// For widths of at least 1.2, up to five rerolls try for an x within 0.3 of either
			// edge; the last roll is kept if none lands there.
			if( fX >= 1.2 ){
				for( int i = 0; i < 5; i ++ ){
					rndX = Random.Range( 0f, fX );
					if( rndX < 0.3f || rndX > fX - 0.3f ){
						break;
					}
				}
			}
			float rndY = Random.Range( 0f, fY );
			m_vtSlip.x = rndX + m_vtSlipLeftup.x;
			m_vtSlip.y = rndY + m_vtSlipRightdown.y;
		}
		if( m_bCounter == true ){
			m_bCounter = false;
			m_Counter.GetComponent<SpriteRenderer>().enabled = false;
			m_Counter.GetComponent<Collider2D>().enabled = false;
		}
		m_Polygon.GetComponent<Collider2D>().enabled =false;
		for( int i = 0; i < 2; i ++ ){
			if( m_BossPolygon[i] != null ){
				m_BossPolygon[i].GetComponent<Collider2D>().enabled = false;
			}
		}
		m_LeftBalloon.Erase();
		m_RightBalloon.Erase();
		this.GetComponent<Collider2D>().enabled =false;
		this.GetComponent<Rigidbody2D>().gravityScale = 0f;
		Color color = new Color( 1f, 0.8f, 0.8f );
		C.SetColor( this.gameObject, color );
		if( m_bLastBoss == true ){
			C.SetColor( m_Right, color );
			C.SetColor( m_Left, color );
		}
	}
	/// <summary>
	/// Over 0.3 s it slides the body by the slide offset and grows it from scale 1 to 1.3; halfway
	/// through, the scale is 1.15. At the end it resolves the hit once and moves on to Swing.
	/// </summary>
	private void UpdateRush()
	{
		bool bWaitEnd = false;
		float fRange = ( Time.time - m_fTime ) / 0.3f;
		if( fRange >= 1f ){
			fRange = 1f;
			bWaitEnd = true;
		}
		if( m_vtSlip.x != 0f || m_vtSlip.y != 0f ){
			Vector2 vtPos = (Vector2)this.gameObject.transform.position;
			vtPos.x = m_vtRush.x + m_vtSlip.x * fRange;
			vtPos.y = m_vtRush.y + m_vtSlip.y * fRange;
			this.gameObject.transform.position = (Vector3)vtPos;
		}
		fRange = fRange * ( RUSH_SCALE - 1f ) + 1f;
		Vector2 vt = (Vector2)this.gameObject.transform.localScale;
		vt.x = fRange; vt.y = fRange;
		this.gameObject.transform.localScale = (Vector3)vt;
		if( bWaitEnd == true ){
			m_nGuard = 0;
			// The guard is only tested when the shield reports a push; otherwise the hit counts as
			// a miss.
			if( m_Shield.Push() == true ){
				m_nGuard = GetGuard();
			}
			int nDamage = m_Battle.GetDamage();
			Vector2 vtMsg = C.ConvertWorldPos( 270, 350 );
			// A full guard halves the damage with integer division (25 becomes 12), a half guard
			// takes 3/4 (25 becomes 18) and a miss takes it all; enemy TP rises by 10, 15 or 20.
			if( m_nGuard == 2 ){
				m_nGuardNum++;
				C.SetObject( m_Message, m_sptMsg[4], vtMsg.x, vtMsg.y, 10, true );
				nDamage /= 2;
				m_Battle.ChangeEnemyTP( 10 );
				Singleton<SoundPlayer>.instance.PlaySE( "se009" );
			}
			if( m_nGuard == 1 ){
				m_nGuardHalfNum++;
				C.SetObject( m_Message, m_sptMsg[3], vtMsg.x, vtMsg.y, 10, true );
				nDamage = nDamage * 3 / 4;
				m_Battle.ChangeEnemyTP( 15 );
				Singleton<SoundPlayer>.instance.PlaySE( "se010" );
			}
			if( m_nGuard == 0 ){
				m_nGuardMiss++;
				C.SetObject( m_Message, m_sptMsg[2], vtMsg.x, vtMsg.y, 10, true );
				m_Battle.ChangeEnemyTP( 20 );
				Singleton<SoundPlayer>.instance.PlaySE( "se011" );
			}
			m_Battle.ChangeHP( nDamage * -1 );
			m_NumSPT.Ready( m_sptNum );
			// Shows the damage number, which rises and fades through the m_NumSPT.Update call at
			// the top of Update.
			m_NumSPT.SetNum( nDamage, new Vector2( 2.3f, 0.8f ), new Vector2( 0.4f, 0.6f ), 2 );
			m_NumSPT.SetOrder( 10 );
			m_NumSPT.SetMove( 0.5f, 1f );
			Swing();
		}
	}
	/// <summary>
	/// Scores the shield shadow against the enlarged guard circle: 2 inside the inner circle at
	/// 53/93 of the radius, 1 inside the full radius, else 0. Example: the default radius gives fR
	/// of about 0.876 and a perfect radius of about 0.499.
	/// </summary>
	private int GetGuard()
	{
		Vector2 vtShadow = m_Shield.GetShadowPos();
		Vector2 vtGuard = new Vector2();
		vtGuard.x = this.gameObject.transform.position.x + m_vtGuard.x * RUSH_SCALE;
		vtGuard.y = this.gameObject.transform.position.y + m_vtGuard.y * RUSH_SCALE;
		float fDis = Vector2.Distance( vtShadow, vtGuard );
		float fR = m_fGuardR * RUSH_SCALE;
		float fPerfectR = fR * 53f / 93f;
		if( fDis <= fPerfectR ) return 2;
		if( fDis <= fR ) return 1;
		return 0;
	}
	/// <summary>
	/// Zooms the camera out more for a better guard: 6, 5.9 or 5.8.
	/// </summary>
	private void Swing()
	{
		m_Mode = MODE.SWING;
		m_nSwing = 0;
		m_fTime = Time.time;
		if( m_nGuard == 2 ){
			Camera.main.orthographicSize = 6f;
		}
		if( m_nGuard == 1 ){
			Camera.main.orthographicSize = 5.9f;
		}
		if( m_nGuard == 0 ){
			Camera.main.orthographicSize = 5.8f;
		}
	}
	/// <summary>
	/// Makes six 0.1 s camera shakes that alternate below and above the cached position, with an
	/// amplitude of 0.05, 0.075 or 0.1 by guard result. It then restores the body, hands, camera
	/// and colliders and returns to NORMAL with a fresh move timer.
	/// </summary>
	private void UpdateSwing()
	{
		if( Time.time - m_fTime < 0.1f ) return;
		if( m_nSwing >= 6 ){
			m_Message.GetComponent<SpriteRenderer>().enabled = false;
			ResetCameraCollider();
			m_Mode = MODE.NORMAL;
			m_fMoveTime = Time.time;
			m_fTime = Time.time;
			m_Guard.GetComponent<SpriteRenderer>().enabled = false;
			C.SetColor( this.gameObject, Color.white );
			if( m_bLastBoss == true ){
				C.SetColor( m_Right, Color.white );
				C.SetColor( m_Left, Color.white );
			}
			this.gameObject.transform.position = (Vector3)m_vtRush;
			Vector2 vt = (Vector2)this.gameObject.transform.localScale;
			vt.x = 1f; vt.y = 1f;
			this.gameObject.transform.localScale = (Vector3)vt;
			if( m_bLastBoss == true ){
				m_Right.transform.position = (Vector3)m_vtRushRight;
				m_Left.transform.position = (Vector3)m_vtRushLeft;
				m_Right.transform.localScale = (Vector3)vt;
				m_Left.transform.localScale = (Vector3)vt;
			}
		}else{
			Vector3 vt = m_vtCamera;
			float fRange = 0f;
			if( m_nGuard == 2 ) fRange = 0.05f;
			if( m_nGuard == 1 ) fRange = 0.075f;
			if( m_nGuard == 0 ) fRange = 0.1f;
			if( m_nSwing % 2 == 0 ){
				vt.y = vt.y - fRange;
			}else{
				vt.y = vt.y + fRange;
			}
			Camera.main.transform.position = vt;
			m_fTime = Time.time;
			m_nSwing++;
		}
	}
	/// <summary>
	/// Parses the script split on ',' and '/'. Tokens: cl size and center, ct counter, b floor, w
	/// weak, g guard and radius, l balloon offset and two texts, m mass, d drag, sl slide
	/// rectangle, s start index, at rush interval, ac rush cut. A '=' command is marked as
	/// blocking; any other token starts a plain x,y,wait command. Multi-value tokens consume the
	/// following items by advancing k.
	/// </summary>
	private void SetCmd()
	{
		int i, j;
		char[] splitter = { ',', '/' };
		for( j = 0; j < MAX_CMD; j ++ ){
			m_bBlock[j] = false;
		}
		string[] strArr = m_strCmd.Split( splitter );
		string strData;
		int nNum = 0;
		for( int k = 0; k < strArr.Length; k ++ ){
			if( strArr[k].Length == 0 ) continue;
			// Skips items whose first character has code zero.
			int n = (int)strArr[k][0];
			if( n == 0 ) continue;
			if( strArr[k][0] == 'c' ){
				strData = strArr[k].Substring( 2 );
				if( strArr[k][1] == 'l' ){
					k ++;
					m_vtSize.x = float.Parse( strData );
					m_vtSize.y = float.Parse( strArr[k ++] );
					m_vtCenter.x = float.Parse( strArr[k ++] );
					m_vtCenter.y = float.Parse( strArr[k] );
				}else if( strArr[k][1] == 't' ){
					k ++;
					m_vtCounter.x = float.Parse( strData );
					m_vtCounter.y = float.Parse( strArr[k] );
				}
			}else if( strArr[k][0] == 'b' ){
				strData = strArr[k].Substring( 1 );
				m_fBottom = float.Parse( strData );
			}else if( strArr[k][0] == 'w' ){
				strData = strArr[k ++].Substring( 1 );
				m_vtWeak.x = float.Parse( strData );
				m_vtWeak.y = float.Parse( strArr[k] );
			}else if( strArr[k][0] == 'g' ){
				strData = strArr[k ++].Substring( 1 );
				m_vtGuard.x = float.Parse( strData );
				m_vtGuard.y = float.Parse( strArr[k ++] );
				m_fGuardR = float.Parse( strArr[k] );
			}else if( strArr[k][0] == 'l' ){
				strData = strArr[k ++].Substring( 1 );
				m_vtBalloon.x = float.Parse( strData );
				m_vtBalloon.y = float.Parse( strArr[k ++] );
				m_strBalloon = strArr[k ++];
				m_strBalloon2 = strArr[k];
			}else if( strArr[k][0] == 'm' ){
				strData = strArr[k].Substring( 1 );
				this.GetComponent<Rigidbody2D>().mass = float.Parse( strData );
			}else if( strArr[k][0] == 'd' ){
				strData = strArr[k].Substring( 1 );
				this.GetComponent<Rigidbody2D>().drag = float.Parse( strData );
			}else if( strArr[k][0] == '*' ){
				int nStar = 0;
				// Counts leading '*' characters, and that count is the length of the block to
				// repeat. The scan stops at 20 stars.
				for( ; nStar < 20; nStar ++ ){
					if( strArr[k][nStar] != '*' ) break;
				}
				strData = strArr[k].Substring( nStar );
				int nLoop = int.Parse( strData );
				// Repeats the last nStar commands nLoop times after them. Example: with commands
				// A,B, the item "**2" appends A,B,A,B and adds 4 to nNum. It has no effect before
				// the first command.
				if( nNum > 0 ){
					for( i = 0; i < nLoop; i ++ ){
						for( j = 0; j < nStar; j ++ ){
							m_vtForce[ nNum + i * nStar + j ] = m_vtForce[ nNum - ( nStar - j) ];
							m_fWait[ nNum + i * nStar + j ] = m_fWait[ nNum - ( nStar - j) ];
							m_bBlock[ nNum + i * nStar + j ] = m_bBlock[ nNum - ( nStar - j) ];
						}
					}
					nNum += ( nLoop * nStar );
				}
			}else if( strArr[k][0] == 's' ){
				strData = strArr[k].Substring( 2 );
				if( strArr[k][1] == 'l' ){
					k ++;
					m_vtSlipLeftup.x = float.Parse( strData );
					m_vtSlipLeftup.y = float.Parse( strArr[k ++] );
					m_vtSlipRightdown.x = float.Parse( strArr[k ++] );
					m_vtSlipRightdown.y = float.Parse( strArr[k] );
				}else{
					// Any 's' item other than 'sl' reads the start index from its second character
					// onward, e.g. "s2" gives 2.
					strData = strArr[k].Substring( 1 );
					m_nStart = int.Parse( strData );
				}
			}else if( strArr[k][0] == 'a' ){
				strData = strArr[k].Substring( 2 );
				if( strArr[k][1] == 't' ){
					m_fRushInterval = float.Parse( strData );
				}else if( strArr[k][1] == 'c' ){
					m_fRushCut = float.Parse( strData );
				}
			}else if( strArr[k][0] == '/' ){
				continue;
			}else if( strArr[k][0] == '=' ){
				m_bBlock[nNum] = true;
				strData = strArr[k ++].Substring( 1 );
				m_vtForce[nNum].x = float.Parse( strData );
				m_vtForce[nNum].y = float.Parse( strArr[k ++] );
				m_fWait[nNum] = float.Parse( strArr[k] );
				nNum ++;
			}else {
				m_vtForce[nNum].x = float.Parse( strArr[k ++] );
				m_vtForce[nNum].y = float.Parse( strArr[k ++] );
				m_fWait[nNum] = float.Parse( strArr[k] );
				nNum ++;
			}
		}
		// Centers the box at x 3.5, the middle of the rush range, and rests its bottom 0.2 above
		// the floor. Example: floor 1.5, height 3 and center y 0 give y 3.2.
		m_nCmdNum = nNum;
		Vector2 vt = (Vector2)this.gameObject.transform.position;
		vt.x = 3.5f - m_vtCenter.x;
		vt.y = m_fBottom + m_vtSize.y / 2f - m_vtCenter.y + 0.2f;		//無理矢理
		this.gameObject.transform.position = (Vector3)vt;
		BoxCollider2D box = (BoxCollider2D)this.gameObject.GetComponent<Collider2D>();
		box.size = m_vtSize;
		box.offset = m_vtCenter;
		// Moves the floor collider's y offset to m_fBottom - 0.5.
		box = (BoxCollider2D)m_Bottom.GetComponent<Collider2D>();
		Vector2 vtOffset = box.offset;
		vtOffset.y = m_fBottom - 0.5f;
		box.offset = vtOffset;
		// The weak and counter markers follow the positions parsed from 'w' and 'ct'.
		m_Weak.transform.localPosition = (Vector3)m_vtWeak;
		m_Counter.transform.localPosition = (Vector3)m_vtCounter;
	}
}
