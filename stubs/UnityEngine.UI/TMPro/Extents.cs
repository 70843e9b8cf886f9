// Stand-in for TextMeshPro's Extents: the lower-left and upper-right corners of a text's mesh.
using UnityEngine;

namespace TMPro
{
	public struct Extents
	{
		public Vector2 min;
		public Vector2 max;

		public Extents(Vector2 min, Vector2 max)
		{
			this.min = min;
			this.max = max;
		}
	}
}
