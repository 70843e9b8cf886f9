/*
 * Gun view: each frame it reads the player's gun camera position and the manager's look-towards
 * point. It snaps to both on entry and otherwise eases each towards them, then looks from the
 * eased position to the eased point.
 */
using UnityEngine;

public class CameraGun : CameraBase {
	private CameraState m_CurrentState;
	private Vector3		m_vLookAt = Vector3.zero;
	private Vector3		m_vCamPos = Vector3.zero;
	public float		m_FieldOfView = 85.0f;
	public float		m_BlendRate = 8.0f;
		
	public override void Awake()
	{
		base.Awake();
	}
	
	public override void Process(float fTimeStep)
	{
		bool bEntering = m_bActive && !m_bWasActive;
		
		Player pPlayer = Game.GetInstance().GetPlayer();
		
		Vector3 vCam = pPlayer.GetGunCameraPosition();

		Vector3 vLookAt = m_Mgr.GetLookTowardsPos();
		
		if (bEntering)
		{
			m_vLookAt = vLookAt;
			m_vCamPos = vCam;
		}
		else
		{
			// At 60 frames per second, the default rate of 8 closes about 13 percent of the gap
			// each frame.
			float f = Mathf.Min(1.0f,fTimeStep*m_BlendRate);
			m_vLookAt = Vector3.Lerp(m_vLookAt,vLookAt,f);
			m_vCamPos = Vector3.Lerp(m_vCamPos,vCam,f);
		}
		
		m_CurrentState.vPos = m_vCamPos;
		m_CurrentState.qOrient = Quaternion.LookRotation(m_vLookAt-m_vCamPos);
		m_CurrentState.fFoV = m_FieldOfView;
	}
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}		
}
