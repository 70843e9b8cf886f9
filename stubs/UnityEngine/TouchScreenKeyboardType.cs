// Stand-in for the Unity engine's TouchScreenKeyboardType: plain values.
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
	}
}
