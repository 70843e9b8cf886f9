// Stand-in for the Unity engine's GradientColorKey: a colour at a time in [0, 1].
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}
}
