// Stand-in for the Unity engine's AnimationState: one clip's playing state in an Animation. Its time
// runs on with the game's Time.time while it is enabled; it moves nothing.
namespace UnityEngine
{
	public sealed partial class AnimationState
	{
		float m_Time;
		float m_StampedAt;
		bool m_Enabled;
		float m_Speed = 1f;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float weight { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public WrapMode wrapMode { get; set; }

		public float length
		{
			get { return clip != null ? clip.length : 0f; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				Stamp();
				m_Enabled = value;
			}
		}

		public float speed
		{
			get { return m_Speed; }
			set
			{
				Stamp();
				m_Speed = value;
			}
		}

		public float time
		{
			get
			{
				Stamp();
				return m_Time;
			}
			set
			{
				m_Time = value;
				m_StampedAt = Time.time;
			}
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		// Brings the time up to now.
		void Stamp()
		{
			float now = Time.time;
			if (m_Enabled)
			{
				m_Time += (now - m_StampedAt) * m_Speed;
			}
			m_StampedAt = now;
		}

		// Playing until a clip that doesn't loop runs past its end (or back past its start).
		internal bool isPlaying
		{
			get
			{
				if (!m_Enabled)
				{
					return false;
				}
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
				{
					return true;
				}
				float t = time;
				return m_Speed >= 0f ? t < length : t > 0f;
			}
		}
	}
}
