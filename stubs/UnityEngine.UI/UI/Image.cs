// Stand-in for uGUI's Image: a graphic showing a sprite; it keeps its sprite, type and fill amount and draws nothing.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private float m_FillAmount = 1f;

		protected Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
				{
					return;
				}
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			set
			{
				if (m_Type == value)
				{
					return;
				}
				m_Type = value;
				SetVerticesDirty();
			}
		}

		// Kept between 0 and 1.
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				float clamped = value < 0f ? 0f : (value > 1f ? 1f : value);
				if (m_FillAmount == clamped)
				{
					return;
				}
				m_FillAmount = clamped;
				SetVerticesDirty();
			}
		}
	}
}
