/*
 * Frames the player from high above and behind. On entry it takes the main camera's forward,
 * flattened to the ground. Each frame it then sits 25 units up and 15 back from a point 2 units
 * behind the player, looks down at that point and uses a 45 degree field of view.
 */
using UnityEngine;

public class CameraDeath : CameraBase {
	
	private CameraState m_CurrentState;
	
	private float m_fTimer;
	private Vector3	m_vFwd = Vector3.zero;

	public override void Process(float fTimeStep)
	{
		bool bEntering = m_bActive && !m_bWasActive;
		if (bEntering)
		{
			m_fTimer = 0.0f;
			m_vFwd = CameraManager.GetInstance().GetMainCamera().transform.forward;
			// Flattening keeps the offsets independent of the main camera's pitch.
			m_vFwd.y = 0.0f;
			m_vFwd.Normalize();
		}
		else
		{
			m_fTimer += Time.deltaTime;
		}
		
		Vector3 vTargetPos = Game.GetInstance().GetPlayer().GetPosition();
		
		vTargetPos -= m_vFwd*2;
		
		m_CurrentState.vPos = vTargetPos + Vector3.up*25 - m_vFwd*15;
		m_CurrentState.qOrient = Quaternion.LookRotation(vTargetPos - m_CurrentState.vPos);
		m_CurrentState.fFoV = 45;
		
		
	}
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
	
}
