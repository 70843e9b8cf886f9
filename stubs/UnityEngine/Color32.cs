// Stand-in for the Unity engine's Color32: a colour of four bytes.
namespace UnityEngine
{
	public partial struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}
