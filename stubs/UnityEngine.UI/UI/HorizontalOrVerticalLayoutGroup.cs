// Stand-in for uGUI's HorizontalOrVerticalLayoutGroup: a layout group of one row or column; keeps its spacing.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing = 0f;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}
}
