// Stand-in for the Unity engine's RigidbodyInterpolation: plain values.
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
		None = 0,
		Interpolate = 1,
		Extrapolate = 2
	}
}
