/*
 * Each frame copies the pose of the player's camera animator anchor, and its field of view, into a
 * camera state. The state keeps its last value while there is no player or animator, and the
 * constructor makes the newest instance the one GetInstance returns.
 */
using UnityEngine;

public class CameraAnimDriven : CameraBase {	

	private static CameraAnimDriven s_Instance = null;
	
	private CameraState m_CurrentState;
	
		
public CameraAnimDriven()
	{
		s_Instance = this;
	}
	
	public static CameraAnimDriven GetInstance() {
		return s_Instance;	
	}

	public override void Process(float fTimeStep)
	{
		Player pPlayer = Game.GetInstance().GetPlayer();
		if (pPlayer!=null)
		{
			PlayerCameraAnimator anim = pPlayer.GetCameraAnimator();
			
			if (anim!=null)
			{
				Transform obj = anim.m_CameraPosObj.transform;
				m_CurrentState.vPos = obj.position;
				// Turns the anchor's rotation half a turn about its local up axis, so the view
				// faces opposite the anchor's forward.
				m_CurrentState.qOrient = obj.rotation*Quaternion.Euler(0,180,0);
				m_CurrentState.fFoV = anim.m_FoV;				
			}
		}		
	}
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
