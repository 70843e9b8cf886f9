// Stand-in for the Unity engine's Color32: the conversion from Color the uGUI stand-in needs.
// (Needed until the engine's math lands; the lead folds this in.)
namespace UnityEngine
{
	public partial struct Color32
	{
		public static implicit operator Color32(Color c)
		{
			return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
		}

		private static byte ToByte(float f)
		{
			float v = f < 0f ? 0f : (f > 1f ? 1f : f);
			return (byte)System.Math.Round(v * 255f);
		}
	}
}
