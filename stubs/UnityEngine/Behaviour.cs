// Stand-in for the Unity engine's Behaviour: a component that can be enabled and disabled; enabling a
// script on an active object calls its OnEnable, disabling it its OnDisable.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (ReferenceEquals(mb, null) || m_destroyed || ReferenceEquals(m_gameObject, null) || !m_gameObject.activeInHierarchy)
				{
					return;
				}
				if (value)
				{
					mb.ActivateInternal();
				}
				else
				{
					mb.DisableInternal();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_enabled && !ReferenceEquals(m_gameObject, null) && m_gameObject.activeInHierarchy; }
		}
	}
}
