// Stand-in for uGUI's Slider: keeps its value, held between its minimum and maximum (0 and 1 unless set otherwise).
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;

		protected Slider()
		{
		}

		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float low = m_MinValue < m_MaxValue ? m_MinValue : m_MaxValue;
				float high = m_MinValue < m_MaxValue ? m_MaxValue : m_MinValue;
				m_Value = value < low ? low : (value > high ? high : value);
			}
		}
	}
}
