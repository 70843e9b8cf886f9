// Stand-in helper for the SDK stand-ins: a hidden component on a kept GameObject that runs the SDKs'
// callbacks on a later frame, as the real SDKs answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluginStandIns
{
	internal sealed class PluginsRunner : MonoBehaviour
	{
		private static PluginsRunner s_instance;
		private static readonly List<Action> s_queued = new List<Action>();

		/// <summary>Queues an action to run on the next frame's Update.</summary>
		public static void Post(Action action)
		{
			if (action == null)
			{
				return;
			}
			EnsureRunner();
			lock (s_queued)
			{
				s_queued.Add(action);
			}
		}

		private static void EnsureRunner()
		{
			if (s_instance != null)
			{
				return;
			}
			GameObject go = new GameObject("[SDK stand-ins]");
			s_instance = go.AddComponent<PluginsRunner>();
			UnityEngine.Object.DontDestroyOnLoad(go);
		}

		private void Update()
		{
			// Actions queued while these run wait for the next frame.
			Action[] due;
			lock (s_queued)
			{
				due = s_queued.ToArray();
				s_queued.Clear();
			}
			foreach (Action action in due)
			{
				action();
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
}
