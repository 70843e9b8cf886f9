// Stand-in for uGUI's IPointerEnterHandler: a component told when the pointer enters it.
namespace UnityEngine.EventSystems
{
	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}
}
