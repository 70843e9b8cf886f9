// Stand-in for the Unity engine's (legacy) Animation: plain, it keeps its clips and their playing
// states, which run on with the game's time; it moves nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
				{
					AddClip(value, value.name);
				}
			}
		}

		public WrapMode wrapMode { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.name == name)
					{
						return state;
					}
				}
				return null;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_States)
				{
					if (state.isPlaying)
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState state = this[name];
			return state != null && state.isPlaying;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			AnimationState state = new AnimationState(clip, newName);
			if (state.wrapMode == WrapMode.Default)
			{
				state.wrapMode = wrapMode;
			}
			m_States.Add(state);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.clip : null;
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		// Plays the named clip from its start, stopping the others; false if there is no such clip.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				return false;
			}
			foreach (AnimationState other in m_States)
			{
				if (other != state)
				{
					other.enabled = false;
				}
			}
			StartState(state);
			return true;
		}

		void StartState(AnimationState state)
		{
			state.enabled = false;
			state.time = state.speed < 0f ? state.length : 0f;
			state.weight = 1f;
			state.enabled = true;
		}

		public void Stop()
		{
			foreach (AnimationState state in m_States)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.enabled = false;
				state.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState state in m_States)
			{
				state.time = 0f;
			}
		}

		// Applies the current states to the object: nothing moves here.
		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}
	}
}
