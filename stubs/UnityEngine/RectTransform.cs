// Stand-in for the Unity engine's RectTransform: a Transform with a rectangle for UI layout; its values are stored.
namespace UnityEngine
{
	public sealed partial class RectTransform : Transform
	{
	}
}
