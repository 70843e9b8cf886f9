// Stand-in for the Unity engine's Behaviour: the member Camera.main needs. For the owner of Behaviour
// to fold in: enabled, true unless set off.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
