// Stand-in for the Unity engine's GameObject: the parts the SDK stand-ins need (stubs/Plugins), until eng-core's land.
namespace UnityEngine
{
	public sealed partial class GameObject
	{
		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)System.Activator.CreateInstance(typeof(T), true);
		}
	}
}
