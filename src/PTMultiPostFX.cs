using UnityEngine;

/// <summary>
/// The post effect stack of a camera: the effects the level's config uses, the ones the settings
/// permit, and where the masked blur's hole sits. The last enabled instance is the one
/// GetInstance returns.
/// </summary>
public class PTMultiPostFX : MonoBehaviour
{
	private static PTMultiPostFX s_Instance = null;

	private static readonly int k_iNumEffects = System.Enum.GetValues(typeof(PTPostFX)).Length;

	private bool[] m_abPermitted = new bool[k_iNumEffects];
	private bool[] m_abUsed = new bool[k_iNumEffects];

	private PTMultiPostFXConfig m_Config = null;

	private Vector2 m_vMaskPosition = new Vector2(0.5f, 0.5f);
	private float m_fMaskHoleScale = 1.0f;
	private float m_fMaskAlpha = 0.0f;

	public static PTMultiPostFX GetInstance()
	{
		return s_Instance;
	}

	void OnEnable()
	{
		s_Instance = this;
	}

	void OnDisable()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}

	/// <summary>
	/// Takes the effects the config uses; until a config is applied no effect is used.
	/// </summary>
	public void ApplyConfig(PTMultiPostFXConfig config)
	{
		m_Config = config;
		for (int i = 0; i < k_iNumEffects; i++)
		{
			m_abUsed[i] = config != null && config.Uses((PTPostFX)i);
		}
	}

	public void PermitEffect(PTPostFX eEffect, bool bPermitted)
	{
		m_abPermitted[(int)eEffect] = bPermitted;
	}

	public bool IsPermitted(PTPostFX eEffect)
	{
		return m_abPermitted[(int)eEffect];
	}

	/// <summary>
	/// Places the masked blur's clear hole at a normalised screen position; an alpha of 0 hides
	/// the blur.
	/// </summary>
	public void SetMaskPosition(Vector2 vNormalisedPos, float fHoleScale, float fAlpha)
	{
		m_vMaskPosition = vNormalisedPos;
		m_fMaskHoleScale = fHoleScale;
		m_fMaskAlpha = Mathf.Clamp01(fAlpha);
	}
}
