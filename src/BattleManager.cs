/*
 * Empty MonoBehaviour for the battle scene; Start and Update do nothing.
 */
using UnityEngine;


/// <summary>
/// シーン「BattleScene」で使用される処理の管理
/// </summary>
public class BattleManager : MonoBehaviour
{
	void Start ()
	{
	}
	
	void Update ()
	{
	}
}
