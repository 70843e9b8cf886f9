using UnityEngine;


//------------------------------------
// Keyframe animation component

public class PTKeyframeAnim : MonoBehaviour
{
	/// <summary>
	/// Plays baked mesh frames and drives the "_AnimBlend" shader value between each frame and the
	/// next.
	/// </summary>
	public int					CurrentIndex		= -1;			// -1 = no active anim!
	public string				m_FootstepAudioID;
	public float				Speed 				= 1;			// 2 = double speed, 0.5 = half speed, etc...

	public bool					ManuallySetMaterials;

	public PTKeyframeAnimClip   m_CurrentClip;
	public PTKeyframeAnimSet    m_AnimSet;
	
	
	private MeshRenderer 		m_Renderer;
	private MeshFilter	 		m_Filter;
	private Material[] 		 	m_MtlInstances;

	private float 				m_fTimer 			= 0;
	private float 				m_fDirection 		= 1.0f;
	private int	 				m_iFrame 			= 0;
	private float 				m_fLerp 			= 0;
	private bool 				m_bPaused 			= false;
	
	//-----------------------------------
	// Setup

	void Awake()
	{
		m_Renderer 	= GetComponent<MeshRenderer>();
		m_Filter 	= GetComponent<MeshFilter>();

		if (!ManuallySetMaterials) {
			// Renderer.materials makes instances per object, so the blend value does not leak to
			// other renderers sharing the material.
			m_MtlInstances = m_Renderer.materials;
		}
	}

	//-----------------------------------
	// Send in materials manually instead of using this...

	public void SetMaterials(Material[] mtls)
	{
		m_MtlInstances = mtls;
	}
	//-----------------------------------
	// Play a new anim...

	public void Play(int iClipIdx, bool bReversed = false)
	{
		CurrentIndex	= iClipIdx;
		// Throws if the index is -1 from a failed FindClip.
		m_CurrentClip 	= m_AnimSet.Clips[iClipIdx];
		
		if (m_bPaused)
		{
			m_bPaused = false;
		}
		if (!bReversed) 
		{
			m_fDirection 	= 1.0f;
			m_fTimer 		= 0;
		} 
		else 
		{
			m_fDirection 	= -1.0f;
			m_fTimer 		= m_CurrentClip.GetDuration();
		}

		// No frame played yet, so a footstep on the first frame sounds.
		m_iFrame		= -1;
		Set(m_CurrentClip, m_fTimer); 
	}

	public void JumpToRandomPos()
	{
		if (m_CurrentClip != null)
		{
			// Timer is in seconds, from 0 up to the duration.
			m_fTimer = UnityEngine.Random.Range(0, m_CurrentClip.GetDuration());
		}
	}

	//-----------------------------------
	// Find a clip by anim ID

	public int FindClip(string strID, bool bAssertIfNotFound = false)
	{
		for (int i=0; i<m_AnimSet.ClipIDs.Length; i++)
		{ 
			if (m_AnimSet.ClipIDs[i] == strID)
				return(i);
		}

		if (bAssertIfNotFound) {
			// Took this out because there are too many cases where people want to check if something 
			// exists or not (i.e. hitstun reactions)
		}

		return(-1);
	}

	//-----------------------------------
	// Given an index, return the current 'local space' transform

	public int FindTrackedBone(string strID, bool bAssertIfNotFound = false)
	{
		for (int i=0; i<m_AnimSet.TrackedBoneIDs.Length; i++)
		{
			if (m_AnimSet.TrackedBoneIDs[i] == strID)
				return(i);
		}

		if (bAssertIfNotFound) {
			// Took this out because there are too many cases where people want to check if something 
			// exists or not (i.e. hitstun reactions)
		}

		return(-1);
	}
	
	public PTKeyframeAnimBoneTranform GetTrackedBoneTransform(int iBoneIdx)
	{
		// Throws once a one-shot clip has finished, since m_CurrentClip is then null.
		return(m_CurrentClip.GetBoneTransform(iBoneIdx, m_iFrame, m_fLerp));
	}
	
	//-----------------------------------
	// Stop whatever is playing

	public void Stop()
	{
		CurrentIndex	= -1;
		m_CurrentClip	= null;
	}
	
	//-----------------------------------
	// Freeze in place

	public void Pause(bool bPaused)
	{
		m_bPaused = bPaused;
	}
	
	//-----------------------------------
	// See if an anim is playing

	public bool IsPlaying()
	{
		return (m_CurrentClip != null);
	}

	//-----------------------------------
	// Update the anim, and loop

	void LateUpdate()
	{
		if (m_CurrentClip != null)
		{
			if (m_bPaused == false)
				m_fTimer += Time.deltaTime * Speed * m_fDirection;
			
			Set(m_CurrentClip, m_fTimer);
		}
	}

	public float GetTimeAsPercentage()
	{
		if(m_CurrentClip != null)
		{
			// For looping clips this grows past 1, because the timer is never wrapped.
			return(m_fTimer / m_CurrentClip.GetDuration());
		}

		return(0);
	}
	
	//-----------------------------------
	// Update the anim at a speciic time
	
	private void Set(PTKeyframeAnimClip clip, float fTime)
	{
		// Calc timings
		float fDur				= clip.GetDuration();
		bool  bLooping        	= clip.GetLooping();

		int   iNumFrames      	= clip.GetNumFrames();
		int   iCurFrame       	= 0;
		float fCurLerp        	= 0;
		
		if (bLooping)
		{
			// Modulo the time values
			
			// % keeps the sign, so negative time (looping reverse) is wrapped again from the clip end.
			float fWrappedTime 	= ((fTime % fDur) + fDur) % fDur;
			float fLoopPos     	= fWrappedTime / fDur;
			
			float fFramePos    	= fLoopPos * iNumFrames;
			// For example, a 2 s clip of 10 frames at 0.5 s gives frame 2.5, so frame 2 with blend
			// 0.5.
			iCurFrame          	= Mathf.FloorToInt(fFramePos);
			fCurLerp           	= fFramePos - iCurFrame;
		}
		else
		{
			// We finish after the first time

			float fClampedTime 	= Mathf.Clamp(fTime/fDur, 0, 1f);
			float fFramePos     = fClampedTime * iNumFrames;
			
			if (fClampedTime == 1f)
			{
				// Last frame
				iCurFrame       = iNumFrames-1;
				// Holds the last frame fully blended toward the next, so the end pose is the final
				// tracked sample.
				fCurLerp        = 1;
			}
			else 
			{
				iCurFrame       = Mathf.FloorToInt(fFramePos);
				fCurLerp        = fFramePos - iCurFrame;
			}
			
			if ((fClampedTime >= 1f && m_fDirection > 0) || (fClampedTime <= 0 && m_fDirection < 0))
			{
				// Deactivate the clip
				m_CurrentClip = null;
			}
		}
		
		// Lerp between animation frames...
		Mesh m = clip.GetFrame(iCurFrame);
		// Fires once per step: only when the frame index changes to a footstep frame.
		if (iCurFrame != m_iFrame && clip.FootstepAudio(iCurFrame))
		{
			PTAudio.GetInstance().Play(m_FootstepAudioID, transform.position, false);
		}

		if (m != m_Filter.sharedMesh)
		{
			m_Filter.sharedMesh = m;
		}

		if (m_MtlInstances != null)
		{
			for (int i = 0, ilen = m_MtlInstances.Length; i < ilen; ++i)
			{
				m_MtlInstances[i].SetFloat("_AnimBlend", fCurLerp);
			}
		}

		m_iFrame        = iCurFrame;
		m_fLerp         = fCurLerp;
	}

}
