// Stand-in for the Unity engine's Input: no device here, so no touches, keys or buttons unless a host
// feeds them. The feeding calls are the stand-in's own, not the engine's: SetTouches(Touch[]) sets the
// touches from now on, and the first one drives the mouse, as the engine's does by default
// (simulateMouseWithTouches): its position, and button 0 down from its Began until its Ended;
// SetMouseButton(button, pressed) and SetKey(key, pressed) press or release,
// and GetMouseButtonDown/Up and GetKeyDown are true during the frame after the press or release, which
// a host feeds between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Touch[] s_Touches = new Touch[0];
		static readonly bool[] s_Buttons = new bool[3];
		static readonly int[] s_ButtonChangedFrame = { -1, -1, -1 };
		static readonly Dictionary<KeyCode, bool> s_Keys = new Dictionary<KeyCode, bool>();
		static readonly Dictionary<KeyCode, int> s_KeyChangedFrame = new Dictionary<KeyCode, int>();

		public static bool touchSupported { get; set; } = true;
		public static Vector3 mousePosition { get; private set; }

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_Touches.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return s_Touches[index];
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < s_Buttons.Length && s_Buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return GetMouseButton(button) && s_ButtonChangedFrame[button] == Time.frameCount;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button >= 0 && button < s_Buttons.Length && !s_Buttons[button] && s_ButtonChangedFrame[button] == Time.frameCount;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			bool pressed;
			int frame;
			return s_Keys.TryGetValue(key, out pressed) && pressed && s_KeyChangedFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		// The stand-in's own: the touches Input reports from now on (none by default), the first driving
		// the mouse.
		public static void SetTouches(Touch[] touches)
		{
			s_Touches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
			if (s_Touches.Length > 0)
			{
				mousePosition = s_Touches[0].position;
			}
			SetMouseButton(0, s_Touches.Length > 0 && s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled);
		}

		// The stand-in's own: presses or releases a mouse button (0 left, 1 right, 2 middle) between
		// frames, as seen from the next frame on.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_Buttons[button] != pressed)
			{
				s_Buttons[button] = pressed;
				s_ButtonChangedFrame[button] = Time.frameCount + 1;
			}
		}

		// The stand-in's own: presses or releases a key between frames, as seen from the next frame on.
		public static void SetKey(KeyCode key, bool pressed)
		{
			bool was;
			s_Keys.TryGetValue(key, out was);
			if (was != pressed)
			{
				s_Keys[key] = pressed;
				s_KeyChangedFrame[key] = Time.frameCount + 1;
			}
		}
	}
}
