/*
 * Steps through one spline control point's list of level actions in order, moving past each action
 * whose InternalProcess reports it is ready, so several actions can run in one step.
 * SkipToCheckpoint can move the start past an earlier checkpoint action before processing begins.
 * Once the end is reached, every action from that start index gets OnEndOfEventList.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveLevelActionList
{
  GameSpline            m_Spline;
  int                   m_iSplineControlPoint;

  List<LevelAction>     m_Actions;
  
  int                   m_iCurrentAction;
  /// <summary>
  /// Index where processing began; end-of-list notifications start here.
  /// </summary>
  int                   m_iFirstAction; // not always 0, e.g. when skipping to checkpoint

  public ActiveLevelActionList(List<LevelAction> actions, GameSpline spline, int iControlPoint)
  {
    m_Spline              = spline;
    m_iSplineControlPoint = iControlPoint;
    m_Actions             = actions;
    m_iFirstAction        = 0;
    m_iCurrentAction      = 0;
  }
  
  /// <summary>
  /// Moves the cursor to just after the first checkpoint action and returns whether any actions
  /// remain. Example: with [Wait, Checkpoint, Spawn] the cursor ends at 2 and the result is true;
  /// with no checkpoint the cursor runs past the end and the result is false.
  /// </summary>
  public bool SkipToCheckpoint()
  {
    bool bFoundLastCheckpoint = false;
    while( !bFoundLastCheckpoint )
    {

      if( m_Actions[m_iCurrentAction].GetType() == typeof(LevelAction_Checkpoint) )
      {
        bFoundLastCheckpoint = true;
      }
      
      m_iCurrentAction++;
      if( m_iCurrentAction >= m_Actions.Count )
      {
        // couldn't find checkpoint in list
        bFoundLastCheckpoint = true;
      }
    }

    m_iFirstAction = m_iCurrentAction;
    return m_iCurrentAction < m_Actions.Count;
  }

  /// <summary>
  /// Returns true once the last action has finished, after notifying the actions that were part of
  /// this run.
  /// </summary>
  public bool Process(float fTimeStep)
  {
    bool bReadyForNextAction = false;
    do
    {
      bReadyForNextAction = m_Actions[m_iCurrentAction].InternalProcess( fTimeStep );
      if( bReadyForNextAction )
      {
        m_iCurrentAction++;
      }
    }
    while( bReadyForNextAction && m_iCurrentAction < m_Actions.Count );
    
    if( m_iCurrentAction >= m_Actions.Count )
    {
      // Actions before m_iFirstAction were skipped and never run, so they get no end notification.
      for(int i = m_iFirstAction; i < m_Actions.Count; i++)
      {
        m_Actions[i].OnEndOfEventList();
      }
      return true; // finished processing all actions
    }
    
    return false;
  }

  public int GetSplineControlPoint()
  {
    return m_iSplineControlPoint;
  }
  public GameSpline GetSpline()
  {
    return m_Spline;
  }

  public int GetCurrentAction()
  {
    return m_iCurrentAction;
  }
  
}
