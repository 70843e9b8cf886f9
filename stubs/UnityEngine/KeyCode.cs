// Stand-in for the Unity engine's KeyCode: plain values (the ones the game names).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Escape = 27
	}
}
