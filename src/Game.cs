/*
 * Runs the screen overlay, the topic sequence and the background blank sprites for the scene.
 * Fades interpolate a colour that OnGUI draws over the whole screen through a one-pixel texture.
 * While a fade runs, Update does nothing else, so topic steps advance only between fades. Topics
 * move through Topicer modes, with a click or Enter starting one from WAIT.
 */
using UnityEngine;
using System;

public class Game : MonoBehaviour
{
    private double m_dVersion = 1.00;

    private Color m_clrFillter = new Color(0f, 0f, 0f, 0f);
    private float m_FadeTime = 0f;
    private float m_StartTime = 0f;
    private Texture2D m_TextureFillter = null;
    private Color m_clrFrom;
    private Color m_clrTo;

    // タイトルコール担当
    private Topicer m_Topicer;

    // ブランキー
    private GameObject m_Blank;	// 画面下側（あごやお腹の色）
    private GameObject m_BlankCenter; // 画面中央（顔の色）
    private int m_nBlank = 0;	// ブランキー番号

    // モード（SetMode の値）
    public static class MODE
    {
        public const int GAME = 0;      // 行動側
        public const int BATTLE = 1;    // 戦闘側
    }

    public double Version
    {
        get
        {
            return m_dVersion;
        }
    }

    // フェード状態かどうか
    public bool Fade
    {
        get
        {
            // True while a fade runs; FadeUpdate sets the time back to 0 when it ends, and a fade
            // started with time 0 never runs.
            return !(m_FadeTime == 0f);
        }
    }

    // トピック表示状態かどうか
    public bool Topic
    {
        get
        {
            return !(m_Topicer.Mode == Topicer.MODE.BEFORE);
        }
    }

    // Awake
    void Awake()
    {

        // トピック担当を生成する
        m_Topicer = new Topicer(gameObject);

        m_Blank = gameObject.transform.FindChild("Blank").gameObject;

        // ブランキー中央を作成する
        Texture2D texture = Resources.Load("System/Blank") as Texture2D;
        int nSize = 32;
        Vector2 addSize = new Vector2(60, 0);
        m_BlankCenter = new GameObject("Blank2");
        m_BlankCenter.transform.parent = gameObject.transform;
        float fHeaderSize = 1.3f, fRadiusSize = 0.15f;
        // With size 32 the cut rectangle starts at (60 + 1.45 * 32, 3.45 * 32) = (106.4, 110.4)
        // and is 224 by 288 pixels; pivot (0, 0) and 32 pixels per unit make the sprite 7 by 9
        // units from its corner.
        Sprite image = Sprite.Create(texture, new Rect(addSize.x + (fHeaderSize + fRadiusSize) * nSize, addSize.y + (3.30f + fRadiusSize) * nSize, 7.00f * nSize, 9.00f * nSize), new Vector2(0, 0), nSize);
        C.SetObject(m_BlankCenter, image, 0, 0, 0, false);
        m_BlankCenter.GetComponent<SpriteRenderer>().color = new Color(1.0f * 0.4f, 1.0f * 0.4f, 1.0f * 0.4f);

    }

    // Update
    void Update()
    {

        //トランジション中
        if (m_FadeTime != 0f)
        {
            FadeUpdate();
            return;
        }

        // トピック未初期化状態
        if (m_Topicer.Mode == Topicer.MODE.BEFORE)
        {
            return;
        }

        // トピック開始待機中
        if (m_Topicer.Mode == Topicer.MODE.WAIT)
        {

            // マウスをクリックするか、Enterキーを入力する
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
            {
                // The mode checks are separate ifs, so a mode set by one Topicer call is handled
                // by the next check in the same frame.
                m_Topicer.Run();
            }
        }

        // トピックフェード中
        if (m_Topicer.Mode == Topicer.MODE.FADE)
        {
            m_Topicer.Fade();
        }

        // トピック終了状態
        if (m_Topicer.Mode == Topicer.MODE.END)
        {
            m_Topicer.End();
        }
    }


    void OnGUI()
    {

        // Skipped at alpha 0, which is where a finished FadeIn leaves the colour; GUI.color tints
        // the stored pixel.
        if (m_clrFillter.a != 0)
        {
            GUI.color = m_clrFillter;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_TextureFillter);
        }
    }


    // モード設定
    public void SetMode(int nMode)
    {

        // 行動側は不透明
        if (nMode == 0)
        {
            // MODE.GAME passes 1.0; any other value, such as MODE.BATTLE, passes 0.5.
            C.SetAlpha(m_Blank, 1.0f);
        }

        // 戦闘側は半透明
        else
        {
            C.SetAlpha(m_Blank, 0.5f);
        }
    }

    // ブランキー（中央）を表示する
    public void BkgndBlank(bool flag)
    {
        m_BlankCenter.GetComponent<SpriteRenderer>().enabled = flag;
    }

    // トピック開始
    public void StartTopic(Scene scene)
    {
        m_Topicer.Start(scene);
    }

    // 次ブランキーに上げる
    public void NextBlank()
    {
        m_nBlank++;
        SetBlank();
    }

    // 前ブランキーに戻す
    public void BackBlank()
    {
        // Clamped at 0, while NextBlank has no upper bound.
        m_nBlank--;
        if (m_nBlank < 0)
        {
            m_nBlank = 0;
        }
        SetBlank();
    }

    // ブランキー設定
    public void SetBlank()
    {
    }

    // 背景を指定された色で塗りつぶす
    public void FillScreen(Color color)
    {
        // Sets the overlay colour at once with no fade; a fade in progress keeps overwriting it
        // until it ends.
        m_clrFillter = color;

        // 画面の一部になる１ドットテクスチャを作成する
        m_TextureFillter = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        // カラーを設定する
        m_TextureFillter.SetPixel(0, 0, m_clrFillter);
        m_TextureFillter.Apply();
    }


    // フェード中の処理
    private void FadeUpdate()
    {
        // Fraction of the fade elapsed, capped at 1; e.g. FadeOut(2) begun at time 10 gives 0.5 at
        // time 11, so the overlay has half the target alpha.
        float delta = (Time.time - m_StartTime) / m_FadeTime;
        if (delta >= 1f)
        {
            delta = 1f;
            m_FadeTime = 0f;
        }

        m_clrFillter = Color.Lerp(m_clrFrom, m_clrTo, delta);
    }

    // 画面をフェードインさせる
    public void FadeIn(float time)
    {
        FadeIn(time, Color.black);
    }

    public void FadeIn(float time, Color color)
    {
        // 目的色をαゼロにして記憶しておく
        m_clrTo = new Color(color.r, color.g, color.b, color.a);
        m_clrFrom = new Color(color.r, color.g, color.b, color.a);
        // Fades from the colour to the same colour at alpha 0, uncovering the screen.
        m_clrTo.a = 0f;

        // フェード時間を記憶する
        m_FadeTime = time;

        // 開始時間を記憶する
        m_StartTime = Time.time;

        // 画面の一部になる１ドットテクスチャを作成する
        m_TextureFillter = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        // 指定カラーを設定する
        m_TextureFillter.SetPixel(0, 0, color);
        m_TextureFillter.Apply();

    }

    // 画面をフェードアウトさせる
    public void FadeOut(float time)
    {
        FadeOut(time, Color.black);
    }
    public void FadeOut(float time, Color color)
    {
        // 目的色を記憶しておく
        m_clrTo = new Color(color.r, color.g, color.b, color.a);
        m_clrFrom = new Color(color.r, color.g, color.b, color.a);
        // Fades from alpha 0 to the given colour, covering the screen.
        m_clrFrom.a = 0f;

        // フェード時間を記憶する
        m_FadeTime = time;

        // 開始時間を記憶する
        m_StartTime = Time.time;

        // 画面の一部になる１ドットテクスチャを作成する
        m_TextureFillter = new Texture2D(1, 1, TextureFormat.ARGB32, false);

        // 指定カラーを設定する
        m_TextureFillter.SetPixel(0, 0, color);
        m_TextureFillter.Apply();
    }
}
