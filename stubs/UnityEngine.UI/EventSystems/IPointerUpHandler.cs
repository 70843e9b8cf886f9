// Stand-in for uGUI's IPointerUpHandler: a component told when a pointer pressed on it is released.
namespace UnityEngine.EventSystems
{
	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}
}
