/*
 * Button that must be held to fire onExpired. While it is pressed, progress grows by ExpiryRate
 * per second, so a rate of 0.5 reaches 1 after two seconds. At that point progress is clamped,
 * expiry is set, onExpired fires and ExpirySound plays. If it is released early, progress falls at
 * RevertRate, and CancelSound plays when it drops below zero. After expiry the fill stays full,
 * and click, up and exit events stop reaching the base button until a new press or Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("UI/PTUIHoldableScreenButton", 30)]
public class PTUIHoldableScreenButton : PTUIScreenButton
{
	public PTAudio.EUIButtonAudio CancelSound	= PTAudio.EUIButtonAudio.Denied;
	public PTAudio.EUIButtonAudio ExpirySound	= PTAudio.EUIButtonAudio.Select;
	public PTAudio.EUIButtonAudio StartSound;
	public float  				ExpiryRate;
	public float				RevertRate;
	public Image				FillImage;
	public Button.ButtonClickedEvent 		onExpired;
	protected float			m_holdDuration;
	protected bool			m_expired;
	protected bool			m_holdableActionEnabled;

	void Awake()
	{
		m_holdDuration = 0;
		m_holdableActionEnabled = true;
		base.Awake();
	}
	
	void Update()
	{
		if(m_holdableActionEnabled)
		{
			if(m_expired)
			{
				SetHoldAmount(1.0f);
			}
			else
			{
				if( IsPressed() )
				{
					m_holdDuration += ExpiryRate * Time.deltaTime;
					if(m_holdDuration >= 1.0f)
					{
						m_holdDuration = 1.0f;
						m_expired = true;
						
						if(onExpired != null)
							onExpired.Invoke();
						PlaySound( ExpirySound );
					}
				}
				else if(m_holdDuration > 0.0f)
				{
					m_holdDuration -= RevertRate * Time.deltaTime;
					if(m_holdDuration < 0.0f)
					{
						m_holdDuration = 0;
						PlaySound( CancelSound );
					}
				}

				SetHoldAmount( m_holdDuration );
			}
		}
		else
		{
			// With the holdable action disabled, progress is held at zero.
			m_holdDuration	= 0;
			SetHoldAmount( 0.0f );
		}
	}

	public override void OnPointerClick( PointerEventData eventData )
	{
		if(m_expired == false)
		{
			base.OnPointerClick( eventData );
		}
	}
		
	public override void OnPointerDown( PointerEventData eventData )
	{
		// Only left-button presses start a hold, and each one resets the progress and the expiry.
		if(eventData.button != PointerEventData.InputButton.Left)
			return;
		if( IsClickDenied() ) return;

		m_expired		= false;
		m_holdDuration 	= 0;
		base.OnPointerDown( eventData );

		PlaySound( StartSound );
	}
	
	public override void OnPointerUp( PointerEventData eventData )
	{
		if(m_expired == false)
		{
			base.OnPointerUp( eventData );
		}
	}
		
	public override void OnPointerExit( PointerEventData eventData )
	{
		if(m_expired == false)
		{
			base.OnPointerExit( eventData );
		}
	}

	public virtual void SetHoldAmount(float hold)
	{
		if(FillImage != null)
		{
			FillImage.fillAmount = hold;
		}
	}
		
	public void Reset( float rate = 0.0f )
	{
		// A rate of zero keeps the current ExpiryRate.
		if(rate != 0.0f)
		{
			ExpiryRate = rate;
		}
		SetHoldAmount(0);
		m_holdDuration 	= 0;
		m_expired		= false;
		InstantClearState();
	}
	
	public void EnableHoldableAction(bool on)
	{
		m_holdableActionEnabled = on;
	}
	
	public float GetHoldAmount()
	{
		return m_holdDuration;
	}
}
