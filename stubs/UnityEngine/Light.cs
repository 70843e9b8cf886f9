// Stand-in for the Unity engine's Light: plain, it keeps its settings and lights nothing.
namespace UnityEngine
{
	public partial class Light : Behaviour
	{
		public float shadowBias { get; set; } = 0.05f;
		public float shadowStrength { get; set; } = 1f;
	}
}
