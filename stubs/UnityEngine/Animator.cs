// Stand-in for the Unity engine's Animator: plain, it keeps its parameters (triggers, bools, floats,
// ints) and the state last played, whose normalized time runs on with the game's time, or the unscaled
// time in UnscaledTime mode (states have no clips here, so a state is taken as one second long); it
// moves nothing.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public partial class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		int m_StateHash;
		float m_StateTime;
		float m_StampedAt;
		float m_Speed = 1f;
		// Its update mode, as a scene or prefab sets it.
		AnimatorUpdateMode m_UpdateMode;

		public float speed
		{
			get { return m_Speed; }
			set
			{
				Stamp();
				m_Speed = value;
			}
		}

		// A name's hash, the same for the same name (a CRC-32, as the engine uses).
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
				}
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Triggers.Add(id); }

		public void SetBool(string name, bool value) { m_Bools[StringToHash(name)] = value; }
		public void SetFloat(string name, float value) { m_Floats[StringToHash(name)] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id)
		{
			float value;
			return m_Floats.TryGetValue(id, out value) ? value : 0f;
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_StateHash = StringToHash(stateName);
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			m_StampedAt = Now();
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			Play(stateName, -1, 0f);
		}

		// Transitions take no time here.
		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Stamp();
			return new AnimatorStateInfo(m_StateTime, 1f, false);
		}

		void Stamp()
		{
			float now = Now();
			if (enabled)
			{
				m_StateTime += (now - m_StampedAt) * m_Speed;
			}
			m_StampedAt = now;
		}

		float Now()
		{
			return m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		}
	}
}
