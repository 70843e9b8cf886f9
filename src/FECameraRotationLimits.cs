/*
 * Per-camera-position rotation bounds, in degrees, for the front-end orbit camera.
 */
using UnityEngine;

public class FECameraRotationLimits : MonoBehaviour
{
	public float XMin;
	public float XMax;
	public float YMin = -35.0f;
	public float YMax = 10.0f;
}
