// Stand-in for uGUI's IPointerDownHandler: a component told when a pointer is pressed on it.
namespace UnityEngine.EventSystems
{
	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}
}
