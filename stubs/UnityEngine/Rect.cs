// Stand-in for the Unity engine's Rect: a 2D rectangle with real arithmetic.
namespace UnityEngine
{
	public partial struct Rect
	{
	}
}
