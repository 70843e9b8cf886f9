// Stand-in for the Unity engine's TouchPhase: plain values.
namespace UnityEngine
{
	public enum TouchPhase
	{
	}
}
