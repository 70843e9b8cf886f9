// Stand-in for the Unity engine's Camera: members GeometryUtility.CalculateFrustumPlanes needs.
// For the owner of Camera.cs to fold in and make real: projectionMatrix is what the game set, else
// (after ResetProjectionMatrix) Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
// worldToCameraMatrix is Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position,
// transform.rotation, Vector3.one).inverse (camera space looks down -z).
namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public Matrix4x4 projectionMatrix { get; set; }
		public Matrix4x4 worldToCameraMatrix { get; set; }
	}
}
