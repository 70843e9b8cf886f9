/// <summary>
/// Allows the detection of "touch and release" style gestures.
/// Used primarily for controlling gun firing in both turret and on foot modes.
/// </summary>
using UnityEngine;

/// <summary>
/// Player input control.
/// </summary>
public class PlayerInputControl
{
	/// <summary>
	/// Lazily created singleton. Init must be called to set the callback and reset the touch state.
	/// </summary>
	private static PlayerInputControl m_instance = null;
	
	/// <summary>
	/// The double tap threshold.
	/// Maximum inter-tap time inside of which a double tap is now valid
	/// </summary>
	const float DOUBLE_TAP_THRESHOLD = 0.5f;
	
	// events
	/// <summary>
	/// The on touch state changed event delegate.
	/// </summary>
	public delegate void OnTouchStateChanged(TouchState fromState, TouchState toState);
	
	private TKTouch m_primaryTouch = null;
	/// <summary>
	/// Gets the primary touch.
	/// </summary>
	/// <value>The primary touch.</value>
	public TKTouch PrimaryTouch { get { return m_primaryTouch; } }
	
	/// <summary>
	/// Gets the secondary touch.
	/// </summary>
	/// <value>The secondary touch.</value>
	public TKTouch SecondaryTouch { get { return m_secondaryTouch; } }
	
	private TKTouch m_secondaryTouch = null;
	private TKTouch m_currentTouch = null;
	private TouchState m_prevState = TouchState.Idle;
	private TouchState m_currentState = TouchState.Idle;
	
	// timers
	private float m_touchTimer = 0.0f;
	
	/// <summary>
	/// Gets a value indicating whether all touches are lost/released.
	/// </summary>
	/// <value><c>true</c> if all touches lost; otherwise, <c>false</c>.</value>
	public bool AllTouchesLost { get { return (m_primaryTouch == null || m_primaryTouch.isReleased()) && (m_secondaryTouch == null || m_secondaryTouch.isReleased()); } }
	
	// callback(s) to owner
	OnTouchStateChanged m_touchStateChangedCallback = null;
	
	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static PlayerInputControl GetInstance()
	{
		if ( m_instance == null )
		{
			m_instance = new PlayerInputControl();
		}
		return m_instance;
	}
	
	/// <summary>
	/// Init the specified touchStateCallback.
	/// </summary>
	/// <param name="touchStateCallback">Touch state callback.</param>
	public void Init(OnTouchStateChanged touchStateCallback)
	{
		m_touchStateChangedCallback = touchStateCallback;
		m_primaryTouch = null;
		m_secondaryTouch = null;
		m_touchTimer = 0.0f;		
		m_currentState = m_prevState = TouchState.Idle;
	}
	
	public void OnPress ( TKPressRecognizer rec )
	{
		m_currentTouch = rec.touch();
		
		switch ( m_currentState )
		{
		case TouchState.Idle:					
			m_touchTimer = 0.0f;
			m_primaryTouch = m_currentTouch;
			SwitchState ( TouchState.SingleTapActive );	
			break;
		case TouchState.SingleTouchHeld:
			// A second finger only counts while the first is still down.
			if ( m_currentTouch != m_primaryTouch && !m_primaryTouch.isReleased() )
			{
				EngageSecondary_DualTouch();
			}
			break;			
		case TouchState.SingleTapActive:
			{
				// A press by the same touch within 0.5 s of the first counts as a double tap. A
				// later press restarts the timer instead.
				if ( m_touchTimer < DOUBLE_TAP_THRESHOLD && m_currentTouch == m_primaryTouch )
				{
					SwitchState ( TouchState.DoubleTapActive );
				}
				else if ( m_currentTouch == m_primaryTouch )
				{
					m_touchTimer = 0.0f;
				}
				// weirdness with dual touch thinking we got a double tap
				else if (m_currentTouch != m_primaryTouch && !m_primaryTouch.isReleased() )
				{
					EngageSecondary_DualTouch();
				}
			}
			break;
		case TouchState.DoubleTapActive:
			if ( m_currentTouch != m_primaryTouch && !m_primaryTouch.isReleased() )
			{
				EngageSecondary_DualTouch();
			}
			break;
		}
	}
	
	private void SwitchState ( TouchState newState )
	{
		m_currentState = newState;
		
		// The callback fires only on a real change of state, with the old state and the new state.
		if ( m_prevState != m_currentState )
		{
			if ( m_touchStateChangedCallback != null )
			{
				// invoke
				m_touchStateChangedCallback(m_prevState, m_currentState);
			}
			
			m_prevState = m_currentState;
		}
	}
	
	/// <summary>
	/// Update the control state.
	/// </summary>
	/// <param name="isActive">whether control is currently in use (true if in use).</param>
	public void Process ( bool isActive )
	{		
		// A full-strength force touch on a held finger acts as a second finger, if the primary
		// cannon is available.
		if(isActive && m_currentState == TouchState.SingleTouchHeld &&  ForceTouchProcessor.ForceTouchActive && ForceTouchProcessor.GetNormForce >= 1.0f && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
		{
		    EngageSecondary_ForceTouch();
		}
        // Inactive control always drops back to Idle.
        if(!isActive)
        {
            if (m_currentState != TouchState.Idle)
                SwitchState(TouchState.Idle);
            return;
        }

		switch ( m_currentState )
		{
		case TouchState.SingleTapActive:
        {
            if(ForceTouchProcessor.ForceTouchActive && ForceTouchProcessor.GetNormForce >= 1.0f && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
            {
                EngageSecondary_ForceTouch();
            }
            if ((m_primaryTouch == null || m_primaryTouch.isReleased()))
            {
                // A released tap stays in SingleTapActive until the double-tap window passes, so a
                // second tap can still register.
                if( m_touchTimer > DOUBLE_TAP_THRESHOLD )
                {
                    SwitchState ( TouchState.Idle );
                }
            }
            
			m_touchTimer += Time.unscaledDeltaTime;
            
			// Holding past 0.5 s turns a tap into a held touch.
			if ( m_primaryTouch != null && m_touchTimer > DOUBLE_TAP_THRESHOLD && !m_primaryTouch.isReleased() )
			{
				SwitchState( TouchState.SingleTouchHeld );
			}

        }
            break;
		case TouchState.DoubleTapActive:
			if ( m_primaryTouch.isReleased() )
			{
				m_primaryTouch = null; // needed as there might be a second touch stored here
                SwitchState( TouchState.Idle );
			}
			break;
		case TouchState.DualTouchHeld:
			// When either finger lifts, the remaining finger becomes the primary touch and the
			// state drops to a single held touch. If no finger remains, the state goes to Idle.
			if ( m_primaryTouch == null || (m_primaryTouch.isReleased() || m_secondaryTouch == null || m_secondaryTouch.isReleased()) )
			{
				if ( m_primaryTouch == null || m_primaryTouch.isReleased() )
				{
					if ( m_secondaryTouch != null )
					{
						m_primaryTouch = m_secondaryTouch;
						m_secondaryTouch = null;
					}
					else
					{
						m_primaryTouch = m_currentTouch;
					}
				}
				else
				if ( m_secondaryTouch != null && m_secondaryTouch.isReleased() )
				{
					m_secondaryTouch = null;
				}
				
				if ( m_primaryTouch == null )
				{
					SwitchState( TouchState.Idle );	
				}
				else
				{
					SwitchState( TouchState.SingleTouchHeld );
				}
			}	
			break;
		case TouchState.SingleTouchHeld:
			if ( m_primaryTouch != null )
			{
				if ( m_primaryTouch.isReleased() )
				{
					m_primaryTouch = null;
					SwitchState( TouchState.Idle );
				}
			}
			else
			{
				SwitchState( TouchState.Idle );
			}
			break;
		}
	}
	
	void EngageSecondary_DualTouch()
	{
		m_secondaryTouch = m_currentTouch;
		SwitchState( TouchState.DualTouchHeld );
		
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUsesDualTouch);
	}
	
	void EngageSecondary_ForceTouch()
	{
		// Force touch fills the secondary slot with the same touch as the primary, so both slots
		// hold one touch.
		m_secondaryTouch = m_primaryTouch;
		SwitchState( TouchState.DualTouchHeld );
		
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUsesForceTouch);
	}

	/// <summary>
	/// Gets the state of the current touch.
	/// </summary>
	/// <returns>The touch state.</returns>
	public TouchState CurrentTouchState()
	{
		return m_currentState;
	}
}
