// Stand-in for the Unity engine's RigidbodyInterpolation: plain values.
namespace UnityEngine
{
	public enum RigidbodyInterpolation
	{
	}
}
