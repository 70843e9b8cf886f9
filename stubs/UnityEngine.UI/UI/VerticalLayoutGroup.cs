// Stand-in for uGUI's VerticalLayoutGroup: a layout group of one column.
namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected VerticalLayoutGroup()
		{
		}
	}
}
