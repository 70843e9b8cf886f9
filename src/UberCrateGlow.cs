using UnityEngine;

public class UberCrateGlow : MonoBehaviour
{
	private Animation m_Animation;

	public AnimationCurve m_alphaCurve = new AnimationCurve();
	public Renderer[] m_glowObjects;

	void Awake()
	{
		m_Animation = GetComponent<Animation>();
	}

	void LateUpdate()
	{
		if(m_Animation != null)
		{
			// Find the current animation time!
			float animTime = 0;
			// The normalised time is taken from the last enabled state. With no clip playing, the
			// time stays 0 and the glow is hidden.
			if(m_Animation.isPlaying)
			{
				foreach (AnimationState state in m_Animation) 
				{
					if(state.enabled)
						animTime = state.normalizedTime;
				}
			}
			
			// Evaluate the curve to get the current alpha
			float alpha  = 0.0f;
			// Alpha is zero at exactly 0 and 1 and outside that range, so a looping clip past 1
			// shows no glow.
			if(animTime > 0 && animTime < 1)
			{
				alpha = m_alphaCurve.Evaluate(animTime);
				alpha = Mathf.Clamp01(alpha);
			}
			
			// Set the alpha of the glow objects
			for(int i = 0; i < m_glowObjects.Length; i++)
			{
				Color c = Color.white;
				c.a = alpha;
				m_glowObjects[i].material.SetColor("_Color", c);
			}
		}
	}
}
