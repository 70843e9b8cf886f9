// Stand-in for uGUI's RaycastResult: one UI object a pointer raycast hit.
namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
			set { m_GameObject = value; }
		}
	}
}
