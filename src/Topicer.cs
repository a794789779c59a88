/*
 * Plays a scene's steps on three sprites: two topic boards that swap roles as outgoing and
 * incoming, plus one dimming filter. Start copies the scene and calls Run, which walks the steps
 * from m_nNowStep. Run paints topic steps (type 0) and filter steps (type 2) until a fade step
 * (type 1) sets FADE and records the start time. Fade sets alphas from the time elapsed since
 * m_fTime and moves to WAIT or END after one second. A later Run resumes after the fade step. Step
 * index 20 or a null step goes to FadeEnd, which fades the last topic out.
 */
using System;
using UnityEngine;

public class Topicer
{
	/// <summary>
	/// BEFORE after construction or End, RUN while painting steps, FADE during a cross-fade, WAIT
	/// once a fade finishes with a topic showing, END when nothing follows.
	/// </summary>
	public	enum	MODE	{ BEFORE, RUN, WAIT, FADE, END };

	/// <summary>
	/// m_Now is the board fading out and m_Next the one fading in; both point into m_GameObject[0]
	/// or [1], or are null.
	/// </summary>
	private GameObject		m_Now;
	private GameObject		m_Next;

	private Scene			m_Scene;
	private MODE			m_Mode;
	private int				m_nNowStep;
	private float			m_fTime;
	private bool			m_bFillter;					// 画面を暗くしているかどうか
	/// <summary>
	/// Indexes 0 and 1 are the alternating topic boards; index 2 is the filter.
	/// </summary>
	private GameObject[]	m_GameObject  = new GameObject[3];

	public Topicer( GameObject parent )
	{
		m_Mode    = MODE.BEFORE;
		m_nNowStep = 0;
		m_Now  = null;
		m_Next = null;

		for( int i = 0; i < 3; i++ ){
			m_GameObject[i] = new GameObject( "Topic" );
			m_GameObject[i].transform.parent = parent.transform;
		}
	}

	public MODE Mode
	{
		get {
			return m_Mode;
		}
	}

	// 話題の表示開始（シーン）
	public void Start( Scene scene )
	{
		Vector2 vecWorld = C.ConvertWorldPos( 270, 480 );

		Sprite spr0 = null;
		Sprite spr1 = null;
		Sprite spr2 = Resources.Load<Sprite>("Image/fillter");

		// Topic boards start with no sprite at sorting order 27, and the filter at 26 sits behind
		// them.
		C.SetObject( m_GameObject[0], spr0, 0f, 0f, 27 );
		C.SetObject( m_GameObject[1], spr1, 0f, 0f, 27 );
		C.SetObject( m_GameObject[2], spr2, vecWorld.x, vecWorld.y, 26 );

		m_Scene = new Scene( scene );			// シーンのコピーを作る

		m_Mode     = MODE.RUN;
		m_nNowStep = 0;
		m_Now      = null;
		m_Next     = null;
		m_bFillter = false;

		Run();		// 話題を表示する
	}

	// 話題の表示終了
	public void End()
	{
		m_Mode     = MODE.BEFORE;
		m_nNowStep = 0;

		for( int i = 0; i < 3; i++ ){
			m_GameObject[i].GetComponent<SpriteRenderer>().enabled = false;
		}
	}

	// 話題を表示する
	public void Run()
	{
		// A scene holds at most 20 steps; running past the last one or hitting a null step ends
		// playback.
		if( m_nNowStep == 20 ){
			FadeEnd();
			return;
		}

		if( m_Scene.m_Step[m_nNowStep] == null ){
			FadeEnd();
			return;
		}

		m_Mode = MODE.RUN;
		// Several topic steps before one fade step each call PaintTopic, and each call rotates the
		// boards.
		for( int i = m_nNowStep; i < 20; i++ ){
			Step step;
			step = m_Scene.m_Step[i];

			if( step == null ){
				FadeEnd();
				return;
			}

			//	表示物	0：話題	1：フェード	2：暗幕
			if( step.m_nType == 0 ){		// 話題
				C.ASSERT( step.m_Topic != null );
				PaintTopic( step.m_Topic );
			}

			if( step.m_nType == 2 ){		// 暗幕
				C.ASSERT( step.m_Filter != null );
				PaintFilter( step.m_Filter );
			}

			if( step.m_nType == 1 ){		// フェード
				m_Mode = MODE.FADE;
				m_fTime = Time.time;
				// Stores the step after the fade so the next Run continues from there.
				m_nNowStep = i + 1;
				break;
			}
		}
	}

	// 話題と話題の間
	public void Fade()
	{
		// Dividing by 1.0 makes the fade last one second, and the clamp below keeps fTime in 0..1.
		float fTime = (Time.time - m_fTime) / 1.0f;
		bool bChangeFillter = false;

		if( fTime > 1.0f ) fTime = 1.0f;

		// 暗幕
		if( m_Next == null ){
			// With no incoming topic, the filter fades from 0.5 alpha to 0. Otherwise a filter
			// that is enabled but not yet shown fades in to 0.5.
			C.SetAlpha( m_GameObject[2], 0.5f * (1.0f - fTime) );
		}else{
			if( m_GameObject[2].GetComponent<SpriteRenderer>().enabled && m_bFillter == false ){
				C.SetAlpha( m_GameObject[2], 0.5f * fTime );
				bChangeFillter = true;
			}
		}

		// The old board is gone by 0.6 s and the new one starts at 0.4 s. Example at fTime 0.5:
		// fTime2 = 0.833, so the old alpha is 0.167; fTime3 = (0.5-0.4)/0.6 = 0.167. While the
		// filter fades in, the new board follows fTime linearly instead.
		float fTime2 = fTime / 0.6f;
		if( fTime2 > 1.0f ) fTime2 = 1.0f;
		float fTime3 = (fTime - 0.4f) / 0.6f;
		if( bChangeFillter ) fTime3 = fTime;
		if( fTime3 < 0.0f ) fTime3 = 0.0f;

		if( m_Now  != null ) C.SetAlpha( m_Now, 1.0f - fTime2 );
		if( m_Next != null ) C.SetAlpha( m_Next, fTime3 );

		if( fTime >= 1.0f ){
			// Marks the filter as fully shown so later fades do not fade it in again.
			if( m_GameObject[2].GetComponent<SpriteRenderer>().enabled == true ){
				m_bFillter = true;
			}

			if( m_Next == null ){
				m_Mode = MODE.END;
			}else{
				m_Mode = MODE.WAIT;
			}
		}
	}

	// 終了
	private void FadeEnd()
	{
		if( m_Next == null ){
			m_Mode = MODE.END;
		}else{
			// The incoming board becomes current and m_Next is cleared, so the next Fade fades the
			// last topic and the filter out, then reaches END.
			m_Now  = m_Next;
			m_Next = null;

			m_Mode = MODE.FADE;
			m_fTime = Time.time;
		}
	}

	// 話題を描画する
	private void PaintTopic( Topic topic )
	{
		// ポインタを入れ替える。
		if( m_Next == null ){
			// The first topic goes to board 1. Later calls make the previous incoming board
			// current and switch m_Next to the other board.
			m_Next = m_GameObject[1];
		}else{
			m_Now  = m_Next;
			if( m_Next == m_GameObject[0] ){
				m_Next = m_GameObject[1];
			}else{
				m_Next = m_GameObject[0];
			}
		}

		if( m_Now != null ){
			m_Now.GetComponent<SpriteRenderer>().sortingOrder = 27;
		}

		// The incoming board sorts above the outgoing one (28 over 27).
		m_Next.GetComponent<SpriteRenderer>().sortingOrder = 28;

		// テクスチャを切り替える
		Point ptPos = new Point( topic.m_rcArea.left, topic.m_rcArea.top );
		// -1 means centre inside a 540x720 area. Example: width 300 gives x = (540-300)/2 = 120.
		if( ptPos.x == -1 ) ptPos.x = (540 - topic.m_rcArea.Width()) / 2;
		if( ptPos.y == -1 ) ptPos.y = (720 - topic.m_rcArea.Height()) / 2;
		Vector2 vecWorld = C.ConvertWorldPos( ptPos );
       //拡張子切り離し
        string str = "Topic/" + topic.m_strImage;
        str = str.Replace(".png", string.Empty);
        //Resources.Loadにより絶対パス指定必須
        Sprite spr = Resources.Load<Sprite>(str);
        Debug.Log("str = " + str);

        m_Next.GetComponent<SpriteRenderer>().sprite = spr;
		m_Next.GetComponent<SpriteRenderer>().enabled = true;

		C.SetPosition( m_Next, vecWorld.x, vecWorld.y );
		// The new board starts transparent, and Fade raises its alpha.
		C.SetAlpha( m_Next, 0f );
	}

	private void PaintFilter( Filter filter )
	{
		// The filter is enabled only once, and the Filter's contents are not read. Clearing
		// m_bFillter lets the next Fade fade it in.
		if( m_GameObject[2].GetComponent<SpriteRenderer>().enabled == false ){
			m_GameObject[2].GetComponent<SpriteRenderer>().enabled = true;
			m_bFillter = false;
			C.SetAlpha( m_GameObject[2], 0f );
		}
	}
};
