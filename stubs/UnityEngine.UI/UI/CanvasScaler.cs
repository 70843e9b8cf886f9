// Stand-in for uGUI's CanvasScaler: keeps the reference resolution the canvas is scaled against.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

		protected CanvasScaler()
		{
		}

		public Vector2 referenceResolution
		{
			get { return m_ReferenceResolution; }
			set { m_ReferenceResolution = value; }
		}
	}
}
