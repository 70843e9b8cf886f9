/*
 * Freezes game time and shows a shield tap hint with a background hole over the threat. The stage
 * then waits until the player taps the shield indicator, or until the first non-melee HUD threat
 * indicator can no longer be blocked. A countdown in unscaled time re-enables indicator taps after
 * a delay. OnExit removes the hint and the subscription and sets the time scale back to 1.
 */
using UnityEngine;

public class ShieldTutorial_ShowBlockWithShieldInfo : PTTutorialStage 
{
    [SerializeField]
    private bool m_useThreatIndicatorToLocateScreenPos = false;
    [SerializeField]
    private float m_timeBeforeAllowingTap = 2.0f;
    
	private TutorialHUD m_tutHud;
	private bool m_bTapedToResume;
	private float m_timerBeforeTapAllowed;
	
	public override void OnEnter()
	{
		base.OnEnter();
		// A time scale of 0 stops scaled deltas, so the countdown in Process uses unscaled time.
		Time.timeScale = 0f;
		m_bTapedToResume = false;
		Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator +=  OnTapToResume;
		m_tutHud = Game.GetInstance().GetTutorialHUD();
		Vector2 v_TapLocationOnScreen = Vector2.zero;
        if( m_useThreatIndicatorToLocateScreenPos )
        {
            HUDThreatIndicator threatIndicator = ((FB_BaseTutorial)m_parentTutorial).ThreatIndicator;
            if (!threatIndicator.IsStillBlockable() )
            {
                // OnSucceeded does not return here, so the hint is still positioned and shown
                // during this entry.
                OnSucceeded();
            }

            v_TapLocationOnScreen = ((FB_BaseTutorial)m_parentTutorial).ThreatIndicator.GetScreenPos();
        }
        else
        {
            Vector3 ThreatPosition = ((FB_BaseTutorial)m_parentTutorial).AttackableObject.transform.position;
            // Raising the point by half the approximate height puts the hole at the middle of the
            // object rather than at its transform origin.
            Vector3 verticalOffset = Vector3.up * ( ((FB_BaseTutorial)m_parentTutorial).AttackableObject.ApproxHeight / 2 );

            ThreatPosition += verticalOffset;
            v_TapLocationOnScreen = (Vector2)Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint( ThreatPosition );
        }

		m_tutHud.ToggleBackgroundWithHole(true, v_TapLocationOnScreen, ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleShieldTapInfo(true,  v_TapLocationOnScreen);
		TutorialScreenManager.GetInstance().SetTargetHolePos(v_TapLocationOnScreen);
		m_timerBeforeTapAllowed = m_timeBeforeAllowingTap;
	}

	public override bool Process(float fTimeStep) 
	{
		// With the default 2 seconds, the timer counts down from 2.0 and enables taps on the first
		// frame it drops below zero; after that it stays negative and this block is skipped.
		if (m_timerBeforeTapAllowed >= 0f)
		{
			m_timerBeforeTapAllowed -= Time.unscaledDeltaTime;
			if (m_timerBeforeTapAllowed < 0f)
			{
				Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(true);
			}
		}
		
		HUDThreatIndicator threatIndicator = Game.GetInstance().GetHUD().GetFirstThreatIndicator();
		if( null != threatIndicator && !threatIndicator.m_IsMelee)
		{
			if( !threatIndicator.IsStillBlockable() )
			{
				m_bTapedToResume = true;
			}
		}
		
		if( m_bTapedToResume )
		{
			OnSucceeded();
		}
		return GetStageIsCompleted();
	}
	
	public override void OnExit()
	{
		base.OnExit();
		m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, 
		                                  ETutorialBackgroundHoleScale.Big);
		m_tutHud.ToggleShieldTapInfo(false, Vector2.zero);
		Game.GetInstance().GetPlayer().OnTapShieldThreatIndicator -=  OnTapToResume;
		Time.timeScale = 1f;
	}

	protected override void OnSucceeded()
	{
		base.OnSucceeded();
		// Succeeding by any path also re-enables indicator taps, which covers success before the
		// delay has run out.
		Game.GetInstance().GetPlayer().SetThreatIndicatorTapEnabled(true);
	}

	public void OnTapToResume()
	{
		m_bTapedToResume = true;
	}
	
	
};
