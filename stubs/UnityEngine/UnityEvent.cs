// Stand-in for the Unity engine's UnityEvent and UnityAction (UnityEngine.Events): a list of listeners that
// Invoke calls in the order they were added. Listeners added at run time are not copied by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		List<Delegate> m_listeners;

		internal List<Delegate> Listeners
		{
			get
			{
				if (m_listeners == null)
				{
					m_listeners = new List<Delegate>();
				}
				return m_listeners;
			}
		}

		internal void Add(Delegate call)
		{
			if (call != null)
			{
				Listeners.Add(call);
			}
		}

		internal void Remove(Delegate call)
		{
			int i = Listeners.IndexOf(call);
			if (i >= 0)
			{
				Listeners.RemoveAt(i);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			Remove(call);
		}

		public void Invoke()
		{
			foreach (Delegate d in Listeners.ToArray())
			{
				((UnityAction)d)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			Remove(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Listeners.ToArray())
			{
				((UnityAction<T0>)d)(arg0);
			}
		}
	}
}
