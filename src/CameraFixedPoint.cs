/*
 * Holds the camera at a FixedPointCameraData transform and turns it partly towards the action.
 * While active, Process either waits out a delay and then checks the action frustum for a
 * direction more than 8 degrees away, or runs a smoothed turn to that direction. The result is
 * mixed with the transform forward by ActionTrackingWeight. When SetData swaps the data while a
 * blend time is given, the output also blends from the previous pose.
 */
using UnityEngine;

public class CameraFixedPoint : CameraBase
{	
	private CameraState m_CurrentState;
	
	private FixedPointCameraData m_Data;
	
	CameraActionFrustum m_ActionFrustum = new CameraActionFrustum();
	
	Vector3				m_vActionDir;
	float				m_fBlendFromPrevRate;
	float				m_fBlendFromPrevTimer;
	CameraState 		m_PrevState;
	float				m_fLerpToAction = 0.0f;
	float				m_fLerpToActionDelay;
	float				m_fLerpToActionRate = 1.0f;
	Vector3				m_vLerpToActionTarget = Vector3.zero;
	Vector3				m_vLerpToActionSource = Vector3.zero;
	
	public void SetData(FixedPointCameraData data, float fBlendtime)
	{
		// The blend from the previous pose is armed only for a different data object on an active
		// camera with a positive blend time.
		if (data!=m_Data)
		{
			if (m_bActive)
			{
				m_bWasActive = false;

				if (fBlendtime>0.0f)
				{
					m_fBlendFromPrevRate = 1.0f/fBlendtime;
					m_fBlendFromPrevTimer = 1.0f;
					m_PrevState = m_CurrentState;
				}
			}
		}
		m_Data = data;
		m_vActionDir = m_Data.transform.forward;
		m_fLerpToActionDelay = m_Data.ActionTrackingDelay;
		// Resets tracking to the transform forward and cancels any turn in progress, so the first
		// check waits ActionTrackingDelay.
		m_fLerpToAction = 0.0f;
	}
	
	public override void Process(float fTimeStep)
	{
		if (!m_bActive)
		{
			return;	
		}
	
		if (m_Data==null)
		{
			return;	
		}
		
		// Process angle to look at action.
		if (m_fLerpToAction<=0.0f)
		{
			m_fLerpToActionDelay = Mathf.Max(0.0f, m_fLerpToActionDelay - Time.deltaTime);
			
			if (m_fLerpToActionDelay<=0)
			{			
				m_ActionFrustum.Process(m_Data.transform.position, m_Data.transform.forward, Time.deltaTime);
				
				Vector3 vTarget = m_ActionFrustum.GetTargetDir();
				
				// Use forward if no actions.
				if (m_ActionFrustum.GetNumActiveHostiles()==0)
				{
					vTarget = m_Data.transform.forward;
				}
				
				if (m_Data.ActionTrackingHorizOnly)
				{
					vTarget.y = 0.0f;
				}
				vTarget.Normalize();
						
				// Angle in radians between the wanted and the current direction; differences of 8
				// degrees or less leave the direction as it is.
				float fAngDiff = Mathf.Acos(Vector3.Dot(vTarget,m_vActionDir));
				if (fAngDiff*Mathf.Rad2Deg>8.0f)
				{
					m_fLerpToAction = 1.0f;	
					// A turn lasts 1/(0.35*ActionTrackingRate) seconds, about 2.9 s at rate 1. The
					// delay set here counts down only after the turn ends, 1 s at rate 1.
					m_fLerpToActionRate = 0.35f* m_Data.ActionTrackingRate;
					m_vLerpToActionTarget = vTarget;
					m_vLerpToActionSource = m_vActionDir;	
					m_fLerpToActionDelay = 1.0f/ m_Data.ActionTrackingRate;
				}
			}
		}
		else
		{
			float f = Mathf.SmoothStep(0.0f, 1.0f, m_fLerpToAction );
			// m_fLerpToAction falls from 1 to 0, so the direction starts at the source and ends at
			// the target.
			m_vActionDir = Vector3.Lerp(m_vLerpToActionTarget,m_vLerpToActionSource,f) ;
			m_vActionDir.Normalize();
			m_fLerpToAction = Mathf.Max(0.0f, m_fLerpToAction - Time.deltaTime*m_fLerpToActionRate);
		}
		
		Vector3 vLerpfinal = m_vActionDir;
		
		Vector3 vLookFwd;
		// ActionTrackingWeight 0 keeps the transform forward; 1 uses the tracked direction fully.
		vLookFwd.x = Mathf.Lerp(m_Data.transform.forward.x,vLerpfinal.x,m_Data.ActionTrackingWeight);
		vLookFwd.y = Mathf.Lerp(m_Data.transform.forward.y,vLerpfinal.y,m_Data.ActionTrackingWeight);
		vLookFwd.z = Mathf.Lerp(m_Data.transform.forward.z,vLerpfinal.z,m_Data.ActionTrackingWeight);
		
		// Keeps the transform's pitch: the horizontal part is scaled to the forward's horizontal
		// length and the forward's y is copied back, so normalizing leaves the tilt unchanged.
		if (m_Data.ActionTrackingHorizOnly)
		{
			vLookFwd.y = 0.0f;
			float fMag = new Vector3(m_Data.transform.forward.x,0,m_Data.transform.forward.z).magnitude;
			vLookFwd = fMag * vLookFwd.normalized;
			vLookFwd.y = m_Data.transform.forward.y;
		}
		
		vLookFwd.Normalize();
		
		Vector3 vLookAt = m_Data.transform.position + vLookFwd;
		
		m_CurrentState.vPos = m_Data.transform.position;
		m_CurrentState.qOrient = Quaternion.LookRotation(vLookAt - m_CurrentState.vPos);
		m_CurrentState.fFoV = m_Data.FOV;
		
		
		
		// The timer falls from 1 to 0 at 1/blend time per second. fBlender starts at 1, which
		// shows the old pose, and eases to 0, which shows the new one.
		if (m_fBlendFromPrevTimer>0.0f)
		{
			m_fBlendFromPrevTimer = Mathf.Max(0.0f, m_fBlendFromPrevTimer - fTimeStep * m_fBlendFromPrevRate);
			
			float fBlender = Mathf.SmoothStep(0f,1.0f,m_fBlendFromPrevTimer);
			
			m_CurrentState.vPos = Vector3.Lerp(m_CurrentState.vPos,m_PrevState.vPos,fBlender);
			m_CurrentState.qOrient = Quaternion.Slerp(m_CurrentState.qOrient,m_PrevState.qOrient,fBlender);			
			m_CurrentState.fFoV = Mathf.Lerp(m_CurrentState.fFoV,m_PrevState.fFoV,fBlender);			
		}
	}
	
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
