// Stand-in for uGUI's ISubmitHandler: a component told when the submit button is pressed while it is selected.
namespace UnityEngine.EventSystems
{
	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}
}
