// Stand-in for the Unity engine's AudioLowPassFilter: plain, it keeps its settings and filters nothing.
namespace UnityEngine
{
	public partial class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
