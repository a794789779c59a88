/*
 * Runs a drag-to-shoot bow minigame inside a battle scene: the player presses the "Sub" collider,
 * pulls to draw the string, drags to aim, and releases to fire one arrow or a skill volley of
 * three or five. Update drives a mode machine from WAIT through START, READY and FIRE, then FINISH
 * on a miss or HIT on a hit, and returns to WAIT through InitBow. CheckArrowHit and CheckArrowHits
 * grade each shot as counter, weak point or body, HitArrow turns that grade into damage, TP and
 * effects on the Battle component, and UpdateHitArrow shakes the enemy before resuming it. Start
 * caches every scene object the other methods use, so they depend on it having run first.
 */
using UnityEngine;

public class GameBow : MonoBehaviour
{
    /// <summary>
    /// String sprites indexed by draw depth: 0 is the rest pose set by InitBow, 9 the full draw
    /// shown on release, and UpdateMouse picks 1 to 9 from the drag, so ten entries are needed.
    /// </summary>
    public Sprite[]				m_spString = new Sprite[10];

    /// <summary>
    /// LEFT_ANGLE and RIGHT_ANGLE clamp the READY aim angle to 50..120 degrees; the bow's z
    /// rotation is then set to minus that angle.
    /// </summary>
    private const int LEFT_ANGLE	= 50;
    private const int RIGHT_ANGLE	= 120;
    /// <summary>
    /// Largest bow x tilt in degrees: the READY slope fraction 0..1 is multiplied by it, and
    /// dividing the tilt by it gives back the fraction between TOP and BOTTOM.
    /// </summary>
    private const int SLOPE_ANGLE	= 40;
    /// <summary>
    /// TOP and BOTTOM are the screen heights the aim can target.
    /// </summary>
    private const int TOP			= 100;
    private const int BOTTOM		= 530;

    /// <summary>
    /// IDLE ignores input; WAIT counts m_fChargeTime down from m_fSetTime; START lets the string be
    /// drawn; READY aims; FIRE animates the flight; FINISH pauses 0.5 s after a miss; HIT plays the
    /// hit reaction.
    /// </summary>
    enum MODE {
        IDLE,
        WAIT, 
        START, READY,FIRE, FINISH, HIT
    }
    private MODE		m_Mode;
    /// <summary>
    /// Set while a press that began on the Sub collider, or a rapid shot, is still tracked by
    /// UpdateMouse; cleared on release and by InitBow.
    /// </summary>
    private bool		m_bPush;
    private int			m_nSkill;
    private int			m_nArrowNum;
    /// <summary>
    /// Best grade of the current shot: 0 miss, 1 body zone, 2 weak point, 3 counter. HitArrow does
    /// nothing while it is 0.
    /// </summary>
    private int			m_nHit;
    /// <summary>
    /// Arrow index that scored the weak or counter hit; HitArrow places its message at m_vtHitTbl
    /// of this index.
    /// </summary>
    private int			m_nMaxHitPos;
    /// <summary>
    /// Start time of the current step: FINISH and HIT timing, and the flight clock once the string
    /// release ends.
    /// </summary>
    private float		m_fTime;
    /// <summary>
    /// Time the WAIT countdown measures from; InitBow refreshes it except after a rapid shot, and
    /// StartRapid refreshes it too.
    /// </summary>
    private float		m_fSetTime;
    /// <summary>
    /// Seconds WAIT lasts before the arrow appears and drawing is allowed; read and written through
    /// ChargeTime.
    /// </summary>
    private float		m_fChargeTime = 3.0f;
    /// <summary>
    /// Time READY began; StartTarget shows the marker one second later, and 0 means no marker is
    /// pending.
    /// </summary>
    private float		m_fTargetTime;

    private Battle		m_Battle;
    private EnemyAction	m_EnemyAction;
    private GameObject	m_BattlePack;
    private GameObject	m_Light;
    private GameObject	m_Bow;
    private GameObject	m_Sub;
    private GameObject	m_String;
    private GameObject	m_Rapid;
    private GameObject	m_BowSkill;
    private GameObject	m_Target;
    private GameObject	m_Enemy;
    private GameObject	m_Counter;
    private GameObject	m_Weak;

    /// <summary>
    /// Slot 0 is the scene arrow found in Start and is never cleared; slots 1..4 hold prefab copies
    /// made by SetSkill and are null otherwise, which is why loops over them null-check.
    /// </summary>
    private GameObject[]m_Arrow = new GameObject[5];
    /// <summary>
    /// Particle children of the matching arrows; slot 0 lives for the whole scene, the others are
    /// destroyed together with their arrows.
    /// </summary>
    private GameObject[]m_Skill = new GameObject[5];
    /// <summary>
    /// One hit marker per arrow slot, moved to the hit point by HitArrow and hidden again by
    /// UpdateHitArrow, Cleanup or Reset.
    /// </summary>
    private GameObject[]m_Hit = new GameObject[5];
    private GameObject	m_HitMsg;

    /// <summary>
    /// One damage-number display per arrow slot; Update ticks the first m_nArrowNum of them every
    /// frame, IDLE included.
    /// </summary>
    private NumSPT[]	m_NumSPT = new NumSPT[5];

    private Sprite[]	m_sptRapid;
    private Sprite		m_sptHitMsg;
    private Sprite		m_sptHitMsg2;
    private Sprite		m_sptTarget;
    private Sprite[]	m_sptDark;
    private Sprite[]	m_sptNum;
    /// <summary>
    /// Ten grey levels, index i being i/10 on each channel: 1 is the resting light, 5 the light
    /// while pressed, 8 the string colour at full draw.
    /// </summary>
    private Color[]		m_clrGray = new Color[10];

    /// <summary>
    /// This and the next three fields hold the bow's and arrow 0's scene pose, saved in Start and
    /// written back by InitBow so each shot starts from the same place and rotation.
    /// </summary>
    private Vector3		m_localPosition = new Vector3();
    private Quaternion	m_localRotation = new Quaternion();
    private Vector3		m_localPosition2 = new Vector3();
    private Quaternion	m_localRotation2 = new Quaternion();

    /// <summary>
    /// Screen point where the draw began; READY measures the vertical span from it to m_ptReady.
    /// </summary>
    private Vector2		m_ptStart = new Vector2();
    /// <summary>
    /// Screen point where the string reached full draw and READY began.
    /// </summary>
    private Vector2		m_ptReady = new Vector2();
    /// <summary>
    /// Each arrow's local position at the press, the base that both the draw offset and the flight
    /// distance are added to.
    /// </summary>
    private Vector2[]	m_ptArrow = new Vector2[5];
    /// <summary>
    /// y and z are arrow 0's world position at launch; y also acts as a flag, set to 0 on release
    /// and filled on the first flight frame.
    /// </summary>
    private Vector3		m_ptFire = new Vector3();
    /// <summary>
    /// Its y is the world height at which flight ends and hits are judged.
    /// </summary>
    private Vector2		m_ptTarget = new Vector2();
    /// <summary>
    /// Bow x tilt chosen in READY, 0..SLOPE_ANGLE degrees.
    /// </summary>
    private float		m_fSlope;
    private float		m_FadeTime;
    private float		m_FireTime;
    /// <summary>
    /// Last string-release step drawn by UpdateFire, so each step is applied once.
    /// </summary>
    private int			m_nFireStep = 0;
    /// <summary>
    /// Number of enemy shake steps done, compared with m_nSwingCount.
    /// </summary>
    private int			m_nEnemySwing = 0;
    /// <summary>
    /// Enemy position before the shake; each step offsets from it and the end restores it.
    /// </summary>
    private Vector2		m_vtEnemySwing = new Vector2();
    /// <summary>
    /// Per extra arrow, its offset from arrow 0 at launch and at the end of flight; UpdateFire
    /// blends between the two by flight progress.
    /// </summary>
    private Vector2[]	m_ptStartDiff = new Vector2[5];
    private Vector2[]	m_ptEndDiff = new Vector2[5];
    /// <summary>
    /// Time of the last shake step, steps being 0.1 s apart; the next two fields are the step count
    /// and the y amplitude chosen by grade.
    /// </summary>
    private float		m_fSwingTime;
    private int			m_nSwingCount;
    private float		m_fSwingValue;

    /// <summary>
    /// Grade of each arrow in the volley, on the same 0..3 scale as m_nHit.
    /// </summary>
    private int[]		m_nHitTbl = new int[5];
    /// <summary>
    /// Last-boss hit counts: 0 the main body, 1 a part named boss_right, 2 a part named boss_left.
    /// The single-arrow check sets them to 1, the volley check counts per arrow.
    /// </summary>
    private int[]		m_nHitBoss = new int[3];
    /// <summary>
    /// World position of each arrow's hit, where markers and damage numbers appear.
    /// </summary>
    private Vector2[]	m_vtHitTbl = new Vector2[5];

    /// <summary>
    /// Rapid state: m_bRapid enables the feature, m_bRapidOK means the button can be pressed now,
    /// m_bPreRapidOK keeps that while a normal shot hides the button, m_bTouchRapid marks a press,
    /// m_bRapidShot marks the current shot, and m_fChargeRapid accumulates toward 15.
    /// </summary>
    private bool		m_bRapid = true;
    private bool		m_bRapidOK = true;
    private bool		m_bPreRapidOK = false;
    private bool		m_bTouchRapid = false;
    private bool		m_bRapidShot = false;
    private float		m_fChargeRapid = 0.0f;

    /// <summary>
    /// Flight speed factor; set to 15 on release and eased toward 12 during the flight.
    /// </summary>
    private float		m_fSpeed = 20.0f;

    /// <summary>
    /// 0 mirrors the horizontal aim and uses the inverted slope mapping in READY; any other value
    /// uses the direct mapping.
    /// </summary>
    public int			m_nTargetType;

    /// <summary>
    /// Shot tallies: each finished shot adds one to exactly one of these four, chosen by its best
    /// grade.
    /// </summary>
    public int			m_nHitNum = 0;
    public int			m_nCriticalNum = 0;
    public int			m_nCounterNum = 0;
    public int			m_nMissNum = 0;

    /// <summary>
    /// Tallies of the same grades, counted only for shots released while the target marker was not
    /// shown.
    /// </summary>
    public int			m_nSuperHit;
    public int			m_nSuperCritical;
    public int			m_nSuperCounter;

    /// <summary>
    /// Whether the target marker was visible at release; decides the m_nSuper tallies.
    /// </summary>
    private bool		m_bFireTarget;

    //-------------------------------------------------------
    // 機　能：充填時間（ゲッタ）
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public float ChargeTime {
        // Update compares against this value every frame in WAIT, so a change takes effect on the
        // current countdown.
        get {
            return( m_fChargeTime );
        }
        set {
            m_fChargeTime = value;
        }
    }
    //-------------------------------------------------------
    // 機　能：最初に実行される（Unity）
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    void Start()
    {
        // Same starting state as Reset: IDLE with a single arrow.
        m_Mode = MODE.IDLE;
        m_fTime = Time.time;
        m_nSkill = 0;
        m_nArrowNum = 1;

        //------------------------------------
        // ゲーム要素取得
        //------------------------------------
        m_BattlePack = GameObject.Find( "Battle" );
        m_Battle = m_BattlePack.GetComponent<Battle>();

        // The scene must hold an object named Battle and every child looked up below; FindChild
        // returns null for a missing name, and the following .gameObject then throws.
        m_Light = m_Battle.transform.FindChild( "Light" ).gameObject;

        GameObject enemy = m_BattlePack.transform.FindChild( "Enemy" ).gameObject;
        m_EnemyAction = enemy.GetComponent<EnemyAction>();

        //----------------------
        // 弓
        GameObject parent = m_BattlePack.transform.FindChild( "GameBow" ).gameObject;

        m_Bow = parent.transform.FindChild( "Bow" ).gameObject;
        m_Sub = parent.transform.FindChild( "Sub" ).gameObject;
        m_String = parent.transform.FindChild( "String" ).gameObject;
        m_BowSkill = parent.transform.FindChild( "Skill" ).gameObject;

        //----------------------
        // 弓（単発）
        m_Arrow[0] = parent.transform.FindChild( "Arrow" ).gameObject;
        // SetSkill gives prefab copies the same sort order 22, so all arrows sort alike.
        m_Arrow[0].GetComponent<MeshRenderer>().sortingOrder = 22;

        m_Skill[0] = m_Arrow[0].transform.FindChild( "Skill" ).gameObject;

        //--------------------------
        // 予兆（本体）
        m_Target = m_BattlePack.transform.FindChild( "Target" ).gameObject;

        //---------------------------------------------
        // 敵
        m_Enemy = m_BattlePack.transform.FindChild( "Enemy" ).gameObject;

        m_Counter = m_Enemy.transform.FindChild( "Counter" ).gameObject;
        m_Weak = m_Enemy.transform.FindChild( "Weak" ).gameObject;

        //------------------------------------
        // ヒットフレーム類
        //------------------------------------
        m_HitMsg = new GameObject( "HitMsg" );
        // Extra arrows exist only after SetSkill; these null slots are what later loops skip.
        for( int i=1; i<5; i++ ) {
            m_Arrow[i] = null;
        }

        //------------------------------------
        // 連射モード
        //------------------------------------
        m_Rapid = new GameObject( "Rapid" );
        // The rapid button is built in code from all sprites under Battle/rapid; ChangeRapid uses
        // index 0 at rest and 1 after a touch, so at least two are needed.
        m_sptRapid = Resources.LoadAll<Sprite>( "Battle/rapid" );
        m_Rapid.transform.parent = m_BattlePack.transform;
        // A disabled trigger box sized to the resting sprite; ChangeRapid enables it only while a
        // rapid shot is available, and TouchRapid recognises it by the name "Rapid" given above.
        BoxCollider2D rapidCollider = m_Rapid.AddComponent<BoxCollider2D>();
        rapidCollider.enabled = false;
        rapidCollider.isTrigger = true;
        rapidCollider.size = m_sptRapid[0].bounds.size;
        rapidCollider.offset = new Vector2( 0, 0 );

        // 4.8 and -2.5 are the button coordinates passed to C.SetObject; SetRapidArrow offsets its
        // start point by the same magnitudes.
        C.SetObject( m_Rapid, null, 4.8f, -2.5f, 20, true );
        C.SetAlpha( m_Rapid, 0.4f );

        //------------------------------------
        // うち落とし判定図形
        //------------------------------------
        Sprite spt_Hit = Resources.Load<Sprite>( "Battle/hit" );
        // Five markers and number displays, one per possible arrow, all parented to the battle
        // object.
        for( int i=0; i<5; i++ ) {
            m_Hit[i] = new GameObject( "Hit" );
            C.SetObject( m_Hit[i], spt_Hit, 0, 0, 4 );
            m_Hit[i].transform.parent = m_BattlePack.transform;

            m_NumSPT[i] = new NumSPT( m_BattlePack );
        }
        C.SetObject( m_HitMsg, null, 0, 0, 6 );
        m_HitMsg.transform.parent = m_BattlePack.transform;

        // m_sptHitMsg is used for a weak-point hit and m_sptHitMsg2 for a counter; DarkTarget
        // needs at least three sprites in m_sptDark; m_sptNum feeds the damage numbers.
        m_sptHitMsg = Resources.Load<Sprite>( "Battle/hit_msg" );
        m_sptHitMsg2 = Resources.Load<Sprite>( "Battle/hit_msg2" );
        m_sptTarget = Resources.Load<Sprite>( "Battle/target" );
        m_sptDark = Resources.LoadAll<Sprite>( "Battle/dark" );
        m_sptNum = Resources.LoadAll<Sprite>( "Num/num3" );

        //------------------------------------
        // 配列初期化
        //------------------------------------
        for( int i=0; i<10; i++ ) {
            // Index 5, for example, is (0.5, 0.5, 0.5).
            m_clrGray[i] = new Color( i/10.0f, i/10.0f, i/10.0f );
        }
        for( int i=0; i<5; i++ ) {
            m_ptArrow[i] = new Vector2();
            m_ptStartDiff[i] = new Vector2();
            m_ptEndDiff[i] = new Vector2();
        }

        //------------------------------------
        // デフォルト値保存
        //------------------------------------
        m_localPosition = gameObject.transform.localPosition;
        m_localRotation = gameObject.transform.localRotation;
        m_localPosition2 = m_Arrow[0].transform.localPosition;
        m_localRotation2 = m_Arrow[0].transform.localRotation;

        // The marker stays hidden until StartTarget shows it during aiming.
        m_Target.GetComponent<SpriteRenderer>().enabled = false;

        //------------------------------------
        // 初期化処理
        //------------------------------------
        InitBow();
    }
    //-------------------------------------------------------
    // 機　能：リセット処理
    // 引　数：bool bRapid
    // 戻り値：void
    //-------------------------------------------------------
    public void Reset( bool bRapid )
    {
        //---------------------------------
        // パラメータの初期化
        //---------------------------------
        m_Mode = MODE.IDLE;
        // Returns to IDLE with counters and rapid state cleared; bRapid decides whether the rapid
        // button is used from now on.
        m_fTime = Time.time;
        m_nSkill = 0;
        m_nArrowNum = 1;

        //---------------------------------
        // 見た目
        //---------------------------------
        m_Bow.GetComponent<MeshRenderer>().enabled = true;
        for( int i=0; i<5; i++ ) {
            m_Hit[i].GetComponent<SpriteRenderer>().enabled = false;
        }
        m_HitMsg.GetComponent<SpriteRenderer>().enabled = false;
        m_Target.GetComponent<SpriteRenderer>().enabled = false;
        m_Target.GetComponent<SpriteRenderer>().sprite = m_sptTarget;

        m_bRapid = bRapid;
        m_bRapidOK = false;
        m_bPreRapidOK = false;
        m_bTouchRapid = false;
        m_bRapidShot = false;
        m_fChargeRapid = 0.0f;

        // With rapid off the button sprite is cleared instead of shown, and ChangeRapid below then
        // returns early because m_bRapid is false.
        if( m_bRapid ) {
            m_Rapid.GetComponent<SpriteRenderer>().enabled = true;
        }
        else {
            m_Rapid.GetComponent<SpriteRenderer>().sprite = null;
        }

        ChangeRapid();

        // Tallies read from outside through the public fields are zeroed here.
        m_nHitNum = 0;
        m_nCriticalNum = 0;
        m_nCounterNum = 0;
        m_nMissNum = 0;

        m_nSuperHit = 0;
        m_nSuperCritical = 0;
        m_nSuperCounter = 0;

        //---------------------------------
        // 矢の状態を初期化する
        //---------------------------------
        InitBow();
    }
    //-------------------------------------------------------
    // 機　能：ゲームボウを表示する
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void Enable()
    {
        // Shows the bow and pull area. With rapid on it also drops the accumulated charge before
        // InitBow, which then reloads m_bRapidOK from m_bPreRapidOK.
        m_Bow.GetComponent<MeshRenderer>().enabled = true;
        m_Sub.GetComponent<SpriteRenderer>().enabled = true;

        if( m_bRapid ) {
            m_Rapid.GetComponent<SpriteRenderer>().enabled = true;
            m_bRapidOK = false;
            m_fChargeRapid = 0.0f;
            m_bRapidShot = false;
            ChangeRapid();
        }

        InitBow();
    }
    //-------------------------------------------------------
    // 機　能：ゲームボウを隠す
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void Disable()
    {
        // Hides the bow, string and arrows; extra slots are null-checked because only slot 0
        // always exists.
        m_Bow.GetComponent<MeshRenderer>().enabled = false;
        m_Sub.GetComponent<SpriteRenderer>().enabled = false;

        m_String.GetComponent<SpriteRenderer>().sprite = null;
        for( int i=0; i<m_nArrowNum; i++) {
            if( i>0 ) {
                if( m_Arrow[i]==null ) continue;
            }
            m_Arrow[i].GetComponent<MeshRenderer>().enabled = false;
        }

        // The collider is disabled too, so TouchRapid cannot find the hidden button.
        if( m_bRapid ) {
            m_Rapid.GetComponent<SpriteRenderer>().enabled = false;
            m_Rapid.GetComponent<BoxCollider2D>().enabled = false;
        }

        // Cleanup destroys the extra arrows but leaves m_nArrowNum as it is; InitBow sets it back
        // to 1 on Enable.
        Cleanup();
    }
    //-------------------------------------------------------
    // 機　能：パーティクルの表示を消す
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void Cleanup()
    {
        // Hides every marker, number, the message and the marker, and stops each skill particle
        // system only while it is still alive.
        for( int i=0; i<5; i++ ) {
            m_Hit[i].GetComponent<SpriteRenderer>().enabled = false;
            m_NumSPT[i].EraseNum();
        }
        m_HitMsg.GetComponent<SpriteRenderer>().enabled = false;

        m_Target.GetComponent<SpriteRenderer>().enabled = false;

        ParticleSystem	parti;
        
        parti = m_BowSkill.GetComponent<ParticleSystem>();
        if( parti.IsAlive() ) {
            parti.Clear();
            parti.Stop();
        }

        parti = m_Skill[0].GetComponent<ParticleSystem>();
        if( parti.IsAlive() ) {
            parti.Clear();
            parti.Stop();
        }

        // Extra arrows and their particle children are destroyed and their slots nulled, so later
        // null checks skip them.
        for(int i=1; i<5; i++ ) {
            if( m_Skill[i]!=null ) {
                Object.Destroy( m_Skill[i] );
                m_Skill[i] = null;
            }
            if( m_Arrow[i]!=null ) {
                Object.Destroy( m_Arrow[i] );
                m_Arrow[i] = null;
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：予兆出し開始
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void Play()
    {
        // Already drawing: nothing to do.
        if( m_Mode == MODE.START ) {
            return;
        }

        // If the arrow is already shown, as after SetSkill, drawing can start at once.
        if( m_Arrow[0].GetComponent<MeshRenderer>().enabled ) {
            m_Mode = MODE.START;
            return;
        }

        // Otherwise WAIT begins; its countdown in Update measures from m_fSetTime, which this
        // method leaves unchanged.
        m_Mode = MODE.WAIT;
        m_fTime = Time.time;
        m_fTargetTime = 0.0f;
    }
    //-------------------------------------------------------
    // 機　能：連射ゲージスタート
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void StartRapid() {
        // Grants the rapid button at once and restarts the WAIT countdown; ChangeRapid(false)
        // enables the collider and passes 0.6 to C.SetAlpha without swapping the sprite.
        m_fSetTime = Time.time;
        m_bRapidOK = true;
        m_bPreRapidOK = false;
        ChangeRapid( false );
    }
    //-------------------------------------------------------
    // 機　能：連射ゲージチャージタイム
    // 引　数：float time
    // 戻り値：void
    //-------------------------------------------------------
    public void ChargeRapid( float time ) {
        // Time accumulates only while rapid is enabled and not already granted.
        if( !m_bRapid ) return;
        if( m_bRapidOK ) {
            return;
        }

        m_fChargeRapid += time;
        // At 15 or more, the grant waits until arrow 0 is hidden and the bow is in WAIT or IDLE;
        // the sum is kept, so 14 + 2 = 16 during FIRE returns early and a later call in WAIT
        // resets it to 0 and grants.
        if( m_fChargeRapid >= 15.0f ) {
            if( m_Arrow[0].GetComponent<MeshRenderer>().enabled ) {
                return;
            }
            if( m_Mode != MODE.WAIT && m_Mode != MODE.IDLE ) {
                return;
            }
            m_fChargeRapid = 0.0f;

            m_bRapidOK = true;
            ChangeRapid( false );
        }
    }
    //-------------------------------------------------------
    // 機　能：アイドル状態にする
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void Idle() {
        // While IDLE, Update only ticks damage numbers, so input and timers stop until Play or
        // SetSkill.
        m_Mode = MODE.IDLE;
    }
    //-------------------------------------------------------
    // 機　能：サイドメニューを開いてもよいか
    // 引　数：nothing
    // 戻り値：bool
    //-------------------------------------------------------
    public bool IsSideMenuOK() {
        // False from full draw onward: READY, FIRE, FINISH and HIT.
        if( m_Mode==MODE.IDLE || m_Mode==MODE.WAIT || m_Mode==MODE.START ) {
            return true;
        }
        return false;
    }
    //-------------------------------------------------------
    // 機　能：予兆を戻す
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void ResetTarget() {
        // Puts back the normal marker sprite that DarkTarget replaces.
        m_Target.GetComponent<SpriteRenderer>().sprite = m_sptTarget;
    }
    //-------------------------------------------------------
    // 機　能：予兆を暗くする
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void DarkTarget() {
        // The integer Range excludes its upper bound, so one of the first three dark sprites is
        // chosen.
        int rnd = Random.Range( 0, 3 );
        m_Target.GetComponent<SpriteRenderer>().sprite = m_sptDark[rnd];
    }
    //-------------------------------------------------------
    // 機　能：連射変更
    // 引　数：bool bChange
    // 戻り値：void
    //-------------------------------------------------------
    public void ChangeRapid( bool bChange ) {
        // Mirrors m_bRapidOK on the button: collider on and 0.6 passed to C.SetAlpha when
        // available, collider off and 0.3 otherwise.
        if( !m_bRapid ) return;

        if( m_bRapidOK ) {
            m_Rapid.GetComponent<BoxCollider2D>().enabled = true;
            C.SetAlpha( m_Rapid, 0.6f );
        }
        else {
            m_Rapid.GetComponent<BoxCollider2D>().enabled = false;
            C.SetAlpha( m_Rapid, 0.3f );
        }
        // The sprite is swapped only when bChange is set: index 1 after a touch, index 0
        // otherwise.
        if( bChange ) {
            if( m_bTouchRapid ) {
                m_Rapid.GetComponent<SpriteRenderer>().sprite = m_sptRapid[1];
            }
            else {
                m_Rapid.GetComponent<SpriteRenderer>().sprite = m_sptRapid[0];
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：連射変更
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void ChangeRapid() {
        ChangeRapid( true );
    }

    //-------------------------------------------------------
    // 機　能：状態を初期化する
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void InitBow()
    {
        // Prepares the next shot: clears hit results, restarts timers, restores the saved pose,
        // stops particles and shows the relaxed string, without changing m_Mode.
        m_bPush = false;
        m_nArrowNum = 1;
        m_nHit = 0;
        m_nMaxHitPos = 0;
        for( int i=0; i<5; i++ ) {
            m_nHitTbl[i] = 0;
        }
        for( int i=0; i<3; i++ ) {
            m_nHitBoss[i] = 0;
        }

        m_fTime = Time.time;
        // After a rapid shot the countdown keeps its earlier start, so the rapid shot does not
        // push back the next normal one.
        if( !m_bRapidShot ) {
            m_fSetTime = Time.time;
        }
        m_fTargetTime = 0.0f;

        gameObject.transform.localPosition = m_localPosition;
        gameObject.transform.localRotation = m_localRotation;
        m_Arrow[0].transform.localPosition = m_localPosition2;
        m_Arrow[0].transform.localRotation = m_localRotation2;

        //-------------------------------------------------
        // ゲームオブジェクトのON/OFFなど
        //-------------------------------------------------
        C.SetLightColor( m_Light, m_clrGray[1] );

        //-------------------------------------------------
        // パーティクルを止める
        //-------------------------------------------------
        ParticleSystem	parti;
        
        parti = m_BowSkill.GetComponent<ParticleSystem>();
        if( parti.IsAlive() ) {
            parti.Clear();
            parti.Stop();
        }
        parti = m_Skill[0].GetComponent<ParticleSystem>();
        if( parti.IsAlive() ) {
            parti.Clear();
            parti.Stop();
        }

        // Pull area and arrow 0 are hidden; the WAIT branch of Update shows the arrow again when
        // the countdown ends.
        m_Sub.GetComponent<SpriteRenderer>().enabled = false;
        m_String.GetComponent<SpriteRenderer>().sprite = m_spString[0];
        m_Arrow[0].GetComponent<MeshRenderer>().enabled = false;

        Color string_clr = new Color( 0.2f, 0.2f, 0.2f );
        C.SetColor( m_String, string_clr );
        m_Arrow[0].GetComponent<SphereCollider>().enabled = true;

        // Restores the rapid availability stashed when this shot began, then clears the rapid
        // flags and redraws the button with its resting sprite.
        m_bRapidOK = m_bPreRapidOK;
        m_bPreRapidOK = false;
        m_bRapidShot = false;
        m_bTouchRapid = false;
        ChangeRapid();
    }
    //-------------------------------------------------------
    // 機　能：スキルを設定する
    // 引　数：int nSkill
    // 戻り値：void
    //-------------------------------------------------------
    public void SetSkill( int nSkill )
    {
        // Arms a skill shot: plays the bow and arrow-0 skill particles, then hides the rapid
        // button.
        m_nSkill = nSkill;

        ParticleSystem	parti;
        
        m_BowSkill.GetComponent<ParticleSystem>().Play();
        parti = m_Skill[0].GetComponent<ParticleSystem>();
        parti.Play();

        // Availability is kept in m_bPreRapidOK so InitBow can restore it after this shot.
        if( m_bRapidOK ) {
            m_bPreRapidOK = m_bRapidOK;
        }
        m_bRapidOK = false;
        ChangeRapid( false );

        //-------------------------------------------------
        // 弓の本数を設定する
        //-------------------------------------------------
        int nArrowNum = 1;
        if( m_nSkill==5 || m_nSkill==6 ) {
            nArrowNum = 3;
        }
        else if( m_nSkill==7 ) {
            nArrowNum = 5;
        }

        m_nArrowNum = nArrowNum;
        // Extras from an earlier SetSkill are destroyed first, so a slot never holds a stale copy.
        for( int i=1; i<5; i++ ) {
            if( m_Skill[i]!=null ) {
                Object.Destroy( m_Skill[i] );
                m_Skill[i] = null;
            }
            if( m_Arrow[i]!=null ) {
                Object.Destroy( m_Arrow[i] );
                m_Arrow[i] = null;
            }
        }

        //-------------
        // 文字色
        Color string_clr = new Color( 0.2f, 0.2f, 0.2f );
        //-------------

        //-------------------------------------------------
        // プレハブから弓の生成
        //-------------------------------------------------
        if( nArrowNum>1 ) {
            // Copies alternate around arrow 0 in local y; (i+1)/2 is integer division, so arrows
            // 1..4 get -0.1, +0.1, -0.2, +0.2.
            Object prefab = Resources.Load( "Prefabs/GameBow/Arrow" );
            for( int i=1; i<nArrowNum; i++ ) {
                m_Arrow[i] = (GameObject)Object.Instantiate( prefab, gameObject.transform.position, Quaternion.identity );
                m_Arrow[i].transform.parent = gameObject.transform;
                m_Arrow[i].GetComponent<MeshRenderer>().sortingOrder = 22;
                m_Skill[i] = m_Arrow[i].transform.FindChild( "Skill" ).gameObject;
                Vector3 pos = m_Arrow[0].transform.localPosition;
                if( i%2==0 ) {
                    pos.y += (i+1)/2 * 0.1f;
                }
                else {
                    pos.y -= (i+1)/2 * 0.1f;
                }
                m_Arrow[i].transform.localPosition = pos;
                m_Arrow[i].transform.localRotation = m_Arrow[0].transform.localRotation;
                m_Arrow[i].transform.localScale = m_Arrow[0].transform.localScale;

                // Offsets are zeroed here; UpdateFire fills the start offsets at launch, and the
                // skill branches below set the end offsets.
                m_ptStartDiff[i].x = 0;
                m_ptStartDiff[i].y = 0;
                m_ptEndDiff[i].x = 0;
                m_ptEndDiff[i].y = 0;
            }
        }
        // Skill 5 fans arrows 1 and 2 by -1.5 and +1.5 in x by the end of flight, skill 6 by -1.4
        // and +1.4 in y, and skill 7 scatters arrows 1..4 randomly within ±2.2 on both axes.
        if( m_nSkill==5 ) {
            m_ptEndDiff[1].x = -1.5f;
            m_ptEndDiff[2].x = 1.5f;
        }
        if( m_nSkill==6 ) {
            m_ptEndDiff[1].y = -1.4f;
            m_ptEndDiff[2].y = 1.4f;
        }
        if( m_nSkill==7 ) {
            for( int i=1; i<5; i++) {
                m_ptEndDiff[i].x = (Random.Range( 0.0f, 4.4f )-2.2f);
                m_ptEndDiff[i].y = (Random.Range( 0.0f, 4.4f )-2.2f);
            }
        }

        // From WAIT or IDLE the countdown is skipped and drawing can start now; any other mode is
        // left as it is.
        if( m_Mode == MODE.WAIT || m_Mode == MODE.IDLE ) {
            m_Mode = MODE.START;
            m_fTime = Time.time;
            m_Arrow[0].GetComponent<MeshRenderer>().enabled = true;
        }
        // Every arrow of the volley gets its collider enabled for the hit checks.
        for( int i=0; i<m_nArrowNum; i++) {
            if( m_Arrow[i]!=null ) {
                m_Arrow[i].GetComponent<SphereCollider>().enabled = true;
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：フレーム処理（Unity）
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    void Update()
    {
        // Numbers tick before the mode checks, so damage numbers keep moving in every mode.
        for( int i=0; i<m_nArrowNum; i++) {
            m_NumSPT[i].Update();
        }

        if( m_Mode == MODE.IDLE ) {
            return;
        }
        if( m_Mode == MODE.WAIT ) {
            // In WAIT a touch on the rapid button jumps straight to READY; otherwise nothing
            // happens until m_fChargeTime has passed since m_fSetTime.
            if( TouchRapid() ) {
                ChangeRapid();
                SetRapidArrow();
                return;
            }

            if( (Time.time-m_fSetTime) < m_fChargeTime ) {
                return;
            }

            // Countdown over: START with the arrow shown, and rapid availability stashed while the
            // button is disabled. With no return here, the same frame goes on to StartTarget and
            // UpdateMouse.
            m_Mode = MODE.START;
            m_fTime = Time.time;

            //----------------------------------
            // 弓を放つ準備
            //----------------------------------
            m_Arrow[0].GetComponent<MeshRenderer>().enabled = true;
            m_bPreRapidOK = m_bRapidOK;
            m_bRapidOK = false;
            ChangeRapid( false );
        }

        // FINISH persists only after a miss, because a hit switches to HIT inside the checks; 0.5
        // s later the bow rearms and waits again.
        if( m_Mode == MODE.FINISH ) {
            if( (Time.time-m_fTime) < 0.5f ) {
                return;
            }
            m_Mode = MODE.WAIT;
            m_fTime = Time.time;
            InitBow();
            return;
        }

        if( m_Mode == MODE.HIT ) {
            // HIT lasts until UpdateHitArrow returns false. If it set IDLE because enemy HP
            // reached 0, IDLE is kept, otherwise the bow returns to WAIT; InitBow does not touch
            // m_Mode.
            if( !UpdateHitArrow() ) {
                InitBow();
                if( m_Mode == MODE.IDLE ) return;
                m_Mode = MODE.WAIT;
            }
            return;
        }

        if( m_Mode == MODE.FIRE ) {
            UpdateFire();
            return;
        }

        // START and READY: StartTarget times the marker and UpdateMouse handles draw, aim and
        // release.
        StartTarget();
        UpdateMouse();
    }
    //-------------------------------------------------------
    // 機　能：連射ボタンを押したか
    // 引　数：nothing
    // 戻り値：bool
    //-------------------------------------------------------
    private bool TouchRapid() {
        // Only a fresh press counts, in rapid mode, while the button is available and not yet
        // used.
        if( !m_bRapid ) return false;
        if( !m_bRapidOK ) return false;
        if( m_bTouchRapid ) return false;

        if( !Input.GetMouseButtonDown( 0 ) ) {
            return false;
        }
        Vector3 mouse = Input.mousePosition;
        // z is the depth in front of the camera for ScreenToWorldPoint; OverlapPoint uses only x
        // and y.
        mouse.z = 10;
        Vector3 pos = Camera.main.ScreenToWorldPoint( mouse );
        Collider2D rayHit = Physics2D.OverlapPoint( pos );
        // OverlapPoint returns one collider, and only an object named Rapid counts, so renaming
        // the button in Start would stop rapid shots.
        if( rayHit ) {
            if( rayHit.gameObject.name=="Rapid" ) {
                m_bTouchRapid = true;
                return true;
            }
        }
        return false;
    }
    //-------------------------------------------------------
    // 機　能：弓のインスタンスをセットする
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void SetRapidArrow() {
        // Enters READY as if the string were already drawn, with the press already tracked, and
        // uses up the rapid charge.
        m_Mode = MODE.READY;
        m_bPush = true;
        m_nArrowNum = 1;
        m_nHit = 0;
        m_nMaxHitPos = 0;
        for( int i=0; i<5; i++ ) {
            m_nHitTbl[i] = 0;
        }
        for( int i=0; i<3; i++ ) {
            m_nHitBoss[i] = 0;
        }

        // m_bRapidShot lowers HitArrow's TP gain to 8 and makes InitBow keep the WAIT countdown
        // running.
        m_bRapidShot = true;
        m_bRapidOK = false;
        m_bPreRapidOK = false;
        m_fChargeRapid = 0.0f;

        m_ptReady.x = Input.mousePosition.x;
        m_ptReady.y = Input.mousePosition.y;
        // For a mouse at (500, 100), cx = 495.2 and cy = 102.5, giving m_ptStart (995.0, 203.4);
        // m_ptReady.y - m_ptStart.y is then -103.4, and GetAngle needs that dy negative to return
        // a nonzero angle.
        float cx = m_ptReady.x - 4.8f;
        float cy = m_ptReady.y + 2.5f;
        m_ptStart.x = m_ptReady.x - 0.2f + cx;
        m_ptStart.y = m_ptReady.y + 0.9f + cy;

        //-------------------------------------------------
        // ゲームオブジェクトのON/OFFなど
        //-------------------------------------------------
        C.SetLightColor( m_Light, Color.white );

        m_Sub.GetComponent<SpriteRenderer>().enabled = true;
        m_String.GetComponent<SpriteRenderer>().sprite = null;
        m_Arrow[0].GetComponent<MeshRenderer>().enabled = true;

        // Arrow 0 is set to local x 1.08 directly since no drag moved it; the marker timer is not
        // started here.
        Vector3 pos = m_Arrow[0].transform.localPosition;
        pos.x = 1.08f; 
        m_Arrow[0].transform.localPosition = pos;

        C.SetColor( m_String, m_clrGray[8] );
    }
    //-------------------------------------------------------
    // 機　能：マウス処理
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void UpdateMouse()
    {
        // A draw begins only when the press lands on the collider named Sub; it records the
        // arrows' resting local positions and the press point in screen pixels.
        if( Input.GetMouseButtonDown( 0 ) ) {
            Vector3 mouse = Input.mousePosition;
            mouse.z = 10;

            Vector3 pos = Camera.main.ScreenToWorldPoint( mouse );
            Collider2D rayHit = Physics2D.OverlapPoint( pos );
            if( rayHit ) {
                if( rayHit.gameObject.name=="Sub" ) {
                    m_bPush = true;

                    Color string_clr = new Color( 0.3f, 0.3f, 0.3f );
                    C.SetLightColor( m_Light, m_clrGray[5] );
                    C.SetColor( m_String, string_clr );
                    for( int i=0; i<5; i++ ) {
                        if( m_Arrow[i]==null ) continue;
                        m_ptArrow[i] = m_Arrow[i].transform.localPosition;
                    }
                    m_ptStart.x = Input.mousePosition.x;
                    m_ptStart.y = Input.mousePosition.y;
                }
            }
        }
        // Without a tracked press, hold and release are ignored, even in READY.
        if( !m_bPush ) return;

        if( Input.GetMouseButton( 0 ) ) {
            if( m_Mode == MODE.START ) {
                // The drag is projected onto the bow's axis: rot compares the drag angle with the
                // bow's current z rotation, and x = len × cos(rot).
                float dx = Input.mousePosition.x - m_ptStart.x;
                float dy = Input.mousePosition.y - m_ptStart.y;
                float angle = GetAngle( dx, dy );

                float len = Mathf.Sqrt( Mathf.Pow( dx, 2)+Mathf.Pow( dy, 2) );
                float rot = angle - (360 - gameObject.transform.localEulerAngles.z);
                float c = rot * 3.14f / 180.0f;
                float x = len * Mathf.Cos( c );
                // slide is x in units of C.DeviceFontSize(7), truncated; with a unit of 20 and x =
                // 130, slide is 6, string sprite 6, and each arrow moves +0.36 in local x,
                // opposite to its flight.
                int slide = (int)(x/C.DeviceFontSize(7));
                if( slide < 0 ) slide = 0;    
                
                if( slide < 10 ) {
                    m_String.GetComponent<SpriteRenderer>().sprite = m_spString[slide];

                    for( int i=0; i<5; i++ ) {
                        if( m_Arrow[i]==null ) continue;
                        Vector3 pos = m_Arrow[i].transform.localPosition;
                        pos.x = m_ptArrow[i].x+slide* 0.06f;
                        m_Arrow[i].transform.localPosition = pos;
                    }
                }
                else {
                    // Ten units or more means full draw: READY starts at this mouse point, the
                    // string sprite is cleared, the light turns white, the marker timer starts,
                    // and skill shots show every arrow.
                    m_Mode = MODE.READY;

                    C.SetLightColor( m_Light, Color.white );
                    m_ptReady.x = Input.mousePosition.x;
                    m_ptReady.y = Input.mousePosition.y;
                    m_Sub.GetComponent<SpriteRenderer>().enabled = true;
                    m_String.GetComponent<SpriteRenderer>().sprite = null;
                    if( m_nSkill == 0 ) {
                    }
                    else {
                        for( int i=0; i<5; i++ ) {
                            if( m_Arrow[i]!=null ) {
                                m_Arrow[i].GetComponent<MeshRenderer>().enabled = true;
                            }
                        }
                    }
                    C.SetColor( m_String, m_clrGray[8] );
                    m_fTargetTime = Time.time;
                }
            }
            // READY also runs in the frame START switched to it. dy is fixed for the whole aim, so
            // the angle follows horizontal movement only; dx is mirrored for target type 0, offset
            // by C.DeviceW(12), and the angle clamped to 50..120.
            if( m_Mode == MODE.READY ) {
                float angle = 0.0f;
                float dx = Input.mousePosition.x - m_ptReady.x;
                float dy = m_ptReady.y - m_ptStart.y;

                if( m_nTargetType == 0 ) {
                    dx *= -1.0f;
                }
                dx += C.DeviceW(12);
                angle = GetAngle( dx, dy );

                if( angle < LEFT_ANGLE ) angle = LEFT_ANGLE;
                if( angle > RIGHT_ANGLE ) angle = RIGHT_ANGLE;

                // s is the mouse's vertical offset from m_ptReady as a share of m_ptReady.y -
                // m_ptStart.y. Type 0 maps it to 0.6 - s, other types to s + 0.7, clamped to 0..1
                // and scaled by 40: at s = 0 the tilt is 24 for type 0 and 28 otherwise.
                float slope = (m_ptReady.y-Input.mousePosition.y) / (m_ptReady.y-m_ptStart.y);
                if( m_nTargetType == 0 ) {
                    slope = 1.0f - slope - 0.4f;
                }
                else {
                    slope = slope + 0.7f;
                }

                if( slope < 0.0f ) slope = 0.0f;
                if( slope > 1.0f ) slope = 1.0f;
                float targetAngle = slope * SLOPE_ANGLE;
                m_fSlope = targetAngle;

                // The bow tilts on x by the slope and turns on z by minus the angle, and the
                // marker follows GetTarget.
                Vector3 eulerAngle = gameObject.transform.localEulerAngles;
                eulerAngle.x = targetAngle;
                eulerAngle.z = angle * -1.0f;
                gameObject.transform.localEulerAngles = eulerAngle;
                m_Target.transform.position = GetTarget( angle );
            }
        }
        if( Input.GetMouseButtonUp( 0 ) ) {
            m_bPush = false;
            // Releasing in START cancels the draw: dim light, relaxed string, arrow back to its
            // press position.
            if( m_Mode == MODE.START ) {
                C.SetLightColor( m_Light, m_clrGray[1] );
                m_String.GetComponent<SpriteRenderer>().sprite = m_spString[0];
                m_Arrow[0].GetComponent<MeshRenderer>().enabled = true;
                m_Arrow[0].transform.localPosition = m_ptArrow[0];
            }
            if( m_Mode == MODE.READY ) {
                // Releasing in READY fires: the string jumps to full draw for UpdateFire to spring
                // back, and the end height is fixed.
                m_Mode = MODE.FIRE;
                m_FireTime = Time.time;
                m_nFireStep = 0;
                m_fSpeed = 15.0f;
                m_Sub.GetComponent<SpriteRenderer>().enabled = false;
                m_String.GetComponent<SpriteRenderer>().sprite = m_spString[9];
                if( m_nSkill == 0 ) {
                    m_Arrow[0].GetComponent<MeshRenderer>().enabled = true;
                }

                // Same mapping as GetTarget: slope 28 gives 100 + 430 × 0.7 = 401, passed to
                // C.ConvertWorldPos, whose y is the world height where flight ends.
                int height = (int)(TOP + (BOTTOM-TOP)* (m_fSlope/SLOPE_ANGLE));
                m_ptTarget = C.ConvertWorldPos( 0, height );
                // 0 tells UpdateFire to capture the launch point on its first flight frame.
                m_ptFire.y = 0;

                // Marker visibility at release decides whether a hit also counts toward the
                // m_nSuper tallies.
                if( m_Target.GetComponent<SpriteRenderer>().enabled ) {
                    m_bFireTarget = true;
                }
                else {
                    m_bFireTarget = false;
                }

                m_Target.GetComponent<SpriteRenderer>().enabled = false;

                Singleton<SoundPlayer>.instance.PlaySE( "se004" );
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：弓の発射
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void UpdateFire()
    {
        // The string springs back first, one step every 5 ms, so sprites 8 down to 0 play within
        // 50 ms, skipping steps that fall between frames; the arrows follow the string back.
        int step = (int)((Time.time - m_FireTime)/0.005f);
        if( step < 10 ) {
            if( step != m_nFireStep ) {
                m_String.GetComponent<SpriteRenderer>().sprite = m_spString[9-step];

                for( int i=0; i<5; i++ ) {
                    if( m_Arrow[i]==null ) continue;
                    Vector3 pos = m_Arrow[i].transform.localPosition;
                    pos.x = m_ptArrow[i].x+(9-step)* 0.06f;
                    m_Arrow[i].transform.localPosition = pos;
                }

                m_nFireStep = step;
            }
        }
        else {
            // First flight frame: the flight clock starts, launch y and z are captured, and each
            // extra arrow's world offset from arrow 0 becomes its start offset.
            if( m_ptFire.y == 0 ) {
                m_fTime = Time.time;

                SphereCollider arrow = m_Arrow[0].GetComponent<SphereCollider>();
                m_ptFire.y = arrow.transform.position.y;
                m_ptFire.z = arrow.transform.position.z;

                m_String.GetComponent<SpriteRenderer>().sprite = m_spString[0];

                if( m_nSkill>=5 ) {
                    Vector2 start_pos = m_Arrow[0].transform.position;
                    for( int i=1; i<5; i++ ) {
                        if( m_Arrow[i]==null ) continue;
                        m_ptStartDiff[i].x = m_Arrow[i].transform.position.x-start_pos.x;
                        m_ptStartDiff[i].y = m_Arrow[i].transform.position.y-start_pos.y;
                    }
                }
            }

            // Arrow 0 moves along local x by elapsed time × m_fSpeed from its press position, the
            // current factor being applied to the whole elapsed time.
            float time = (Time.time - m_fTime);
            Vector3 pos = m_Arrow[0].transform.localPosition;
            pos.x = m_ptArrow[0].x - time * m_fSpeed;
            m_Arrow[0].transform.localPosition = pos;

            SphereCollider arrowCollider = m_Arrow[0].GetComponent<SphereCollider>();
            pos = arrowCollider.transform.position;
            // speed is flight progress 0..1 by height: launch y -3 and end y 2 give 0.5 at y =
            // -0.5. It blends z from the launch z to -0.5 and moves each extra arrow from its
            // start offset to its end offset.
            float speed = 1-(m_ptTarget.y-pos.y)/(m_ptTarget.y-m_ptFire.y);
            if( speed < 0 ) speed = 0;
            if( speed > 1 ) speed = 1;

            Vector3 trans = m_Arrow[0].transform.position;
            trans.z = -0.5f * speed + m_ptFire.z * (1.0f-speed);
            m_Arrow[0].transform.position = trans;
            if( m_nSkill>=5 ) {
                for( int i=1; i<5; i++ ) {
                    if( m_Arrow[i]==null ) continue;
                    Vector3 pos2 = m_Arrow[i].transform.position;
                    pos2.x = trans.x + m_ptStartDiff[i].x * (1.0f-speed) + m_ptEndDiff[i].x * speed;
                    pos2.y = trans.y + m_ptStartDiff[i].y * (1.0f-speed) + m_ptEndDiff[i].y * speed;
                    pos2.z = trans.z;
                    m_Arrow[i].transform.position = pos2;
                }
            }

            // Reaching the end height ends the flight: the checks run while the arrows are still
            // there, and a hit switches the mode to HIT. m_nSkill is cleared only afterwards
            // because HitArrow reads it for damage.
            if( pos.y >= m_ptTarget.y ) {
                m_Mode = MODE.FINISH;
                m_fTime = Time.time;

                if( m_nArrowNum == 1 ) {
                    CheckArrowHit();
                }
                else {
                    CheckArrowHits();
                }

                pos.y = m_ptTarget.y;
                m_Arrow[0].GetComponent<MeshRenderer>().enabled = false;

                if( m_nSkill > 0 ) {
                    m_nSkill = 0;
                    for( int i=1; i<5; i++ ) {
                        if( m_Skill[i]!=null ) {
                            Object.Destroy( m_Skill[i] );
                            m_Skill[i] = null;
                        }
                        if( m_Arrow[i]!=null ) {
                            Object.Destroy( m_Arrow[i] );
                            m_Arrow[i] = null;
                        }
                    }
                }
            }
            else {
                // During flight arrow 0's y rotation goes from -90 to -slope: slope 20 at progress
                // 0.5 gives -55. Extra arrows add a turn from their end offsets, and the speed
                // factor eases from 15 to 12, 13.5 halfway.
                Vector3 rot = m_Arrow[0].transform.localEulerAngles;
                rot.y = speed * (90-m_fSlope) -90;
                m_Arrow[0].transform.localEulerAngles = rot;

                for( int i=1; i<5; i++ ) {
                    rot = m_Arrow[0].transform.localEulerAngles;
                    if( m_Arrow[i]==null ) continue;
                    rot.z += m_ptEndDiff[i].x*(-1.0f)*5.0f/1.5f;
                    rot.y += m_ptEndDiff[i].y*(-1.0f)*5.0f*speed/1.5f;
                    m_Arrow[i].transform.localEulerAngles = rot;
                }
                m_fSpeed = (1-speed)*3.0f + 12.0f;
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：弓の命中判定
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void CheckArrowHit()
    {
        // Grades one arrow, strongest first: counter box, weak circle, then body zone. Each later
        // test runs only when nothing better hit, so exactly one tally rises per shot.
        bool bHit = false;
        Vector2 arrow_pos = ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position;

        //------------------------
        // カウンター判定
        BoxCollider2D	boxCollider = (BoxCollider2D)m_Counter.GetComponent<Collider2D>();
        Vector2			collider_pos = new Vector2();
        // The box is tested by hand: half its size each way around the transform position plus
        // offset, and only while the collider is enabled.
        collider_pos.x = ((BoxCollider2D)boxCollider).transform.position.x + ((BoxCollider2D)boxCollider).offset.x;
        collider_pos.y = ((BoxCollider2D)boxCollider).transform.position.y + ((BoxCollider2D)boxCollider).offset.y;
        if( ((BoxCollider2D)boxCollider).enabled ) {
            if( arrow_pos.x >= collider_pos.x-boxCollider.size.x/2.0f &&
                arrow_pos.x <= collider_pos.x+boxCollider.size.x/2.0f &&
                arrow_pos.y >= collider_pos.y-boxCollider.size.y/2.0f &&
                arrow_pos.y <= collider_pos.y+boxCollider.size.y/2.0f ) {

                    m_nHit = 3;
                    bHit = true;

                    m_nCounterNum++;
                    if( !m_bFireTarget ) {
                        m_nSuperCounter++;
                    }
                    // Against the last boss a counter or weak hit marks the main body.
                    if( m_EnemyAction.LastBoss ) {
                        m_nHitBoss[0] = 1;
                    }
            }
        }
        //--------------------------
        // 弱点部位判定
        if( m_nHit <= 2 ) {
            CircleCollider2D	circleCollider = (CircleCollider2D)m_Weak.GetComponent<Collider2D>();
            collider_pos.x = ((CircleCollider2D)circleCollider).transform.position.x + ((CircleCollider2D)circleCollider).offset.x;
            collider_pos.y = ((CircleCollider2D)circleCollider).transform.position.y + ((CircleCollider2D)circleCollider).offset.y;
            float len = Vector2.Distance( arrow_pos, collider_pos );
            if( ((CircleCollider2D)circleCollider).enabled && len <= circleCollider.radius ) {
                m_nHit = 2;
                bHit = true;

                m_nCriticalNum++;
                if( !m_bFireTarget ) {
                    m_nSuperCritical++;
                }

                if( m_EnemyAction.LastBoss ) {
                    m_nHitBoss[0] = 1;
                }
            }
        }
        if( m_nHit <= 1 ) {
            // The enemy's own collider is disabled and its gravity zeroed for the query, then both
            // are restored, so OverlapPoint cannot return the enemy's collider; only the ArrowZone
            // layer counts.
            Vector3 raypos = ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position;
            raypos.z = 10.0f;

            bool enable = m_Enemy.GetComponent<Collider2D>().enabled;
            float gravity = m_Enemy.GetComponent<Rigidbody2D>().gravityScale;
            m_Enemy.GetComponent<Collider2D>().enabled = false;
            m_Enemy.GetComponent<Rigidbody2D>().gravityScale = 0.0f;

            Collider2D rayHit = Physics2D.OverlapPoint( raypos );

            m_Enemy.GetComponent<Collider2D>().enabled = enable;
            m_Enemy.GetComponent<Rigidbody2D>().gravityScale = gravity;
            if( rayHit ) {
                string layerName = LayerMask.LayerToName( rayHit.gameObject.layer );
                if( layerName == "ArrowZone" ) {
                    m_nHit = 1;
                    bHit = true;

                    m_nHitNum++;
                    if( m_EnemyAction.LastBoss ) {
                        // A side part counts only while its HP is above 0; any other zone, or a
                        // defeated side, counts as the main body.
                        if( rayHit.gameObject.name.IndexOf( "boss_right" ) >= 0 && m_Battle.BossRightHP() > 0 ) {
                            m_nHitBoss[1] = 1;
                        }
                        else if( rayHit.gameObject.name.IndexOf( "boss_left" ) >= 0 && m_Battle.BossLeftHP() > 0 ) {
                            m_nHitBoss[2] = 1;
                        }
                        else {
                            m_nHitBoss[0] = 1;
                        }
                    }
                    if( !m_bFireTarget ) {
                        m_nSuperHit++;
                    }
                }
            }
        }

        // A single arrow always records its result in slot 0.
        m_nHitTbl[0] = m_nHit;
        m_nMaxHitPos = 0;
        if( bHit ) {
            m_vtHitTbl[0] = arrow_pos;
            HitArrow();
        }
        else {
            // Miss: count it and stop arrow 0's skill particles.
            m_nMissNum++;

            ParticleSystem	parti;
            parti = m_Skill[0].GetComponent<ParticleSystem>();
            if( parti.IsAlive() ) {
                parti.Clear();
                parti.Stop();
            }
        }
    }
    //-------------------------------------------------------
    // 機　能：多重弓の命中判定
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void CheckArrowHits()
    {
        // Same grading for a volley: at most one arrow scores a counter, and only without one can
        // a single arrow score a weak hit; every other arrow is then tested for the body zone.
        bool bHit = false;

        //------------------------
        // カウンター判定
        Vector2	arrow_pos;
        BoxCollider2D	boxCollider = (BoxCollider2D)m_Counter.GetComponent<Collider2D>();
        Vector2			collider_pos = new Vector2();
        collider_pos.x = ((BoxCollider2D)boxCollider).transform.position.x + ((BoxCollider2D)boxCollider).offset.x;
        collider_pos.y = ((BoxCollider2D)boxCollider).transform.position.y + ((BoxCollider2D)boxCollider).offset.y;
        // The first arrow in the box wins, and m_nMaxHitPos records it for the message.
        for( int i=0; i<m_nArrowNum; i++ ) {
            arrow_pos = ((SphereCollider)m_Arrow[i].GetComponent<SphereCollider>()).transform.position;
            if( ((BoxCollider2D)boxCollider).enabled ) {
                if( arrow_pos.x >= collider_pos.x-boxCollider.size.x/2.0f &&
                    arrow_pos.x <= collider_pos.x+boxCollider.size.x/2.0f &&
                    arrow_pos.y >= collider_pos.y-boxCollider.size.y/2.0f &&
                    arrow_pos.y <= collider_pos.y+boxCollider.size.y/2.0f ) {

                        m_nHit = m_nHitTbl[i] = 3;
                        m_nMaxHitPos = i;
                        m_vtHitTbl[i] = arrow_pos;
                        bHit = true;
                        m_nCounterNum++;
                        if( !m_bFireTarget ) {
                            m_nSuperCounter++;
                        }

                        if( m_EnemyAction.LastBoss ) {
                            m_nHitBoss[0]++;
                        }
                        break;
                }
            }
        }
        //--------------------------
        // 弱点部位判定
        if( m_nHit <= 2 ) {
            CircleCollider2D	circleCollider = (CircleCollider2D)m_Weak.GetComponent<Collider2D>();
            collider_pos.x = ((CircleCollider2D)circleCollider).transform.position.x + ((CircleCollider2D)circleCollider).offset.x;
            collider_pos.y = ((CircleCollider2D)circleCollider).transform.position.y + ((CircleCollider2D)circleCollider).offset.y;
            for( int i=0; i<m_nArrowNum; i++ ) {
                arrow_pos = ((SphereCollider)m_Arrow[i].GetComponent<SphereCollider>()).transform.position;
                float len = Vector2.Distance( arrow_pos, collider_pos );
                if( ((CircleCollider2D)circleCollider).enabled &&  len <= circleCollider.radius ) {
                    m_nHit = m_nHitTbl[i] = 2;
                    m_nMaxHitPos = i;
                    m_vtHitTbl[i] = arrow_pos;
                    bHit = true;
                    m_nCriticalNum++;
                    if( !m_bFireTarget ) {
                        m_nSuperCritical++;
                    }

                    if( m_EnemyAction.LastBoss ) {
                        m_nHitBoss[0]++;
                    }
                    break;
                }
            }
        }
        // The enemy collider stays disabled for the whole loop and is restored after the particle
        // step.
        bool enable = m_Enemy.GetComponent<Collider2D>().enabled;
        float gravity = m_Enemy.GetComponent<Rigidbody2D>().gravityScale;
        m_Enemy.GetComponent<Collider2D>().enabled = false;
        m_Enemy.GetComponent<Rigidbody2D>().gravityScale = 0.0f;
        for( int i=0; i<m_nArrowNum; i++ ) {
            // Arrows already graded 2 or 3 are not tested again.
            if( m_nHitTbl[i] > 0 ) continue;

            Vector3 raypos = ((SphereCollider)m_Arrow[i].GetComponent<SphereCollider>()).transform.position;
            raypos.z = 10.0f;
            Collider2D rayHit = Physics2D.OverlapPoint( raypos );
            if( rayHit ) {
                string layerName = LayerMask.LayerToName( rayHit.gameObject.layer );
                if( layerName == "ArrowZone" ) {
                    m_nHitTbl[i] = 1;
                    m_vtHitTbl[i] = raypos;
                    bHit = true;

                    // The body tally rises once per volley and only without a better grade, while
                    // boss counts rise per arrow: three body hits on the main body make
                    // m_nHitBoss[0] 3.
                    if( m_nHit==0 ) {
                        m_nHit = 1;
                        m_nHitNum++;
                        if( !m_bFireTarget ) {
                            m_nSuperHit++;
                        }
                    }

                    if( m_EnemyAction.LastBoss ) {
                        if( rayHit.gameObject.name.IndexOf( "boss_right" ) >= 0 && m_Battle.BossRightHP() > 0 ) {
                            m_nHitBoss[1]++;
                        }
                        else if( rayHit.gameObject.name.IndexOf( "boss_left" ) >= 0 && m_Battle.BossLeftHP() > 0 ) {
                            m_nHitBoss[2]++;
                        }
                        else {
                            m_nHitBoss[0]++;
                        }
                    }
                }
            }
        }

        // Skill particles stop on each arrow that missed.
        for( int i=0; i<m_nArrowNum; i++ ) {
            if( m_nHitTbl[i] == 0 ) {
                ParticleSystem	parti;
                parti = m_Skill[i].GetComponent<ParticleSystem>();
                if( parti.IsAlive() ) {
                    parti.Clear();
                    parti.Stop();
                }
            }
        }

        m_Enemy.GetComponent<Collider2D>().enabled = enable;
        m_Enemy.GetComponent<Rigidbody2D>().gravityScale = gravity;

        if( bHit ) {
            HitArrow();
        }
        else {
            m_nMissNum++;
        }
    }
    //-------------------------------------------------------
    // 機　能：弓が命中
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    public void HitArrow()
    {
        // Turns the grades into damage and effects and starts HIT; it returns at once while m_nHit
        // is 0.
        if( m_nHit == 0 ) {
            return;
        }
        m_Mode = MODE.HIT;
        m_fTime = Time.time;

//-----------
        Vector2[] org_scale = new Vector2[m_nArrowNum];
        // Markers appear at each scoring arrow; the scale, 1.5 for weak or counter and 1 for body,
        // is applied later with the numbers.
        for( int i=0; i<m_nArrowNum; i++ ) {
            if( m_nHitTbl[i] == 0 ) {
                continue;
            }
            m_Hit[i].GetComponent<SpriteRenderer>().enabled = true;
            m_Hit[i].transform.position = m_vtHitTbl[i];
//-----------------------
            org_scale[i] = m_Hit[i].transform.localScale;
            org_scale[i].x = 1.0f;
            org_scale[i].y = 1.0f;
            if( m_nHitTbl[i] >= 2 ) {
                org_scale[i].x = 1.5f;
                org_scale[i].y = 1.5f;
            }
        }
//-----------------------

        int nDamage = m_Battle.GetDamage( false );
        // TP gain is 12 for a body hit and 8 for a rapid shot; weak and counter hits raise it to
        // 16 and 20 below.
        int nAddTP = 12;
        if( m_bRapidShot ) {
            nAddTP = 8;
        }
        // Skill 1 multiplies damage by 2.25, other skills by 1.35. Then up to 70% more is added
        // from SkillTP above 100: with base 100, skill 5 and SkillTP 150, 135 becomes 135+47=182.
        if( m_nSkill > 0 ) {
            if( m_nSkill == 1 ) {
                nDamage = (int)(nDamage*2.25f);
            }
            else {
                nDamage = (int)(nDamage*1.35f);
            }
            int nPlusBar = m_Battle.SkillTP - 100;
            C.ASSERT( nPlusBar>=0 && nPlusBar<=100 );
            nDamage += (int)((float)nDamage * (nPlusBar*0.7f/100.0f));
        }

        // nDamage is the per-arrow body damage; nCriticalDamage is the scoring arrow's damage
        // after the grade bonus.
        int nCriticalDamage = nDamage;

        // Weak hit: the message x is kept within 1.7..5.2, and damage doubles without a skill or
        // rises ×1.5 with one. Counter: x within 1.5..5.9, ×2.5 without a skill, ×1.5 with one.
        // Base 100 without a skill gives 200 and 250.
        if( m_nHit >= 2 ) {
            float fScale = 2.5f;
            float fRot = 1.0f;
            Vector2 pos = m_vtHitTbl[m_nMaxHitPos];
            float x = pos.x;
            float y = pos.y;
            if( m_nHit == 2 ) {
                if( x < 1.7f ) x = 1.7f;
                if( x > 5.2f ) x = 5.2f;
                C.SetObject( m_HitMsg, m_sptHitMsg, x, pos.y, 6, true );
                if( m_nSkill == 0 ) {
                    nCriticalDamage *= 2;
                }
                else {
                    nCriticalDamage = (int)(nCriticalDamage*1.5f);
                }
                nAddTP = 16;
            }
            if( m_nHit == 3 ) {
                if( x < 1.5f ) x = 1.5f;
                if( x > 5.9f ) x = 5.9f;
                C.SetObject( m_HitMsg, m_sptHitMsg2, x, pos.y, 6, true );
                if( m_nSkill == 0 ) {
                    nCriticalDamage = (int)(nCriticalDamage*2.5f);
                }
                else {
                    nCriticalDamage = (int)(nCriticalDamage*1.5f);
                }
                nAddTP = 20;
            }
        }
        int nTotalDamage = nCriticalDamage;

        //-----------------------------------------
        // ダメージ反映
        if( !m_EnemyAction.LastBoss ) {
            if( m_nArrowNum>1 ) {
                if( m_nHit == 1 ) {
                    nTotalDamage = 0;
                }
                for( int i=0; i<m_nArrowNum; i++ ) {
                    if( m_nHitTbl[i] == 1 ) {
                        nTotalDamage += nDamage;
                    }
                }
            }

            m_Battle.ChangeEnemyHP( nTotalDamage * (-1) );
        }
        else {
            // Last boss: m_nHitBoss[1] goes to ChangeBossHP index 0 and m_nHitBoss[2] to index 1,
            // nDamage per count. The main body takes nCriticalDamage plus nDamage for each further
            // count, so a count of 3 gives the critical value plus 2 × nDamage.
            for( int n=0; n<2; n++ ) {
                if( m_nHitBoss[n+1] > 0 ) {
                    m_Battle.ChangeBossHP( n, nDamage*m_nHitBoss[n+1]*(-1) );
                }
                m_Battle.RefreshBossGage();
            }
            if( m_nHitBoss[0] > 0 ) {
                for( int i=1; i<m_nHitBoss[0]; i++ ) {
                    nTotalDamage += nDamage;
                }
                m_Battle.ChangeEnemyHP( nTotalDamage * (-1) );
            }
        }

        // The enemy gains 15 TP per scoring shot, the player the grade's TP.
        m_Battle.ChangeEnemyTP( 15 );
        m_Battle.ChangeTP( nAddTP );
//-----------------------------------------
// ダメージ表記
        for( int i=0; i<m_nArrowNum; i++ ) {
            if( m_nHitTbl[i] == 0 ) {
                continue;
            }
            m_Hit[i].transform.localScale = org_scale[i]; 

            m_NumSPT[i].Ready( m_sptNum );
            if( m_nHitTbl[i] == 1 ) {
                m_NumSPT[i].SetNum( nDamage, new Vector2( m_vtHitTbl[i].x, m_vtHitTbl[i].y+0.2f ), new Vector2( 0.4f, 0.6f ), 2 );
            }
            else {
                m_NumSPT[i].SetNum( nCriticalDamage, new Vector2( m_vtHitTbl[i].x, m_vtHitTbl[i].y+0.5f ), new Vector2( 0.4f, 0.6f ), 2 );
            }
            m_NumSPT[i].SetOrder( 5 );
            m_NumSPT[i].SetMove( 0.5f, 1.0f );
        }
//-----------------------------------------
        m_EnemyAction.Pause();
        m_nEnemySwing = 0;
        m_vtEnemySwing = m_Enemy.transform.position;
        m_fSwingTime = Time.time;
        if( m_nHit == 1 ) {
            m_nSwingCount = 4;
            m_fSwingValue = 0.05f;
            Singleton<SoundPlayer>.instance.PlaySE( "se005" );
        }
        if( m_nHit == 2 ) {
            m_nSwingCount = 4;
            m_fSwingValue = 0.15f;
            Singleton<SoundPlayer>.instance.PlaySE( "se006" );
        }
        if( m_nHit == 3 ) {
            m_nSwingCount = 4;
            m_fSwingValue = 0.2f;
//----------
            Vector2 scale = m_Enemy.transform.localScale;
            scale.x = 1.1f;
            scale.y = 1.1f;
            m_Enemy.transform.localScale = scale;
            Singleton<SoundPlayer>.instance.PlaySE( "se006" );
            m_EnemyAction.CounterHit();
        }
    }
    //-------------------------------------------------------
    // 機　能：ヒットアクション更新
    // 引　数：nothing
    // 戻り値：bool
    //-------------------------------------------------------
    private bool UpdateHitArrow()
    {
        // Share of the one-second hit reaction that has elapsed, capped at 1.
        float speed = (Time.time - m_fTime)/1.0f;

        if( speed > 1.0f ) speed = 1.0f;

        // Steps run at most every 0.1 s; within that gap the method returns true early, so the end
        // check also waits for it.
        if( (Time.time - m_fSwingTime) < 0.1f ) {
            return true;
        }

        // The four steps alternate around the saved position: -v, +v, -v, +v, held until the final
        // restore.
        if( m_nEnemySwing < m_nSwingCount ) {
            Vector2 pos = m_vtEnemySwing;
            if( m_nEnemySwing%2 == 0 ) {
                pos.y -= m_fSwingValue;
            }
            else {
                pos.y += m_fSwingValue;
            }
            m_Enemy.transform.position = pos;
            m_fSwingTime = Time.time;
            m_nEnemySwing++;
        }

        // After one second, markers, numbers and message hide and the enemy's position and scale
        // return to normal. At 0 enemy HP the bow goes IDLE and the enemy fades out only if the
        // character is alive and IsRunBye is false; otherwise the enemy resumes.
        if( speed >= 1.0f ) {
            for( int i=0; i<m_nArrowNum; i++ ) {
                m_Hit[i].GetComponent<SpriteRenderer>().enabled = false;
                m_NumSPT[i].EraseNum();
            }
            m_HitMsg.GetComponent<SpriteRenderer>().enabled = false;

            m_Enemy.transform.position = m_vtEnemySwing;
            Vector2 scale = m_Enemy.transform.localScale;
            scale.x = 1.0f;
            scale.y = 1.0f;
            m_Enemy.transform.localScale = scale;

            if( m_Battle.EnemyHP()==0 ) {
                m_Mode = MODE.IDLE;
                if( m_Battle.CharaHP() > 0 && !m_Battle.IsRunBye() ) {
                    m_EnemyAction.FadeOut();
                }
            }
            else {
                m_EnemyAction.Resume();
            }
            return false;
        }
        return true;
    }
    //-------------------------------------------------------
    // 機　能：予兆マークを出す
    // 引　数：nothing
    // 戻り値：void
    //-------------------------------------------------------
    private void StartTarget()
    {
        // Shows the marker one second after READY began, then clears the timer so it fires once
        // per draw.
        if( m_fTargetTime == 0.0f ) return;
        if( (Time.time - m_fTargetTime) < 1.0f ) return;
        m_Target.GetComponent<SpriteRenderer>().enabled = true;
        m_fTargetTime = 0.0f;
    }
    //-------------------------------------------------------
    // 機　能：角度取得
    // 引　数：float dx, float dy
    // 戻り値：float
    //-------------------------------------------------------
    private float GetAngle( float dx, float dy )
    {
        // Maps a drag to 0..180 degrees, and only downward drags (dy < 0) count; anything else
        // gives 0. dx 10, dy -10 gives atan(-1) = -45, flipped to 45; dx -10 gives +45, mapped to
        // 180 - 45 = 135; dx 0 gives 90.
        if( dy >= 0 ) {
            return 0.0f;
        }
        float angle;
        if( dx == 0 ) {
            angle = 90.0f;
        }
        else {
            float c = Mathf.Atan( dy / dx );
            angle = c * 180.0f / 3.14f;
            if( angle >= 0 ) {
                angle = 90+(90-angle);
            }
            else {
                angle *= -1;
            }
        }
        return angle;
    }
    //-------------------------------------------------------
    // 機　能： ターゲットの角度
    // 引　数：float angle
    // 戻り値：Vector2
    //-------------------------------------------------------
    private Vector2 GetTarget( float angle )
    {
        Vector2 targetPos;
        // Places the marker where the aim line meets the end height: a is the vertical distance
        // from arrow 0 to that height, and angle2 is the aim's deviation from 90 degrees.
        int height = (int)(TOP + (BOTTOM-TOP)* (m_fSlope/SLOPE_ANGLE));
        targetPos = C.ConvertWorldPos( 0, height );
        float a = targetPos.y - ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position.y;

        float angle2 = 0.0f;
        angle2 = (angle>=90) ? angle-90 : 90-angle;

        if( angle2 == 0 ) {
            targetPos.x = ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position.x;
            return targetPos;
        }
        // n = a × tan(angle2) is the sideways offset, widened by n × tilt² / 5000; angles of 90 or
        // more go to +x, smaller ones to -x. With a 4, angle 120 and tilt 20: n ≈ 2.31, widening ≈
        // 0.18, x = arrow x + 2.49.
        float cc = angle2 * 3.14f / 180.0f;
        float b = Mathf.Tan( cc );
        float n = a*b;
        float rot = gameObject.transform.localEulerAngles.x;
        float rotMargine = n* rot* (rot/5.0f)* 0.001f;

        if( angle >= 90.0f ) {
            targetPos.x = ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position.x + n + rotMargine;
        }
        else {
            targetPos.x = ((SphereCollider)m_Arrow[0].GetComponent<SphereCollider>()).transform.position.x - n - rotMargine;
        }

        return targetPos;
    }
}
