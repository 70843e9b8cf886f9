/*
 * Kicks a barrel along its local z by a sine-shaped pulse lasting m_duration seconds per Trigger,
 * returning it to its starting position.
 */
using UnityEngine;

public class GunBarrelRecoil : MonoBehaviour {

	public GameObject m_barrel;
	public float m_distance = 1.0f;
	public float m_duration = 0.5f;
	private float m_timer;
	private Vector3 m_initialPos;

	void Awake () {
		if (m_barrel != null) {
			m_initialPos = m_barrel.transform.localPosition;
		}
	}

	void Update () {
		if (m_barrel != null) {
			if (m_timer > 0) {
				m_timer = Mathf.Max(0, m_timer - Time.deltaTime / m_duration);
				// The timer runs from 1 to 0, so the offset is zero at both ends and peaks
				// halfway.
				float val = Mathf.Sin(m_timer * Mathf.PI) * m_distance;
				Vector3 pos = m_initialPos;
				pos.z += val;
				m_barrel.transform.localPosition = pos;
			}
		}
	}

	public void Trigger () {
		if (m_timer <= 0) {
			m_timer = 1f;
		} else if (m_timer < 0.5f) {
			// A retrigger in the second half mirrors the timer, so 0.3 becomes 0.7 with the same
			// sine value and no jump.
			m_timer = 1f - m_timer;
		}
	}
}
