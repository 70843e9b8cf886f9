/*
 * Exposes one static Apply call that takes a mesh, a world position, a radius and a strength.
 */
using UnityEngine;

public class VertexAlphaDamage 
{
	public static void Apply(MeshFilter m, Vector3 vWorldPos, float fRadius, float fStrength)
	{
	}
}
