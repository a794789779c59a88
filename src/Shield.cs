/*
 * Makes the shield sprite a drag control in battle. After Play arms it, a press on the object
 * named Shield lights the sprite and shows a translucent shadow that follows the pointer;
 * releasing dims the sprite and sends the shadow back. Start must run first, because it finds the
 * Battle component and builds the shadow that the other methods use. Other code reads the state
 * through Push and GetShadowPos.
 */
using UnityEngine;

//---------------------------------------------------
// [結合情報]
//---------------------------------------------------
public class Shield:MonoBehaviour
{
	/// <summary>
	/// Starts idle, so Update ignores input until Play is called.
	/// </summary>
	private	bool			m_bIdle = true;			// アイドル状態
	/// <summary>
	/// True from a press that hits the shield until release, Idle or Reset.
	/// </summary>
	private	bool			m_bPush;				// クリック中
	private	Battle			m_Battle;

	private	GameObject		m_BattlePack;
	private	GameObject		m_Shadow;
	private	Vector2			m_vtClick;
	/// <summary>
	/// World position that the shadow returns to when hidden, and the origin to which the drag
	/// offset is added.
	/// </summary>
	private	Vector2			m_vtStart;
		
	//---------------------------------------------------
	// [情報処理]
	//---------------------------------------------------
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	void Start()
	{
		m_BattlePack = GameObject.Find("Battle");
		m_Battle = m_BattlePack.GetComponent<Battle>();

		C.SetColor(gameObject, new Color(0.2f, 0.2f, 0.2f));

		m_Shadow = new GameObject("Shadow");
		m_Shadow.transform.parent = m_BattlePack.transform;
		m_vtStart = new Vector2(1.3f, -1.0f);
		Sprite sprite = Resources.Load<Sprite>("Battle/shield");
		C.SetObject(m_Shadow, sprite, m_vtStart.x, m_vtStart.y, 21);
		
		Vector2 scale = (Vector2)m_Shadow.transform.localScale;
		scale.x = 0.8f;
		scale.y = 0.8f;
        m_Shadow.transform.localScale = (Vector3)scale;
	}

	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public bool Push()
	{
		return m_bPush;
	}

	//-----------------------------------------------
	// [取得]
	//-----------------------------------------------
	public Vector2 GetShadowPos()
	{
		return m_Shadow.transform.position;
	}
	
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public void Reset()
	{
		// Clears only the flags; unlike Idle, it leaves the colour and the shadow untouched.
		m_bIdle = true;
		m_bPush = false;
	}
	
	//---------------------------------------------------
	// [情報処理]
	//---------------------------------------------------
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public void Enable()
	{
		gameObject.GetComponent<SpriteRenderer>().enabled = true;
		InitShadow();
	}
	
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public void Disable()
	{
		gameObject.GetComponent<SpriteRenderer>().enabled = false;
		InitShadow();
	}
	
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public void Play()
	{
		m_bIdle = false;
	}

	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	public void Idle()
	{
		m_bIdle = true;
		m_bPush = false;
		C.SetColor(gameObject, new Color(0.1f, 0.1f, 0.1f));
		InitShadow();
	}
	
	private void InitShadow()
	{
		// Every path that ends a drag or toggles the shield runs this step, which hides the shadow
		// and moves it back to m_vtStart.
		m_Shadow.GetComponent<SpriteRenderer>().enabled = false;
		m_Shadow.transform.position = m_vtStart;
	}
	
	//---------------------------------------------------
	// [情報処理]
	//---------------------------------------------------
	//-----------------------------------------------
	// [抽出]
	//-----------------------------------------------
	void Update()
	{
		if(m_bIdle){
			return;
		}

		if(Input.GetMouseButtonDown(0)){
			// A new press is ignored during the seal guard, but a drag that is already under way
			// keeps going.
			if(!m_Battle.IsSealGuard()){
				Vector3 pos = Input.mousePosition;
				// The z value only gives ScreenToWorldPoint a depth; OverlapPoint uses x and y
				// alone.
				pos.z = 10.0f;
				pos = Camera.main.ScreenToWorldPoint(pos);
				Collider2D hit = Physics2D.OverlapPoint(pos);
				// Only a collider on an object named exactly Shield starts a drag.
				if(hit && hit.gameObject.name == "Shield"){
					m_bPush = true;
					// The click and the drag position below both convert with z left at zero, so
					// their difference compares like with like.
					m_vtClick = Camera.main.ScreenToWorldPoint(Input.mousePosition);

					C.SetColor(gameObject, new Color(1.0f, 1.0f, 1.0f));

					m_Shadow.GetComponent<SpriteRenderer>().enabled = true;
					C.SetColor(m_Shadow, new Color(0.5f, 0.5f, 0.5f, 0.6f));
				}
			}
		}

		// 押して無ければメソッド終了
		if(!m_bPush){
			return;
		}
				
		// The shadow follows the pointer's offset from the click point rather than the pointer
		// itself. For example, a click at (0, 0) dragged to (0.5, 0.2) puts the shadow at (1.8,
		// -0.8).
		if(Input.GetMouseButton(0)){
			Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			float x = pos.x - m_vtClick.x;
			float y = pos.y - m_vtClick.y;
			
			Vector2 vec = m_Shadow.transform.position;
			vec.x = m_vtStart.x + x;
			vec.y = m_vtStart.y + y;
			m_Shadow.transform.position = vec;
		}

		// Release dims the shield, hides and resets the shadow, and clears the flag, so the next
		// drag needs a fresh press.
		if(Input.GetMouseButtonUp(0)){
			if(m_bPush){
				C.SetColor(gameObject, new Color(0.1f, 0.1f, 0.1f));

				InitShadow();
				m_bPush = false;
			}
		}
	}
};
