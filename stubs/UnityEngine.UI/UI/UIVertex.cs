// Stand-in for uGUI's UIVertex: one vertex of a UI graphic's mesh.
namespace UnityEngine
{
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;
		public Vector4 tangent;

		public static UIVertex simpleVert = new UIVertex
		{
			position = new Vector3(0f, 0f, 0f),
			normal = new Vector3(0f, 0f, -1f),
			tangent = new Vector4(1f, 0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = new Vector2(0f, 0f)
		};
	}
}
