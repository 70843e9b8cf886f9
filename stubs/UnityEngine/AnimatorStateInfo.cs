// Stand-in for the Unity engine's AnimatorStateInfo: plain, the state an Animator reports.
namespace UnityEngine
{
	public partial struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(float normalizedTime, float length, bool loop)
		{
			this.normalizedTime = normalizedTime;
			this.length = length;
			this.loop = loop;
		}

		public float normalizedTime { get; private set; }
		public float length { get; private set; }
		public bool loop { get; private set; }
	}
}
