// Stand-in for the Unity engine's AnimatorStateInfo: plain, the state an Animator reports.
namespace UnityEngine
{
	public partial struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int shortNameHash, float normalizedTime, float length, bool loop)
		{
			this.shortNameHash = shortNameHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
			this.loop = loop;
		}

		public int shortNameHash { get; private set; }
		public float normalizedTime { get; private set; }
		public float length { get; private set; }
		public bool loop { get; private set; }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == shortNameHash;
		}
	}
}
