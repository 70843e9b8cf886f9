// Stand-in for the Unity engine's AudioSource: plain, it keeps its settings and plays nothing, but a
// clip that is "playing" runs for its length (at its pitch) on unscaled time, so isPlaying ends.
namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;
		float m_Time;
		float m_StampedAt;
		float m_Pitch = 1f;
		AudioClip m_Clip;

		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				m_Playing = false;
				m_Time = 0f;
			}
		}

		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public bool bypassEffects { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }

		public float pitch
		{
			get { return m_Pitch; }
			set
			{
				Stamp();
				m_Pitch = value;
			}
		}

		// Seconds into the clip.
		public float time
		{
			get
			{
				Stamp();
				return m_Time;
			}
			set
			{
				m_Time = value < 0f ? 0f : value;
				m_StampedAt = Time.unscaledTime;
			}
		}

		public bool isPlaying
		{
			get
			{
				Stamp();
				return m_Playing && !m_Paused;
			}
		}

		void Stamp()
		{
			float now = Time.unscaledTime;
			if (m_Playing && !m_Paused && !AudioListener.pause)
			{
				m_Time += (now - m_StampedAt) * m_Pitch;
				float length = m_Clip != null ? m_Clip.length : 0f;
				if (m_Time >= length || m_Time < 0f)
				{
					if (loop && length > 0f)
					{
						m_Time = ((m_Time % length) + length) % length;
					}
					else
					{
						m_Playing = false;
						m_Time = 0f;
					}
				}
			}
			m_StampedAt = now;
		}

		public void Play()
		{
			if (m_Clip == null)
			{
				return;
			}
			m_Playing = true;
			m_Paused = false;
			m_Time = 0f;
			m_StampedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Pause()
		{
			Stamp();
			m_Paused = m_Playing;
		}
	}
}
