/*
 * Each frame syncs the Bloom and colour-grading components and the multi-effect permits with the
 * performance settings, writing only when a value changes. Colour grading also needs a player in
 * melee mode, and masked blur follows whether force touch is active.
 */
using UnityEngine;

public class PostEffectEnabler : MonoBehaviour
{
	ChromaticaStudio m_chromatica;
	Bloom m_bloom;
	PTMultiPostFX m_multifx;

	void Awake()
	{
		m_chromatica = GetComponent<ChromaticaStudio>();
		m_bloom = GetComponent<Bloom>();
		m_multifx = GetComponent<PTMultiPostFX>();
	}

	void Update()
	{
		// The standalone components query the settings with false, while the multi-effect permits
		// pass whether the game is outside play.
		bool bMainMenu = !Global.IsInGame();

		if(m_bloom != null)
		{
			bool bBloomEnabled = PerformanceManager.BloomEnabled(false);
			if(bBloomEnabled != m_bloom.enabled)
			{
				m_bloom.enabled = bBloomEnabled;
			}
		}

		if(m_chromatica != null)
		{
			bool bColorGradingEnabled = PerformanceManager.ColorGradingEnabled(false);

			if(Game.GetInstance() != null && Game.GetInstance().GetPlayer() != null)
			{
				bColorGradingEnabled &= Game.GetInstance().GetPlayer ().IsInMeleeMode();
			}
			else
			{
				// With no game or no player, colour grading stays off.
				bColorGradingEnabled = false;
			}

			if(bColorGradingEnabled != m_chromatica.enabled)
			{
				m_chromatica.enabled = bColorGradingEnabled;
			}
		}

		if(m_multifx != null)
		{
			// Update Bloom
			if(m_multifx.IsPermitted(PTPostFX.Bloom) != PerformanceManager.BloomEnabled(bMainMenu))
			{
				m_multifx.PermitEffect(PTPostFX.Bloom, PerformanceManager.BloomEnabled(bMainMenu));
			}

			if (m_multifx.IsPermitted (PTPostFX.MaskedBlur) != ForceTouchProcessor.ForceTouchActive)
			{
				m_multifx.PermitEffect(PTPostFX.MaskedBlur, ForceTouchProcessor.ForceTouchActive);
			}

			// Update Color Grading
			if(m_multifx.IsPermitted(PTPostFX.LUT) != PerformanceManager.ColorGradingEnabled(bMainMenu))
			{
				m_multifx.PermitEffect(PTPostFX.LUT, PerformanceManager.ColorGradingEnabled(bMainMenu));
			}
		}
	}
}
