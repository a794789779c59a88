/*
 * Shows a short animated emotion sprite over an event, with at most three running at once.
 * EmotionManager owns a fixed pool of Emotion objects, each with its own child GameObject.
 * SetEmotion hands a request to the first idle one. The manager's Update must run every frame so
 * each active emotion can animate and hide itself, and IsStopEvent lets event scripts wait while
 * any emotion is shown.
 */
using UnityEngine;

	
/*表情表示クラス*/
public class Emotion
{

	public Event			m_Event;		//表示イベント
	public int				m_nID;			//表示ＩＤ
	public float			m_fRunTime;		//表示時間
	public float			m_fTickTime;	//表示時間間隔
	public int				m_nPattern;		//表情パターン
	public bool				m_bEnable;		//描画中のとき「true」

	private GameObject		m_GameObject;	//ゲームオブジェクト
	private Rpg				m_Rpg;			//Rpgクラス
	private float			m_fStartTime;	//表示開始時間
	private float			m_fTime;		//表情パターン切替用
	private int				m_nTempPt;

	/*Emotionクラスのコンストラクタ*/
	public Emotion(GameObject parent, Rpg rpg)
	{
		m_GameObject = new GameObject("Emotion");
		m_GameObject.transform.parent = parent.transform;

		m_Rpg = rpg;
		m_bEnable = false;
		m_Event = null;
		m_nID = 0;
		m_fRunTime = 0;
		m_fTickTime = 0;
		m_nPattern = 1;
		m_fStartTime = 0;
		m_fTime = 0;
		m_nTempPt = 0;
	}

	//表情の設定
	public void SetEmotion(Event e, int nID, float fRunTime, float fTickTime)
	{
		m_bEnable = true;
		m_Event = e;
		m_nID = nID;
		m_fRunTime = fRunTime;
		m_fTickTime = fTickTime;
		m_nPattern = 1;
		m_fStartTime = Time.time;
		m_fTime = Time.time;
		m_nTempPt = 0;

      	Sprite spr = m_Rpg.GetEmotionSprite(m_nID, m_nPattern);
		Vector2 pos = m_Rpg.GetEmotionPosition(m_Event);
		C.SetObject(m_GameObject, spr, pos.x, pos.y, 8, true);
	}

	//表情置き換えの更新
	public void Update()
	{
		if (!m_bEnable) {
			return;
		}

		// Nothing changes until a full tick has passed since the last switch, so the run-time
		// check below only happens on tick boundaries and hiding can lag by up to one tick.
		if (Time.time - m_fTime < m_fTickTime) {
			return;
		}

		if (Time.time - m_fStartTime > m_fRunTime) {
			m_bEnable = false;
			m_GameObject.GetComponent<SpriteRenderer>().enabled = false;
			m_GameObject.GetComponent<SpriteRenderer>().sprite = null;
			return;
		}

		m_fTime = Time.time;
		// The counter cycles 1,2,3,0 and is mapped below to patterns 1,0,-1,0, so after the
		// initial pattern 1 the frames run 1,0,-1,0,1,0 and so on.
		m_nTempPt = (++m_nTempPt > 3)? 0: m_nTempPt;
		m_nPattern = m_nTempPt;
		if (m_nTempPt == 2) {
			m_nPattern = 0;
		}
		if (m_nTempPt == 3) {
			m_nPattern = -1;
		}

       	m_GameObject.GetComponent<SpriteRenderer>().sprite = m_Rpg.GetEmotionSprite(m_nID, m_nPattern);
	}
}



//表情管理クラス
public class EmotionManager
{
	public const int MAX_EMOTION = 3;
	private Emotion[] m_Emotion = new Emotion[MAX_EMOTION];
	
	public EmotionManager(GameObject parent, Rpg rpg)
	{
		for (int i = 0; i < MAX_EMOTION; i++) {
			m_Emotion[i] = new Emotion(parent, rpg);
		}
	}

	public void SetEmotion(Event e, int nID, float fRunTime, float fTickTime)
	{
		int i;
		for (i = 0; i < MAX_EMOTION; i++) {
			if (m_Emotion[i].m_bEnable == false) {
				break;
			}
		}
		// All three slots are busy, so the request is dropped with only a log message.
		if (i == MAX_EMOTION) {
			Debug.Log("登録最大数に達しています <EmotionManager.SetEmotion>");
			return;
		}

		m_Emotion[i].SetEmotion(e, nID, fRunTime, fTickTime);
	}

	//表情表示中は停止「true」
	public bool IsStopEvent(Node now)
	{
		//表情描画中は停止する
		bool bDraw = false;
		for (int i = 0; i < MAX_EMOTION; i++) {
			if (m_Emotion[i].m_bEnable) {
				bDraw = true;
				break;
			}
		}

		if (bDraw) {
			//現在の行がない場合は停止
			if (now == null) {
				return true;
			}

			//次行がないか、表情表示の場合は続行する
			Node node = now.Next;
			if (node == null) {
				return true;
			}
			// Execution continues only when the next line starts another emotion.
			if (node.Exec() == ID.EV_EMOTION) {
				return false;
			}

			return true;
		}
		return false;
	}

	public void Update()
	{
		for (int i = 0; i < MAX_EMOTION; i++) {
			m_Emotion[i].Update();
		}
	}

}
