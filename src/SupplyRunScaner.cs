/*
 * Spins four scanner parts around world Z while a scan runs. The scan ends on the first frame in
 * which the right part's Z angle lies strictly between 20 and 40 degrees. Ending puts all four
 * parts back to the world rotations recorded in Start and sets the finished flag. StartScanning
 * clears that flag, so IsFinishedScanning reports only on the latest scan.
 */
using UnityEngine;

public class SupplyRunScaner : MonoBehaviour {

	[SerializeField] private GameObject		m_up;
	[SerializeField] private GameObject		m_down;
	[SerializeField] private GameObject		m_left;
	[SerializeField] private GameObject		m_right;

	[SerializeField] private float			m_rotSpeed;

	private bool							m_scanning = false;
	private bool							m_finished = false;

	private Quaternion						m_upOriginRot;
	private Quaternion						m_downOriginRot;
	private Quaternion						m_leftOriginRot;
	private Quaternion						m_rightOriginRot;

	void Start()
	{
		m_upOriginRot = m_up.transform.rotation;
		m_downOriginRot = m_down.transform.rotation;
		m_leftOriginRot = m_left.transform.rotation;
		m_rightOriginRot = m_right.transform.rotation;
	}

	void Update () {

		if (m_scanning)
		{
			m_up.transform.Rotate(	new Vector3(0, 0, 1),
									m_rotSpeed * Time.deltaTime,
									Space.World);
			m_down.transform.Rotate(	new Vector3(0, 0, 1),
										m_rotSpeed * Time.deltaTime,
										Space.World);
			m_left.transform.Rotate(	new Vector3(0, 0, 1),
										m_rotSpeed * Time.deltaTime,
										Space.World);
			m_right.transform.Rotate(	new Vector3(0, 0, 1),
										m_rotSpeed * Time.deltaTime,
										Space.World);

			Quaternion rightQuatRot = m_right.transform.rotation;
			Vector3 rightEulerRot = rightQuatRot.eulerAngles;

			// eulerAngles.z is in the range 0 to 360, so these two checks form a 20-degree window.
			// The scan stops on the first frame whose angle lands inside it.
			if (rightEulerRot.z > 20.0f)
			{
				if (m_right.transform.rotation.eulerAngles.z < 40.0f)
				{
					EndScanning();
					return;
				}
			}
		}
	}

	public void StartScanning()
	{
		m_scanning = true;
		m_finished = false;
	}

	public void EndScanning()
	{
		m_up.transform.rotation = m_upOriginRot;
		m_down.transform.rotation = m_downOriginRot;
		m_left.transform.rotation = m_leftOriginRot;
		m_right.transform.rotation = m_rightOriginRot;

		m_scanning = false;
		m_finished = true;
	}

	public bool IsScanning() { return m_scanning; }
	public bool IsFinishedScanning() { return m_finished; }
}
