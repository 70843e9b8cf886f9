// Stand-in for the Unity engine's Behaviour: isActiveAndEnabled, which the uGUI stand-in calls.
// (A placeholder until the engine's object model lands; the lead folds this in.)
namespace UnityEngine
{
	public partial class Behaviour
	{
		public bool isActiveAndEnabled
		{
			get { throw new System.NotImplementedException("the engine's component model is not merged yet"); }
		}
	}
}
