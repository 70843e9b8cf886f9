// Stand-in for the Unity engine's Transform: position, rotation and scale in a parent/child tree, with
// real arithmetic (world values follow from the parents' local ones).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1,
	}

	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion m_localRotation = new Quaternion(0f, 0f, 0f, 1f);
		internal Vector3 m_localScale = new Vector3(1f, 1f, 1f);

		internal Transform()
		{
		}

		// --- Local values ----------------------------------------------------------------------------

		internal virtual Vector3 GetLocalPosition()
		{
			return m_localPosition;
		}

		internal virtual void SetLocalPosition(Vector3 value)
		{
			m_localPosition = value;
		}

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		// --- World values ----------------------------------------------------------------------------

		public Vector3 position
		{
			get { return ReferenceEquals(m_parent, null) ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(m_parent, null) ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_parent, null) ? m_localRotation : m_parent.rotation * m_localRotation; }
			set
			{
				localRotation = ReferenceEquals(m_parent, null) ? value : Quaternion.Inverse(m_parent.rotation) * value;
			}
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// Multiplies the scales axis by axis and ignores any rotation between parent and
			// child. Unity works lossyScale out of the world matrix, so the two differ. For
			// example, take a parent scaled (2, 1, 1) and a child turned 90° about z: Unity gives
			// about (1, 2, 1), while this gives (2, 1, 1).
			get { return ReferenceEquals(m_parent, null) ? m_localScale : Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return rotation * new Vector3(0f, 0f, 1f); }
		}

		public Vector3 right
		{
			get { return rotation * new Vector3(1f, 0f, 0f); }
		}

		public Vector3 up
		{
			get { return rotation * new Vector3(0f, 1f, 0f); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = localPosition + m_localRotation * Scale(m_localScale, p);
			return ReferenceEquals(m_parent, null) ? inParent : m_parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = ReferenceEquals(m_parent, null) ? p : m_parent.InverseTransformPoint(p);
			Vector3 unrotated = Quaternion.Inverse(m_localRotation) * (inParent - localPosition);
			return InvScale(unrotated, m_localScale);
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return rotation * d;
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return Quaternion.Inverse(rotation) * d;
		}

		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 inParent = m_localRotation * Scale(m_localScale, v);
			return ReferenceEquals(m_parent, null) ? inParent : m_parent.TransformVector(inParent);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPosition, m_localRotation, m_localScale);
				return ReferenceEquals(m_parent, null) ? local : m_parent.localToWorldMatrix * local;
			}
		}

		// Multiplies by the scale, axis by axis.
		static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// Divides by the scale, axis by axis; a zero axis gives zero.
		static Vector3 InvScale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		// --- Moving ----------------------------------------------------------------------------------

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			ApplyRotation(Quaternion.Euler(eulers), relativeTo);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			ApplyRotation(Quaternion.AngleAxis(angle, axis), relativeTo);
		}

		void ApplyRotation(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = m_localRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0f)
			{
				rotation = Quaternion.LookRotation(dir, worldUp);
			}
		}

		// --- Hierarchy -------------------------------------------------------------------------------

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, m_parent))
			{
				return;
			}
			if (!ReferenceEquals(newParent, null) && newParent.IsChildOf(this))
			{
				Debug.LogError("SetParent: a transform cannot be its own ancestor (" + name + ")");
				return;
			}
			bool was = m_gameObject.activeInHierarchy;
			Vector3 worldPos = default(Vector3), worldScale = default(Vector3);
			Quaternion worldRot = default(Quaternion);
			if (worldPositionStays)
			{
				worldPos = position;
				worldRot = rotation;
				worldScale = lossyScale;
			}
			DetachFromParent();
			m_parent = newParent;
			if (!ReferenceEquals(newParent, null))
			{
				newParent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				// This uses the same axis-by-axis lossyScale, so under rotated parents the kept
				// world scale can differ from Unity's.
				m_localScale = ReferenceEquals(newParent, null) ? worldScale : InvScale(worldScale, newParent.lossyScale);
			}
			bool now = m_gameObject.activeInHierarchy;
			// Also when it stays active: scripts moved out of a tree that is being woken (a loaded scene's
			// object reparented by another's Awake) are woken here, as the engine wakes all of a scene.
			if (was != now || now)
			{
				m_gameObject.PropagateActivation(now);
			}
		}

		internal void DetachFromParent()
		{
			if (!ReferenceEquals(m_parent, null))
			{
				m_parent.m_children.Remove(this);
				m_parent = null;
			}
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_children.Count)
			{
				throw new UnityException("Transform child out of bounds");
			}
			return m_children[index];
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; !ReferenceEquals(t, null); t = t.m_parent)
			{
				if (ReferenceEquals(t, parent))
				{
					return true;
				}
			}
			return false;
		}

		// A path of child names separated by '/'; inactive children count.
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.m_children)
				{
					if (child.m_gameObject.name == part)
					{
						next = child;
						break;
					}
				}
				if (ReferenceEquals(next, null))
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		List<Transform> Siblings()
		{
			// A transform without a parent has no siblings here. GetSiblingIndex gives 0 and
			// SetSiblingIndex does nothing, whereas Unity orders a scene's root objects among
			// themselves.
			return ReferenceEquals(m_parent, null) ? null : m_parent.m_children;
		}

		public int GetSiblingIndex()
		{
			List<Transform> siblings = Siblings();
			return siblings == null ? 0 : siblings.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings();
			if (siblings == null)
			{
				return;
			}
			siblings.Remove(this);
			siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public IEnumerator GetEnumerator()
		{
			// Enumerates a snapshot of the children, so children added, removed or reordered
			// during a foreach don't show in that loop. Unity's enumerator reads the live children
			// by index.
			return m_children.ToArray().GetEnumerator();
		}

		// Used when a RectTransform replaces this transform on its GameObject.
		internal void TakeOver(Transform old)
		{
			m_localPosition = old.m_localPosition;
			m_localRotation = old.m_localRotation;
			m_localScale = old.m_localScale;
			m_parent = old.m_parent;
			if (!ReferenceEquals(m_parent, null))
			{
				int i = m_parent.m_children.IndexOf(old);
				m_parent.m_children[i] = this;
			}
			foreach (Transform child in old.m_children)
			{
				child.m_parent = this;
				m_children.Add(child);
			}
			old.m_children.Clear();
			old.m_parent = null;
		}
	}
}
