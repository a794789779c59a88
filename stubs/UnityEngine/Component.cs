// A stand-in for the Unity engine (not Unity's code): Component and Behaviour, the bases of what a
// GameObject holds.
namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
		}

		public Transform transform
		{
			get { return owner.transform; }
		}

		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}

		// A component is named after its GameObject.
		internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
		internal override void SetName(string value)
		{
			if (owner != null)
			{
				owner.name = value;
			}
			else
			{
				base.SetName(value);
			}
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
