/*
 * Drives the forge animation from the currently selected pipeline's elapsed time. The serialized
 * stage times are seconds on a timeline of m_totalDuration seconds; Awake turns them into
 * fractions of it. Each Update computes main progress as elapsed seconds over the total duration
 * and UpdateUI maps it into 0 to 1 per stage (cast, lids, slot fill, valves, wipe mask) with
 * GetInterpolatedValue. Once main progress reaches 1, slot fill follows the pipeline's real
 * progress and the cast fill drains with it. When nothing is forging, the UI is drawn at progress
 * zero.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Crafting_ForgeAnimator : MonoBehaviour
{
	[SerializeField]
	private float m_castEnd = 1f;
	[SerializeField]
	private float m_castStart = 0f;
	[SerializeField]
	private float m_slotFillStart = 0.9f;
	[SerializeField]
	private float m_slotFillEnd = 2f;
	[SerializeField]
	private float m_lidRotateStart = 0.7f;
	[SerializeField]
	private float m_lidRotateEnd = 1.1f;
	[SerializeField]
	private float m_lidLockStart = 1.2f;
	[SerializeField]
	private float m_lidLockEnd = 1.3f;
	[SerializeField]
	private float m_valveMoveStart = 2f;
	[SerializeField]
	private float m_valveMoveEnd = 2f;
	[SerializeField]
	private float m_maskStart = 2.2f;
	[SerializeField]
	private float m_maskEnd = 2.15f;
	[SerializeField]
	private float m_totalDuration = 3f;
	[SerializeField]
	private Crafting_Cast m_cast;
	[SerializeField]
	private CanvasGroup m_fadeInOutCastElements;
	[SerializeField]
	private CraftingSlot[] m_slots;
	[SerializeField]
	private RectTransform m_wipeArea;
	[SerializeField]
	private RectTransform m_castFill;
	private float m_wipeAreaWidth;
	private float m_castFillHeight;
	private float m_invDuration;

	private bool m_uiIsInResetState;

	private enum State
	{
		None,
		Closing,
		Filling,
		Opening,
		Open
	}

	void Awake()
	{
		// Example: with a 3 second total, slot fill 0.9 to 2 seconds becomes 0.3 to about 0.667.
		// Values are scaled in place, so this must run exactly once, before Update.
		m_invDuration = 1f / m_totalDuration;
		m_castStart *= m_invDuration;
		m_castEnd *= m_invDuration;
		m_lidRotateStart *= m_invDuration;
		m_lidRotateEnd *= m_invDuration;

		m_slotFillStart *= m_invDuration;
		m_slotFillEnd *= m_invDuration;

		m_valveMoveStart *= m_invDuration;
		m_valveMoveEnd *= m_invDuration;

		m_maskStart *= m_invDuration;
		m_maskEnd *= m_invDuration;

		m_lidLockStart *= m_invDuration;
		m_lidLockEnd *= m_invDuration;

		m_wipeAreaWidth = m_wipeArea.sizeDelta.x;
		m_castFillHeight = m_castFill.sizeDelta.y;
	}

	public void Refresh()
	{
	}
	private void Update()
	{
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
		// Forging means a valid selected pipeline that holds an item and has not completed.
		bool isForging = pipelineIndex >= 0 && craftingData.GetPipelineItem(pipelineIndex) != null && !craftingData.GetPipelineCompleted(pipelineIndex);
		if (isForging)
		{
			m_uiIsInResetState = false;
			TimeSpan continuousPipelineTimeRemaining = craftingData.GetContinuousPipelineTimeRemaining(pipelineIndex);
			float pipelineDuration = craftingData.GetPipelineDuration(pipelineIndex);
			// Ticks divided by ten million gives seconds; for a 60 second pipeline with 58.5
			// seconds left, elapsed is 1.5 and main progress with a 3 second total is 0.5.
			float elapsed = pipelineDuration - (float)continuousPipelineTimeRemaining.Ticks / 1E+07f;
			float mainProgress = elapsed * m_invDuration;
			float slotFill = 0f;
			// After the scripted opening, slot fill tracks the pipeline's actual progress.
			if (mainProgress >= 1f)
			{
				slotFill = craftingData.GetPipelineProgressFraction(pipelineIndex, m_totalDuration);
			}
			else
			{
				slotFill = GetInterpolatedValue(mainProgress, m_slotFillStart, m_slotFillEnd);
			}
			UpdateUI(mainProgress, slotFill);
		}
		else if (!m_uiIsInResetState)
		{
			ResetUI();
		}
	}
	private void UpdateUI(float mainProgressValue, float slotFillValue)
	{
		m_uiIsInResetState = false;
		float interpolatedValue = GetInterpolatedValue(mainProgressValue, m_castStart, m_castEnd);
		// The cast motion is eased; the cast elements and gear score fade out as it advances.
		m_cast.UpdateObjects(PTMath.EaseIn(interpolatedValue));
		float castElementsAlpha = 1f - interpolatedValue;
		m_fadeInOutCastElements.alpha = castElementsAlpha;
		float castFillY = 0f;
		if (mainProgressValue >= 1f)
		{
			// Cast fill shrinks as the slots fill: at a slot fill of 0.25 its height is 0.75 of
			// the full height.
			castFillY = (1f - slotFillValue) * m_castFillHeight;
		}
		else
		{
			// Before main progress reaches 1, the passed slot fill is replaced by the timeline
			// value and the cast fill stays at zero height.
			slotFillValue = GetInterpolatedValue(mainProgressValue, m_slotFillStart, m_slotFillEnd);
		}
		float valveMove = GetInterpolatedValue(mainProgressValue, m_valveMoveStart, m_valveMoveEnd);
		float lidRotate = GetInterpolatedValue(mainProgressValue, m_lidRotateStart, m_lidRotateEnd);
		float lidLock = GetInterpolatedValue(mainProgressValue, m_lidLockStart, m_lidLockEnd);
		for (int i = 0; i < m_slots.Length; i++)
		{
			m_slots[i].UpdateLid(interpolatedValue, lidRotate, lidLock);
			m_slots[i].UpdateFillAmount(slotFillValue);
			m_slots[i].UpdateValve(valveMove);
			m_slots[i].UpdateGearScoreFade(castElementsAlpha);
		}
		UpdateWipeMask(mainProgressValue);
		UpdateCastFill(castFillY);
	}
	private void ResetUI()
	{
		UpdateUI(0f, 0f);
	}
	/// <summary>
	/// Returns 0 at or before start, 1 after end, linear in between. If start equals end (as with
	/// the valve defaults) it steps from 0 to 1 just after that point without dividing by zero; if
	/// end is below start (as with the mask defaults) it also steps at start.
	/// </summary>
	private float GetInterpolatedValue(float overallValue, float start, float end)
	{
		if (overallValue <= start)
		{
			return 0f;
		}
		if (overallValue > end)
		{
			return 1f;
		}
		return (overallValue - start) / (end - start);
	}
	private void UpdateWipeMask(float value)
	{
		float interpolatedValue = GetInterpolatedValue(value, m_maskStart, m_maskEnd);
		Vector2 sizeDelta = m_wipeArea.sizeDelta;
		// The wipe width grows from zero to the width recorded in Awake.
		sizeDelta.x = m_wipeAreaWidth * interpolatedValue;
		m_wipeArea.sizeDelta = sizeDelta;
	}
	private void UpdateCastFill(float castFillY)
	{
		Vector2 sizeDelta = m_castFill.sizeDelta;
		sizeDelta.y = castFillY;
		m_castFill.sizeDelta = sizeDelta;
	}
}
