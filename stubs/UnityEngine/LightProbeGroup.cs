// Stand-in for the Unity engine's LightProbeGroup: plain, lights nothing.
namespace UnityEngine
{
	public partial class LightProbeGroup : Behaviour
	{
	}
}
