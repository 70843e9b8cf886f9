// Stand-in for the Unity engine's QualitySettings: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public static partial class QualitySettings
	{
	}
}
