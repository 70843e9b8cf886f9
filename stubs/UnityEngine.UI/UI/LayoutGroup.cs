// Stand-in for uGUI's LayoutGroup: the base of the components that lay out their children. Plain: nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		protected LayoutGroup()
		{
		}
	}
}
