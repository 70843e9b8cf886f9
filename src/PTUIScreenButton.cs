/*
 * Extends the UI Button so that clicks and submits are accepted only while the owning screen is
 * Active and Global reports no screen fade. An accepted press plays a sound, records an analytics
 * event and then invokes onClick. Pointer down and up set m_pressed, and LateUpdate turns that
 * into a 0–1 press timer that scales the button up to 1.04 and back. RefreshState and
 * SetNormalColor copy the button's interactable state and colours onto an optional content group
 * or text label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class PTUIScreenButton : Button
{
	private const float 			k_scaleWhenPressedAmount = 1.03f;
	/// <summary>
	/// At this rate the timer runs from 0 to 1 in 0.125 s. At 60 fps that is about 0.0167 × 8 ≈
	/// 0.133 per frame, or roughly 8 frames.
	/// </summary>
	private const float 			k_fPressTimerRate = 1f / 0.125f; // 0.125 seconds
	/// <summary>
	/// This is the scale reached when the press timer is 1.
	/// </summary>
	private const float 			k_fMaxButtonScale = 1.04f;

	public PTAudio.EUIButtonAudio	m_UISound;
	/// <summary>
	/// FindScreen caches the owning screen here. If no ancestor has a PTUIScreen it stays null, and
	/// IsClickDenied then skips the screen-state check.
	/// </summary>
	protected PTUIScreen			m_Screen;
	public PTTextMeshPro			m_textLabel;
	public 	CanvasGroup				m_contentGroup;
	public PTUIToolTip				m_toolTip;
	
	/// <summary>
	/// m_pressed follows the pointer, while m_pressing latches so that a full scale-up can finish.
	/// </summary>
	protected bool m_pressed = false;
	protected bool m_pressing = false;
	protected float m_pressTimer = 0.0f;
	public bool m_scaleWhenPressed = true;

	//==================================================================================================
	//==================================================================================================
	protected override void OnEnable()
	{
		base.OnEnable();

		// Resetting on enable stops a button that was disabled while held from reappearing scaled
		// up.
		m_pressed = false;
		m_pressing = false;
		m_pressTimer = 0.0f;
	}
	
	//==================================================================================================
	public virtual void LateUpdate() 
	{
		// Test pressed
		if (m_pressed && this.IsInteractable() == true)
		{
			// Once pressing starts it stays true until the timer reaches 1, even after release.
			// For example, a tap released at timer 0.4 keeps growing to 1, and only then does it
			// shrink.
			m_pressing = true;
		}
		else if (m_pressTimer >= 1.0f)
		{
			m_pressing = false;
		}

		// Clamp timer value
		float deltaTime = RealTime.deltaTime;
		// Clamp01 keeps the timer within 0 to 1. It rises while pressing and falls otherwise.
		m_pressTimer = Mathf.Clamp01(m_pressTimer + ((m_pressing) ? 1.0f : -1.0f) * deltaTime * k_fPressTimerRate);
	
		// Scale button up and down when pressed
		if (m_scaleWhenPressed == true)
		{
			// For example, a timer of 0.5 gives a scale of 1.02.
			float fScaleAmount = Mathf.Lerp(1.0f, k_fMaxButtonScale, m_pressTimer);
			transform.localScale = Vector3.one * fScaleAmount;
		}
	}

	//==================================================================================================
	public bool IsClickDenied()
	{
		// The owning screen is found again by walking up the parents on every check.
		FindScreen( gameObject );
		if(m_Screen && m_Screen.GetState() != PTUIScreenState.Active)
		{
			return true;
		}
		if (Global.IsScreenFadeActive())
		{
			return true;
		}
		return false;
	}

	//==================================================================================================
	public override void OnPointerClick(PointerEventData eventData)
	{
		// Ignore MMB and RMB click
		if (eventData.button != PointerEventData.InputButton.Left)
		{
			// Only left-button clicks are handled.
			return;
		}
		
		if(IsClickDenied())
		{
			return;
		}
		// Press is called instead of the base click handler, and Press does its own active and
		// interactable check.
		Press();
	}
	
	//==================================================================================================
	public override void OnSubmit(BaseEventData eventData)
	{
		if(IsClickDenied())
		{
			return;
		}
		// Press checks interactability itself. The pressed visual below is shown only when the
		// button is active and interactable.
		Press();

		if (!this.IsActive() || !this.IsInteractable())
			return;

		// The button shows the Pressed state now, and the coroutine restores the current state
		// after the colour fade duration.
		this.DoStateTransition(Selectable.SelectionState.Pressed, false);
		StartCoroutine(OnFinishSubmit());
	}

	//==================================================================================================
	private IEnumerator OnFinishSubmit()
	{
		var fadeTime = this.colors.fadeDuration;
		var elapsedTime = 0f;

		while (elapsedTime < fadeTime)
		{
			// Unscaled time is used, so the wait still ends when the time scale is zero.
			elapsedTime += Time.unscaledDeltaTime;
			yield return null;
		}

		this.DoStateTransition(this.currentSelectionState, false);
	}

	//==================================================================================================
	protected void Press()
	{
		if (!this.IsActive() || !this.IsInteractable())
			return;
		
		PlaySound(m_UISound);
		// The analytics event is keyed by this GameObject's name.
		PTAnalytics.GetInstance().RecordEvent_ButtonPress(name);

		// Listeners run after the sound and the analytics event.
		onClick.Invoke();
	}
	
	//==================================================================================================
	protected void FindScreen(GameObject obj)
	{
		// The search stops at the first object with a PTUIScreen, starting from the given object
		// itself. If it reaches the root without finding one, m_Screen is left unchanged.
		PTUIScreen uiScreen = obj.GetComponent<PTUIScreen>();
		if(uiScreen != null)
		{
			m_Screen = uiScreen;
			return;
		}

		if(obj.transform.parent != null)
			FindScreen(obj.transform.parent.gameObject);
	}

	//==================================================================================================
	public virtual void SetInteractable(bool interact)
	{
		this.interactable = interact;
		// Calling RefreshState right away keeps the label or group in step with the new value.
		RefreshState();
	}
	
	//==================================================================================================
	public virtual void RefreshState()
	{
		// When a content group is set it takes precedence, and the label is updated only when
		// there is no group.
		if (m_contentGroup != null)
		{
			if (interactable)
			{
				m_contentGroup.alpha = 1.0f;
			}
			else
			{
				// Only the alpha of disabledColor is used for the group.
				m_contentGroup.alpha = colors.disabledColor.a;
			}
		}
		else if (m_textLabel != null)
		{
			if (interactable)
			{
				m_textLabel.color = colors.normalColor;
			}
			else
			{
				m_textLabel.color = colors.disabledColor;
			}
		}
	}

	//==================================================================================================
	public void SetNormalColor(Color c)
	{
		// colors is a struct, so it has to be copied, changed and assigned back for the change to
		// take effect.
		var buttonColor = colors;
		buttonColor.normalColor = c;
		// Setting highlighted to the same colour keeps hovering from changing the tint.
		buttonColor.highlightedColor = c;

		colors = buttonColor;

		if (m_textLabel != null)
		{
			m_textLabel.color = c;
		}
	}
	
	//========================================================================================================
	protected void PlaySound(PTAudio.EUIButtonAudio uiSound)
	{
		if (uiSound != PTAudio.EUIButtonAudio.None)
		{
			PTAudio audioManager = PTAudio.GetInstance();
			if (audioManager != null)
			{
				audioManager.PlayUIButtonSound(uiSound);
			}
		}
	}

	//==================================================================================================
	public override void OnPointerDown(PointerEventData eventData)
	{
		bool show = true;

		// The tooltip's Show result decides whether the base pointer-down visual runs. m_pressed
		// is set either way, so the scale effect still happens.
		if(m_toolTip && m_toolTip.enabled)
		{
			show = m_toolTip.Show(interactable);
		}

		if(show)
		{
			base.OnPointerDown(eventData);
		}

		m_pressed = true;
	}

	//==================================================================================================
	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		// Clearing this does not stop the scale at once; LateUpdate lets the timer finish its rise
		// before it falls.
		m_pressed = false;
	}
}
