using UnityEngine;

/// <summary>
/// Small test class to allow other objects to be forced to track a bone in a PTKeyframeAnim object.
/// </summary>

public class AttachmentTest : MonoBehaviour
{
	public string BoneID;					///< Specify which bone of the above we want to track
	public PTKeyframeAnim	KFAnimation;	///< The PTKeyframeAnimation object with the bone to track

	private void LateUpdate()
	{
		if (KFAnimation.m_CurrentClip != null)
		{
			// Returns a negative value when the bone is not tracked, and then the transform is
			// left as it is.
			int nTrackDexJiggle = KFAnimation.FindTrackedBone(BoneID, false);	// Find the index of tracked bone	
			if (nTrackDexJiggle >= 0)
			{
				// Get the bone transform matrix
				PTKeyframeAnimBoneTranform keyframeBone = KFAnimation.GetTrackedBoneTransform(nTrackDexJiggle);
				// The bone transform is written to local space, so this object is meant to sit
				// under the animated object's hierarchy.
				transform.localPosition = keyframeBone.vPos;		// Update local position
				transform.localRotation = keyframeBone.qOrient;		// Update local orientation
			}
		}
	}
}
