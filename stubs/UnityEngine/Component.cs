// Stand-in for the Unity engine's Component: a part attached to a GameObject; its lookups and messages
// forward to that GameObject.
using System;

namespace UnityEngine
{
	public partial class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return ReferenceEquals(m_gameObject, null) ? null : m_gameObject.m_transform; }
		}

		internal override bool IsDetached()
		{
			return ReferenceEquals(m_gameObject, null);
		}

		internal override string GetNameInternal()
		{
			return ReferenceEquals(m_gameObject, null) ? base.GetNameInternal() : m_gameObject.name;
		}

		internal override void SetNameInternal(string value)
		{
			if (ReferenceEquals(m_gameObject, null))
			{
				base.SetNameInternal(value);
			}
			else
			{
				m_gameObject.name = value;
			}
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		// The older engine's shortcuts to a component of the same object.
		public Animation animation
		{
			get { return m_gameObject.animation; }
		}

		public Renderer renderer
		{
			get { return m_gameObject.renderer; }
		}

		public Rigidbody rigidbody
		{
			get { return m_gameObject.rigidbody; }
		}

		public Camera camera
		{
			get { return m_gameObject.camera; }
		}

		public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			m_gameObject.BroadcastMessage(methodName, parameter, options);
		}

		internal override void OnDestroyInternal()
		{
			if (!ReferenceEquals(m_gameObject, null))
			{
				m_gameObject.m_components.Remove(this);
			}
		}
	}
}
