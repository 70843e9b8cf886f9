// Stand-in for the Unity engine's ParticleSystem: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
	}
}
