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
			set { m_localRotation = CoreMath.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return CoreMath.ToEuler(m_localRotation); }
			set { m_localRotation = CoreMath.Euler(value); }
		}

		// --- World values ----------------------------------------------------------------------------

		public Vector3 position
		{
			get { return ReferenceEquals(m_parent, null) ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = ReferenceEquals(m_parent, null) ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(m_parent, null) ? m_localRotation : CoreMath.Mul(m_parent.rotation, m_localRotation); }
			set
			{
				localRotation = ReferenceEquals(m_parent, null) ? value : CoreMath.Mul(CoreMath.Inverse(m_parent.rotation), value);
			}
		}

		public Vector3 eulerAngles
		{
			get { return CoreMath.ToEuler(rotation); }
			set { rotation = CoreMath.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return ReferenceEquals(m_parent, null) ? m_localScale : CoreMath.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward
		{
			get { return CoreMath.Rotate(rotation, new Vector3(0f, 0f, 1f)); }
		}

		public Vector3 right
		{
			get { return CoreMath.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
		}

		public Vector3 up
		{
			get { return CoreMath.Rotate(rotation, new Vector3(0f, 1f, 0f)); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 inParent = CoreMath.Add(localPosition, CoreMath.Rotate(m_localRotation, CoreMath.Scale(m_localScale, p)));
			return ReferenceEquals(m_parent, null) ? inParent : m_parent.TransformPoint(inParent);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 inParent = ReferenceEquals(m_parent, null) ? p : m_parent.InverseTransformPoint(p);
			Vector3 unrotated = CoreMath.Rotate(CoreMath.Inverse(m_localRotation), CoreMath.Sub(inParent, localPosition));
			return CoreMath.InvScale(unrotated, m_localScale);
		}

		public Vector3 TransformDirection(Vector3 d)
		{
			return CoreMath.Rotate(rotation, d);
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 d)
		{
			return CoreMath.Rotate(CoreMath.Inverse(rotation), d);
		}

		public Vector3 TransformVector(Vector3 v)
		{
			Vector3 inParent = CoreMath.Rotate(m_localRotation, CoreMath.Scale(m_localScale, v));
			return ReferenceEquals(m_parent, null) ? inParent : m_parent.TransformVector(inParent);
		}

		public Vector3 InverseTransformVector(Vector3 v)
		{
			Vector3 inParent = ReferenceEquals(m_parent, null) ? v : m_parent.InverseTransformVector(v);
			return CoreMath.InvScale(CoreMath.Rotate(CoreMath.Inverse(m_localRotation), inParent), m_localScale);
		}

		public Matrix4x4 localToWorldMatrix
		{
			get { return ToMatrix(LocalToWorld()); }
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return ToMatrix(Invert(LocalToWorld())); }
		}

		// Row-major 4x4: parent's matrix times TRS(local).
		float[] LocalToWorld()
		{
			Quaternion q = m_localRotation;
			Vector3 s = m_localScale;
			Vector3 t = localPosition;
			Vector3 cx = CoreMath.Mul(CoreMath.Rotate(q, new Vector3(1f, 0f, 0f)), s.x);
			Vector3 cy = CoreMath.Mul(CoreMath.Rotate(q, new Vector3(0f, 1f, 0f)), s.y);
			Vector3 cz = CoreMath.Mul(CoreMath.Rotate(q, new Vector3(0f, 0f, 1f)), s.z);
			float[] local =
			{
				cx.x, cy.x, cz.x, t.x,
				cx.y, cy.y, cz.y, t.y,
				cx.z, cy.z, cz.z, t.z,
				0f, 0f, 0f, 1f,
			};
			if (ReferenceEquals(m_parent, null))
			{
				return local;
			}
			float[] p = m_parent.LocalToWorld();
			float[] r = new float[16];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					float sum = 0f;
					for (int k = 0; k < 4; k++)
					{
						sum += p[i * 4 + k] * local[k * 4 + j];
					}
					r[i * 4 + j] = sum;
				}
			}
			return r;
		}

		// Inverse of an affine matrix (3x3 part by cofactors).
		static float[] Invert(float[] m)
		{
			float a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], h = m[9], i = m[10];
			float det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
			float inv = det != 0f ? 1f / det : 0f;
			float[] r = new float[16];
			r[0] = (e * i - f * h) * inv; r[1] = (c * h - b * i) * inv; r[2] = (b * f - c * e) * inv;
			r[4] = (f * g - d * i) * inv; r[5] = (a * i - c * g) * inv; r[6] = (c * d - a * f) * inv;
			r[8] = (d * h - e * g) * inv; r[9] = (b * g - a * h) * inv; r[10] = (a * e - b * d) * inv;
			for (int row = 0; row < 3; row++)
			{
				r[row * 4 + 3] = -(r[row * 4] * m[3] + r[row * 4 + 1] * m[7] + r[row * 4 + 2] * m[11]);
			}
			r[15] = 1f;
			return r;
		}

		static Matrix4x4 ToMatrix(float[] m)
		{
			Matrix4x4 r = new Matrix4x4();
			r.m00 = m[0]; r.m01 = m[1]; r.m02 = m[2]; r.m03 = m[3];
			r.m10 = m[4]; r.m11 = m[5]; r.m12 = m[6]; r.m13 = m[7];
			r.m20 = m[8]; r.m21 = m[9]; r.m22 = m[10]; r.m23 = m[11];
			r.m30 = m[12]; r.m31 = m[13]; r.m32 = m[14]; r.m33 = m[15];
			return r;
		}

		// --- Moving ----------------------------------------------------------------------------------

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position = CoreMath.Add(position, relativeTo == Space.Self ? TransformDirection(translation) : translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
		{
			ApplyRotation(CoreMath.Euler(eulers), relativeTo);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			ApplyRotation(CoreMath.AngleAxis(angle, axis), relativeTo);
		}

		void ApplyRotation(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = CoreMath.Mul(m_localRotation, q);
			}
			else
			{
				rotation = CoreMath.Mul(q, rotation);
			}
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, new Vector3(0f, 1f, 0f));
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = CoreMath.Sub(worldPosition, position);
			if (CoreMath.Dot(dir, dir) > 0f)
			{
				rotation = CoreMath.LookRotation(dir, worldUp);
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
				m_localScale = ReferenceEquals(newParent, null) ? worldScale : CoreMath.InvScale(worldScale, newParent.lossyScale);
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

		public void DetachChildren()
		{
			foreach (Transform child in m_children.ToArray())
			{
				child.SetParent(null, true);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.m_parent, null))
				{
					t = t.m_parent;
				}
				return t;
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
