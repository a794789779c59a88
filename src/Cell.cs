using UnityEngine;

/// <summary>
/// Data for one map cell: image, event and movement values.
/// </summary>
public struct CELL
{
	public int		bmp;							// 画像
	public int		evt;							// イベント
	public int		move;							// 移動関連
};
