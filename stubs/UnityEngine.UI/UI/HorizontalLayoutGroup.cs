// Stand-in for uGUI's HorizontalLayoutGroup: a layout group of one row.
namespace UnityEngine.UI
{
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected HorizontalLayoutGroup()
		{
		}
	}
}
