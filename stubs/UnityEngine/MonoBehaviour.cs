// A stand-in for the Unity engine (not Unity's code): MonoBehaviour, the base of the game's scripts,
// with its messages (Awake, Start, Update, OnGUI) found by reflection, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal Action awakeMessage, updateMessage, guiMessage;
		internal Delegate startMessage;     // Action, or Func<IEnumerator> for an IEnumerator Start
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!owner.activeInHierarchy)
			{
				Engine.Error("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(routine);
			coroutines.Add(c);
			Engine.Step(this, c);
			return c;
		}

		/// <summary>Starts the coroutine method of that name (public or private) of this script.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = FindMessage(GetType(), methodName);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Engine.Error("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine;
			try
			{
				routine = (IEnumerator)method.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException);
				return null;
			}
			return StartCoroutine(routine);
		}

		internal void StopAllCoroutinesNow()
		{
			foreach (Coroutine c in coroutines)
			{
				c.done = true;
			}
			coroutines.Clear();
		}

		// The most derived declaration of a parameterless instance method, public or private.
		internal static MethodInfo FindMessage(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags))
				{
					if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
					{
						return m;
					}
				}
			}
			return null;
		}

		static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

		internal void BindMessages()
		{
			Type type = GetType();
			if (!messageCache.TryGetValue(type, out MethodInfo[] found))
			{
				found = new MethodInfo[] { FindMessage(type, "Awake"), FindMessage(type, "Start"), FindMessage(type, "Update"), FindMessage(type, "OnGUI") };
				messageCache[type] = found;
			}
			awakeMessage = Bind(found[0]);
			updateMessage = Bind(found[2]);
			guiMessage = Bind(found[3]);
			MethodInfo start = found[1];
			if (start != null && start.ReturnType == typeof(IEnumerator))
			{
				startMessage = Delegate.CreateDelegate(typeof(Func<IEnumerator>), this, start);
			}
			else
			{
				startMessage = Bind(start);
			}
		}

		Action Bind(MethodInfo m)
		{
			if (m == null || m.ReturnType != typeof(void))
			{
				return null;
			}
			return (Action)Delegate.CreateDelegate(typeof(Action), this, m);
		}
	}

	/// <summary>A running coroutine, as StartCoroutine returns it.</summary>
	public sealed class Coroutine
	{
		internal readonly IEnumerator routine;
		internal object waitFor;        // null, WaitForSeconds or AsyncOperation
		internal double resumeTime;     // for WaitForSeconds
		internal int lastFrame;         // the frame of the last step: no second step in one frame
		internal bool done;

		internal Coroutine(IEnumerator routine)
		{
			this.routine = routine;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
