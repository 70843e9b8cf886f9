// Stand-in for the Unity engine's UnityAction delegates: the listeners of a UnityEvent.
// (Needed by the uGUI stand-in until the engine's events land; the lead folds this in.)
namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);
}
