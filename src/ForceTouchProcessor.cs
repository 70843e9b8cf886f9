/*
 * Turns per-frame touch force into a normalised force, a zoom level and a screen blur mask,
 * exposing them through static accessors. Each Update first refreshes the cached native state. On
 * pencil devices it then switches force touch on or off to follow pencil use. While force touch is
 * on, it runs force, then zoom, then blur, because zoom reads the raw force and blur reads the
 * eased zoom. Awake sets the shared instance, so every static property needs an awake component,
 * and the most recently woken instance is the one used.
 */
using UnityEngine;

/// <summary>Monobehaviour controller that produces the normalised 3DTouch force value.</summary>
public class ForceTouchProcessor : MonoBehaviour
{
	// Debugging 3D touch modes
	public enum EmulationModes
	{
		NoForceTouch,
		iPhone6S_3DTouchEnabled,
		iPhone6S_3DTouchDisabled,
		iPadPro_UsingFinger,
		iPadPro_UsingPencil,
	};

	private enum DeviceTypes
	{
		Other,
		A3DTouchDevice,
		PencilDevice
	};
	public const float MAX_RAW_FORCE = 6.66f;

	private static ForceTouchProcessor s_instance;

	[SerializeField]
	float m_maxZoom = 3.4f;
	[SerializeField]
	float m_maxZoomDeltaPerSec = 2.0f;
	[SerializeField]
	AnimationCurve m_zoomBlurByZoom = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	[SerializeField]
	float m_zoomBlurNarrowSize = 1.0f;
	[SerializeField]
	float m_zoomBlurWideSize = 2.0f;
	[SerializeField]
	float m_zoomBlurMaxIntensity = 0.9f;

	[SerializeField] EmulationModes m_emulationMode;
	[SerializeField] float m_emulationTimePerShot = 4f;
	[SerializeField] float m_emulationMaxForce = MAX_RAW_FORCE;
	[SerializeField] AnimationCurve m_emulationForceProfile = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	/// <summary>
	/// Its MaxForce is also ForceToFireCannon, so changing it moves the force normalisation, the
	/// cannon threshold and where the zoom saturates together.
	/// </summary>
	ForceTouchCurve m_forceEffectCurve = new ForceTouchCurve
	{
		DeadzoneForce = 0.2f,
		LowCurveXFraction = 0.12f,
		HighCurveXFraction = 0.66f,
		MaxForce = 4.8f
	};

	float m_touchDuration;

	float m_currentZoomNorm;
	float m_desiredZoomNorm;
	float m_normalisedForce;
	float m_rawForce;

	bool m_forceTouchOn;
	bool m_cachedPencilInUse;
	bool m_cachedForceTouchSupportedAndEnabled;
	bool m_playerHasTouchedScreen;
	bool m_showedWarningAboutUnknownInput;
	DeviceTypes m_deviceType;

	private float ForceToFireCannon { get { return m_forceEffectCurve.MaxForce; } }

	/// <summary>True iff we turned it on from a pencil or 3DTouch.</summary>
	public static bool ForceTouchActive
	{
		get
		{
			// Unlike ForceTouchAvailable, a pencil device counts as active only while the pencil
			// is actually in use.
			return ((s_instance.m_deviceType == DeviceTypes.A3DTouchDevice && s_instance.m_cachedForceTouchSupportedAndEnabled) ||
				(s_instance.m_deviceType == DeviceTypes.PencilDevice && ForceTouchProcessor.IsPencilInUse));
		}
	}

	/// <summary>True iff we could have turned it on if we wanted.</summary>
	public static bool ForceTouchAvailable
	{
		get { return (s_instance.m_deviceType == DeviceTypes.A3DTouchDevice && s_instance.m_cachedForceTouchSupportedAndEnabled) || s_instance.m_deviceType == DeviceTypes.PencilDevice; }
	}

	/// <summary>True iff we turned it on from a 3DTouch.</summary>
	public static bool Is3DTouchActive
	{
		get { return s_instance.m_deviceType == DeviceTypes.A3DTouchDevice && s_instance.m_cachedForceTouchSupportedAndEnabled; }
	}

	/// <summary>Normalized force from 0.0f to 1.0f.</summary>
	public static float GetNormForce
	{
		get { return s_instance.m_normalisedForce; }
	}

	public static float GetCurrentZoom
	{
		// The eased 0..1 zoom is scaled to the real range; for example, 0.5 × 3.4 gives 1.7.
		get { return s_instance.m_currentZoomNorm * s_instance.m_maxZoom; }
	}

	public static bool IsPencilInUse
	{
		get { return s_instance.m_cachedPencilInUse; }
	}

	// Returns whether or not pencil inputs are considered on or off
	public static bool IsPencilAvailable
	{
		get { return s_instance.m_deviceType == DeviceTypes.PencilDevice; }
	}


	public static ForceTouchCurve ForceCurve
	{
		get { return s_instance.m_forceEffectCurve; }
		set { s_instance.m_forceEffectCurve = value; }
	}

	public static float DEBUG_GetRawForce { get { return s_instance.m_rawForce; } }
	/// <summary>
	/// Evaluates the raw force directly, without the cannon substitution that Update_Zoom applies.
	/// </summary>
	public static float DEBUG_GetEvaluatedEffect { get { return s_instance.m_forceEffectCurve.Evaluate(s_instance.m_rawForce); } }

	/// <summary>
	/// Read on every frame and on resume; these report no support, zero force and no pencil.
	/// </summary>
	static bool _forceTouchSupportedAndEnabled()
	{
		return false;
	}

	static float _latestMaxTouchForce()
	{
		return 0f;
	}

	static bool _lastTouchWasPencil()
	{
		return false;
	}

	void Awake()
	{
		s_instance = this;
		// The device type is set before the status check so that PullContextVarsFromNative knows
		// whether to query the pencil.
		m_deviceType = DeviceTypes.Other;

		CheckForceTouchStatus();
	}

	void Update()
	{
		PullContextVarsFromNative();

		if (m_deviceType == DeviceTypes.PencilDevice)
		{
			if (m_forceTouchOn && !m_cachedPencilInUse)
			{
				// Turning off also zeroes force and zoom, so the next turn-on starts from rest.
				TurnOffForceTouch();
			}
			else if (!m_forceTouchOn && m_cachedPencilInUse)
			{
				TurnOnForceTouch();
			}
		}

		if (m_forceTouchOn)
		{
			Update_Force();
			Update_Zoom();
			Update_ZoomBlur();
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Runs only on resume (pauseStatus false), refreshing the cached native state.
		if (!pauseStatus)
		{
			CheckForceTouchStatus();
		}
	}


	/// <summary>Looks up whether Force Touch is enabled in the Native wrapper, may be slow so can call at times other than Update.</summary>
	void CheckForceTouchStatus()
	{
		PullContextVarsFromNative();
	}

	void PullContextVarsFromNative()
	{
		// For other devices, m_cachedPencilInUse keeps whatever value it last had.
		if (m_deviceType == DeviceTypes.PencilDevice)
		{
			m_cachedPencilInUse = _lastTouchWasPencil();
		}

		m_cachedForceTouchSupportedAndEnabled = _forceTouchSupportedAndEnabled();
	}

	void Update_Force()
	{
		m_rawForce = _latestMaxTouchForce();
		// For example, 2.4 / 4.8 gives 0.5; any force at or above 4.8 stays at 1.
		m_normalisedForce = Mathf.Clamp01(m_rawForce / ForceToFireCannon);
	}

	void Update_Zoom()
	{
		// When zoom is unavailable, both values snap to 0 instead of easing down.
		if (!GameFeatures.GetInstance().IsZoomAvailable())
		{
			m_desiredZoomNorm = 0;
			m_currentZoomNorm = 0;
			return;
		}

		// Mimic the cannon's firing by zooming in only partially when the cannon would fire
		float useRawForceToGenerateZoom = m_rawForce;
		if (GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
		{
			// The 0.2 equals the default deadzone, so Evaluate returns 0 and the zoom eases back
			// out once the firing force is reached.
			useRawForceToGenerateZoom = (m_rawForce >= ForceToFireCannon) ? 0.2f : m_rawForce;
		}

		m_desiredZoomNorm = m_forceEffectCurve.Evaluate(useRawForceToGenerateZoom);

		float denomDelta = m_desiredZoomNorm - m_currentZoomNorm;
		// This limits how far the zoom can move each frame; at 2.0 per second and 0.016 s per
		// frame, it moves at most 0.032, so going from 0 to 1 takes 0.5 s.
		float maxAllowedZoom = m_maxZoomDeltaPerSec * RealTime.deltaTime;
		denomDelta = Mathf.Clamp(denomDelta, -maxAllowedZoom, maxAllowedZoom);


		// A NaN delta from a NaN target is skipped, so the current zoom keeps its last value.
		if (!float.IsNaN(denomDelta))
		{
			m_currentZoomNorm += denomDelta;
		}
	}

	void Update_ZoomBlur()
	{
		// Dividing by the screen size gives 0..1 coordinates for the blur mask.
		Vector2 normalizedPos = Input.mousePosition;
		normalizedPos.x /= Screen.width;
		normalizedPos.y /= Screen.height;
		if (null == Game.GetInstance() || null == Game.GetInstance().GetPlayer())
		{
			return;
		}
		float alpha = m_zoomBlurByZoom.Evaluate(m_currentZoomNorm);
		if (!Game.GetInstance().GetPlayer().IsShootingAllowed() || !PlayerWeaponControl.GetInstance().ForceTouchZoomingAllowed)
		{
			// The hole still resizes with zoom, but an intensity of 0 hides the blur while
			// shooting or zooming is not allowed.
			SetZoomBlurPosition(normalizedPos, Mathf.Lerp(m_zoomBlurWideSize, m_zoomBlurNarrowSize, alpha), 0.0f);
		}
		else
		{
			// For a curve value of 0.5, the hole size is 1.5 and the intensity is 0.45.
			SetZoomBlurPosition(normalizedPos, Mathf.Lerp(m_zoomBlurWideSize, m_zoomBlurNarrowSize, alpha), alpha * m_zoomBlurMaxIntensity);
		}
	}

	void SetZoomBlurPosition(Vector2 normalizedPos, float holeScale, float alpha)
	{
		if (PTMultiPostFX.GetInstance())
		{
			PTMultiPostFX.GetInstance().SetMaskPosition(normalizedPos, holeScale, alpha);
		}
	}


	void TurnOnForceTouch()
	{
		m_forceTouchOn = true;
	}

	void TurnOffForceTouch()
	{
		m_forceTouchOn = false;
		m_desiredZoomNorm = 0f;
		m_currentZoomNorm = 0f;
		m_normalisedForce = 0f;
		m_touchDuration = 0f;
	}
}
