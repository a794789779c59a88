// A stand-in for the Unity engine (not Unity's code): GameObject, a named object holding a Transform
// and other components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isAsset;      // part of a prefab: in no scene, gets no messages
		readonly Transform trans;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			trans = new Transform();
			trans.owner = this;
			components.Add(trans);
			if (register)
			{
				Engine.RegisterObject(this);
			}
		}

		public Transform transform
		{
			get { return trans; }
		}

		public int layer { get; set; }

		internal bool activeInHierarchy
		{
			get
			{
				for (Transform t = trans; t != null; t = t.parentTransform)
				{
					if (!t.owner.activeSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value)
			{
				return;
			}
			activeSelf = value;
			Engine.HierarchyChanged(this);
		}

		/// <summary>The first active object of that name in the loaded scenes, or null.</summary>
		public static GameObject Find(string name)
		{
			return Engine.FindActive(name);
		}
	}
}
