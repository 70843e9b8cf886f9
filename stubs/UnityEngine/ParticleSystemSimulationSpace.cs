// Stand-in for the Unity engine's ParticleSystemSimulationSpace: plain values.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1,
		Custom = 2
	}
}
