/*
 * A level action that runs a HUD command: it either clears dialog popups, or hides the crosshairs
 * and opens a tutorial screen for m_targetID. It completes on the same step.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_UI : LevelAction
{
  public LevelActionUICommand Command;
  
  public string m_targetID = string.Empty;
  public TutorialScreen m_tutorialScreen;
  
  protected override bool Process( float fTimeStep )
  {
    switch( Command )
    {
    case LevelActionUICommand.ClearDialogPopups:
      Game.GetInstance().GetHUD().ClearDialogPopups();
      break;
    case LevelActionUICommand.ShowTutorialScreen:
      // The crosshairs are hidden before the tutorial screen is shown.
      PlayerWeaponControl.GetInstance().ForceHideCrosshairs();
      TutorialScreenManager.GetInstance().ShowTutorialScreen( m_tutorialScreen, m_targetID );
    break;
    }

    return true;
  }

	public override string GetEditorName()
  {  
    return "UI";  
  }
}
