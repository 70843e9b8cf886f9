// Stand-in for uGUI's IPointerExitHandler: a component told when the pointer leaves it.
namespace UnityEngine.EventSystems
{
	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}
}
