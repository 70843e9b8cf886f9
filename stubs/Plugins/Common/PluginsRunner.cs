// Stand-in helper for the SDK stand-ins: a hidden component on a kept GameObject that runs the SDKs'
// callbacks on a later frame, or once a wait of the game's real (unscaled) time is over, as the real SDKs
// answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PluginStandIns
{
	internal sealed class PluginsRunner : MonoBehaviour
	{
		private static PluginsRunner s_instance;
		private static readonly List<Queued> s_queued = new List<Queued>();

		/// <summary>An action queued, and the seconds of real time it still waits.</summary>
		private sealed class Queued
		{
			public float wait;
			public Action action;
		}

		/// <summary>Queues an action to run on the next frame's Update.</summary>
		public static void Post(Action action)
		{
			PostAfter(0f, action);
		}

		/// <summary>Queues an action to run on the first Update once the given seconds of real time have passed.</summary>
		public static void PostAfter(float seconds, Action action)
		{
			if (action == null)
			{
				return;
			}
			EnsureRunner();
			lock (s_queued)
			{
				s_queued.Add(new Queued { wait = seconds, action = action });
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
			// Each wait counts down by the frame's unscaled time; actions queued while these run wait for the
			// next frame.
			List<Queued> due;
			lock (s_queued)
			{
				foreach (Queued queued in s_queued)
				{
					queued.wait -= Time.unscaledDeltaTime;
				}
				due = s_queued.FindAll(queued => queued.wait <= 0f);
				s_queued.RemoveAll(queued => queued.wait <= 0f);
			}
			foreach (Queued queued in due)
			{
				queued.action();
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
