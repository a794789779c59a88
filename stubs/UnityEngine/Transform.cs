// A stand-in for the Unity engine (not Unity's code): Transform, the position, rotation and scale of
// a GameObject in a parent/child hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Vector3 localPos;
		internal Quaternion localRot = Quaternion.identity;
		internal Vector3 localScl = new Vector3(1f, 1f, 1f);
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform()
		{
		}

		/// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (value == parentTransform)
				{
					return;
				}
				Vector3 worldPos = position;
				Quaternion worldRot = rotation;
				Vector3 worldScale = lossyScale;
				if (parentTransform != null)
				{
					parentTransform.children.Remove(this);
				}
				parentTransform = value;
				if (value == null)
				{
					localPos = worldPos;
					localRot = worldRot;
					localScl = worldScale;
				}
				else
				{
					value.children.Add(this);
					localPos = value.InverseTransformPoint(worldPos);
					localRot = Quaternion.Multiply(Quaternion.Inverse(value.rotation), worldRot);
					localScl = Vector3.Divide(worldScale, value.lossyScale);
				}
				Engine.HierarchyChanged(owner);
			}
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value; }
		}

		/// <summary>The local rotation as angles in degrees (0..360), applied z, then x, then y.</summary>
		public Vector3 localEulerAngles
		{
			get { return Quaternion.ToEuler(localRot); }
			set { localRot = Quaternion.FromEuler(value); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>The first direct child of that name (active or not), or null.</summary>
		public Transform FindChild(string name)
		{
			foreach (Transform child in children)
			{
				if (child.owner.name == name)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Unity's Transform has public rotation, lossyScale, TransformPoint and
		/// InverseTransformPoint, and rotation can be set. Here all four are internal and rotation
		/// is read-only.
		/// </summary>
		internal Quaternion rotation
		{
			get { return parentTransform == null ? localRot : Quaternion.Multiply(parentTransform.rotation, localRot); }
		}

		/// <summary>
		/// Scales are multiplied component-wise up the parents, ignoring rotation. Unity derives
		/// lossyScale from the world matrix, so the results differ under a rotated, unevenly scaled
		/// parent.
		/// </summary>
		internal Vector3 lossyScale
		{
			get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
		}

		internal Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = Vector3.Add(localPos, Quaternion.Rotate(localRot, Vector3.Scale(localScl, point)));
			return parentTransform == null ? p : parentTransform.TransformPoint(p);
		}

		internal Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
			p = Quaternion.Rotate(Quaternion.Inverse(localRot), Vector3.Subtract(p, localPos));
			return Vector3.Divide(p, localScl);
		}
	}
}
