/*
 * Spins a barrel and a counter-rotating blur overlay at a normalized speed from 0 to 1, with the
 * overlay's alpha equal to that speed. Spin raises the speed and flags the frame; Update rotates
 * both objects, then lets the speed decay unless a Spin call arrived since the previous Update,
 * and clears the flag.
 */
using UnityEngine;

public class GunGatlingSpin : MonoBehaviour {

	public float m_accelRate = 8.0f;
	public float m_decelRate = 2.0f;
	/// <summary>
	/// Degrees per second at speed 1.
	/// </summary>
	public float m_topSpeed = 1200.0f;
	public float m_blurSpeed = 800.0f;
	public GameObject m_barrel;
	public GameObject m_blurredOverlay;
	public Renderer m_blurredOverlayRenderer;
	private bool m_isSpinning;
	private float m_speed;
	private float m_angle;
	private float m_blurAngle;
	Quaternion m_initialRot;
	Quaternion m_initialBlurRot;
	Color m_blurCol;

	void Awake () {
		m_blurredOverlay.SetActive(false);
		m_initialRot = m_barrel.transform.localRotation;
		m_initialBlurRot = m_blurredOverlay.transform.localRotation;
		m_blurCol = m_blurredOverlayRenderer.material.color;
	}

	void Update () {
		float dt = Time.deltaTime;
		bool bSpinning = m_speed > 0.0f;
		if (bSpinning) {
			// Speed 0.5 with a top speed of 1200 turns the barrel 600 degrees per second.
			m_angle += dt * m_speed * m_topSpeed;
			if (m_angle > 360.0f) {
				m_angle -= 360.0f;
			}
			// The overlay turns the opposite way, wrapping back into the 0 to 360 range.
			m_blurAngle -= dt * m_speed * m_topSpeed;
			if (m_blurAngle < 0.0f) {
				m_blurAngle += 360.0f;
			}
			m_barrel.transform.localRotation = m_initialRot * Quaternion.Euler(0, 0, m_angle);
			m_blurredOverlayRenderer.transform.localRotation = m_initialBlurRot * Quaternion.Euler(0, 0, m_blurAngle);
			m_blurCol.a = m_speed;
			m_blurredOverlayRenderer.material.color = m_blurCol;
		}
		// The overlay is shown only while the speed is above zero.
		if (m_blurredOverlay.activeInHierarchy != bSpinning) {
			m_blurredOverlay.SetActive(bSpinning);
		}
		if (!m_isSpinning) {
			// At a decel rate of 2, full speed drops to zero in 0.5 s.
			m_speed = Mathf.Clamp01(m_speed - dt * m_decelRate);
		}
		m_isSpinning = false;
	}

	public void Spin (float fTimeStep) {
		m_isSpinning = true;
		// The caller supplies the step; at a rate of 8, full speed is reached after 0.125 s of
		// steps.
		m_speed = Mathf.Clamp01(m_speed + fTimeStep * m_accelRate);
	}
}
