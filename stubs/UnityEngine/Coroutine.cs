// Stand-in for the Unity engine's coroutines and yield instructions: Coroutine, YieldInstruction,
// WaitForSeconds (scaled time), WaitForEndOfFrame, CustomYieldInstruction, WaitUntil, WaitWhile. The
// player loop (EnginePlayer) resumes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal readonly string m_methodName;
		internal bool m_done;
		internal int m_lastFrame = -1;
		internal CoroutineScheduler.Wait m_wait;
		internal double m_resumeAt;
		internal object m_pollTarget;
		internal Coroutine m_child;
		internal readonly List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_routine = routine;
			m_methodName = methodName;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Waits while keepWaiting is true (read once a frame).
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return !m_predicate(); }
		}
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_predicate = predicate;
		}

		public override bool keepWaiting
		{
			get { return m_predicate(); }
		}
	}

	// Stand-in helper (no Unity name): runs the coroutines for the player loop.
	internal static class CoroutineScheduler
	{
		internal enum Wait
		{
			NextFrame,
			Seconds,
			EndOfFrame,
			Child,
			Poll,
		}

		internal static readonly List<Coroutine> s_running = new List<Coroutine>();
		static readonly Dictionary<Type, PropertyInfo> s_pollProperty = new Dictionary<Type, PropertyInfo>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine(owner, routine, methodName);
			s_running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.m_lastFrame = Time.frameCount;
			bool moved;
			try
			{
				moved = c.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				EnginePlayer.ReportException(e, c.m_owner);
				moved = false;
			}
			if (c.m_done)
			{
				return;
			}
			if (!moved)
			{
				Finish(c);
				return;
			}
			SetWait(c, c.m_routine.Current);
		}

		static void SetWait(Coroutine c, object y)
		{
			c.m_wait = Wait.NextFrame;
			c.m_pollTarget = null;
			c.m_child = null;
			if (y == null)
			{
				return;
			}
			WaitForSeconds seconds = y as WaitForSeconds;
			if (seconds != null)
			{
				c.m_wait = Wait.Seconds;
				c.m_resumeAt = Time.s_time + seconds.m_Seconds - 1e-6;
				return;
			}
			if (y is WaitForEndOfFrame)
			{
				c.m_wait = Wait.EndOfFrame;
				return;
			}
			Coroutine child = y as Coroutine;
			if (child == null && !(y is CustomYieldInstruction) && y is IEnumerator)
			{
				child = Start(c.m_owner, (IEnumerator)y, null);
			}
			if (child != null)
			{
				if (!child.m_done)
				{
					c.m_wait = Wait.Child;
					c.m_child = child;
					child.m_waiters.Add(c);
				}
				return;
			}
			// Unity waits only on its own yield types and treats any other yielded object as a
			// one-frame wait, while this stub also polls any object with a public bool keepWaiting
			// or isDone.
			if (y is CustomYieldInstruction || y is AsyncOperation || PollProperty(y.GetType()) != null)
			{
				c.m_wait = Wait.Poll;
				c.m_pollTarget = y;
			}
		}

		// Any object with a bool keepWaiting or isDone (such as WWW) can be waited on.
		static PropertyInfo PollProperty(Type type)
		{
			PropertyInfo p;
			if (!s_pollProperty.TryGetValue(type, out p))
			{
				p = type.GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public);
				if (p == null || p.PropertyType != typeof(bool))
				{
					p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				}
				if (p != null && p.PropertyType != typeof(bool))
				{
					p = null;
				}
				s_pollProperty[type] = p;
			}
			return p;
		}

		static bool KeepWaiting(object target)
		{
			CustomYieldInstruction custom = target as CustomYieldInstruction;
			if (custom != null)
			{
				return custom.keepWaiting;
			}
			AsyncOperation op = target as AsyncOperation;
			if (op != null)
			{
				return !op.isDone;
			}
			PropertyInfo p = PollProperty(target.GetType());
			bool value = (bool)p.GetValue(target);
			return p.Name == "keepWaiting" ? value : !value;
		}

		// A wait whose condition throws ends its coroutine, the exception logged.
		static bool KeepWaitingGuarded(Coroutine c)
		{
			try
			{
				return KeepWaiting(c.m_pollTarget);
			}
			catch (Exception e)
			{
				EnginePlayer.ReportException(e, c.m_owner);
				StopOne(c);
				return true;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_done = true;
			Coroutine[] waiters = c.m_waiters.ToArray();
			c.m_waiters.Clear();
			foreach (Coroutine w in waiters)
			{
				if (!w.m_done && w.m_child == c && OwnerAlive(w))
				{
					w.m_child = null;
					Step(w);
				}
			}
		}

		static bool OwnerAlive(Coroutine c)
		{
			MonoBehaviour o = c.m_owner;
			return !o.m_destroyed && !ReferenceEquals(o.m_gameObject, null) && o.m_gameObject.activeInHierarchy;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in s_running.ToArray())
			{
				if (!c.m_done && ReferenceEquals(c.m_owner, owner) && which(c))
				{
					StopOne(c);
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			Stop(owner, c => true);
		}

		static void StopOne(Coroutine c)
		{
			c.m_done = true;
			foreach (Coroutine w in c.m_waiters)
			{
				if (w.m_child == c)
				{
					w.m_child = null;
					w.m_wait = Wait.NextFrame;
				}
			}
			c.m_waiters.Clear();
		}

		internal static void Clear()
		{
			s_running.Clear();
		}

		// Resumes what is due: the frame's pass after Update, or the end-of-frame pass.
		internal static void Run(bool endOfFrame)
		{
			int frame = Time.frameCount;
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c.m_done)
				{
					continue;
				}
				if (!OwnerAlive(c))
				{
					StopOne(c);
					continue;
				}
				bool due;
				switch (c.m_wait)
				{
					case Wait.EndOfFrame:
						due = endOfFrame;
						break;
					case Wait.Child:
						due = false;
						break;
					case Wait.Seconds:
						due = !endOfFrame && c.m_lastFrame < frame && Time.s_time >= c.m_resumeAt;
						break;
					case Wait.Poll:
						due = !endOfFrame && c.m_lastFrame < frame && !KeepWaitingGuarded(c);
						break;
					default:
						due = !endOfFrame && c.m_lastFrame < frame;
						break;
				}
				if (due)
				{
					Step(c);
				}
			}
			s_running.RemoveAll(c => c.m_done);
		}
	}
}
