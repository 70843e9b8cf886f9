/*
 * Moves a camera along the path sampled from CinematicCameraData over Duration seconds while it
 * faces an action, the player or a fixed point. At the end it hands control back to the previous
 * camera with no blend. SetData must come first. The first active Process resets the timer and the
 * action tracker, and later calls update the tracker every frame.
 */
using UnityEngine;

public class CameraCinematic : CameraBase
{
	
	private CameraState m_CurrentState;
	
	private float m_fTimer;
	private CinematicCameraData m_Data;
	private string				m_strPrevCamera;
	
	CameraActionTracker m_ActionTracker = new CameraActionTracker();
	
	public void SetData(string strPrevCamera, CinematicCameraData data)
	{
		m_Data = data;	
		m_strPrevCamera = strPrevCamera;		
		m_ActionTracker.SetIncludePlayer(true);
	}
	
	public override void Process(float fTimeStep)
	{
		if (m_Data==null)
		{
			return;	
		}
	
		bool bEntering = m_bActive && !m_bWasActive;
		if (bEntering)
		{
			m_fTimer = 0.0f;
			m_ActionTracker.Reset();
		}
		else
		{
			m_fTimer = Mathf.Min(m_fTimer+ Time.deltaTime,m_Data.Duration);
			m_ActionTracker.Process(fTimeStep);
		}
	
		// Timer fraction from 0 to 1. SmoothStep below eases the path so it starts and ends
		// slowly, e.g. fraction 0.25 samples the path at about 0.156.
		float fTimerPC = m_fTimer/m_Data.Duration;
		
		Vector3 vTargetPos = Vector3.zero;
		switch (m_Data.TargetType)
		{
			case CinematicCameraData.ETarget.Action:
				vTargetPos = m_ActionTracker.GetTarget();
				break;	
			
			case CinematicCameraData.ETarget.Player:
				// Aims 5 units above the player's position.
				vTargetPos = Game.GetInstance().GetPlayer().GetPosition() + new Vector3(0,5,0);
				break;			
			
			case CinematicCameraData.ETarget.Fixed:
				vTargetPos = m_Data.TargetPos;
				break;
		}
		
		m_CurrentState.vPos = m_Data.SampleAtPoint(Mathf.SmoothStep(0.0f,1.0f,fTimerPC));
		
		// Face the target
		m_CurrentState.qOrient = Quaternion.LookRotation(vTargetPos - m_CurrentState.vPos);
		
		// FOV
		m_CurrentState.fFoV = m_Data.FOV;

		// m_Data is cleared before switching, so later Process calls return at once and the switch
		// is requested only once.
		if (m_fTimer>=m_Data.Duration)
		{
			m_Data = null;
			m_Mgr.SwitchGameCamera(m_strPrevCamera,0.0f);	
		}
		
	}
	
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
