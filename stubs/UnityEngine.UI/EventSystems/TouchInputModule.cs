// Stand-in for uGUI's TouchInputModule: the touch input module.
namespace UnityEngine.EventSystems
{
	public class TouchInputModule : BaseInputModule
	{
		protected TouchInputModule()
		{
		}
	}
}
