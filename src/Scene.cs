/*
 * Loads scenario data from a binary stream: a fixed table of 50 save points, and scenes of up to
 * 20 steps, where each step is a key wait, a Topic or a Filter. Each class has a default
 * constructor, a copy constructor that builds fresh nested objects, and a Load that reads its
 * fields through Conv in a fixed order. Because fields are read by position, the reads must follow
 * the written layout exactly or every later value shifts.
 */
using System.IO;
using UnityEngine;
using LitJson;

//---------------------------------------------------
// [結合情報]
//---------------------------------------------------
public class SavePointCtr
{
	//-----------------------------------------------
	// [定数定義]
	//-----------------------------------------------
	public	const	int		MAX_SAVE = 50;		// 最大セーブ数

	//-----------------------------------------------
	// [メンバ変数定義]
	//-----------------------------------------------
	SAVE_POINT[]	m_SavePoint = new SAVE_POINT[MAX_SAVE];

	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public SavePointCtr()
	{
		// Each slot starts with null strings, position (0, 0) and left-up point (-1, -1);
		// Initialize sets the same values, so the two must stay in step.
		for(int i=0; i<MAX_SAVE; i++){
			m_SavePoint[i].strName = null;
			m_SavePoint[i].strMapName = null;
			m_SavePoint[i].ptPos = new Point(0, 0);
			m_SavePoint[i].ptLeftup = new Point(-1, -1);
			m_SavePoint[i].strComment = null;
		}
	}
	
	public SavePointCtr(SavePointCtr save)
	{
		for(int i=0; i<MAX_SAVE; i++){
			// Strings are assigned directly, while both points go through Clone instead of sharing
			// the source's references.
			m_SavePoint[i].strName = save.m_SavePoint[i].strName;
			m_SavePoint[i].strMapName= save.m_SavePoint[i].strMapName;
			m_SavePoint[i].ptPos = save.m_SavePoint[i].ptPos.Clone();
			m_SavePoint[i].ptLeftup = save.m_SavePoint[i].ptLeftup.Clone();
			m_SavePoint[i].strComment = save.m_SavePoint[i].strComment;
		}
	}

    //-----------------------------------------------
    // [セーブ情報の初期化]
    //-----------------------------------------------
    public void Initialize()
	{
		// Lets an existing controller return to the constructor defaults without creating a new
		// instance.
		for(int i=0; i<MAX_SAVE; i++){
			m_SavePoint[i].strName = null;
			m_SavePoint[i].strMapName = null;
			m_SavePoint[i].ptPos = new Point(0, 0);
			m_SavePoint[i].ptLeftup = new Point(-1, -1);
			m_SavePoint[i].strComment = null;
		}
	}
	
	public SAVE_POINT GetSavePoint(int nID)
	{
		// The ID must lie in 0..MAX_SAVE-1, that is 0 to 49.
		C.ASSERT(nID>=0 && nID<MAX_SAVE);

		return m_SavePoint[nID];
	}

	//-----------------------------------------------
	// [ロード]
	//-----------------------------------------------
	public bool Load(BinaryReader br)
	{
		// Reads exactly MAX_SAVE records, each as name, map name, position, left-up point and
		// comment. The count is not stored in the stream, so this always returns true.
		for(int i=0; i<MAX_SAVE; i++){
			m_SavePoint[i].strName = Conv.ReadStr(br);
			m_SavePoint[i].strMapName = Conv.ReadStr(br);
			m_SavePoint[i].ptPos = Conv.ReadPoint(br);
			m_SavePoint[i].ptLeftup = Conv.ReadPoint(br);
			m_SavePoint[i].strComment = Conv.ReadStr(br);
		}
		return true;
	}
}

//===============================================
// クラス名：演出情報
// 説明１　：
//===============================================
public class Step
{
	//-----------------------------------------------
	// [定数定義]
	//-----------------------------------------------
	public const int	TOPIC		= 0;	
	/// <summary>
	/// m_nType holds one of these codes; a Topic is allocated only for TOPIC and a Filter only for
	/// FILTER, while KEY_WAIT and any other code carry neither.
	/// </summary>
	public const int	KEY_WAIT	= 1;
	public const int	FILTER		= 2;	

	//-----------------------------------------------
	// [メンバ変数定義]
	//-----------------------------------------------
	public	int			m_nType;			// 種別
	public	int			m_nData;			// データ
	public	Topic		m_Topic;			// 台詞
	public	Filter		m_Filter;			// フィルタ

	//-----------------------------------------------
	// [データ構造]
	//-----------------------------------------------
	public Step()
	{
		// Scene.Load creates steps this way and then overwrites them from the stream.
		m_nType = Step.KEY_WAIT;
		m_nData = 0;
		m_Topic = null;
		m_Filter = null;
	}
	
	public Step(int type, int data)
	{
		m_nType = type;
		m_nData = data;
		m_Topic = null;
		m_Filter = null;
		if(m_nType == Step.TOPIC){
			m_Topic = new Topic();
		}
		if(m_nType == Step.FILTER){
			m_Filter = new Filter();
		}
	}
	
	public Step(Topic topic, int data)
	{
		m_nType = Step.TOPIC;
		m_nData = data;
		m_Topic = new Topic(topic);
		m_Filter = null;
	}

	public Step(Filter filter, int data)
	{
		m_nType = Step.FILTER;
		m_nData = data;
		m_Topic = null;
		m_Filter = new Filter(filter);
	}
	
	public Step(Step step)
	{
		m_nType = step.m_nType;
		m_nData = step.m_nData;
		m_Topic = null;
		m_Filter = null;
		// Payloads are copied according to which reference is set, not according to m_nType.
		if(step.m_Topic != null){
			m_Topic = new Topic(step.m_Topic);
		}
		if(step.m_Filter != null){
			m_Filter = new Filter(step.m_Filter);
		}
	}
	
	//-----------------------------------------------
	// [ロード]
	//-----------------------------------------------
	public void Load(BinaryReader br)
	{
		// Old payloads are dropped first, so a reused step cannot keep a Topic or Filter from its
		// previous type. The layout is a type int and a data int, followed by a Topic or Filter
		// record only when the type needs one.
		m_Topic = null;
		m_Filter = null;
		m_nType = Conv.ReadInt(br);
		m_nData = Conv.ReadInt(br);
		if(m_nType == Step.TOPIC){
			m_Topic = new Topic();
			m_Topic.Load(br);
		}
		if(m_nType == Step.FILTER){
			m_Filter = new Filter();
			m_Filter.Load(br);
		}
	}
};

//===============================================
// クラス名：シーン情報
// 説明１　：
//===============================================
public class Scene
{
	//-----------------------------------------------
	// [定数定義]
	//-----------------------------------------------
	public	const	int		MAX_NUM = 20;		// ステップ数

	//-----------------------------------------------
	// [メンバ変数定義]
	//-----------------------------------------------
	private	int		m_nType;					// イベント種別
	private	int		m_nTurn;					// イベント発生順
	private	string	m_strKey;					// セリフキー
	public	Step[]	m_Step = new Step[MAX_NUM];	// 演出

	public Scene()
	{
		m_nType = 0;
		m_nTurn = 0;
		m_strKey = string.Empty;
		for(int i=0; i<MAX_NUM; i++){
			m_Step[i] = null;
		}
	}

	public Scene(Scene scene)
	{
		m_nType = scene.m_nType;
		m_nTurn = scene.m_nTurn;
		m_strKey = scene.m_strKey;
		// Non-null steps are rebuilt through Step's copy constructor, and empty slots stay null,
		// so the copy has the same gaps.
		for(int i=0; i<MAX_NUM; i++){
			m_Step[i] = null;
			if(scene.m_Step[i] != null){
				m_Step[i] = new Step(scene.m_Step[i]);
			}
		}
	}
	
	//-----------------------------------------------
	// [加工]
	//-----------------------------------------------
	public int Type	{ 
		get { 
			return				m_nType;		
		} 
	}

	//-----------------------------------------------
	// [ロード]
	//-----------------------------------------------
	public void Load(BinaryReader br)
	{
		m_nType = Conv.ReadInt(br);
		m_nTurn = Conv.ReadInt(br);
		m_strKey = Conv.ReadStr(br);
		// Every slot is cleared first, so steps from an earlier load do not remain past the new
		// count.
		for(int i=0; i<MAX_NUM; i++){
			m_Step[i] = null;
		}
		// The stored count must be at most MAX_NUM, because steps fill m_Step from index 0. For
		// example, num = 3 fills slots 0–2 and leaves 3–19 null, so code that walks m_Step must
		// skip null entries.
		int num = Conv.ReadInt(br);
		for(int i=0; i<num; i++){
			m_Step[i] = new Step();
			m_Step[i].Load(br);
		}
	}
};
