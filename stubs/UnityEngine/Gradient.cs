// Stand-in for the Unity engine's Gradient: colour keys and alpha keys over [0, 1], blended
// linearly between keys and held at the end keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
				else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
				else
				{
					int i = 1;
					while (m_ColorKeys[i].time < time) i++;
					GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
					float t = (time - k0.time) / (k1.time - k0.time);
					c = Color.Lerp(k0.color, k1.color, t);
				}
			}
			float alpha = 1f;
			int m = m_AlphaKeys.Length;
			if (m > 0)
			{
				if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
				else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
				else
				{
					int i = 1;
					while (m_AlphaKeys[i].time < time) i++;
					GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
					float t = (time - k0.time) / (k1.time - k0.time);
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, t);
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
