/*
 * A level action that holds its list either for Duration seconds or until a named key event fires.
 * In key-event mode it subscribes on the first step it cannot proceed and records the firing
 * through OnKeyEvent. It unsubscribes when the event fires or when the action is reset. The
 * subscribed flag keeps subscribe and unsubscribe paired, so neither runs twice.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_Wait : LevelAction
{
  public ELevelAction_WaitCondition Condition;
  public float Duration = 0.0f;
  
  public string KeyEventListenerID = string.Empty;
  public string KeyEventID         = string.Empty;

  /// <summary>
  /// Time accumulated in timer mode; Reset sets it back to zero.
  /// </summary>
  private   float  m_fTimer;
  private   bool   m_bKeyEventSubscribed = false;
  private   bool   m_bKeyEventFired       = false;
  
  private   string m_KeyEventSubscriptionRef = string.Empty;
  /// <summary>
  /// Counter shared by all instances, so each subscription gets its own reference string.
  /// </summary>
  private   static int s_iKeyEventSubID;

  protected override bool Process( float fTimeStep )
  {
    // A key-event wait never finishes while the player is dead or no weapon is in use, even when
    // the event has already fired.
    if( Condition == ELevelAction_WaitCondition.KeyEvent )
    {
      bool bReadyToProceed = true;
      
      if( Game.GetInstance().GetPlayer().IsDead() )
      {
        bReadyToProceed = false;
      }
      else if( PlayerWeaponControl.GetInstance().State == WeaponControlState.Idle )
      {
        bReadyToProceed = false;
      }
    
      if( bReadyToProceed)
      {
        // wait for key event
        bReadyToProceed = m_bKeyEventFired;
      }
      
      // The subscription is made even while the player is dead or the weapon is idle, so an event
      // fired during that time is still recorded.
      if( !bReadyToProceed && !m_bKeyEventSubscribed )
      {
        SubscribeToKeyEvent();
      }
      
      return bReadyToProceed;
    }
    else
    {
      // Example: Duration 2 with 0.5-second steps finishes on the fourth step, when the timer
      // reaches 2.
      m_fTimer += fTimeStep;
      return m_fTimer >= Duration;
    }
  }

  protected override void Reset()
  {
    base.Reset();

    m_fTimer = 0f;

    if( m_bKeyEventSubscribed )
    {
      UnsubscribeFromKeyEvent();
    }
    
    m_bKeyEventSubscribed = false;
    m_bKeyEventFired      = false;
  }

  /// <summary>
  /// Registered as both the event callback and the reversion callback, so either notification marks
  /// the event as fired.
  /// </summary>
  public void OnKeyEvent(object target, string param = "")
  {
    m_bKeyEventFired = true;
    UnsubscribeFromKeyEvent();
  }

  void UnsubscribeFromKeyEvent()
  {
    if( m_bKeyEventSubscribed )
    {
      KeyEventManager.GetInstance().GetListenerByID( KeyEventListenerID ).MarkUnsubscribe( KeyEventID, m_KeyEventSubscriptionRef, KeyEventListenerID );
      
      m_bKeyEventSubscribed = false;
    }
  }

  private void SubscribeToKeyEvent()
  {
    if( !m_bKeyEventSubscribed )
    {
      // subscribe to key event
      KeyEventSub tmp_KeyEventSub = new KeyEventSub_Cue();
      tmp_KeyEventSub.SetEventID( KeyEventID );

      // Example: the first subscription made in a run is named "LevelAction_Wait[KE0]" and the
      // next "LevelAction_Wait[KE1]".
      m_KeyEventSubscriptionRef = string.Format("LevelAction_Wait[KE{0}]", s_iKeyEventSubID++);
  
      KeyEventManager.GetInstance().GetListenerByID( KeyEventListenerID ).Subscribe( tmp_KeyEventSub, this.OnKeyEvent, this.OnKeyEvent, ref m_KeyEventSubscriptionRef );
      
      m_bKeyEventSubscribed = true;
    }
  }

	public override string GetEditorName()
  {
    return "Wait";
  }
}
