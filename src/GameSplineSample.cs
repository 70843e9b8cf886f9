using UnityEngine;

/// <summary>
/// A position and direction sampled on a game spline, in world space.
/// </summary>
public struct GameSplineSample
{
	public Vector3 vPos;
	public Vector3 vDir;
}
