/*
 * Keeps a string, a GUIStyle and the screen rectangle the string occupies when drawn. Set Text
 * first, then call one of the SetArea methods, which convert design coordinates and font size to
 * device values through C and measure the text to size the rectangle.
 */
using System;
using UnityEngine;

public class TextGUI {
	private					string			m_strText;				// テキスト
	private					Rect			m_rcArea;				// 表示範囲
	private					GUIStyle m_styleText;							// 描画文字のスタイル

	// コンストラクタ
	public TextGUI()
	{
		m_strText = null;
		m_styleText = null;
	}

	// 表示範囲の取得
	public Rect Area {
		get {
			return m_rcArea;
		}
	}

	// 表示文字列の取得・設定
	public string Text {
		get {
			return m_strText;
		}
		set {
			m_strText = value;
		}
	}
	
	// 文字のスタイルの取得
	public GUIStyle Style {
		get {
			return m_styleText;
		}
	}
	
	// 表示範囲の指定（左寄せ）
	// x, y : 左上の位置
	// nFontSize : 文字のサイズ
	// style : 文字のスタイル
	public void SetArea(int x, int y, int nFontSize, GUIStyle style)
	{
		Point pt = C.DevicePoint(x, y);
		// The caller's style is changed in place and kept by reference, so later edits to that
		// style affect this text too.
		style.fontSize = C.DeviceFontSize( nFontSize );
		m_styleText = style;
		int nHeight = style.fontSize;
		if (m_strText != null && m_strText.IndexOf('\n') >= 0) {
			// Text with a line break gets room for two lines plus a quarter line: a font size of
			// 20 gives 40 + 5 = 45.
			nHeight = (nHeight * 2) + (nHeight / 4);
		}
		if (m_strText == null) {
			m_rcArea = new Rect(pt.x, pt.y, 0, nHeight );
		}
		else {
			m_rcArea = new Rect(pt.x, pt.y, C.GetTextExtent( style, m_strText ).cx, nHeight );
		}
	}

	// 表示範囲の指定（右寄せ）
	// x, y : 右上の位置
	// nFontSize : 文字のサイズ
	// style : 文字のスタイル
	public void SetAreaRight(int x, int y, int nFontSize, GUIStyle style)
	{
		Point pt = C.DevicePoint(x, y);
		style.fontSize = C.DeviceFontSize( nFontSize );
		Size sz = C.GetTextExtent( style, m_strText );
		m_styleText = style;
		int nHeight = style.fontSize;
		if (m_strText != null && m_strText.IndexOf('\n') >= 0) {
			nHeight = (nHeight * 2) + (nHeight / 4);
		}
		if (m_strText == null) {
			m_rcArea = new Rect(pt.x, pt.y, 0, nHeight );
		}
		else {
			// Here x is the right edge, so the rectangle starts at the device x minus the measured
			// width.
			m_rcArea = new Rect(pt.x - sz.cx, pt.y, sz.cx, nHeight );
		}
	}
	
	// 表示範囲の指定（中央寄せ）
	// y : 上端の位置
	// nFontSize : 文字のサイズ
	// style : 文字のスタイル
	public void SetAreaCenter(int y, int nFontSize, GUIStyle style)
	{
		int nWidth = 0;
		int nX = 270; // デバイスの中央の位置

		Point pt = C.DevicePoint(nX, y);
		style.fontSize = C.DeviceFontSize( nFontSize );
		m_styleText = style;
		int nHeight = style.fontSize;
		if (m_strText != null && m_strText.IndexOf('\n') >= 0) {
			nHeight = (nHeight * 2) + (nHeight / 4);
		}
		if (m_strText != null) {
			nWidth = C.GetTextExtent( style, m_strText ).cx;
		}
		// Centers on device x 270; a width of 101 starts 50 left of the center because the halving
		// uses integer division.
		m_rcArea = new Rect(pt.x-nWidth/2, pt.y, nWidth, nHeight );
	}
}
