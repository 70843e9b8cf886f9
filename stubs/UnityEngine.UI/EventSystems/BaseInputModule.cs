// Stand-in for uGUI's BaseInputModule: the base of the input modules that feed an EventSystem.
namespace UnityEngine.EventSystems
{
	public abstract class BaseInputModule : UIBehaviour
	{
	}
}
