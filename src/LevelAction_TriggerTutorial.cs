/*
 * A level action that shows its assigned tutorial and completes on the same step.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_TriggerTutorial : LevelAction
{
  public PTTutorial m_Tutorial;

  protected override bool Process( float fTimeStep )
  {
    m_Tutorial.Show();
  
    return true;
  }

	public override string GetEditorName()
  {  
    return "TriggerTutorial";  
  }
}
