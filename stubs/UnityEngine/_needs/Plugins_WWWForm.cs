// Stand-in for the Unity engine's WWWForm: the type the Facebook stand-in's FB.API takes (stubs/Plugins), until eng-plain's lands.
namespace UnityEngine
{
	public partial class WWWForm
	{
	}
}
