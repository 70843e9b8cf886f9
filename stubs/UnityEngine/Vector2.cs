// Stand-in for the Unity engine's Vector2: a value type with real arithmetic.
namespace UnityEngine
{
	public partial struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}
}
