/*
 * Drives level progress from the player's position along a spline. Each time the player passes a
 * new control point, that point's level actions become an ActiveLevelActionList, which is
 * processed every frame until it finishes, and the point's key-event subscriptions are set up. On
 * a restart from a later spline point, it resumes the previous point's actions after its
 * checkpoint and reruns the most recent non-cinematic camera action. It also tracks how the level
 * ends (death, objective failure, success, or reaching the spline's end with no actions left) and
 * reports the outcome after a delay.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class LevelManager
{
  /// <summary>
  /// Seconds between the level starting to end and being reported as ended.
  /// </summary>
  const float k_fEndOfLevelDelay = 3.0f;

  Player                          m_Player            = null;
  
  GameSpline                      m_CurrentSpline     = null;
  /// <summary>
  /// The list processed most recently in the loop; CheckpointReached reads its spline and control
  /// point.
  /// </summary>
  ActiveLevelActionList           m_CurrentActionList = null;
  /// <summary>
  /// Index of the last control point whose actions were activated; -1 means none yet on the current
  /// spline.
  /// </summary>
  int                             m_iSplinePointReached = -1;
  
  bool                            m_bLevelEnding      = false;
  bool                            m_bLevelEnded       = false;

  float                           m_fEndOfLevelTimer  = 0.0f;
  float                           m_fEndOfLevelDelay  = 0.0f;

  LevelOutcome                    m_eLevelOutcome     = LevelOutcome.Failure;

  List<ActiveLevelActionList>     m_ActiveActionLists = new List<ActiveLevelActionList>();
  /// <summary>
  /// Lists that finished this frame, gathered so they can be removed after the loop instead of
  /// during it.
  /// </summary>
  List<ActiveLevelActionList>     m_FinishedActionLists = new List<ActiveLevelActionList>();

  string                          m_strFailureMsgID   = null;
  
  public string                   m_strDebugText      = string.Empty;

  bool                            m_bSkipCameraBlend  = false;

  public  static TalroLor      s_Log = TalroLor.Create("LevelManager");

  public LevelManager( Player p )
  {
    m_Player = p;
    m_CurrentSpline = p.GetSpline();
    // A start point of N sets the index to N-1, and HandleRestartCheckpoint then steps it to N; a
    // start point of 0 skips restart handling.
    m_iSplinePointReached = p.GetSplineStartPoint() - 1;
    if( m_iSplinePointReached >= 0 )
    {
      HandleRestartCheckpoint();
    }
  }
  
  void HandleRestartCheckpoint()
  {
    m_iSplinePointReached++;
     
    // process actions between restart point and previous checkpoint
    GameSplineControlPoint controlPoint = m_CurrentSpline.GetControlPoint( m_iSplinePointReached );
    if( controlPoint != null )
    {
      List<LevelAction> actions = controlPoint.GetLevelActions();
      if( actions != null && actions.Count > 0 )
      {
        ActiveLevelActionList actionList = new ActiveLevelActionList( actions, m_CurrentSpline, m_iSplinePointReached );
        
        // The list is kept only if actions remain after its checkpoint; otherwise nothing at this
        // point is resumed.
        if( actionList.SkipToCheckpoint() )
        {
          m_ActiveActionLists.Add( actionList );
        }
      }
    }
    
    // find last SET_CAMERA event before start point
    bool bCameraFound = false;
    int  iSplinePointSearch = m_iSplinePointReached;
    controlPoint = m_CurrentSpline.GetControlPoint( iSplinePointSearch );
    // When the list was kept, the search starts at the checkpoint action itself (cursor minus
    // one); otherwise it starts at the point's last action.
    int iActionSearch = (m_ActiveActionLists.Count > 0) ?  // was the previous checkpoint (partially) processed?
                        m_ActiveActionLists[0].GetCurrentAction() - 1 :
                        controlPoint.GetLevelActions().Count - 1;
    
    
    LevelAction_Camera LastValidCameraEvent = null;
    // Walks backwards through the actions, then through earlier control points, until a
    // non-cinematic camera action is found or point 0 is exhausted. Example: starting at point 3
    // with no camera action there, it checks point 2 from its last action to its first, then point
    // 1, and so on.
    while( !bCameraFound )
    {
      if( iActionSearch >= 0 )
      {
        LevelAction levelAction = controlPoint.GetLevelActions()[iActionSearch];
        LevelAction_Camera cameraEvent = levelAction as LevelAction_Camera;
        if( cameraEvent != null )
        {
          // Cinematic camera actions are passed over in the search.
          if( cameraEvent.CamType == LevelAction_Camera.CameraType.Cinematic )
          {
            cameraEvent = null;
          }
        
          if( cameraEvent != null )
          {
            bCameraFound = true;
            LastValidCameraEvent = cameraEvent;
          }
        }
        iActionSearch--;
      }
      if( iActionSearch < 0 )
      {
        iSplinePointSearch--;
        if( iSplinePointSearch < 0 )
        {
          bCameraFound = true; // give up
        }
        else
        {
          controlPoint = m_CurrentSpline.GetControlPoint( iSplinePointSearch );
          iActionSearch = controlPoint.GetLevelActions().Count - 1;
        }
      }
    }
    
    if(LastValidCameraEvent != null)
    {
      // Runs the found camera action once, with a zero time step.
      LastValidCameraEvent.InternalProcess(0f);
    }

    // tell camera manager not to smooth the first blend
    m_bSkipCameraBlend = true;
  }

  public void Process( float fTimeStep )
  {
    GameSpline bCurrentSpline = m_Player.GetSpline();
    bool bNewControlPointReached = false;
    
    // While the player is in melee mode, spline progress, action lists and key events are paused;
    // only end-of-level handling runs.
    if( !m_Player.IsInMeleeMode() )
    {
      // Moving to another spline resets point tracking, so points on the new spline activate from
      // the first one passed.
      if( bCurrentSpline != m_CurrentSpline )
      {
        m_CurrentSpline = bCurrentSpline;
        m_iSplinePointReached = -1;
      }
      
      // activate level actions for all spline points passed
      int iPlayerSP = m_Player.GetFurthestSplinePointPassed();
      int iNewSplinePointReached = iPlayerSP;
      // Only the furthest point passed is activated; if several points are passed in one frame,
      // those in between are not.
      if( iNewSplinePointReached > m_iSplinePointReached )
      {
        m_iSplinePointReached = iNewSplinePointReached;
        GameSplineControlPoint controlPoint = m_CurrentSpline.GetControlPoint( m_iSplinePointReached );
        if( controlPoint != null )
        {
          List<LevelAction> actions = controlPoint.GetLevelActions();
          if( actions != null && actions.Count > 0 )
          {
             // activate new action list if spline point has any actions
            m_ActiveActionLists.Add( new ActiveLevelActionList( actions, m_CurrentSpline, iPlayerSP ) );
          }
            
          // Key events are set up for any existing control point, even one with no actions.
          bNewControlPointReached = true;
        }
      }
      
      if( PTSettings.GetInstance().GameSplineDebug )
      {
        int numControlPoints = m_CurrentSpline.GetControlPoints().Count;
        m_strDebugText = string.Format("Spline '{0}', {1}/{2}",
                                       m_CurrentSpline.gameObject.name,
                                       m_iSplinePointReached + 1, // +1 for user-friendliness
                                       numControlPoints);
      }
      
      // process all active action lists
      int iActiveListCount = m_ActiveActionLists.Count;
      // The count is taken before the loop, so the loop covers only the lists present when it
      // starts.
      for( int iList = 0; iList < iActiveListCount; iList++ )
      {
        m_CurrentActionList = m_ActiveActionLists[iList];
        bool bFinished = m_CurrentActionList.Process( fTimeStep );

        if( bFinished )
        {
          m_FinishedActionLists.Add(m_CurrentActionList);
        }
      }
      // Removal waits until every list has run, so the loop indices stay valid.
      if(m_FinishedActionLists.Count > 0)
      {
        for (int iList1 = 0; iList1 < m_FinishedActionLists.Count; iList1++)
        {
          m_ActiveActionLists.Remove(m_FinishedActionLists[iList1]);
        }
        m_FinishedActionLists.Clear();
      }

      if( PTSettings.GetInstance().GameSplineDebug )
      {
        Game.GetInstance().GetHUD().SetDebugText( m_strDebugText );
        m_strDebugText = string.Empty;
      }
      
      // Set by restart handling and cleared on the first non-melee frame, so only that first
      // camera blend is skipped.
      if( m_bSkipCameraBlend )
      {
        m_bSkipCameraBlend = false;
        Game.GetInstance().GetCameraManager().SkipCameraBlend();
      }
      
      // Key events are subscribed after the new point's actions have had their first step.
      if( bNewControlPointReached)
      {
        GameSplineControlPoint controlPoint = m_CurrentSpline.GetControlPoint( m_iSplinePointReached );
        ProcessKeyEvents( controlPoint );
        
        bNewControlPointReached = false;
      }
    }
    
    if( m_bLevelEnding )
    {
      if( !m_bLevelEnded )
      {
        // The delay counts Time.deltaTime rather than the step passed in.
        m_fEndOfLevelTimer += Time.deltaTime;
        if( m_fEndOfLevelTimer > m_fEndOfLevelDelay )
        {
          m_bLevelEnded = true;
          ScoreData.GetInstance().OnLevelEnded( m_eLevelOutcome == LevelOutcome.Success );
        }
      }
    }
    else
    {
      // A death in melee mode does not start the ending here.
      if( m_Player.IsDead() && !m_Player.IsInMeleeMode() )
      {
        m_bLevelEnding = true;
        m_eLevelOutcome = LevelOutcome.Failure;
        m_strFailureMsgID = null;
        
        m_fEndOfLevelDelay = k_fEndOfLevelDelay;

        ObjectiveManager.GetInstance().OnPlayerDead();
        GameData.GetInstance().GetQuestSystem().OnDeath();
      }
        
      // end level when spline or action lists finished
      if( m_Player.GetSplineTracker().EndReached() && m_ActiveActionLists.Count == 0 && !m_Player.IsInMeleeMode() )
      {
        // The level ends successfully once the spline end is reached, no action lists remain and
        // the player is not in melee.
        EndLevel( k_fEndOfLevelDelay );
      }
    }
  }
  
  /// <summary>
  /// Starts a successful ending with the given delay and notifies attackable objects and
  /// objectives. It does nothing if an ending is already under way, so a failure in progress keeps
  /// its outcome.
  /// </summary>
  public void EndLevel( float fEndOfLevelDelay = k_fEndOfLevelDelay)
  {
     if(!m_bLevelEnding)
    {
      AttackableObjectManager.OnLevelFinished();
      ObjectiveManager.GetInstance().OnLevelFinished();
  
      if (!m_bLevelEnding)
      {
        m_bLevelEnding = true;
        m_eLevelOutcome = LevelOutcome.Success;
        m_strFailureMsgID = null;
      }
  
      m_fEndOfLevelDelay = fEndOfLevelDelay;
    }
  }

  /// <summary>
  /// Starts a failed ending with a message ID, disables shooting and pauses movement; it has no
  /// effect once an ending is in progress.
  /// </summary>
  public void ObjectiveFailed( string strFailureMessageID )
  {
    if (!m_bLevelEnding)
    {
      m_bLevelEnding = true;
      m_eLevelOutcome = LevelOutcome.Failure;
      m_strFailureMsgID = strFailureMessageID;
      m_fEndOfLevelDelay = k_fEndOfLevelDelay;

      ObjectiveManager.GetInstance().ApplyReviveBodgeToAll();
      
      Game.GetInstance().GetPlayer().EnableShooting = false;
      Game.GetInstance().GetPlayer().GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
    }
  }
  
  /// <summary>
  /// Starts a successful ending without the notifications EndLevel sends, and keeps whatever delay
  /// was last set. Example: with no earlier delay the value is still 0, so the level is reported
  /// ended on the next frame with a positive time step.
  /// </summary>
  public void LevelSucceeded( )
  {
    if (!m_bLevelEnding)
    {
      m_bLevelEnding = true;
      m_eLevelOutcome = LevelOutcome.Success;
      
      Game.GetInstance().GetPlayer().EnableShooting = false;
      Game.GetInstance().GetPlayer().GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
    }
  }

  /// <summary>
  /// For each key-event subscription of the point's responder, it subscribes one of two handlers.
  /// If the subscription names a function, the player method of that name is the handler and
  /// StartDefaultBehaviour is the reversion. Otherwise this manager's OnProcessCommand serves as
  /// both. Nothing is done when the responder's listener ID is empty.
  /// </summary>
  void ProcessKeyEvents( GameSplineControlPoint cp )
  {
    Player player = Game.GetInstance().GetPlayer();
    
    KeyEventResponder responder = cp.GetKeyEventResponder();
    if( responder.GetListenerID() != string.Empty )
    {
      List<KeyEventSub> keyEventList = responder.GetKeyEventSubs();
      if( keyEventList != null && keyEventList.Count > 0)
      {
        foreach( KeyEventSub keyEventSub in keyEventList)
        {
          string subscriptionRef = "Main_Player";

          if( keyEventSub.GetFunctionName() != string.Empty )
          {
            // Methods are looked up by name on the player's runtime type and bound to that player
            // instance.
            MethodInfo methodInfo =      player.GetType().GetMethod( keyEventSub.GetFunctionName() );
            MethodInfo reversionFuncInfo = player.GetType().GetMethod( "StartDefaultBehaviour" );
          
           
            KeyEventListener.OnNotify onEvent = (KeyEventListener.OnNotify)System.Delegate.CreateDelegate(typeof(KeyEventListener.OnNotify), player, methodInfo );
            KeyEventListener.OnNotify onReversion = (KeyEventListener.OnNotify)System.Delegate.CreateDelegate(typeof(KeyEventListener.OnNotify), player, reversionFuncInfo );
          

            KeyEventManager.GetInstance().GetListenerByID( responder.GetListenerID()).Subscribe( keyEventSub, onEvent, onReversion, ref subscriptionRef );
          }
          else
          {
            KeyEventManager.GetInstance().GetListenerByID( responder.GetListenerID()).Subscribe( keyEventSub, this.OnProcessCommand, this.OnProcessCommand, ref subscriptionRef );
          }
          
          // The reference string is passed by ref to each subscription; after the loop the player
          // holds its value from the last subscription.
          player.KeyEventRef = subscriptionRef;
        }
      }
    }
  }

  /// <summary>
  /// Records the checkpoint against the spline and control point of the most recently processed
  /// action list, then notifies objectives and analytics. The HUD message is shown except during a
  /// periodic challenge.
  /// </summary>
  public void CheckpointReached()
  {
    int iControlPoint = m_CurrentActionList.GetSplineControlPoint();
    GameSpline spline = m_CurrentActionList.GetSpline();
    ScoreData.GetInstance().OnCheckpointReached( spline.name, iControlPoint );
    
    ObjectiveManager.GetInstance().OnCheckpointReached();

    Analytics analytics = Analytics.GetCastedInstance();
    analytics.GetStatsTracker().OnCheckpointReached();
    analytics.RecordEvent_MissionCheckpoint();
    
    if(!GameData.GetInstance().IsPeriodicChallengeActive())
    {
      Game.GetInstance().GetHUD().ShowCheckpointReached();
    }
  }

  public LevelOutcome GetLevelOutcome()
  {
    return m_eLevelOutcome;
  }
  public bool HasLevelEnded()
  {
    return m_bLevelEnded;
  }
  
  public bool IsLevelEnding()
  {
    return m_bLevelEnding;
  }
  
  public string GetFailureMessageID()
  {
    return m_strFailureMsgID;
  }
  
  /// <summary>
  /// Applies a player movement command. Any other command, including null, sets the player back to
  /// walking with direction 1.
  /// </summary>
  public void OnProcessCommand( object target, WaypointCommand command)
  {
    PlayerCommand playerCommand = command as PlayerCommand;

    PlayerMovement movement = Game.GetInstance().GetPlayer().GetMovement();

    if( playerCommand != null )
    {
      switch(playerCommand.eWaypointCommand)
      {
        case EWPCommand.SetMovementSpeed:
          movement.RequestSpeed( playerCommand.MovementSpeed);
          break;
        case EWPCommand.SetDirection:
          movement.SetDirection( playerCommand.fCommandParam);
          break;
      }
    }
    else
    {
      movement.RequestSpeed( EPlayerMovementSpeed.Walk );
      movement.SetDirection( 1.0f );
    }
  }
}
