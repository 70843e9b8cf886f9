/*
 * Plays a camera animation from an AnimatedCameraData and reports the animated object's pose and
 * the camera component's field of view. SetData rewinds and samples the clip so the first pose is
 * valid before playback starts. Process starts the clip on the first active frame and times it
 * against Duration. It then stops the clip, drops the data and, when asked, switches back to the
 * previous camera.
 */
using UnityEngine;

public class CameraAnimated : CameraBase {		
	
	private CameraState m_CurrentState;
	
	private float m_fTimer;
	private AnimatedCameraData m_Data;
	private string m_strPrevCamera = string.Empty;
	
	
	public void SetData(AnimatedCameraData data, string prevCam)
	{
		m_Data = data;
		// The previous camera name is kept only when the data asks to return; an empty name means
		// no switch back at the end.
		if (m_Data.ReturnToPreviousCam)
		{
			m_strPrevCamera = prevCam;
		}
		else
		{
			m_strPrevCamera = string.Empty;
		}
		// Clearing this makes the next active Process call take the entering branch and restart
		// the clip.
		m_bWasActive = false;
		
		AnimationState anim = null;
		if (m_Data.AnimName!=string.Empty)
		{
			anim = m_Data.CameraAnim[m_Data.AnimName];
		}
		else
		{
			// With no clip name, the clip at index 0 of the animation component is used.
			anim = m_Data.CameraAnim[AnimUtil.GetAnimName(m_Data.CameraAnim,0)];
		}
		
		if (anim!=null)
		{
			anim.weight=1.0f;
			anim.enabled = true;
			anim.normalizedTime = 0.0f;
			m_Data.CameraAnim.Sample();			
		}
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
			if (m_Data.AnimName!=string.Empty)
			{
				m_Data.CameraAnim.Play(m_Data.AnimName);
			}
			else
			{
				m_Data.CameraAnim.Play();
			}
		}
		else
		{
			m_fTimer = Mathf.Clamp(m_fTimer+ Time.deltaTime,0,m_Data.Duration);
		}
		
		m_CurrentState.vPos = m_Data.transform.position;
		m_CurrentState.qOrient = m_Data.transform.rotation;
		m_CurrentState.fFoV = m_Data.CamComponent.fieldOfView;
		
		// Ends either when deactivated or once the clamped timer reaches Duration. After m_Data is
		// cleared, later calls return early and GetState keeps the last pose.
		if (!m_bActive || m_fTimer>=m_Data.Duration)
		{
			m_Data.CameraAnim.Stop(m_Data.AnimName);
			m_Data = null;
			
			if (m_strPrevCamera!=string.Empty)
			{
				m_Mgr.SwitchGameCamera(m_strPrevCamera,0.0f);	
			}			
		}
		
		
	}	
	
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
