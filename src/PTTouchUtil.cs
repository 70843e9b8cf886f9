/*
 * Keeps a static snapshot of up to four screen touches, filled once per frame from Unity input.
 * When no touches exist, mouse button 0 stands in for a single touch. Callers run Update before
 * reading, then use GetNumTouches and GetTouch with indexes below that count.
 */
using UnityEngine;
using Prime31;

/// <summary>
/// Class describing the set of 1 or more touches occurring on the device screen
/// </summary>
public class PTTouchUtil
{
	/// <summary>
	/// Information about an individual touch
	/// </summary>
	public struct Touch
	{
		public Vector3	vScreenPos;			// Current screen x, y, 0
		public Vector3	vInitialScreenPos;	// Initial screen x, y, 0
		public bool	bPressed;
		public bool	bReleased;	// Mutually exclusive with bPressed
		public int	iFingerID;
	}

	private const int c_MaxTouches = 4;

	private static int s_iNumTouches = 0;
	private static int s_iLastUpdateFrame = -1;
	private static Touch[] s_aTouches = new Touch[c_MaxTouches];
	private static bool s_bUsingMouse = true;

	public static void Update()
	{
		// Frame guard: several callers may run Update in one frame, but only the first samples
		// input, so the press and release flags stay set for the whole frame.
		if (s_iLastUpdateFrame != Time.frameCount)
		{
			if (s_iLastUpdateFrame < 0) // First Update call
				Init();

			s_iLastUpdateFrame = Time.frameCount;

			int iUnityTouches = Input.touchCount;

			if (iUnityTouches > 0)
			{
				// Touches beyond four are ignored; with six fingers down, only the first four are
				// kept.
				s_iNumTouches = (iUnityTouches > c_MaxTouches) ? c_MaxTouches : iUnityTouches;
				for (int i = 0; i < s_iNumTouches; ++i)
				{
					bool bPressed = Input.touches[i].phase == TouchPhase.Began;
					bool bReleased = Input.touches[i].phase == TouchPhase.Canceled || Input.touches[i].phase == TouchPhase.Ended;

					s_aTouches[i].vScreenPos = Input.touches[i].position;
					s_aTouches[i].iFingerID = Input.touches[i].fingerId;
					s_aTouches[i].bPressed = bPressed;
					s_aTouches[i].bReleased = bReleased;
					if (s_aTouches[i].bPressed)
					{
						s_aTouches[i].vInitialScreenPos = s_aTouches[i].vScreenPos;
					}
				}
			}
			else  // Use Mouse for simulating touches
			{
				if (s_bUsingMouse)
				{
					var down = Input.GetMouseButtonDown(0);
					var held = Input.GetMouseButton(0);
					var up = Input.GetMouseButtonUp(0);

					// A held or just-released button still counts as a touch, so the release frame
					// reports one touch with bReleased set.
					if (down || held || up)
					{
						s_iNumTouches = 1;
						s_aTouches [0].vScreenPos = Input.mousePosition;
						s_aTouches [0].iFingerID = 0;
						s_aTouches [0].bPressed = down;
						s_aTouches [0].bReleased = up;
						if (down)
						{
							s_aTouches [0].vInitialScreenPos = s_aTouches [0].vScreenPos;
						}
					} else
					{
						s_iNumTouches = 0;
					}
				} else
				{
					s_iNumTouches = 0;
				}
			}
		}
	}

	public static void Init()
	{
		s_iNumTouches = 0;
		for (int i = 0; i < c_MaxTouches; ++i)
		{
			s_aTouches [i] = new Touch ();
		}
	}

	public static int GetNumTouches()
	{
		return s_iNumTouches;
	}

	public static Touch GetTouch(int iTouch)
	{
		// Slots at or above GetNumTouches keep data from earlier frames, and indexes of 4 or more
		// throw.
		return s_aTouches[iTouch];
	}

	public static void SetInitialTouchPositionToCurrent(int iTouch)
	{
		// Makes later offsets measured from vInitialScreenPos start at the current position.
		s_aTouches [iTouch].vInitialScreenPos = s_aTouches [iTouch].vScreenPos;
	}
}
