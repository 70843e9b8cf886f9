// Stand-in for the Unity engine's Collision: plain, what a collision reports; no physics makes one here.
namespace UnityEngine
{
	public partial class Collision
	{
		public Vector3 relativeVelocity { get; set; }
	}
}
