// Stand-in for the Unity engine's KeyCode: plain values.
namespace UnityEngine
{
	public enum KeyCode
	{
	}
}
