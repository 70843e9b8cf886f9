/*
 * Shows a weapon gesture tutorial overlay: a hand animation stepped by hand in unscaled time,
 * indexed info texts, a crosshair, a knight image, and optionally a blurred background with a hole
 * at the target. When 3D-touch alternatives are enabled and force touch is active, the force-touch
 * fingers, animation and instruction string replace the normal ones. SetupScreen configures all of
 * this and runs from Enter, RefreshScreen and resuming from pause; m_animCurrentlyActive links the
 * finger methods to the stepping in Process.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_Tutorial_Weapon : UIScreen
{
	/// <summary>
	/// Holds the force-touch versions of the instruction text, animation and fingers, used only
	/// when m_use3DTouchAlternatives is set.
	/// </summary>
	[Serializable]
	public class ForceTouchBits
	{
		[SerializeField]
		public PTTextStringID m_mainInstructionalString;

		[SerializeField]
		public Animation m_Anim_3DTouch;

		[SerializeField]
		public GameObject m_fingers_3DTouch;

		[SerializeField]
		public string m_stringIDForTwoFingers = "NO_ID";

		[SerializeField]
		public string m_stringIDFor3DTouch = "NO_ID";
	}

	[SerializeField]
	private Transform TutorialNodeHandTransform;

	[SerializeField]
	private Transform TutorialNodeTextTransform;

	[SerializeField]
	private bool m_AnimationActive;

	[SerializeField]
	private Animation m_Anim;

	[SerializeField]
	private string m_AnimName = string.Empty;

	[SerializeField]
	private AnimationClip m_AnimClip;

	[SerializeField]
	private GameObject m_fingers;

	[SerializeField]
	private bool m_ShowFingersOnEnable = true;

	[SerializeField]
	private bool m_useBlurredBackground = true;

	[SerializeField]
	private ParticleSystem[] m_RippleAnims;

	[SerializeField]
	private GameObject[] m_infoTexts;

	[SerializeField]
	private GameObject m_infoTextsFrame;

	[SerializeField]
	private RectTransform m_CrosshairRectTransform;

	[SerializeField]
	private Color m_CrosshairOriginalColor = Color.red;

	[SerializeField]
	private Image[] m_aCrossHairImageBits;

	[SerializeField]
	private RawImage m_WeaponKnightImage;

	[SerializeField]
	private string m_weaponKnightImagePath;

	[SerializeField]
	private ForceTouchBits m_3DTouchBits = new ForceTouchBits();

	[SerializeField]
	private bool m_use3DTouchAlternatives;

	/// <summary>
	/// Lets HideFingers pause the animation stepping in Process without changing m_AnimationActive.
	/// </summary>
	private bool m_animCurrentlyActive = true;

	private bool UsePressureGridAnims => ForceTouchProcessor.ForceTouchActive;

	public override void Enter()
	{
		base.Enter();
		SetupScreen();
	}

	public override void InternalBeginExit(PTUIScreenActivate eScreenActivate, PTUIScreen nextScreen)
	{
		base.InternalBeginExit(eScreenActivate, nextScreen);
		if (m_useBlurredBackground)
		{
			TutorialBackgroundWithHole.GetInstance().FadeOut();
		}
	}

	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		// The clip time is advanced by unscaled delta and sampled, with its state enabled only
		// during the sample, so the pose follows real time whatever Time.timeScale is.
		if (m_AnimationActive && m_animCurrentlyActive && (!m_use3DTouchAlternatives || !UsePressureGridAnims) && m_Anim != null)
		{
			m_Anim[m_AnimName].time += Time.unscaledDeltaTime;
			m_Anim[m_AnimName].enabled = true;
			m_Anim.Sample();
			m_Anim[m_AnimName].enabled = false;
		}
		// Ripples are stepped the same way, continuing without a restart.
		foreach (ParticleSystem ripple in m_RippleAnims)
		{
			ripple.Simulate(Time.unscaledDeltaTime, withChildren: true, restart: false);
		}
	}

	public void SetTargetScreenPos(Vector2 screenPos, ETutorialBackgroundHoleScale eHoleScale, bool ForceUseBlurredBackground = false)
	{
		Vector2 canvasPos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(screenPos);
		if (m_useBlurredBackground || ForceUseBlurredBackground)
		{
			// The hole position is normalised to 0 to 1; for example, (540, 960) on a 1080 by 1920
			// screen gives (0.5, 0.5).
			Vector2 holePos = new Vector2(screenPos.x / (float)Screen.width, screenPos.y / (float)Screen.height);
			TutorialBackgroundWithHole.GetInstance().SetHolePos(holePos, eHoleScale);
		}
		if (TutorialNodeHandTransform != null && TutorialNodeTextTransform != null)
		{
			TutorialNodeHandTransform.GetComponent<RectTransform>().anchoredPosition = canvasPos;
			TutorialNodeTextTransform.GetComponent<PTUIKeepOnScreen>().SetDesiredPosition(canvasPos);
		}
	}

	public void HideFingers()
	{
		m_fingers.SetActive(value: false);
		if (m_use3DTouchAlternatives)
		{
			m_3DTouchBits.m_fingers_3DTouch.SetActive(value: false);
		}
		m_animCurrentlyActive = false;
	}

	public void ShowFingers()
	{
		bool flag = true;
		// Force-touch fingers show only when alternatives are enabled and force touch is active;
		// in all other cases the normal fingers show.
		bool showForceTouchFingers = m_use3DTouchAlternatives && UsePressureGridAnims == flag;
		bool showNormalFingers = !showForceTouchFingers;
		m_fingers.SetActive(showNormalFingers);
		if (m_3DTouchBits.m_fingers_3DTouch != null)
		{
			m_3DTouchBits.m_fingers_3DTouch.SetActive(showForceTouchFingers);
		}
		m_animCurrentlyActive = true;
	}

	public void ShowWeaponKnightImage()
	{
		m_WeaponKnightImage.enabled = true;
		// The texture is loaded from Resources on first show, then kept on the RawImage.
		if (null == m_WeaponKnightImage.texture)
		{
			m_WeaponKnightImage.texture = Resources.Load<Texture2D>(m_weaponKnightImagePath);
		}
	}

	public void HideWeaponKnightImage()
	{
		m_WeaponKnightImage.enabled = false;
	}

	/// <summary>
	/// Activates only the entry at index and skips null entries. An index with no matching entry
	/// hides them all, and the frame is hidden too.
	/// </summary>
	public void ShowInfoText(int index)
	{
		bool textShown = false;
		for (int i = 0; i < m_infoTexts.Length; i++)
		{
			if (m_infoTexts[i] != null)
			{
				m_infoTexts[i].SetActive(i == index);
				if (i == index)
				{
					textShown = true;
				}
			}
		}
		if (m_use3DTouchAlternatives)
		{
			m_3DTouchBits.m_mainInstructionalString.StringID = ((!UsePressureGridAnims) ? m_3DTouchBits.m_stringIDForTwoFingers : m_3DTouchBits.m_stringIDFor3DTouch);
			m_3DTouchBits.m_mainInstructionalString.RefreshTextFromStringID();
		}
		m_infoTextsFrame.SetActive(textShown);
	}

	public void SetCrossHairPosition(Vector2 m_CrossHairPosition)
	{
		if (!m_CrosshairRectTransform.gameObject.activeSelf)
		{
			m_CrosshairRectTransform.gameObject.SetActive(value: true);
		}
		// The position is stored as an offset from the hand node's anchored position. For example,
		// a target at (100, 50) and a crosshair at (130, 50) give (30, 0).
		m_CrosshairRectTransform.localPosition = m_CrossHairPosition - TutorialNodeHandTransform.GetComponent<RectTransform>().anchoredPosition;
	}

	public void ResetCrosshairPosition()
	{
		SetCrossHairColor(ECrossHairColor.Original);
		m_CrosshairRectTransform.localPosition = Vector3.zero;
		// In force-touch mode the crosshair stays hidden, as SetupScreen leaves it.
		if (m_use3DTouchAlternatives && UsePressureGridAnims)
		{
			m_CrosshairRectTransform.gameObject.SetActive(value: false);
		}
	}

	public void SetCrossHairColor(ECrossHairColor color)
	{
		foreach (Image image in m_aCrossHairImageBits)
		{
			// Any colour other than Original is shown as gray.
			image.color = ((color != ECrossHairColor.Original) ? Color.gray : m_CrosshairOriginalColor);
		}
	}

	public void RefreshScreen()
	{
		SetupScreen();
	}

	private void SetupScreen()
	{
		if (m_ShowFingersOnEnable)
		{
			ShowFingers();
		}
		ShowInfoText(0);
		ShowWeaponKnightImage();
		bool useNormalAnims = true;
		if (m_use3DTouchAlternatives)
		{
			// This overrides the finger state set by ShowFingers above, and the crosshair follows
			// the same choice.
			useNormalAnims = !UsePressureGridAnims;
			m_fingers.SetActive(useNormalAnims);
			m_CrosshairRectTransform.gameObject.SetActive(useNormalAnims);
			bool useForceTouchAnims = !useNormalAnims;
			if (useForceTouchAnims)
			{
				m_Anim.enabled = false;
			}
			m_3DTouchBits.m_Anim_3DTouch.gameObject.SetActive(useForceTouchAnims);
		}
		if (useNormalAnims)
		{
			m_Anim.enabled = m_AnimationActive;
			if (m_AnimationActive)
			{
				// The clip is added under m_AnimName on each setup, which is the name Process
				// steps.
				m_Anim.AddClip(m_AnimClip, m_AnimName);
				m_Anim.Play();
			}
		}
		if (m_useBlurredBackground)
		{
			TutorialBackgroundWithHole.GetInstance().FadeIn();
		}
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			// On resume the whole Enter runs again, so a change in force-touch availability is
			// picked up.
			Enter();
		}
	}
}
