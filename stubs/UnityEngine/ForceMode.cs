// Stand-in for the Unity engine's ForceMode: plain values.
namespace UnityEngine
{
	public enum ForceMode
	{
	}
}
