// Stand-in for the Unity engine's Component: GetComponent, which the uGUI stand-in calls.
// (A placeholder until the engine's object model lands; the lead folds this in.)
namespace UnityEngine
{
	public partial class Component
	{
		public T GetComponent<T>()
		{
			throw new System.NotImplementedException("the engine's component model is not merged yet");
		}
	}
}
