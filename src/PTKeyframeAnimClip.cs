/*
 * Holds one baked animation clip as an asset: keyframe meshes spread over Duration seconds, a
 * looping flag, per-frame footstep flags and sampled tracked-bone transforms. Frames are read by
 * index, and bone transforms are blended between two adjacent samples.
 */
using UnityEngine;

public class PTKeyframeAnimClip : ScriptableObject
{
	[SerializeField]
	private float					Duration 			= 1f;
	[SerializeField]
	private bool					Looping 			= true;

	[SerializeField]
	private Mesh[]					Keyframes			= null;
	[SerializeField]
	private PTKeyframeAnimBoneTranform[] TrackedBones 	= null; 
	[SerializeField]
	private bool[] 				FootstepFrames		= null;

	//-------------------------------------------------
	// Append a new animation

	public void AddKeyframe(Mesh m)
	{
		// Copy array and add new keyframe
		
		int iCurLen = Keyframes != null ? Keyframes.Length : 0;
		
		// Each call copies into an array one longer than before; a null array counts as empty.
		Mesh[] newKeyframeArr = new Mesh[iCurLen + 1];
		for(int i=0; i<iCurLen;++i)			
			newKeyframeArr[i] =  Keyframes[i];
		
		newKeyframeArr[iCurLen] = m;
		
		Keyframes = newKeyframeArr;
	}

	//-------------------------------------------------
	// Apply arbitrary values

	public void SetLooping(bool bLooping)
	{
		Looping = bLooping; 
	}
	
	public bool GetLooping()
	{
		return (Looping);
	}
	
	public void SetDuration(float fDuration)
	{
		Duration = fDuration; 
	}
	
	public float GetDuration()
	{
		return (Duration);
	}

	//-------------------------------------------------
	// Accessors

	public int GetNumFrames()
	{
		return Keyframes.Length;
	}

	public Mesh GetFrame(int iIdx)
	{
		return Keyframes[iIdx];
	}

	public bool FootstepAudio(int iIdx)
	{
		// A null footstep array, or one shorter than the frame index, reports no footstep.
		return (FootstepFrames!=null && iIdx<FootstepFrames.Length && FootstepFrames[iIdx]);
	}
	
	//-------------------------------------------------
	// Calc a bone transform for a specific time
	
	public PTKeyframeAnimBoneTranform GetBoneTransform(int iTrackedBoneID, int iKeyframeIdx, float fLerp)
	{
		PTKeyframeAnimBoneTranform outVal;

		// Each bone owns a block of frame count plus one samples, so index+1 stays in range on the
		// last frame; with 4 frames, bone 1 at frame 2 blends samples 7 and 8.
		int iTrackedBoneOffset = iKeyframeIdx + iTrackedBoneID * (Keyframes.Length+1);

		outVal.vPos     = Vector3.Lerp(TrackedBones[iTrackedBoneOffset].vPos, TrackedBones[iTrackedBoneOffset + 1].vPos, fLerp);
		outVal.qOrient  = Quaternion.Slerp(TrackedBones[iTrackedBoneOffset].qOrient, TrackedBones[iTrackedBoneOffset + 1].qOrient, fLerp);

		return (outVal);
	}
}
