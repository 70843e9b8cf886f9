// Stand-in for uGUI's IEventSystemHandler: the base of the interfaces through which an EventSystem sends events.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
