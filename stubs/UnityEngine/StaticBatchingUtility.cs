// Stand-in for the Unity engine's StaticBatchingUtility: plain; with nothing drawn there is nothing to batch.
namespace UnityEngine
{
	public static partial class StaticBatchingUtility
	{
		public static void Combine(GameObject staticBatchRoot)
		{
		}
	}
}
