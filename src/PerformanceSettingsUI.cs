/*
 * Lets the player step the visual quality and resolution levels up or down one at a time through
 * four buttons. Each accepted value is written to PerformanceManager, its settings are reapplied
 * and the labels are refreshed. Awake wires the buttons and OnDestroy unwires them, while OnEnable
 * refreshes the labels so they show values changed elsewhere. A resolution change forces the
 * screen to black, and Update counts down frames before fading it back in. The warning object is
 * shown whenever either chosen level is above the automatically detected one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class PerformanceSettingsUI : MonoBehaviour
{
	[SerializeField]
	private PTUIScreenButton Btn_reduceQualityLevel;

	[SerializeField]
	private PTUIScreenButton Btn_increaseQualityLevel;

	[SerializeField]
	private PTTextMeshPro Txt_QualityLevel;

	[SerializeField]
	private PTUIScreenButton Btn_reduceResolution;

	[SerializeField]
	private PTUIScreenButton Btn_increaseResolution;

	[SerializeField]
	private PTTextMeshPro Txt_Resolution;

	[SerializeField]
	private GameObject WarningText;

	/// <summary>
	/// Frames left before the fade-in that follows a resolution change; zero means no fade is
	/// pending. IncrementResolution sets it to 4, so Update counts it down 3, 2, 1, 0 and starts
	/// the fade on the fourth frame after the click.
	/// </summary>
	private int m_fadeInDelay;

	private void Awake()
	{
		this.Btn_reduceQualityLevel.onClick.AddListener(new UnityAction(this.UI_PlayerPressReduceQuality));
		this.Btn_increaseQualityLevel.onClick.AddListener(new UnityAction(this.UI_PlayerPressIncreaseQuality));
		this.Btn_reduceResolution.onClick.AddListener(new UnityAction(this.UI_PlayerPressReduceResolution));
		this.Btn_increaseResolution.onClick.AddListener(new UnityAction(this.UI_PlayerPressIncreaseResolution));
		this.WarningText.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (this.m_fadeInDelay > 0)
		{
			this.m_fadeInDelay--;
			if (this.m_fadeInDelay <= 0)
			{
				Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.Default, 4f, false);
			}
		}
	}

	private void OnEnable()
	{
		this.UpdateText();
	}

	private void OnDestroy()
	{
		// Fresh delegates still remove the listeners added in Awake, because delegates compare
		// equal when they have the same target and method.
		this.Btn_reduceQualityLevel.onClick.RemoveListener(new UnityAction(this.UI_PlayerPressReduceQuality));
		this.Btn_increaseQualityLevel.onClick.RemoveListener(new UnityAction(this.UI_PlayerPressIncreaseQuality));
		this.Btn_reduceResolution.onClick.RemoveListener(new UnityAction(this.UI_PlayerPressReduceResolution));
		this.Btn_increaseResolution.onClick.RemoveListener(new UnityAction(this.UI_PlayerPressIncreaseResolution));
	}

	private void UI_PlayerPressReduceQuality()
	{
		this.IncrementQuality(-1);
	}

	private void UI_PlayerPressIncreaseQuality()
	{
		this.IncrementQuality(1);
	}

	private void UI_PlayerPressReduceResolution()
	{
		this.IncrementResolution(-1);
	}

	private void UI_PlayerPressIncreaseResolution()
	{
		this.IncrementResolution(1);
	}

	private void IncrementQuality(int delta)
	{
		// The delta is added to the enum's underlying value, and Enum.IsDefined rejects any sum
		// with no named member. A press past either end of the range therefore changes nothing and
		// never wraps around.
		int level = (int)(PerformanceManager.UserQualityLevel + delta);
		if (Enum.IsDefined(typeof(EUserVisualQualityLevels), level))
		{
			PerformanceManager.UserQualityLevel = (EUserVisualQualityLevels)level;
			PerformanceManager.ApplyPerformanceSettings();
			this.UpdateText();
		}
	}

	private void IncrementResolution(int delta)
	{
		int level = (int)(PerformanceManager.UserResolutionLevel + delta);
		if (Enum.IsDefined(typeof(EUserResolutionLevels), level))
		{
			PerformanceManager.UserResolutionLevel = (EUserResolutionLevels)level;
			PerformanceManager.ApplyPerformanceSettings();
			this.UpdateText();
			// The screen is blacked out at once so the resolution switch happens while it is faded
			// out; Update fades it back in once m_fadeInDelay runs out.
			Global.ForceToFadedOut(ScreenFades.Style.Default);
			this.m_fadeInDelay = 4;
		}
	}

	private void UpdateText()
	{
		// A level equal to the one PerformanceManager chose automatically gets the auto suffix
		// appended to its label.
		bool isAutoQuality = PerformanceManager.UserQualityLevel == PerformanceManager.AutoQualityLevel;
		this.Txt_QualityLevel.text = this.GetVisualQualityString(PerformanceManager.UserQualityLevel, isAutoQuality);
		bool isAutoResolution = PerformanceManager.UserResolutionLevel == PerformanceManager.AutoResolutionLevel;
		this.Txt_Resolution.text = this.GetResolutionString(PerformanceManager.UserResolutionLevel, isAutoResolution);
		// The enums are compared by their underlying values, so the warning shows when either
		// setting is numerically higher than its automatic level.
		bool active = PerformanceManager.UserQualityLevel > PerformanceManager.AutoQualityLevel || PerformanceManager.UserResolutionLevel > PerformanceManager.AutoResolutionLevel;
		this.WarningText.SetActive(active);
	}

	private string GetResolutionString(EUserResolutionLevels resLevel, bool isAuto)
	{
		// The localisation key is built from the enum member's name in upper case, so renaming a
		// member changes which key is looked up.
		string str = GameText.Get("STR_RESOLUTION_" + resLevel.ToString().ToUpper());
		return str + ((!isAuto) ? string.Empty : this.GetAutoSuffix());
	}

	private string GetVisualQualityString(EUserVisualQualityLevels qualityLevel, bool isAuto)
	{
		string str = GameText.Get("STR_QUALITY_" + qualityLevel.ToString().ToUpper());
		return str + ((!isAuto) ? string.Empty : this.GetAutoSuffix());
	}

	private string GetAutoSuffix()
	{
		// The colour tag tints the suffix text that follows it.
		return "<#77ddff> " + GameText.Get("STR_PERFORMANCE_AUTO_SUFFIX");
	}
}
