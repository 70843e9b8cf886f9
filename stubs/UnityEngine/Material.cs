// Stand-in for the Unity engine's Material: plain, it keeps what is set and draws or plays nothing.
namespace UnityEngine
{
	public partial class Material : Object
	{
	}
}
