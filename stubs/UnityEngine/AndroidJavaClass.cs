// Stand-in for the Unity engine's AndroidJavaClass: no Java here; every call answers the type's default.
namespace UnityEngine
{
	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className)
			: base(className)
		{
		}
	}
}
