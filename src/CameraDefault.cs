/*
 * Follow camera that sits behind and above a pivot near the player and faces the manager's
 * look-towards point, tuned by a CameraConfigDefault. SwitchConfig starts a timed blend from the
 * working config to a new asset's config. Process advances that blend, computes a target offset
 * and position, and eases the stored offset and position towards them at separate rates. The eased
 * offset sets the orientation.
 */
using UnityEngine;

[System.Serializable]
public class CameraConfigDefault
{
	public Vector3 Pivot = new Vector3(0,10,0);
	public float LookAheadAsOrigin = 0.0f;
	public float CamDist = 4f;						
	public float CamPitch = 20f;
	public float FOV = 55f;							
	public float PosBlendRate = 6.0f;				
	public float DirBlendRate = 1.5f;				
	public float SplineLookAhead = 20;
	public float ActionTrackingWeight = 1.0f;
	
	public void Lerp(CameraConfigDefault c0, CameraConfigDefault c1, float fLerp)
	{
		Pivot = Vector3.Lerp(c0.Pivot,c1.Pivot,fLerp);
		CamDist = Mathf.Lerp(c0.CamDist,c1.CamDist,fLerp);	
		CamPitch = Mathf.Lerp(c0.CamPitch,c1.CamPitch,fLerp);	
		FOV = Mathf.Lerp(c0.FOV,c1.FOV,fLerp);	
		PosBlendRate = Mathf.Lerp(c0.PosBlendRate,c1.PosBlendRate,fLerp);	
		DirBlendRate = Mathf.Lerp(c0.DirBlendRate,c1.DirBlendRate,fLerp);
		SplineLookAhead = Mathf.Lerp(c0.SplineLookAhead,c1.SplineLookAhead,fLerp);
		LookAheadAsOrigin = Mathf.Lerp(c0.LookAheadAsOrigin,c1.LookAheadAsOrigin,fLerp);
		ActionTrackingWeight = Mathf.Lerp(c0.ActionTrackingWeight,c1.ActionTrackingWeight,fLerp);
	}	
	
	public void CopyFrom(CameraConfigDefault src)
	{
		Pivot = src.Pivot;
		CamDist = src.CamDist;
		CamPitch = src.CamPitch;
		FOV = src.FOV;
		PosBlendRate = src.PosBlendRate;
		DirBlendRate = src.DirBlendRate;
		SplineLookAhead = src.SplineLookAhead;
		LookAheadAsOrigin = src.LookAheadAsOrigin;
		ActionTrackingWeight = src.ActionTrackingWeight;
	}

}

public class CameraDefault : CameraBase {
	
	public CameraDefDefault DefaultConfig;
	public CameraDefDefault ActiveConfig;
	
	private CameraState m_CurrentState;
	
	/// <summary>
	/// m_cfg is the working blend result, m_cfgPrev is a copy taken when a switch starts, and
	/// m_cfgDest is the target.
	/// </summary>
	private CameraConfigDefault m_cfg = new CameraConfigDefault();
	private CameraConfigDefault m_cfgPrev = new CameraConfigDefault();
	private CameraConfigDefault m_cfgDest = new CameraConfigDefault();
	private float m_fConfigLerp = 1.0f;
	private float m_fConfigLerpSpeed = 1.0f;
	
	private Vector3 m_vCamOfs = Vector3.zero;
	private Vector3 m_vCamPos = Vector3.zero;
	
	public override void Awake()
	{
		m_fConfigLerp = 1.0f;
		m_fConfigLerpSpeed = 1.0f;
		base.Awake();
	}
	
	public void SwitchConfig(CameraDefDefault cfg, float fBlendTime)
	{
		if (cfg==null)
		{
			cfg = DefaultConfig;
		}
		
		m_cfgPrev.CopyFrom(m_cfg);
		ActiveConfig = cfg;
		// Holds the asset's own config object rather than a copy, so later edits to that asset
		// show through.
		m_cfgDest = cfg.Config;
		m_fConfigLerp = 0.0f;
		// e.g. fBlendTime 2 gives speed 0.5, so the blend factor reaches 1 after two seconds of
		// Process time.
		m_fConfigLerpSpeed = 1.0f/fBlendTime;
	}
	
	public override void Process(float fTimeStep)
	{
		bool bEntering = m_bActive && !m_bWasActive;
		
		// Blend between configurations.
		if (m_fConfigLerp<1.0f)
		{
			m_fConfigLerp = Mathf.Min(m_fConfigLerp+m_fConfigLerpSpeed*fTimeStep,1.0f);
			// On the first active frame the config blend jumps straight to the destination.
			if (bEntering)
			{
				m_fConfigLerp = 1.0f;
			}
		}
		m_cfg.Lerp(m_cfgPrev,m_cfgDest,Mathf.SmoothStep(0.0f,1.0f,m_fConfigLerp));
		
		Player pPlayer = Game.GetInstance().GetPlayer();
		
		Vector3 vOrigin = pPlayer.GetPosition();
		// LookAheadAsOrigin 0 keeps the player position, 0.5 uses the midpoint, and 1 uses the
		// look point.
		vOrigin = Vector3.Lerp(vOrigin,m_Mgr.GetLookTowardsPos(),m_cfg.LookAheadAsOrigin);
		
		Vector3 vLookTowards = m_Mgr.GetLookTowardsPos();
		
		// Pivot is relative to the player's heading towards the look position.
		Vector3 vHeading = vLookTowards - pPlayer.GetPosition();
		vHeading.y = 0.0f;
		vHeading.Normalize();
		Quaternion qHeading = Quaternion.LookRotation(vHeading);
		// Pivot is rotated into the flat heading frame, so its x and z move the origin sideways
		// and forwards relative to the heading.
		vOrigin += qHeading*m_cfg.Pivot;
		
		Vector3 vDir = vLookTowards - vOrigin;
		vDir.y = 0.0f;
		vDir.Normalize();
		
		Vector3 vCamOfs = -m_cfg.CamDist*vDir;
		vCamOfs.y = Mathf.Tan(Mathf.Deg2Rad*m_cfg.CamPitch)*m_cfg.CamDist;
		// Keeps the distance at CamDist at an elevation of CamPitch. For example, CamDist 4 and
		// pitch 20 give 4 back and about 1.456 up, which rescales to about 3.76 back and 1.37 up.
		vCamOfs = vCamOfs.normalized*m_cfg.CamDist;
		
		Vector3 vCamPos = vOrigin + vCamOfs;
		
		if (bEntering)
		{
			m_vCamOfs = vCamOfs;
			m_vCamPos = vCamPos;
		}
		else
		{
			// Exponential easing: at 60 frames per second, DirBlendRate 1.5 moves 2.5 percent of
			// the gap per frame and PosBlendRate 6 moves 10 percent.
			float f = Mathf.Min(1.0f,fTimeStep*m_cfg.DirBlendRate);
			m_vCamOfs = Vector3.Lerp(m_vCamOfs,vCamOfs,f);
			f = Mathf.Min(1.0f,fTimeStep*m_cfg.PosBlendRate);
			m_vCamPos = Vector3.Lerp(m_vCamPos,vCamPos,f);
		}
		
		m_CurrentState.vPos = m_vCamPos;
		// Looks back along the eased offset, so turning follows the slower direction rate rather
		// than the position rate.
		m_CurrentState.qOrient = Quaternion.LookRotation(-m_vCamOfs);
		m_CurrentState.fFoV = m_cfg.FOV;
	}
	
	public override CameraState GetState()
	{
		return m_CurrentState;
	}
}
