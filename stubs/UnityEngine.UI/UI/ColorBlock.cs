// Stand-in for uGUI's ColorBlock: the tints a Selectable takes in each of its states.
namespace UnityEngine.UI
{
	/// <summary>
	/// Has no pressed colour or colour multiplier, unlike uGUI's ColorBlock, which keeps both.
	/// </summary>
	public struct ColorBlock
	{
		private Color m_NormalColor;
		private Color m_HighlightedColor;
		private Color m_DisabledColor;
		private float m_FadeDuration;

		public Color normalColor
		{
			get { return m_NormalColor; }
			set { m_NormalColor = value; }
		}

		public Color highlightedColor
		{
			get { return m_HighlightedColor; }
			set { m_HighlightedColor = value; }
		}

		public Color disabledColor
		{
			get { return m_DisabledColor; }
			set { m_DisabledColor = value; }
		}

		public float fadeDuration
		{
			get { return m_FadeDuration; }
			set { m_FadeDuration = value; }
		}

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block = new ColorBlock();
				block.m_NormalColor = new Color(1f, 1f, 1f, 1f);
				block.m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
				block.m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
				block.m_FadeDuration = 0.1f;
				return block;
			}
		}
	}
}
