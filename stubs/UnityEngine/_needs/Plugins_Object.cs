// Stand-in for the Unity engine's Object: the parts the SDK stand-ins need (stubs/Plugins), until eng-core's land.
namespace UnityEngine
{
	public partial class Object
	{
		public static void DontDestroyOnLoad(Object target)
		{
		}
	}
}
