using UnityEngine;

/// <summary>
/// Authoring data for a fixed camera; the tracking fields affect yaw only.
/// </summary>
public class FixedPointCameraData : MonoBehaviour
{
	//	General Config
	public float FOV = 60.0f;

	//	Tracking config (Yaw only)
	public float ActionTrackingWeight = 0.5f;
	public float ActionTrackingRate = 1.0f;
	public float ActionTrackingDelay = 3.0f;
	public bool ActionTrackingHorizOnly = true;
}
