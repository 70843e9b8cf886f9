// Stand-in for uGUI's PointerEventData: the data of a pointer event (which button, where on the screen).
namespace UnityEngine.EventSystems
{
	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			button = InputButton.Left;
		}

		public Vector2 position { get; set; }

		public InputButton button { get; set; }
	}
}
