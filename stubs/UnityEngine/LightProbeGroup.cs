// Stand-in for the Unity engine's LightProbeGroup: plain, it keeps its probe positions.
namespace UnityEngine
{
	public partial class LightProbeGroup : Behaviour
	{
		public Vector3[] probePositions { get; set; } = new Vector3[0];
	}
}
