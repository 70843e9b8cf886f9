// Stand-in for the Unity engine's Keyframe: one key of an AnimationCurve (time, value and tangents).
namespace UnityEngine
{
	public partial struct Keyframe
	{
		[SerializeField] float m_Time;
		[SerializeField] float m_Value;
		[SerializeField] float m_InTangent;
		[SerializeField] float m_OutTangent;

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}
}
