// Stand-in for uGUI's LayoutElement: the sizes a child asks of its layout group; kept as set (-1 means not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// Setters only store the value, whereas uGUI's also mark the parent layout for rebuild on a
	/// change.
	/// </summary>
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] private bool m_IgnoreLayout = false;
		[SerializeField] private float m_MinWidth = -1f;
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;

		protected LayoutElement()
		{
		}

		public virtual bool ignoreLayout
		{
			get { return m_IgnoreLayout; }
			set { m_IgnoreLayout = value; }
		}

		public virtual float minWidth
		{
			get { return m_MinWidth; }
			set { m_MinWidth = value; }
		}

		public virtual float minHeight
		{
			get { return m_MinHeight; }
			set { m_MinHeight = value; }
		}

		public virtual float preferredWidth
		{
			get { return m_PreferredWidth; }
			set { m_PreferredWidth = value; }
		}

		public virtual float preferredHeight
		{
			get { return m_PreferredHeight; }
			set { m_PreferredHeight = value; }
		}
	}
}
