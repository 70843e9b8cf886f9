/*
 * Each frame turns the object to face the main camera from its stored local position, in play mode
 * pulls it toward the camera, and can spin it about its facing axis. The batching methods swap its
 * parent and later put the real one back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PTCameraFacingGlow : MonoBehaviour
{
	public bool Rotate;
	public float RotationSpeed;
	public GameObject m_Camera;
	
	protected float m_fAngle;
	protected Camera m_Cam;
	protected Transform m_camTrans;
	protected Vector3 m_pos;
	protected Quaternion m_rot;
	protected Transform m_trans;
	protected Transform m_realParent;
	
	public float DistanceForward = 1f;
	
	void Awake ()
	{
		m_trans = transform;
		// Captured once, so each frame's forward push starts from the same spot instead of
		// accumulating.
		m_pos = m_trans.localPosition;
	}
	
	void Update ()
	{
		if (m_Cam == null) {
			
			m_Cam = Camera.main;
			if ( null != m_Cam ) {
				m_camTrans = m_Cam.transform;
			}
		}

		if ( null != m_Cam && null != m_trans.parent ) {

			Vector3 pos = m_trans.parent.TransformPoint ( m_pos );
			m_trans.rotation = Quaternion.LookRotation (m_camTrans.position - pos);
			
			if ( Application.isPlaying && DistanceForward != 0 ) {
				float distToCamera = ( m_camTrans.position - pos ).magnitude;
				// The push is at most half the camera distance, so 10 units away with
				// DistanceForward 8 moves the object 5 units.
				float useNewForwardDist = Mathf.Min ( distToCamera * 0.5f, DistanceForward );
				m_trans.position = pos + (m_trans.forward * useNewForwardDist);
			}
			
			if (Rotate)
			{
				m_fAngle += RotationSpeed * Time.deltaTime;
				m_trans.Rotate(Vector3.forward, m_fAngle, Space.Self );
			}
		}
	}
	
	public void StoreParentBeforeBatching(Transform tempParent )
	{
		m_realParent = transform.parent;
		transform.SetParent( tempParent, false );
	}
	
	public void RestoreParentAfterBatching()
	{
		transform.SetParent( m_realParent, false );
		m_realParent = null;
	}
}
