// Stand-in for the Unity engine's NavMeshAgent: plain, it keeps its settings and destination; no
// navigation mesh here, so it steers nothing.
namespace UnityEngine
{
	public partial class NavMeshAgent : Behaviour
	{
		public float speed { get; set; } = 3.5f;
		public Vector3 velocity { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public Vector3 destination { get; set; }

		// Kept, but with no navigation mesh no path is made: false, as for an agent off the mesh.
		public bool SetDestination(Vector3 target)
		{
			destination = target;
			return false;
		}
	}
}
