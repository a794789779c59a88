using UnityEngine;

// ゲーム中のキャラ能力
public struct ABILITY
{
	public int		nHP;			// HP
	public int		nTP;			// TP
	public int		nSTR;			// STR
	public int		nTGH;			// TGH
	public int		nRES;			// RES
	public int		nSPD;			// SPD
	public int		nSPI;			// SPI
	public int		nExp;			// 経験値
};
