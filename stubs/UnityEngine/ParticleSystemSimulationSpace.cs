// Stand-in for the Unity engine's ParticleSystemSimulationSpace: plain values.
namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
	}
}
