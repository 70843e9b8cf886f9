// Stand-in for the Unity engine's Object: the base of every engine object. Plain C#, no engine behind it.
namespace UnityEngine
{
	public partial class Object
	{
		public string name { get; set; }
	}
}
