// Stand-in for the Unity engine's CustomYieldInstruction: the base WWW needs. For the owner of the
// coroutines to fold in: a coroutine waits on it while keepWaiting is true.
namespace UnityEngine
{
	public abstract partial class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}
}
