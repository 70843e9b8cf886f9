// Stand-in for uGUI's RawImage: a graphic showing a texture through a UV rectangle; it keeps both and draws nothing.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage()
		{
		}

		public override Texture mainTexture
		{
			get { return m_Texture == null ? s_WhiteTexture : m_Texture; }
		}

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
				{
					return;
				}
				m_Texture = value;
				SetAllDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				m_UVRect = value;
				SetVerticesDirty();
			}
		}
	}
}
