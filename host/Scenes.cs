// The host's scene builders: what Unity's scene files and prefabs would hold for the game in src/.
// Engine scene files are not written; these builders make the same objects, with the names,
// components and values that the code expects.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class Scenes
{
	/// <summary>The scene the host loads first.</summary>
	public const string Boot = "Start";

	/// <summary>The layer of the enemies' polygon prefabs, named "ArrowZone".</summary>
	public const int ArrowZoneLayer = 8;

	public static void Register()
	{
		Engine.SetLayerName(ArrowZoneLayer, "ArrowZone");
		Engine.RegisterScene(Boot, BuildBoot);
		Engine.RegisterScene("Main", BuildMain);
		Engine.RegisterScene("Battle", BuildBattle);
		Engine.RegisterScene("Test", BuildTest);

		Engine.RegisterPrefab("Prefabs/Game", BuildGame);
		Engine.RegisterPrefab("Prefabs/Main Camera", BuildCamera);
		Engine.RegisterPrefab("Prefabs/GameBow/Arrow", BuildArrow);
		Engine.RegisterPrefab("Prefabs/Enemy/boss_right", () => BuildPolygon("boss_right", "Enemy/boss"));
		Engine.RegisterPrefab("Prefabs/Enemy/boss_left", () => BuildPolygon("boss_left", "Enemy/boss"));
		// Each enemy picture of the placeholder list has its hit polygon prefab of the same name.
		foreach (string name in EnemyNames())
		{
			string enemy = name;
			Engine.RegisterPrefab("Prefabs/Enemy/" + enemy, () => BuildPolygon(enemy, "Enemy/" + enemy));
		}
	}

	// ---- scenes ----

	static void BuildBoot()
	{
		BuildCamera();
		new GameObject("StartScene").AddComponent<StartScene>();
	}

	static void BuildMain()
	{
		BuildCamera();
		BuildGame();

		GameObject main = new GameObject("Main");
		main.AddComponent<Rpg>();
		GameObject pad = Child(main, "GamePad", 0f, 0f);
		pad.AddComponent<Pad>();
		AddPad(pad, "Pad_Up", 1.2f, -0.8f);
		AddPad(pad, "Pad_Right", 2.0f, -1.6f);
		AddPad(pad, "Pad_Down", 1.2f, -2.4f);
		AddPad(pad, "Pad_Left", 0.4f, -1.6f);
		AddPad(pad, "Pad_A", 5.9f, -1.3f);
		AddPad(pad, "Pad_B", 4.8f, -2.1f);
		AddPad(pad, "Pad_Menu", 3.5f, -0.6f);
	}

	static void BuildBattle()
	{
		GameObject battle = new GameObject("Battle");

		GameObject bow = Child(battle, "GameBow", 3.5f, -1.3f);
		bow.transform.localEulerAngles = new Vector3(0f, 0f, 270f);
		bow.AddComponent<GameBow>();
		Child(bow, "Bow", 0f, 0f).AddComponent<MeshRenderer>();
		GameObject sub = Child(bow, "Sub", 0f, 0f);
		sub.AddComponent<SpriteRenderer>();
		sub.AddComponent<CircleCollider2D>().radius = 0.6f;
		Child(bow, "String", 0f, 0f).AddComponent<SpriteRenderer>();
		Child(bow, "Skill", 0f, 0f).AddComponent<ParticleSystem>();
		GameObject arrow = Child(bow, "Arrow", 0f, 0f);
		arrow.AddComponent<MeshRenderer>();
		arrow.AddComponent<SphereCollider>();
		Child(arrow, "Skill", 0f, 0f).AddComponent<ParticleSystem>();

		GameObject shield = Child(battle, "Shield", 1.3f, -1.0f);
		shield.AddComponent<SpriteRenderer>();
		shield.AddComponent<Shield>();
		shield.AddComponent<CircleCollider2D>().radius = 0.5f;

		GameObject enemy = Child(battle, "Enemy", 3.5f, 4.5f);
		// The scene's own enemy picture, a single sprite named "rabbit": the test mode loads the
		// prefab of that name (EnemyAction.cs:284).
		Texture2D rabbit = Resources.Load<Texture2D>("Enemy/rabbit");
		enemy.AddComponent<SpriteRenderer>().sprite = Sprite.Create(rabbit, new Rect(0, 0, rabbit.width, rabbit.height), new Vector2(0.5f, 0.5f), 77.142857f);
		enemy.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
		enemy.AddComponent<Rigidbody2D>().gravityScale = 1f;
		enemy.AddComponent<EnemyAction>();
		Child(enemy, "Guard", 0f, 0f).AddComponent<SpriteRenderer>();
		GameObject weak = Child(enemy, "Weak", 0f, 0f);
		weak.AddComponent<SpriteRenderer>();
		CircleCollider2D weakCollider = weak.AddComponent<CircleCollider2D>();
		weakCollider.radius = 0.2f;
		weakCollider.isTrigger = true;
		GameObject counter = Child(enemy, "Counter", 0f, 0f);
		counter.AddComponent<SpriteRenderer>();
		BoxCollider2D counterCollider = counter.AddComponent<BoxCollider2D>();
		counterCollider.size = new Vector2(0.4f, 0.4f);
		counterCollider.isTrigger = true;
		Child(enemy, "Right", 0f, 0f).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Enemy/boss_right");
		Child(enemy, "Left", 0f, 0f).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Enemy/boss_left");

		GameObject wall = Child(battle, "Wall", 0f, 0f);
		Wall(wall, "Bottom", 0f, new Vector2(7f, 1f), new Vector2(3.5f, -0.5f));
		Wall(wall, "Left", 0f, new Vector2(1f, 20f), new Vector2(-0.5f, 5f));
		Wall(wall, "Right", 0f, new Vector2(1f, 20f), new Vector2(7.5f, 5f));

		Child(battle, "List", 0f, 0f);
		Child(battle, "Light", 0f, 0f).AddComponent<Light>();
		Child(battle, "Target", 0f, 0f).AddComponent<SpriteRenderer>();
		// Added last, so its Start follows its parts' Starts: in test mode it resets them at once
		// (Battle.cs:437, GameBow.cs:346).
		battle.AddComponent<Battle>();
	}

	static void BuildTest()
	{
		BuildCamera();
		GameObject test = new GameObject("Test");
		test.AddComponent<Rigidbody2D>();
		test.AddComponent<Test>();
	}

	// ---- prefabs and parts ----

	static GameObject BuildCamera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.transform.position = new Vector3(3.5f, 3.0f, -10f);
		camera.AddComponent<Camera>().orthographicSize = 3.5f * 16f / 9f;
		return camera;
	}

	static GameObject BuildGame()
	{
		GameObject game = new GameObject("Game");
		game.AddComponent<Game>();
		Child(game, "Blank", 0f, 0f).AddComponent<SpriteRenderer>();
		return game;
	}

	static GameObject BuildArrow()
	{
		GameObject arrow = new GameObject("Arrow");
		arrow.AddComponent<MeshRenderer>();
		arrow.AddComponent<SphereCollider>();
		Child(arrow, "Skill", 0f, 0f).AddComponent<ParticleSystem>();
		return arrow;
	}

	// The hit polygon of an enemy picture: its outline, on the ArrowZone layer.
	static GameObject BuildPolygon(string name, string picture)
	{
		GameObject obj = new GameObject(name);
		obj.layer = ArrowZoneLayer;
		Sprite sprite = Resources.Load<Sprite>(picture);
		Vector2 half = (sprite != null) ? (Vector2)sprite.bounds.extents : new Vector2(0.5f, 0.5f);
		obj.AddComponent<PolygonCollider2D>().points = new Vector2[] {
			new Vector2(-half.x, -half.y), new Vector2(half.x, -half.y),
			new Vector2(half.x, half.y), new Vector2(-half.x, half.y) };
		return obj;
	}

	static void AddPad(GameObject parent, string name, float x, float y)
	{
		GameObject pad = Child(parent, name, x, y);
		pad.AddComponent<SpriteRenderer>();
		pad.AddComponent<BoxCollider2D>().size = new Vector2(0.7f, 0.7f);
		pad.AddComponent<Pad>();
	}

	static void Wall(GameObject parent, string name, float y, Vector2 size, Vector2 offset)
	{
		BoxCollider2D box = Child(parent, name, 0f, y).AddComponent<BoxCollider2D>();
		box.size = size;
		box.offset = offset;
	}

	// A child at (x, y) from its parent.
	static GameObject Child(GameObject parent, string name, float x, float y)
	{
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent.transform;
		obj.transform.localPosition = new Vector3(x, y, 0f);
		return obj;
	}

	// The enemy pictures that the placeholder list names (Enemy/<name>).
	static IEnumerable<string> EnemyNames()
	{
		string list = Path.Combine(Engine.ResourcesPath, "placeholders.txt");
		if (!File.Exists(list))
		{
			yield break;
		}
		foreach (string line in File.ReadAllLines(list))
		{
			string[] part = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
			if (part.Length >= 2 && part[0] == "sprite" && part[1].StartsWith("Enemy/"))
			{
				string name = part[1].Substring("Enemy/".Length);
				if (name != "boss_right" && name != "boss_left")
				{
					yield return name;
				}
			}
		}
	}
}
