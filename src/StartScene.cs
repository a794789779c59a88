/*
 * Shows a loading screen while the "Main" scene loads in the background. Start runs as a coroutine
 * that places a counter and three sprites, begins LoadLevelAsync, and updates the counter each
 * frame until loading finishes.
 */
using UnityEngine;
using System.Collections;

public class StartScene : MonoBehaviour {
	private AsyncOperation async;

	IEnumerator Start()
	{
		var num = new NumSPT(gameObject);
		num.Ready("num4");
		num.SetOrder(26);
		var pos = new Vector2(5.85f, 1.13f);
		var size = new Vector2(0.22f, 0.3f);

		var g = new GameObject[3];
		for(int i = 0; i < 3; ++i)
		{
			g[i] = new GameObject("Load");
			g[i].transform.parent = gameObject.transform;
		}
		Sprite[] sprite = Resources.LoadAll<Sprite>("System/load");
		C.SetObject(g[0], sprite[0], 4.4f, 1.2f, 26, true);
		C.SetObject(g[1], sprite[1], 6.15f, 1.13f, 26, true);

		Sprite sprite1 = Resources.Load<Sprite>("Enemy/rabbit");
		C.SetObject(g[2], sprite1, 5f, -1f, 26, true);

		async = Application.LoadLevelAsync("Main");

		while(!async.isDone)
		{
			// progress runs from 0 to 1, so the counter shows 0 to 60; a progress of 0.5 shows 30.
			num.SetNumRight((int)(async.progress * 60), pos, size);
			yield return new WaitForSeconds(0);
		}
		yield return async;
	}
}
