// Stand-in for the Unity engine's AudioClip: plain, a named clip with a length that plays nothing.
namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		public float length { get; set; }
	}
}
