/*
 * A tutorial overlay screen offers show, hide and placement calls for prompts, dialogs, a darkened
 * backdrop with a hole, finger animations and zoom or pencil reminders, all driven by outside
 * tutorial logic. Screen positions are turned into canvas positions through the HUD's
 * ScreenCoordsToCanvasCoords. Dialogs take a localisation string ID and can format one number into
 * the resolved text. The finger animations are not played in real time: callers step them through
 * UpdateAnimation, which samples one pose per call. LateInit must run before the melee bar
 * animation is stepped.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialHUD : PTUIScreen
{
    private const string m_MeleeBarInteractionAnimName = "Tutorial_MeleeInputAnim";
    public GameObject m_LargeCentralDialog;
    public GameObject m_LargeTopDialog;

    public GameObject m_TapOnMeleeIndicator;
    public GameObject m_AnimatedMeleeIndicatorAnim;
    public GameObject m_MeleeBarInteraction;
    /// <summary>
    /// Cached by LateInit.
    /// </summary>
    private Animation m_MeleeBarInteractionAnim;

    public GameObject m_MeleeKnightImageRoot;
    public RawImage m_MeleeKnightRawImg;
    public string m_MeleeKnightImageSrc;

    public GameObject m_demoTextObj;
    public GameObject m_tapToContinueObj;

    public TutorialBackgroundWithHole m_tutorialBackgroundWithHole;

    public GameObject m_ShieldInfo;
    public GameObject m_ShieldInfoWithoutTarget;
    public Animation m_ShieldInfoWithoutTargetAnim;
    public GameObject m_InfoPanelOverTarget;

    // Animation Icons
    public GameObject m_defaultGunAnimParent;
    public GameObject m_BattleThermalCannonAnimParent;
    public GameObject m_BattleThermalCannonAnimParent_3DT;
    public GameObject m_GatlingCannonAnimParent;
    public GameObject m_GatlingCannonAnimParent_3DT;
    public GameObject m_CarapaceWeaponAnimPatrent;

    private string m_ShieldInfoWithoutTargetAnimName = "Tutorial_Shield_Finger";
    public Animation m_CarapaceWeaponInteractionAnim;
    private string m_CarapaceWeaponInteractionAnimmName = "Tutorial_CarapaceWeapon_Finger";

    // zoom tut
    public GameObject   m_zoomTutorialArt;
    public GameObject[] m_zoomTut_FingerObjects;
    public GameObject[] m_zoomTut_PencilObjects;
    public RawImage     m_zoomKnightImg;
    public string       m_zoomKnightImgSource;
    public Animation    m_zoomTutorialAnimation;

    public GameObject m_pencilVsFingerPopup;
    public GameObject m_pencilControlsReminder;
    public GameObject m_touchControlsReminder;
    public GameObject m_fullscreenVignette;
    public PTTextMeshPro m_fullschreenVignetteText;

	/// <summary>
	/// Activates the screen and caches the melee bar Animation used by
	/// UpdateMeleeBarInteractionAnim.
	/// </summary>
	public void LateInit()
    {
        gameObject.SetActive(true);

        m_MeleeBarInteractionAnim = m_MeleeBarInteraction.GetComponent<Animation>();
    }

    public void Reset()
    {

    }

    #region LargeCentralDialog And Tap On MeleeIndicator
    public void SetLocalPositionTapOnMeleeIndicator(Vector2 canvasPosition)
    {
        m_TapOnMeleeIndicator.transform.localPosition = canvasPosition;
    }

    public void ToggleTapOnMeleeIndicator(bool enabled)
    {
        m_TapOnMeleeIndicator.SetActive(enabled);
    }

    /// <summary>
    /// When hiding, the other arguments are ignored. When showing, the string ID is set and the
    /// text refreshed. If textFormatArg is not −1, the resolved text is then used as a format
    /// string, so "{0} left" with 3 gives "3 left". Because −1 means "no argument", it cannot
    /// itself be shown.
    /// </summary>
    public void ToggleLargeCentralDialog(bool enabled, string ptLocalizationTextID = "", int textFormatArg = -1)
    {
        m_LargeCentralDialog.SetActive(enabled);
        if (enabled)
        {
            m_LargeCentralDialog.GetComponentInChildren<PTTextStringID>().StringID = ptLocalizationTextID;
            m_LargeCentralDialog.GetComponentInChildren<PTTextStringID>().RefreshTextFromStringID();

            if (textFormatArg != -1)
            {
                PTTextMeshPro textMesh = m_LargeCentralDialog.GetComponentInChildren<PTTextMeshPro>();
                textMesh.text = string.Format(textMesh.text, textFormatArg);
            }
        }
    }

    /// <summary>
    /// Follows the same steps as ToggleLargeCentralDialog, for the top dialog.
    /// </summary>
    public void ToggleLargeTopDialog(bool enabled, string ptLocalizationTextID = "", int textFormatArg = -1)
    {
        m_LargeTopDialog.SetActive(enabled);
        if (enabled)
        {
            m_LargeTopDialog.GetComponentInChildren<PTTextStringID>().StringID = ptLocalizationTextID;
            m_LargeTopDialog.GetComponentInChildren<PTTextStringID>().RefreshTextFromStringID();

            if (textFormatArg != -1)
            {
                PTTextMeshPro textMesh = m_LargeTopDialog.GetComponentInChildren<PTTextMeshPro>();
                textMesh.text = string.Format(textMesh.text, textFormatArg);
            }
        }
    }

    /// <summary>
    /// Showing the animation also shows the demo text and hides tap-to-continue; hiding reverses
    /// both.
    /// </summary>
    public void ToggleAnimatedMeleeIndicatorAnim(bool enabled)
    {
        ToggleDemoText(enabled);

        m_AnimatedMeleeIndicatorAnim.SetActive(enabled);
    }

    public void ToggleDemoText(bool OriginalState)
    {
        if (OriginalState == true)
        {
            m_demoTextObj.SetActive(true);
            m_tapToContinueObj.SetActive(false);
        }
        else
        {
            m_demoTextObj.SetActive(false);
            m_tapToContinueObj.SetActive(true);
        }
    }
    #endregion

    #region BackgroundWithHole
    /// <summary>
    /// The position is normalised by screen size, so (540, 960) on a 1080×1920 screen gives (0.5,
    /// 0.5). screenPos is ignored when disabling.
    /// </summary>
    public void ToggleBackgroundWithHole(bool enabled, Vector2 screenPos, ETutorialBackgroundHoleScale eHoleScale = ETutorialBackgroundHoleScale.Big)
    {
        if (enabled)
        {
            Vector2 screenNormalizedPos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);
            m_tutorialBackgroundWithHole.SetHolePos(screenNormalizedPos, eHoleScale);
            m_tutorialBackgroundWithHole.FadeIn();
        }
        else
        {
            m_tutorialBackgroundWithHole.Reset();
        }
    }
    #endregion

    #region ShieldTapInfo
    /// <summary>
    /// The position is converted and applied even when hiding, and nothing happens if m_ShieldInfo
    /// is null.
    /// </summary>
    public void ToggleShieldTapInfo(bool enabled, Vector2 screenPos)
    {
        Vector2 canvasPos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(screenPos);

        if (m_ShieldInfo != null)
        {
            m_ShieldInfo.SetActive(enabled);
            m_ShieldInfo.GetComponent<RectTransform>().anchoredPosition = canvasPos;
        }
    }
    #endregion

    #region InformationDialogOverTarget
    /// <summary>
    /// The text is updated only when showing; the position is applied in both cases.
    /// </summary>
    public void ToggleInfoDialogOverTarget(bool enabled, Vector2 screenPos, string ptLocalizationTextID = "")
    {
        Vector2 canvasPos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(screenPos);

        if (m_InfoPanelOverTarget != null)
        {
            m_InfoPanelOverTarget.SetActive(enabled);
            m_InfoPanelOverTarget.GetComponent<RectTransform>().anchoredPosition = canvasPos;

            if (enabled)
            {
                m_InfoPanelOverTarget.GetComponentInChildren<PTTextStringID>().StringID = ptLocalizationTextID;
                m_InfoPanelOverTarget.GetComponentInChildren<PTTextStringID>().RefreshTextFromStringID();
            }
        }
    }
    #endregion

    #region WeaponFingerAnimation
    /// <summary>
    /// Picks one icon per weapon type, and the thermal and battle cannons share an icon. The
    /// cannons use the 3DT variant while force touch is active. The icon is moved only when
    /// enabling.
    /// </summary>
    public void ToggleWeaponFingerAnim(bool bEnabled, Vector2 screenPos, TutorialWeaponType m_tutorialWeapon)
    {
        GameObject animationIcon = null;
        Vector2 canvasPos;

        switch (m_tutorialWeapon)
        {
            case TutorialWeaponType.MeltaGun:
                animationIcon = m_defaultGunAnimParent;
                break;

            case TutorialWeaponType.ThermalCannon:
            case TutorialWeaponType.BattleCannon:
                animationIcon = ForceTouchProcessor.ForceTouchActive ? m_BattleThermalCannonAnimParent_3DT : m_BattleThermalCannonAnimParent;
                break;

            case TutorialWeaponType.GatlingCannon:
                animationIcon = ForceTouchProcessor.ForceTouchActive ? m_GatlingCannonAnimParent_3DT : m_GatlingCannonAnimParent;
                break;

            case TutorialWeaponType.CarapaceWeapon:
                animationIcon = m_CarapaceWeaponAnimPatrent;
                break;
        }

        animationIcon.SetActive(bEnabled);

        if (bEnabled)
        {
            canvasPos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords(screenPos);
            animationIcon.GetComponent<RectTransform>().anchoredPosition = canvasPos;
        }
    }

    public void ToggleMeleeBarInteraction(bool enabled)
    {
        m_MeleeBarInteraction.SetActive(enabled);
    }

    public void UpdateMeleeBarInteractionAnim(float fTimeStep)
    {
        UpdateAnimation(m_MeleeBarInteractionAnim, m_MeleeBarInteractionAnimName, fTimeStep);
    }

    public void UpdateShieldTapInfoWithoutTargetAnim(float fTimeStep)
    {
        UpdateAnimation(m_ShieldInfoWithoutTargetAnim, m_ShieldInfoWithoutTargetAnimName, fTimeStep);
    }

    public void UpdateCarapaceWeaponInteractionAnim(float fTimeStep)
    {
        UpdateAnimation(m_CarapaceWeaponInteractionAnim, m_CarapaceWeaponInteractionAnimmName, fTimeStep);
    }

    /// <summary>
    /// Advances the clip time by fTimeStep, enables the state so Sample applies its pose, then
    /// disables it again so the Animation does not advance it by itself. An empty name falls back
    /// to the default clip.
    /// </summary>
    private void UpdateAnimation(Animation anim, string animName, float fTimeStep, Image[] animatedImages = null)
    {
        if (anim == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(animName))
        {
            animName = anim.clip.name;
        }

        anim[animName].time += fTimeStep;
        anim[animName].enabled = true;
        anim.Sample();
        anim[animName].enabled = false;
    }
    #endregion

    #region MeleeKnightImageRoot
    /// <summary>
    /// The texture is loaded by Resources path; the as-cast gives null if the asset is not a
    /// Texture.
    /// </summary>
    public void LoadMeleeKnightImg()
    {
        m_MeleeKnightRawImg.texture = Resources.Load(m_MeleeKnightImageSrc) as Texture;
    }

    public void LoadZoomKnightImg()
    {
        m_zoomKnightImg.texture = Resources.Load(m_zoomKnightImgSource) as Texture;
    }

    public void ToggleMeleeKnightImg(bool enabled)
    {
        m_MeleeKnightImageRoot.SetActive(enabled);
    }
    #endregion

    #region ShieldTapInfoWithoutTarget
    public void ToggleShieldTapInfoWithoutTarget(bool b)
    {
        m_ShieldInfoWithoutTarget.SetActive(b);
    }
    #endregion

    #region ZoomTutorial
    public void ToggleZoomTutorialElements(bool show)
    {
        m_zoomTutorialArt.SetActive(show);
    }

    public void TogglePencilVersusFingerPopup(bool show)
    {
        m_pencilVsFingerPopup.SetActive(show);
    }

    public void TogglePencilControlsReminder(bool show)
    {
        m_pencilControlsReminder.SetActive(show);
    }

    public void ToggleBasicTouchControlsReminder(bool show)
    {
        m_touchControlsReminder.SetActive(show);
    }

    /// <summary>
    /// The object is activated and its text set only when showing. The alpha tween plays forward or
    /// back only if the object is active in the hierarchy.
    /// </summary>
    public void ToggleFullScreenVignette(bool show, string stringTextID = "")
    {
        if (show)
        {
            m_fullscreenVignette.SetActive(show);
            m_fullschreenVignetteText.text = GameText.ReplaceTokens(GameText.Get(stringTextID));
        }

        if (m_fullscreenVignette.activeInHierarchy)
        {
            m_fullscreenVignette.GetComponent<PTTweenAlpha>().Play(show);
        }
    }
    #endregion
}
