// Stand-in for the Unity engine's TouchScreenKeyboard: plain, an on-screen keyboard nobody types on;
// it keeps its text and is done when a host's own call (Finish) says so; the last one opened is kept for
// the host to type on (LastOpened, the stand-in's own).
namespace UnityEngine
{
	public partial class TouchScreenKeyboard
	{
		TouchScreenKeyboard(string text, TouchScreenKeyboardType keyboardType)
		{
			this.text = text ?? "";
			type = keyboardType;
			active = true;
		}

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public TouchScreenKeyboardType type { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			LastOpened = new TouchScreenKeyboard(text, keyboardType);
			return LastOpened;
		}

		// The stand-in's own: the keyboard the game opened last.
		public static TouchScreenKeyboard LastOpened { get; internal set; }

		// The stand-in's own: ends the typing, as the user's confirm would.
		public void Finish()
		{
			done = true;
			active = false;
		}
	}
}
