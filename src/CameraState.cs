using UnityEngine;

/// <summary>
/// A camera's pose and lens for one frame; CameraManager blends these between cameras.
/// </summary>
public struct CameraState
{
	public Vector3 vPos;
	public Quaternion qOrient;
	public float fFoV;
	public float fRoll;
}
