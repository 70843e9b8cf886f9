// Stand-in for TouchKit (touch gestures): recognizers fed by UnityEngine.Input's touches. The TouchKit
// component reads Input.touches each frame, keeps one TKTouch per finger, and hands them to the recognizers
// added: a press recognizer fires for each touch held for its hold time without moving too far; a swipe
// recognizer fires once a touch that began inside its boundary has moved its minimum distance fast enough.
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
	private static TouchKit s_instance;

	private readonly List<TKAbstractGestureRecognizer> m_recognizers = new List<TKAbstractGestureRecognizer>();
	private readonly Dictionary<int, TKTouch> m_touches = new Dictionary<int, TKTouch>();

	/// <summary>The resolution the game's distances and rects are given in.</summary>
	public Vector2 designTimeResolution = new Vector2(320f, 180f);

	/// <summary>Screen pixels per design-time unit, for distances.</summary>
	public float runtimeDistanceModifier = 1f;

	/// <summary>Screen pixels per design-time unit, for rects, along x and y.</summary>
	public Vector2 runtimeScaleModifier = new Vector2(1f, 1f);

	public static TouchKit instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("TouchKit");
				s_instance = go.AddComponent<TouchKit>();
				DontDestroyOnLoad(go);
			}
			return s_instance;
		}
	}

	/// <summary>Scales rects and distances from the design-time resolution to the screen's.</summary>
	public void initScalers()
	{
		runtimeScaleModifier = new Vector2(Screen.width / designTimeResolution.x, Screen.height / designTimeResolution.y);
		runtimeDistanceModifier = (runtimeScaleModifier.x + runtimeScaleModifier.y) / 2f;
	}

	public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		TouchKit kit = instance;
		if (!kit.m_recognizers.Contains(recognizer))
		{
			kit.m_recognizers.Add(recognizer);
		}
	}

	public static void removeGestureRecognizer(TKAbstractGestureRecognizer recognizer)
	{
		if (s_instance != null && recognizer != null)
		{
			s_instance.m_recognizers.Remove(recognizer);
		}
	}

	public static void removeAllGestureRecognizers()
	{
		if (s_instance != null)
		{
			s_instance.m_recognizers.Clear();
		}
	}

	private void Update()
	{
		Touch[] touches = Input.touches;
		float now = Time.time;
		List<TKTouch> live = new List<TKTouch>(touches.Length);
		foreach (Touch touch in touches)
		{
			TKTouch tk;
			if (!m_touches.TryGetValue(touch.fingerId, out tk))
			{
				tk = new TKTouch(touch.fingerId);
				m_touches[touch.fingerId] = tk;
			}
			tk.Update(touch.position, touch.phase, now);
			live.Add(tk);
		}

		// A recognizer may add or remove recognizers from its event, so the list is copied first.
		foreach (TKAbstractGestureRecognizer recognizer in m_recognizers.ToArray())
		{
			if (m_recognizers.Contains(recognizer))
			{
				recognizer.Recognize(live, now, this);
			}
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
		}
	}
}

/// <summary>One finger on the screen; the same object is reused for the same finger.</summary>
public class TKTouch
{
	internal TKTouch(int fingerId)
	{
		this.fingerId = fingerId;
	}

	public int fingerId { get; private set; }

	public Vector2 position { get; private set; }

	public TouchPhase phase { get; private set; }

	internal Vector2 startPosition { get; private set; }

	internal float startTime { get; private set; }

	internal void Update(Vector2 newPosition, TouchPhase newPhase, float now)
	{
		if (newPhase == TouchPhase.Began)
		{
			startPosition = newPosition;
			startTime = now;
		}
		position = newPosition;
		phase = newPhase;
	}

	public bool isReleased()
	{
		return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
	}

	/// <summary>How far the touch is from where it began, in screen pixels.</summary>
	internal float DistanceFromStart()
	{
		float dx = position.x - startPosition.x;
		float dy = position.y - startPosition.y;
		return (float)System.Math.Sqrt(dx * dx + dy * dy);
	}
}

/// <summary>A rect in design-time units, scaled to the screen when touches are tested against it.</summary>
public struct TKRect
{
	public float x;
	public float y;
	public float width;
	public float height;

	public TKRect(float x, float y, float width, float height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	internal bool Contains(Vector2 point, Vector2 scale)
	{
		float left = x * scale.x;
		float bottom = y * scale.y;
		return point.x >= left && point.x <= left + width * scale.x && point.y >= bottom && point.y <= bottom + height * scale.y;
	}
}

public enum TKSwipeDirection
{
	Left,
	Right,
	Up,
	Down
}

public abstract class TKAbstractGestureRecognizer
{
	/// <summary>When set, only touches that begin inside it are followed.</summary>
	public TKRect? boundaryFrame;

	internal readonly HashSet<TKTouch> m_following = new HashSet<TKTouch>();

	// Starts following a touch that begins inside the boundary; true while the touch is followed.
	internal bool Follows(TKTouch touch, TouchKit kit)
	{
		if (touch.phase == TouchPhase.Began
			&& (boundaryFrame == null || boundaryFrame.Value.Contains(touch.startPosition, kit.runtimeScaleModifier)))
		{
			m_following.Add(touch);
		}
		return m_following.Contains(touch);
	}

	internal abstract void Recognize(List<TKTouch> touches, float now, TouchKit kit);
}

/// <summary>
/// Fires for each touch held for minimumPressDuration without moving more than allowableMovement (screen
/// pixels at the design resolution). The game's parameterless one has no hold time, so it fires on the frame
/// a finger goes down: the game counts taps and double taps with it.
/// </summary>
public class TKPressRecognizer : TKAbstractGestureRecognizer
{
	public float minimumPressDuration;
	public float allowableMovement = 10f;

	private TKTouch m_touch;

	public event System.Action<TKPressRecognizer> gestureRecognizedEvent;

	public TKPressRecognizer()
	{
	}

	/// <summary>The touch of the last press.</summary>
	public TKTouch touch()
	{
		return m_touch;
	}

	internal override void Recognize(List<TKTouch> touches, float now, TouchKit kit)
	{
		foreach (TKTouch t in touches)
		{
			if (!Follows(t, kit))
			{
				continue;
			}
			if (t.DistanceFromStart() > allowableMovement * kit.runtimeDistanceModifier)
			{
				m_following.Remove(t);
			}
			else if (now - t.startTime >= minimumPressDuration)
			{
				m_following.Remove(t);
				m_touch = t;
				if (gestureRecognizedEvent != null)
				{
					gestureRecognizedEvent(this);
				}
			}
			else if (t.isReleased())
			{
				m_following.Remove(t);
			}
		}
	}
}

/// <summary>
/// Fires once for a touch that began inside the boundary and moved minimumDistance (design-time units) within
/// timeToSwipe seconds, in any direction; closestUDLRDirection says which of up, down, left or right it went.
/// </summary>
public class TKArbitrarySwipeRecognizer : TKAbstractGestureRecognizer
{
	public float timeToSwipe = 0.5f;

	private readonly float m_minimumDistance;

	public event System.Action<TKArbitrarySwipeRecognizer> gestureRecognizedEvent;

	public TKArbitrarySwipeRecognizer(float minimumDistance)
	{
		m_minimumDistance = minimumDistance;
	}

	public TKSwipeDirection closestUDLRDirection { get; private set; }

	internal override void Recognize(List<TKTouch> touches, float now, TouchKit kit)
	{
		foreach (TKTouch t in touches)
		{
			if (!Follows(t, kit))
			{
				continue;
			}
			if (now - t.startTime > timeToSwipe)
			{
				m_following.Remove(t);
			}
			else if (t.DistanceFromStart() >= m_minimumDistance * kit.runtimeDistanceModifier)
			{
				m_following.Remove(t);
				float dx = t.position.x - t.startPosition.x;
				float dy = t.position.y - t.startPosition.y;
				if (System.Math.Abs(dx) >= System.Math.Abs(dy))
				{
					closestUDLRDirection = dx < 0f ? TKSwipeDirection.Left : TKSwipeDirection.Right;
				}
				else
				{
					closestUDLRDirection = dy < 0f ? TKSwipeDirection.Down : TKSwipeDirection.Up;
				}
				if (gestureRecognizedEvent != null)
				{
					gestureRecognizedEvent(this);
				}
			}
			else if (t.isReleased())
			{
				m_following.Remove(t);
			}
		}
	}
}
