/*
 * Places a camera at an offset from the player, in the player's facing frame, and aims it at a
 * second offset point, taking roll and FoV from a config. A config change blends from a snapshot
 * of the current blended config to the new one with a smoothstep over the blend time, and the
 * blend advances only while the camera is active.
 */
using UnityEngine;

public class CameraOffsetFromPlayer : CameraBase
{
	public CameraDefOffsetFromPlayer DefaultConfig;
    public CameraDefOffsetFromPlayer ActiveConfig;

    private CameraState		                m_CurrentState;
    private CameraConfigOffsetFromPlayer	m_cfg = new CameraConfigOffsetFromPlayer();
    private CameraConfigOffsetFromPlayer	m_cfgPrev = new CameraConfigOffsetFromPlayer();
    private CameraConfigOffsetFromPlayer	m_cfgDest = new CameraConfigOffsetFromPlayer();
    /// <summary>
    /// 1 means no config blend is pending.
    /// </summary>
    private float			                m_fConfigLerp = 1.0f;
    private float			                m_fConfigLerpSpeed = 1.0f;
    private Vector3			                m_vCamOfs = Vector3.zero;
    private Vector3			                m_vCamPos = Vector3.zero;

	public override void Awake()
	{
		m_fConfigLerp = 1.0f;
        m_fConfigLerpSpeed = 1.0f;
		base.Awake();
	}

	/// <summary>
	/// Snapshotting m_cfg rather than the old destination lets a switch made during a blend start
	/// from the current blended values. A blend time of 2 gives a speed of 0.5 per second, so the
	/// blend completes in 2 seconds. A null cfg falls back to DefaultConfig.
	/// </summary>
	public void SwitchConfig(CameraDefOffsetFromPlayer cfg, float fBlendTime)
	{
        if (cfg == null)
        {
            cfg = DefaultConfig;
        }
        m_cfgPrev.CopyFrom(m_cfg);
        ActiveConfig = cfg;
		m_cfgDest = cfg.Config;
		m_fConfigLerp = 0.0f;
		m_fConfigLerpSpeed = 1.0f / fBlendTime;
	}

    public override void Process(float fTimeStep)
    {
        if (m_bActive == false)
        {
            return;
        }
        // On the first Process after activation (active now but not before), a pending blend jumps
        // straight to its end.
        bool bTransErs = m_bActive && !m_bWasActive;
        if (m_fConfigLerp < 1.0f)
        {
		    m_fConfigLerp = Mathf.Min(m_fConfigLerp + (m_fConfigLerpSpeed * fTimeStep), 1.0f);
		    if (bTransErs)
            {
			    m_fConfigLerp = 1.0f;
            }
	    }
	    m_cfg.Lerp(m_cfgPrev, m_cfgDest, Mathf.SmoothStep(0.0f, 1.0f, m_fConfigLerp));

	    Player player = Game.GetInstance().GetPlayer();
	    Quaternion faceDir = player.GetFacingDir();

	    // Offsets are in player space at unit scale: CamOffset becomes the camera position and
	    // LookAtOffset the point it looks at.
	    Matrix4x4 matHTrans = Matrix4x4.TRS(player.GetTransform().position, faceDir, new Vector3(1.0f, 1.0f, 1.0f));
	    m_vCamPos = matHTrans.MultiplyPoint3x4(m_cfg.CamOffset);
	    m_vCamOfs = matHTrans.MultiplyPoint3x4(m_cfg.LookAtOffset);

	    m_CurrentState.vPos = m_vCamPos;
        m_CurrentState.fRoll = m_cfg.RollAmount;
	    m_CurrentState.qOrient = Quaternion.LookRotation(m_vCamOfs - m_vCamPos);
        // Roll is applied after the look rotation, so it turns the camera about its own forward
        // axis, in degrees.
        m_CurrentState.qOrient *= Quaternion.AngleAxis(m_CurrentState.fRoll, Vector3.forward);

	    m_CurrentState.fFoV = m_cfg.FOV;
    }

    public override CameraState GetState()
    {
        return m_CurrentState;
    }
}
