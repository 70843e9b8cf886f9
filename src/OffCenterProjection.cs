/*
 * Builds a perspective projection whose frustum is shifted by XOfs and YOfs and narrowed by Zoom,
 * and assigns it to the attached camera every LateUpdate. GetMatrixForLowResCam builds the same
 * shifted matrix from another camera's clip planes and field of view.
 */
using UnityEngine;

public class OffCenterProjection : MonoBehaviour {

	public float XOfs, YOfs;
	public float Zoom = 1.0f;

	void LateUpdate () {	
		camera.projectionMatrix = PerspectiveOffCenter(camera,
                                                     new Vector2(XOfs,YOfs),
                                                     Zoom);
	}

	public Matrix4x4 GetMatrixForLowResCam(Camera cam) {
		return PerspectiveOffCenter(cam, new Vector2(XOfs,YOfs),Zoom);
	}

	static Matrix4x4 PerspectiveOffCenter(Camera cam, Vector2 vOfs, float fZoom)
	{
		float near = cam.nearClipPlane;
		float far = cam.farClipPlane;
		float halfHeight = near * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		// The aspect ratio comes from the screen size, not from the camera passed in.
		float halfWidth = halfHeight * Screen.width / Screen.height;
		halfWidth /= fZoom;
		halfHeight /= fZoom;
		
		// Offsets are fractions of the full frustum width and height, so an XOfs of 0.5 moves the
		// left edge to the centre and shifts the view by half a screen width.
		vOfs.x *= halfWidth * 2.0f;
		vOfs.y *= halfHeight * 2.0f;
		
		float left = -halfWidth  + vOfs.x;
		float right = halfWidth  + vOfs.x;
		float bottom = -halfHeight + vOfs.y;
		float top = halfHeight + vOfs.y;

		float x = (2.0f * near) / (right - left);
		float y = (2.0f * near) / (top - bottom);
		float a = (right + left) / (right - left);
		float b = (top + bottom) / (top - bottom);
		float c = -(far + near) / (far - near);
		float d = -(2.0f * far * near) / (far - near);
		float e =-1.0f;
		Matrix4x4 m = new Matrix4x4();
		m[0,0] = x; m[0,1] = 0.0f; m[0,2] = a; m[0,3] = 0.0f;
		m[1,0] = 0.0f; m[1,1] = y; m[1,2] = b; m[1,3] = 0.0f;
		m[2,0] = 0.0f; m[2,1] = 0.0f; m[2,2] = c; m[2,3] = d;
		m[3,0] = 0.0f; m[3,1] = 0.0f; m[3,2] = e; m[3,3] = 0.0f;
		return m;
	}
}
