/*
 * A level action that starts its spawner once and then holds the list until the spawner's
 * ProcessSpawning reports completion. With no spawner assigned it finishes at once.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_Spawn : LevelAction
{
  [SerializeField] 
  public SpawnerBase m_Spawner;
  
  /// <summary>
  /// Limits BeginSpawning to the first step; Reset clears it.
  /// </summary>
  bool            m_bStartedSpawning = false;

	public override string GetEditorName()
  {  
    return "Spawn";
  }

  protected override void Reset()
  {
    m_bStartedSpawning = false;
  }
  
  protected override bool Process( float fTimeStep )
  {
    if( m_Spawner)
    {
      if( !m_bStartedSpawning )
      {
        m_bStartedSpawning = true;
        m_Spawner.BeginSpawning();
      }

      return m_Spawner.ProcessSpawning();
    }
    return true;
  }
}
