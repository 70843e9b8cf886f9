/*
 * Animates a supply run dropsite while it is enabled. Two locator rings spin around world Y in
 * opposite directions at m_rotSpeed degrees per second. A launch pod tilts its local Z angle
 * toward m_launchPodEndDegree and holds there. OnEnable records the pod's world rotation and works
 * out the tilt speed, and OnDisable puts that rotation back, so each enable replays the tilt from
 * the same pose.
 */
using UnityEngine;

public class SupplyRunDropsite : MonoBehaviour {

	[SerializeField] private int		m_ID;
	[SerializeField] private GameObject	m_locaterInner;
	[SerializeField] private GameObject	m_locaterOutter;
	[SerializeField] private GameObject	m_locationPivot;

	[SerializeField] private GameObject	m_launchPod;
	private Quaternion					m_launchPodOriginalRot;
	[SerializeField] private float		m_launchPodEndDegree = 10.0f;
	[SerializeField] private float		m_launchPodTime = 3.0f;
	/// <summary>
	/// The starting value is replaced in OnEnable, which Unity runs before the first Update.
	/// </summary>
	private float						m_launchPodSpeed = 5.0f;

	[SerializeField] private float		m_rotSpeed = 60.0f;

	void OnEnable()
	{
		m_launchPodOriginalRot		= m_launchPod.transform.rotation;

		// The speed covers the angle gap in m_launchPodTime seconds. For example, z=40 with an end
		// of 10 gives 30/3 = 10 deg/s. Only the magnitude is kept, and Update turns toward the
		// end angle and stops there.
		float launchPodDegree		= m_launchPod.transform.localRotation.eulerAngles.z;
		float degreeDiff			= m_launchPodEndDegree - launchPodDegree;
		m_launchPodSpeed			= degreeDiff / m_launchPodTime;
		if (m_launchPodSpeed < 0.0f) m_launchPodSpeed *= -1.0f;
	}

	void OnDisable()
	{
		m_launchPod.transform.rotation = m_launchPodOriginalRot;
	}

	void Update()
	{
		m_locaterInner.transform.Rotate(	new Vector3(0, 1, 0),
										m_rotSpeed * Time.deltaTime,
										Space.World);
		m_locaterOutter.transform.Rotate(	new Vector3(0, 1, 0),
										-m_rotSpeed * Time.deltaTime,
										Space.World);

		Vector3 launchPodEuler = m_launchPod.transform.localEulerAngles;
		// MoveTowardsAngle takes the short way around 0/360 and does not pass the target, so the
		// pod stops exactly at the end angle.
		launchPodEuler.z = Mathf.MoveTowardsAngle(	launchPodEuler.z,
													m_launchPodEndDegree,
													m_launchPodSpeed * Time.deltaTime);
		m_launchPod.transform.localEulerAngles = launchPodEuler;
    }

	public GameObject GetLocaterInner()	{ return m_locaterInner; }
	public GameObject GetLocaterOutter(){ return m_locaterOutter; }
	public GameObject GetLocationPivot(){ return m_locationPivot; }

	public int GetID()		{ return m_ID; }
}
