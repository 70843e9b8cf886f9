// Stand-in for the Unity engine's Font: plain, a named font that draws nothing.
namespace UnityEngine
{
	public partial class Font : Object
	{
	}
}
