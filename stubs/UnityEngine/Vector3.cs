// Stand-in for the Unity engine's Vector3: a value type with real arithmetic.
namespace UnityEngine
{
	public partial struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
}
