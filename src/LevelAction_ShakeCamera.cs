/*
 * A level action that starts a camera shake through CameraManager, either a preset small or big
 * shake or a custom one built from m_customShakeForce and m_customShakeDuration. It finishes on
 * the step it runs.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
public class LevelAction_ShakeCamera : LevelAction
{
	public enum CameraShakeType 
	{ 
		Small,
		Big,
		Custom,
	}
  
  public CameraShakeType m_cameraShakeType;
  
  /// <summary>
  /// Read only when the shake type is Custom.
  /// </summary>
  public float m_customShakeForce = 0.25f;
  public float m_customShakeDuration = 1.0f;
  
  protected override bool Process( float fTimeStep )
  {
    switch(m_cameraShakeType)
	  {
		  case CameraShakeType.Small:
		    CameraManager.GetInstance().TriggerSmallShake();
		    break;
		  case CameraShakeType.Big:
		    CameraManager.GetInstance().TriggerBigShake();
		    break;
		  case CameraShakeType.Custom:
		    CameraManager.GetInstance().TriggerCustomShake( m_customShakeForce, m_customShakeDuration );
		    break;
	  }
   
    // Completes at once; the list does not wait for the shake to end.
    return true;
  }

	public override string GetEditorName()
  {  
    return "ShakeCamera";
  }
}
