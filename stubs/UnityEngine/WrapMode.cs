// Stand-in for the Unity engine's WrapMode: plain values.
namespace UnityEngine
{
	public enum WrapMode
	{
	}
}
