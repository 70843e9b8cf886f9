using UnityEngine;

/// <summary>
/// A tracked bone's local position and orientation at one keyframe.
/// </summary>
[System.Serializable]
public struct PTKeyframeAnimBoneTranform
{
	public Vector3 vPos;
	public Quaternion qOrient;
}
