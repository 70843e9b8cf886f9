// Stand-in for the Unity engine's UnityEvent: a list of listeners; Invoke runs them in the order they were added.
// (Needed by the uGUI stand-in until the engine's events land; the lead folds this in.)
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			m_Listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_Listeners.Clear();
		}

		public void Invoke()
		{
			UnityAction[] calls = m_Listeners.ToArray();
			for (int i = 0; i < calls.Length; i++)
			{
				calls[i]();
			}
		}
	}
}
