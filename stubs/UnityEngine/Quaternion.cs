// Stand-in for the Unity engine's Quaternion: a value type with real arithmetic.
namespace UnityEngine
{
	public partial struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}
}
