// Stand-in for uGUI's Text: a graphic showing a string; it keeps the string and draws nothing.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;

		protected Text()
		{
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string newText = value ?? string.Empty;
				if (m_Text == newText)
				{
					return;
				}
				m_Text = newText;
				SetVerticesDirty();
			}
		}
	}
}
