// Stand-in for the Unity engine's AudioRolloffMode: plain values.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}
}
