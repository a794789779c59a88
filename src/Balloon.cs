/*
 * Shows a speech balloon as a scaled sprite, with its line of text drawn separately through IMGUI.
 * SetBalloon computes the world rectangle, places and scales the sprite, and picks a font size and
 * screen rectangle for the text. Draw and Erase toggle the sprite and m_bValid together, and OnGUI
 * draws the text only while m_bValid is set; since the class is not a component, its OnGUI runs
 * only when its owner calls it.
 */
using UnityEngine;

/// <summary>
/// 吹き出し
/// </summary>
public class Balloon {
	/// <summary>
	/// 吹き出し形状
	/// </summary>
	public enum TYPE {
		NORMAL,
		TOGE
	};
	private GameObject m_GameObject;			// ゲームオブジェクト
	private bool m_bValid;						// 有効
	private TYPE m_Type;						// 形状
	private Vector2 m_vtStart;					// 始点
	private bool m_bLeft;						// 吹き出しの向き
	private Rect m_rcArea;						// 範囲(描画用)
	private string m_strText;					// セリフ
	private Rect m_rcText;						// 範囲(文字描画用)
	private GUIStyle m_styleText;				// スタイル
	/// <summary>
	/// Indexed by (int)TYPE, so NORMAL uses balloon and TOGE uses balloon2; the enum order must
	/// match.
	/// </summary>
	private Sprite[] m_sptBalloon = new Sprite[2];		// 吹き出し

	public Balloon(GameObject parent) {
		m_GameObject = new GameObject("Balloon");
		m_GameObject.transform.parent = parent.transform;
		C.SetObject(m_GameObject, null, 0.0f, 0.0f, 4);
		m_sptBalloon[0] = Resources.Load<Sprite>("System/balloon");
		m_sptBalloon[1] = Resources.Load<Sprite>("System/balloon2");
	}

	/// <summary>
	/// 吹き出し設定
	/// </summary>
	/// <param name="pos">The position.左辺中央のポジション</param>
	/// <param name="bLeft">向き。吹き出しの向きが逆。</param>
	/// <param name="size">大きさ</param>
	/// <param name="str">セリフ</param>
	/// <param name="type">吹き出し形状</param>
	public void SetBalloon(Vector2 pos, bool bLeft, Size2 size, string str, TYPE type) {
		m_vtStart = pos;
		m_Type = type;
		m_bLeft = bLeft;

		// Scale is the requested size divided by the sprite bounds; for example, a 2-unit-wide
		// sprite asked to be 4 wide gets an x scale of 2.
		Vector2 scale = new Vector2(size.cx / m_sptBalloon[(int)m_Type].bounds.size.x, size.cy / m_sptBalloon[(int)m_Type].bounds.size.y);
		// With bLeft the area extends leftward from pos, otherwise rightward; the top is pos.y
		// plus half the height, so pos sits at mid-height of the side edge.
		if(m_bLeft) {
			m_rcArea = new Rect(m_vtStart.x - size.cx, m_vtStart.y + size.cy / 2.0f, size.cx, size.cy);
		} else {
			m_rcArea = new Rect(m_vtStart.x, m_vtStart.y + size.cy / 2.0f, size.cx, size.cy);
		}
		C.SetObject(m_GameObject, m_sptBalloon[(int)m_Type], m_rcArea.left, m_rcArea.top, 4);
		C.SetScale(m_GameObject, scale);
		C.SetAlpha(m_GameObject, 0.8f);

		m_strText = str;
		m_styleText = new GUIStyle();
		m_styleText.normal.textColor = Color.white;

		// Text up to three characters uses font 19 starting 4/15 into the width; longer text uses
		// font 17 from 3/15, e.g. at width 150 that is 40 versus 30.
		float left = m_rcArea.x + m_rcArea.width * 4.0f / 15.0f;
		// text size
		if(str.Length <= 3) {
			m_styleText.fontSize = C.DeviceFontSize(19);
		}
		else {
			m_styleText.fontSize = C.DeviceFontSize(17);
			left = m_rcArea.x + m_rcArea.width * 3.0f / 15.0f;
		}

		// The text box starts 0.34 of the height below the area top and is converted to screen
		// space, then y is flipped because GUI coordinates start at the top.
		m_rcText = C.GetWorldToScreenRect(new Rect(left, m_rcArea.y - m_rcArea.height * 0.34f, m_rcArea.width, m_styleText.fontSize));
		m_rcText.y = Screen.height - m_rcText.y;
	}

	/// <summary>
	/// 吹き出し設定
	/// </summary>
	/// <param name="pos">The position.左辺中央のポジション</param>
	/// <param name="bLeft">向き。吹き出しの向きが逆。</param>
	/// <param name="size">大きさ</param>
	/// <param name="str">セリフ</param>
	public void SetBalloon(Vector2 pos, bool bLeft, Size2 size, string str) {
		SetBalloon(pos, bLeft, size, str, TYPE.TOGE);
	}

	/// <summary>
	/// 描画
	/// </summary>
	public void Draw() {
		// No layout is redone here, so SetBalloon must have been called first.
		m_bValid = true;
		m_GameObject.GetComponent<SpriteRenderer>().enabled = true;
	}

	/// <summary>
	/// 消去
	/// </summary>
	public void Erase() {
		m_bValid = false;
		m_GameObject.GetComponent<SpriteRenderer>().enabled = false;
	}

	public void OnGUI() {
		if(!m_bValid)	{ return; }

		GUI.Label(m_rcText, m_strText, m_styleText);
	}
}
