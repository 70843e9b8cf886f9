// Stand-in for uGUI's GridLayoutGroup: a layout group of a grid of cells; keeps its cell size and spacing.
namespace UnityEngine.UI
{
	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing = new Vector2(0f, 0f);

		protected GridLayoutGroup()
		{
		}

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}
}
