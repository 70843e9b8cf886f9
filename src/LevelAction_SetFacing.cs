/*
 * A level action that turns the player to face a target object, blending over m_BlendTime seconds,
 * and completes on the step it runs.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_SetFacing : LevelAction
{
  [SerializeField]
  GameObject m_Target;

  [SerializeField]
  float m_BlendTime = 3.0f;

  protected override bool Process( float fTimeStep )
  {
    Game.GetInstance().GetPlayer().SetFacingTarget( m_Target, m_BlendTime );

    // Returning true lets the list move on at once.
    return true;
  }

  protected override void Reset( )
  {
  }

	public override string GetEditorName()
  {  
    return "SetFacing";  
  }
}
