// Stand-in for the Unity engine's Touch: plain, one finger's state as Input reports it; a host makes
// these to feed Input.SetTouches.
namespace UnityEngine
{
	public partial struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}
}
