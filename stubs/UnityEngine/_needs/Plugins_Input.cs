// Stand-in for the Unity engine's Input, Touch and TouchPhase: the parts the TouchKit stand-in needs (stubs/Plugins), until eng-plain's land.
namespace UnityEngine
{
	public static partial class Input
	{
		public static Touch[] touches { get { return new Touch[0]; } }
	}

	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}
}
