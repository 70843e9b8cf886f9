// Stand-in for uGUI's IPointerClickHandler: a component told when it is clicked.
namespace UnityEngine.EventSystems
{
	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}
