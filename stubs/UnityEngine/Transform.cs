// Stand-in for UnityEngine (Unity 4 API): transforms. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	// The world pose composes the parents' position, rotation and scale.
	public sealed class Transform : Component
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();
		Vector3 localPos = Vector3.zero;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal Transform()
		{
		}

		// Setting the parent keeps the world position, rotation and (roughly) scale.
		public Transform parent
		{
			get => parentTransform;
			set
			{
				if (value == parentTransform || destroyed)
				{
					return;
				}
				for (Transform t = value; t != null; t = t.parentTransform)
				{
					if (t == this)
					{
						return;
					}
				}
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				AttachTo(value);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScl = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
				Engine.Refresh(gameObject);
			}
		}

		static float Divide(float a, float b) => b == 0f ? 0f : a / b;

		// Changes the parent without keeping the world pose or sending messages.
		internal void AttachTo(Transform value)
		{
			if (parentTransform != null)
			{
				parentTransform.children.Remove(this);
			}
			parentTransform = value;
			if (value != null)
			{
				value.children.Add(this);
			}
		}

		internal Transform GetChildAt(int index) => children[index];

		public int childCount => children.Count;

		// A direct child by name; "a/b" walks down.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public Vector3 localPosition
		{
			get => localPos;
			set => localPos = value;
		}

		public Quaternion localRotation
		{
			get => localRot;
			set => localRot = Quaternion.Normalized(value);
		}

		public Vector3 localScale
		{
			get => localScl;
			set => localScl = value;
		}

		public Vector3 position
		{
			get => parentTransform != null ? parentTransform.TransformPoint(localPos) : localPos;
			set => localPos = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value;
		}

		public Quaternion rotation
		{
			get => parentTransform != null ? parentTransform.rotation * localRot : localRot;
			set
			{
				Quaternion q = Quaternion.Normalized(value);
				localRot = parentTransform != null ? Quaternion.Normalized(Quaternion.Inverse(parentTransform.rotation) * q) : q;
			}
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		public Vector3 forward
		{
			get => rotation * Vector3.forward;
			set => rotation = Quaternion.LookRotation(value);
		}

		public Vector3 right => rotation * Vector3.right;

		/// <summary>
		/// Internal here, so game code cannot read it; Unity's Transform.lossyScale is public
		/// (read-only).
		/// </summary>
		internal Vector3 lossyScale => parentTransform != null ? Vector3.Scale(parentTransform.lossyScale, localScl) : localScl;

		// Turns about the object's own axes (z, then x, then y), as Unity's default Space.Self.
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		// Points forward at the target, keeping the world up as up.
		public void LookAt(Transform target)
		{
			Vector3 dir = target.position - position;
			if (dir != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(dir, Vector3.up);
			}
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform != null ? parentTransform.TransformPoint(inParent) : inParent;
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = parentTransform != null ? parentTransform.InverseTransformPoint(p) : p;
			Vector3 v = Quaternion.Inverse(localRot) * (inParent - localPos);
			return new Vector3(Divide(v.x, localScl.x), Divide(v.y, localScl.y), Divide(v.z, localScl.z));
		}
	}
}
