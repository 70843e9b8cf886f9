// Stand-in for the Unity engine's TouchScreenKeyboard: plain, an on-screen keyboard nobody types on;
// it keeps its text and is done when a host's own call (Finish) says so.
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
			return new TouchScreenKeyboard(text, keyboardType);
		}

		// The stand-in's own: ends the typing, as the user's confirm would.
		public void Finish()
		{
			done = true;
			active = false;
		}
	}
}
