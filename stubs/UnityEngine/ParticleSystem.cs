// Stand-in for the Unity engine's ParticleSystem: plain, it keeps its settings and emits no particles.
// Its playing state is real: it plays from its making (playOnAwake), and one that doesn't loop stops
// playing when its duration and its particles' lifetime have passed on the game's time.
namespace UnityEngine
{
	public partial class ParticleSystem : Component
	{
		bool m_Playing;
		bool m_Paused;
		float m_Time;
		float m_StampedAt;

		public ParticleSystem()
		{
			if (playOnAwake)
			{
				Play();
			}
		}

		public bool playOnAwake { get; set; } = true;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		float startLifetime = 5f;
		public Color startColor { get; set; } = Color.white;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		// No particles are made here.
		public int particleCount
		{
			get { return 0; }
		}

		public bool isPlaying
		{
			get { return IsAlive() && !m_Paused; }
		}

		public bool IsAlive()
		{
			Stamp();
			return m_Playing && (loop || m_Time < duration + startLifetime);
		}

		void Stamp()
		{
			float now = Time.time;
			if (m_Playing && !m_Paused)
			{
				m_Time += now - m_StampedAt;
			}
			m_StampedAt = now;
		}

		public void Play()
		{
			Stamp();
			if (!m_Playing || !IsAlive())
			{
				m_Time = 0f;
			}
			m_Playing = true;
			m_Paused = false;
		}

		public void Stop()
		{
			Stamp();
			m_Playing = false;
			m_Paused = false;
		}

		public void Clear()
		{
		}

		// Moves the system's time on by t seconds (from the start if restart) and leaves it paused.
		public void Simulate(float t, bool withChildren, bool restart)
		{
			Stamp();
			if (restart)
			{
				m_Time = 0f;
			}
			m_Time += t;
			m_Playing = true;
			m_Paused = true;
		}
	}
}
