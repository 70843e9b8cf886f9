// Stand-in for the Unity engine's Camera: plain, it keeps its settings and renders nothing, with real
// projection math from its transform, its settings and the screen's (or target texture's) size.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		Matrix4x4? m_ProjectionMatrix;
		Matrix4x4? m_WorldToCameraMatrix;
		float? m_Aspect;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// The enabled cameras in active objects, first made first.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> result = new List<Camera>();
				foreach (Camera camera in FindObjectsOfType<Camera>())
				{
					if (camera.enabled)
					{
						result.Add(camera);
					}
				}
				return result.ToArray();
			}
		}

		// The first enabled camera tagged MainCamera, else the first enabled camera.
		public static Camera main
		{
			get
			{
				Camera[] cameras = allCameras;
				foreach (Camera camera in cameras)
				{
					if (camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				// With no enabled camera tagged MainCamera, this stub falls back to the first
				// enabled camera, where Unity's Camera.main gives null.
				return cameras.Length > 0 ? cameras[0] : null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				Rect r = rect;
				float xMin = Mathf.Clamp01(r.xMin), yMin = Mathf.Clamp01(r.yMin);
				float xMax = Mathf.Clamp01(r.xMax), yMax = Mathf.Clamp01(r.yMax);
				return new Rect(xMin * w, yMin * h, (xMax - xMin) * w, (yMax - yMin) * h);
			}
			set
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}

		public float aspect
		{
			get
			{
				if (m_Aspect.HasValue)
				{
					return m_Aspect.Value;
				}
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_ProjectionMatrix.HasValue)
				{
					return m_ProjectionMatrix.Value;
				}
				if (orthographic)
				{
					float h = orthographicSize, w = h * aspect;
					return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_ProjectionMatrix = value; }
		}

		public void ResetProjectionMatrix()
		{
			m_ProjectionMatrix = null;
		}

		// World to camera space; camera space looks down -z, as OpenGL's does.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_WorldToCameraMatrix.HasValue)
				{
					return m_WorldToCameraMatrix.Value;
				}
				Vector3 position = transform != null ? transform.position : Vector3.zero;
				Quaternion rotation = transform != null ? transform.rotation : Quaternion.identity;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(position, rotation, Vector3.one).inverse;
			}
			set { m_WorldToCameraMatrix = value; }
		}

		/// <summary>
		/// Private in this stub, unlike Unity's public cameraToWorldMatrix.
		/// </summary>
		Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		// x and y from 0 to 1 across the camera's rect, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
			float w = clip.w != 0f ? clip.w : 1e-7f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverseProjection = projectionMatrix.inverse;
			float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f;
			Vector3 near = inverseProjection.MultiplyPoint(new Vector3(nx, ny, -1f));
			Vector3 far = inverseProjection.MultiplyPoint(new Vector3(nx, ny, 1f));
			float span = far.z - near.z;
			float t = span != 0f ? (-position.z - near.z) / span : 0f;
			Vector3 cam = near + (far - near) * t;
			return cameraToWorldMatrix.MultiplyPoint(cam);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		/// <summary>
		/// This helper and the two below it (ScreenToViewportPoint, ViewportPointToRay) are private
		/// in this stub, though Unity's are public.
		/// </summary>
		Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.width != 0f ? (position.x - r.x) / r.width : 0f, r.height != 0f ? (position.y - r.y) / r.height : 0f, position.z);
		}

		// From the near plane through the point.
		Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 further = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(origin, further - origin);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			clearFlags = other.clearFlags;
			targetTexture = other.targetTexture;
			rect = other.rect;
			m_ProjectionMatrix = other.m_ProjectionMatrix;
			m_WorldToCameraMatrix = other.m_WorldToCameraMatrix;
			m_Aspect = other.m_Aspect;
			if (transform != null && other.transform != null)
			{
				transform.position = other.transform.position;
				transform.rotation = other.transform.rotation;
			}
		}

		// Draws nothing.
		public void Render()
		{
		}
	}
}
