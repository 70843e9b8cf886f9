// Stand-in for the Unity engine's UnityEvent<T0>: a list of listeners taking one argument; Invoke runs them in order.
// (Needed by the uGUI stand-in until the engine's events land; the lead folds this in.)
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			m_Listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			UnityAction<T0>[] calls = m_Listeners.ToArray();
			for (int i = 0; i < calls.Length; i++)
			{
				calls[i](arg0);
			}
		}
	}
}
