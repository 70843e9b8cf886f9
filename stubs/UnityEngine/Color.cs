// Stand-in for the Unity engine's Color: a value type with real arithmetic.
namespace UnityEngine
{
	public partial struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}
