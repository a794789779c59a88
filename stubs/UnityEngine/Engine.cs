// A stand-in for the Unity engine (not Unity's code): Engine is not a Unity type. It is the host's
// and the tests' handle on the stand-in: scenes and prefabs to register, frames to run, input to
// give, and what happened (journal, GUI calls, objects) to read back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>One GUI.Label, GUI.Button or GUI.DrawTexture call of the last OnGUI phase.</summary>
	public sealed class GuiCall
	{
		internal GuiCall()
		{
		}

		/// <summary>"Label", "Button" or "DrawTexture": the GUI method called.</summary>
		public string Kind { get; internal set; }
		/// <summary>The rect as given (GUI space: 540 x 960, origin top-left).</summary>
		public Rect Rect { get; internal set; }
		/// <summary>The text, or the texture's name for "DrawTexture".</summary>
		public string Text { get; internal set; }
	}

	public static class Engine
	{
		// ---- registered builders and settings (kept by Reset) ----
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<int, string> layerNames = new Dictionary<int, string> { { 0, "Default" } };
		static string resourcesPath = "Resources";

		// ---- loaded objects (cleared by Reset) ----
		internal static readonly List<GameObject> objects = new List<GameObject>();          // scene objects, in creation order
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		static readonly List<string> journal = new List<string>();
		static readonly List<GuiCall> guiCalls = new List<GuiCall>();
		static List<MonoBehaviour> sceneBuild;     // while a scene builder runs: its scripts, awoken after it
		static int prefabBuild;                    // while a prefab builder runs: its objects are assets
		static bool anyDestroyed;
		static double time;
		static readonly float[] LoadProgress = { 0.3f, 0.6f, 0.9f };
		internal static uint randomState;
		internal static TouchScreenKeyboard keyboard;

		static Engine()
		{
			Reset();
		}

		/// <summary>The folder that holds the game's Resources (.bytes files and placeholders.txt).</summary>
		public static string ResourcesPath
		{
			get { return resourcesPath; }
			set
			{
				resourcesPath = value;
				Assets.Clear();
			}
		}

		/// <summary>What Application.persistentDataPath returns.</summary>
		public static string PersistentDataPath { get; set; } = "";

		/// <summary>The game time of one frame, in seconds (default 1/60).</summary>
		public static float FrameTime { get; set; } = 1f / 60f;

		/// <summary>The number of frames run since the start or the last Reset.</summary>
		public static int FrameCount { get; private set; }

		internal static float Time { get { return (float)time; } }

		/// <summary>Registers the builder of a scene: it creates the scene's objects.</summary>
		public static void RegisterScene(string name, Action build)
		{
			sceneBuilders[name] = build;
		}

		/// <summary>Registers the builder of a prefab that Resources.Load(path) returns; built once.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
		}

		/// <summary>The name LayerMask.LayerToName gives a layer.</summary>
		public static void SetLayerName(int layer, string name)
		{
			layerNames[layer] = name;
		}

		/// <summary>Loads a scene at once in place of all loaded objects (the host's start).</summary>
		public static void LoadScene(string name)
		{
			if (!sceneBuilders.ContainsKey(name))
			{
				throw new ArgumentException("No scene registered as '" + name + "'.");
			}
			ActivateScene(name, true);
		}

		/// <summary>The root objects of the loaded scenes and the roots created at runtime, in creation order.</summary>
		public static IEnumerable<GameObject> Roots
		{
			get
			{
				List<GameObject> roots = new List<GameObject>();
				foreach (GameObject go in objects)
				{
					if (!go.destroyed && go.transform.parentTransform == null)
					{
						roots.Add(go);
					}
				}
				return roots;
			}
		}

		/// <summary>Whether the object and all its parents are active (Unity's activeInHierarchy).</summary>
		public static bool IsActive(GameObject gameObject)
		{
			return gameObject.activeInHierarchy;
		}

		/// <summary>What GUI.Label, GUI.Button and GUI.DrawTexture drew in the last frame's OnGUI phase.</summary>
		public static List<GuiCall> GuiCalls
		{
			get { return guiCalls; }
		}

		/// <summary>Returns and clears what happened since the last call, one entry each.</summary>
		public static List<string> TakeJournal()
		{
			List<string> taken = new List<string>(journal);
			journal.Clear();
			return taken;
		}

		/// <summary>Sets the open keyboard's text and marks it done.</summary>
		public static void Type(string text)
		{
			if (keyboard != null)
			{
				keyboard.text = text;
				keyboard.done = true;
			}
		}

		// ---- input for the following frames (screen pixels, origin bottom-left) ----
		public static void SetMousePosition(float x, float y) { InputState.SetMouse(x, y); }
		public static void PressMouse(int button) { InputState.Queue(InputState.MouseDown, button); }
		public static void ReleaseMouse(int button) { InputState.Queue(InputState.MouseUp, button); }
		public static void PressKey(KeyCode key) { InputState.Queue(InputState.KeyPress, (int)key); }
		public static void HoldKey(KeyCode key) { InputState.Queue(InputState.KeyHold, (int)key); }
		public static void ReleaseKey(KeyCode key) { InputState.Queue(InputState.KeyRelease, (int)key); }
		public static void SetTouches(params Vector2[] positions) { InputState.SetTouches(positions); }

		/// <summary>Runs frames for that much game time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
			for (int i = 0; i < frames; i++)
			{
				Frame();
			}
		}

		/// <summary>Runs one frame: input, time, scene loads, Start, Update, coroutines, OnGUI, Destroy.</summary>
		public static void Frame()
		{
			FrameCount++;
			InputState.BeginFrame();
			time += FrameTime;

			// pending scene activations
			foreach (AsyncOperation op in pendingLoads.ToArray())
			{
				if (op.steps < 3)
				{
					op.progress = LoadProgress[op.steps++];
				}
				else if (op.allowSceneActivation)
				{
					pendingLoads.Remove(op);
					try
					{
						ActivateScene(op.sceneName, op.single);
					}
					catch (Exception e)
					{
						ReportException(e);
					}
					op.progress = 1f;
					op.isDone = true;
				}
			}

			// Start, for scripts enabled on active objects (also those added during this phase)
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started || !b.awoken || b.destroyed || !b.enabled || !b.owner.activeInHierarchy)
				{
					continue;
				}
				b.started = true;
				if (b.startMessage is Action start)
				{
					Call(start);
				}
				else if (b.startMessage is Func<IEnumerator> startRoutine)
				{
					IEnumerator routine = null;
					try
					{
						routine = startRoutine();
					}
					catch (Exception e)
					{
						ReportException(e);
					}
					if (routine != null)
					{
						b.StartCoroutine(routine);
					}
				}
			}

			// Update
			int count = behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.updateMessage != null && b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy)
				{
					Call(b.updateMessage);
				}
			}

			// coroutines
			count = behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.coroutines.Count == 0 || b.destroyed)
				{
					continue;
				}
				if (!b.owner.activeInHierarchy)
				{
					b.StopAllCoroutinesNow();
					continue;
				}
				foreach (Coroutine c in b.coroutines.ToArray())
				{
					if (!c.done && Ready(c))
					{
						Step(b, c);
					}
				}
			}

			// OnGUI, once
			guiCalls.Clear();
			count = behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.guiMessage != null && b.started && !b.destroyed && b.enabled && b.owner.activeInHierarchy)
				{
					GUI.color = Color.white;
					Call(b.guiMessage);
				}
			}

			// deferred Destroy
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
			Compact();
		}

		/// <summary>Destroys all objects and clears time, input, journal, GUI records, caches and the random seed; keeps the registered builders.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.transform.parentTransform == null)
				{
					DestroyNow(go);
				}
			}
			objects.Clear();
			behaviours.Clear();
			colliders.Clear();
			cameras.Clear();
			pendingDestroy.Clear();
			pendingLoads.Clear();
			journal.Clear();
			guiCalls.Clear();
			sceneBuild = null;
			prefabBuild = 0;
			anyDestroyed = false;
			time = 0;
			FrameCount = 0;
			randomState = 2463534242u;
			keyboard = null;
			GUI.color = Color.white;
			InputState.Clear();
			Assets.Clear();
		}

		// ---- internals ----

		internal static void Log(string line)
		{
			journal.Add(line);
		}

		internal static void Error(string message)
		{
			journal.Add("error: " + message);
		}

		internal static void ReportException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			string line = "error: " + e.GetType().Name + ": " + e.Message;
			// the first stack line, skipping frames inside the .NET library (List.get_Item ...)
			string[] stack = (e.StackTrace ?? "").Split('\n');
			string where = stack[0].Trim();
			foreach (string frame in stack)
			{
				if (!frame.Trim().StartsWith("at System."))
				{
					where = frame.Trim();
					break;
				}
			}
			if (where.Length > 0)
			{
				line += " " + where;
			}
			journal.Add(line);
		}

		internal static void AddGuiCall(GuiCall call)
		{
			guiCalls.Add(call);
		}

		static void Call(Action message)
		{
			try
			{
				message();
			}
			catch (Exception e)
			{
				ReportException(e);
			}
		}

		internal static void RegisterObject(GameObject go)
		{
			if (prefabBuild > 0)
			{
				go.isAsset = true;
				return;
			}
			objects.Add(go);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = go;
			go.components.Add(c);
			if (go.isAsset)
			{
				return c;
			}
			RegisterComponent(c);
			if (c is MonoBehaviour mb)
			{
				if (sceneBuild != null)
				{
					sceneBuild.Add(mb);
				}
				else if (go.activeInHierarchy)
				{
					Awake(mb);
				}
			}
			return c;
		}

		static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				mb.BindMessages();
				behaviours.Add(mb);
			}
			else if (c is Collider2D collider)
			{
				colliders.Add(collider);
			}
			else if (c is Camera camera)
			{
				cameras.Add(camera);
			}
		}

		static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			if (mb.awakeMessage != null)
			{
				Call(mb.awakeMessage);
			}
		}

		// After SetActive or a new parent: wake the scripts that became active, stop the coroutines
		// of those that became inactive.
		internal static void HierarchyChanged(GameObject go)
		{
			if (go.isAsset || go.destroyed)
			{
				return;
			}
			List<MonoBehaviour> found = new List<MonoBehaviour>();
			bool active = go.activeInHierarchy;
			CollectScripts(go.transform, found, active);
			foreach (MonoBehaviour mb in found)
			{
				if (!active)
				{
					mb.StopAllCoroutinesNow();
				}
				else if (sceneBuild == null && !mb.awoken && !mb.destroyed && mb.owner.activeInHierarchy)
				{
					Awake(mb);
				}
			}
		}

		static void CollectScripts(Transform t, List<MonoBehaviour> found, bool activeOnly)
		{
			if (activeOnly && !t.owner.activeSelf)
			{
				return;
			}
			foreach (Component c in t.owner.components)
			{
				if (c is MonoBehaviour mb)
				{
					found.Add(mb);
				}
			}
			foreach (Transform child in t.children)
			{
				CollectScripts(child, found, activeOnly);
			}
		}

		internal static GameObject FindActive(string name)
		{
			foreach (GameObject go in objects)
			{
				if (!go.destroyed && go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// ---- scenes ----

		internal static AsyncOperation LoadAsync(string name, bool single)
		{
			if (!sceneBuilders.ContainsKey(name))
			{
				Error("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			op.sceneName = name;
			op.single = single;
			pendingLoads.Add(op);
			return op;
		}

		static void ActivateScene(string name, bool single)
		{
			if (single)
			{
				foreach (GameObject go in objects.ToArray())
				{
					if (!go.destroyed && go.transform.parentTransform == null)
					{
						DestroyNow(go);
					}
				}
				Compact();
			}
			List<MonoBehaviour> built = new List<MonoBehaviour>();
			List<MonoBehaviour> outer = sceneBuild;
			sceneBuild = built;
			try
			{
				sceneBuilders[name]();
			}
			finally
			{
				sceneBuild = outer;
			}
			foreach (MonoBehaviour mb in built)
			{
				if (!mb.awoken && !mb.destroyed && mb.owner.activeInHierarchy)
				{
					Awake(mb);
				}
			}
		}

		internal static GameObject BuildPrefab(Func<GameObject> build)
		{
			prefabBuild++;
			try
			{
				return build();
			}
			finally
			{
				prefabBuild--;
			}
		}

		// ---- coroutines ----

		static bool Ready(Coroutine c)
		{
			if (c.lastFrame == FrameCount)
			{
				return false;
			}
			if (c.waitFor is WaitForSeconds)
			{
				return time >= c.resumeTime - 1e-6;
			}
			if (c.waitFor is AsyncOperation op)
			{
				return op.isDone;
			}
			return true;
		}

		internal static void Step(MonoBehaviour owner, Coroutine c)
		{
			c.lastFrame = FrameCount;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				ReportException(e);
				more = false;
			}
			if (c.done)
			{
				return;     // stopped during the step (its object was deactivated)
			}
			if (!more)
			{
				c.done = true;
				owner.coroutines.Remove(c);
				return;
			}
			c.waitFor = c.routine.Current;
			if (c.waitFor is WaitForSeconds wait)
			{
				c.resumeTime = time + wait.seconds;
			}
		}

		// ---- destroying ----

		internal static void DeferDestroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed || pendingDestroy.Contains(obj))
			{
				return;
			}
			if ((obj as GameObject)?.isAsset == true || (obj as Component)?.owner.isAsset == true)
			{
				Error("Destroying assets is not permitted to avoid data loss.");
			}
			else
			{
				pendingDestroy.Add(obj);
			}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			if (obj is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					DestroyNow(child.owner);
				}
				foreach (Component c in go.components)
				{
					c.destroyed = true;
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutinesNow();
					}
				}
				Transform parent = go.transform.parentTransform;
				if (parent != null)
				{
					parent.children.Remove(go.transform);
				}
				go.destroyed = true;
				anyDestroyed = true;
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					return;     // Unity refuses to destroy a Transform
				}
				c.owner.components.Remove(c);
				c.destroyed = true;
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutinesNow();
				}
				anyDestroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Compact()
		{
			if (!anyDestroyed)
			{
				return;
			}
			anyDestroyed = false;
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(o => o.destroyed);
			colliders.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null)
			{
				throw new NotSupportedException("The stand-in instantiates GameObjects only.");
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			GameObject copy = CloneTree(source, null, map, made);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component from && !(from is Transform))
				{
					CopyFields(from, (Component)pair.Value, map);
				}
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPos = position;
			copy.transform.localRot = rotation;

			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in made)
			{
				RegisterObject(go);
				if (go.isAsset)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					if (!(c is Transform))
					{
						RegisterComponent(c);
					}
					if (c is MonoBehaviour mb)
					{
						scripts.Add(mb);
					}
				}
			}
			foreach (MonoBehaviour mb in scripts)
			{
				if (sceneBuild != null)
				{
					sceneBuild.Add(mb);
				}
				else if (!mb.awoken && !mb.destroyed && mb.owner.activeInHierarchy)
				{
					Awake(mb);
				}
			}
			return copy;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> made)
		{
			GameObject go = new GameObject(source.name, false);
			made.Add(go);
			go.activeSelf = source.activeSelf;
			go.layer = source.layer;
			Transform from = source.transform, to = go.transform;
			to.localPos = from.localPos;
			to.localRot = from.localRot;
			to.localScl = from.localScl;
			if (parent != null)
			{
				to.parentTransform = parent;
				parent.children.Add(to);
			}
			map[source] = go;
			map[from] = to;
			foreach (Component c in source.components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.owner = go;
				go.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in from.children)
			{
				CloneTree(child.owner, to, map, made);
			}
			return go;
		}

		// Engine components are copied whole; the game's scripts by their public fields (what Unity
		// serializes). References into the copied tree point at the copy; arrays and lists are copied.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
				{
					continue;   // its run state (messages, coroutines) belongs to each object
				}
				bool engineType = t.Assembly == engine;
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (f.IsLiteral || (!engineType && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false))))
					{
						continue;
					}
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
				{
					for (int i = 0; i < copy.Length; i++)
					{
						copy.SetValue(MapValue(copy.GetValue(i), map), i);
					}
				}
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
				{
					copy.Add(MapValue(item, map));
				}
				return copy;
			}
			return value;
		}
	}
}
