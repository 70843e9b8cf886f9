// Stand-in for the Unity engine's Gizmos: plain, editor drawing that draws nothing; colour and matrix are kept.
namespace UnityEngine
{
	public static partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}
	}
}
