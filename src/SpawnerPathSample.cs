using UnityEngine;

/// <summary>
/// A position, direction and half width sampled on a spawner's path.
/// </summary>
public struct SpawnerPathSample
{
	public Vector3 vPos;
	public Vector3 vDir;
	public float fHalfWidth;
}
