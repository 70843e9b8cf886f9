// Stand-in for the Unity engine's GeometryUtility: frustum planes and box tests with real math.
namespace UnityEngine
{
	public static partial class GeometryUtility
	{
		// The camera's six frustum planes, normals pointing inwards: left, right, bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
		}

		// From the rows of a world-to-clip matrix: a point is inside when -w <= x, y, z <= w.
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Matrix4x4 m = worldToProjectionMatrix;
			Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
			Plane[] planes = new Plane[6];
			planes[0] = FromRow(r3 + r0);
			planes[1] = FromRow(r3 - r0);
			planes[2] = FromRow(r3 + r1);
			planes[3] = FromRow(r3 - r1);
			planes[4] = FromRow(r3 + r2);
			planes[5] = FromRow(r3 - r2);
			return planes;
		}

		static Plane FromRow(Vector4 row)
		{
			Vector3 n = new Vector3(row.x, row.y, row.z);
			float len = n.magnitude;
			if (len == 0f) return new Plane(Vector3.zero, 0f);
			return new Plane(n / len, row.w / len);
		}
	}
}
