/*
 * Pairs a wheel transform with the radius used to spin it.
 */
using UnityEngine;

[System.Serializable]
public class TankTrackWheel
{
	public Transform m_transform;
	public float m_radius;
}
