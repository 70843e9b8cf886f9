// Stand-in for the Unity engine's AudioRolloffMode: plain values.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
	}
}
