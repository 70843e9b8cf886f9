// Stand-in for the Unity engine's RectTransformUtility: real conversions between world, screen and a
// RectTransform's local points. A null camera is a screen-space overlay canvas: world x, y are the
// screen's pixels.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		// The screen point on the rectangle's plane, in its local space; false when the camera's
		// ray runs along the plane.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (cam == null)
			{
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			}
			else
			{
				Ray ray = cam.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0f));
				Vector3 normal = rect.rotation * Vector3.forward;
				float along = Vector3.Dot(ray.direction, normal);
				if (Mathf.Abs(along) < 1e-6f)
				{
					return false;
				}
				float distance = Vector3.Dot(rect.position - ray.origin, normal) / along;
				world = ray.origin + ray.direction * distance;
			}
			Vector3 local = rect.InverseTransformPoint(world);
			localPoint = new Vector2(local.x, local.y);
			return true;
		}
	}
}
