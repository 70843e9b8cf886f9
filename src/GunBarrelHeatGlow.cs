/*
 * Fades a glow renderer's alpha up quickly after each Trigger and back down slowly, and hides the
 * glow object whenever heat is zero.
 */
using UnityEngine;

public class GunBarrelHeatGlow : MonoBehaviour {

	public float m_heatPerShot = 1.0f;
	public float m_heatCap = 1.5f;
	public float m_cooldownDuration = 4.0f;
	/// <summary>
	/// Heat gained per second while rising, so going from 0 to 1 takes about 1/6 s.
	/// </summary>
	const float k_heatFadeUpRate = 6.0f;

	public Renderer m_glow;

	private float m_heat;
	private float m_targetHeat;
	Color m_initialCol;

	void Awake () {
		if (m_glow != null) {
			m_glow.gameObject.SetActive(false);
			m_initialCol = m_glow.material.color;
		}
	}

	void Update () {
		if (m_glow != null) {
			if (m_heat > 0.0f || m_targetHeat > 0.0f) {
				if (m_heat < m_targetHeat) {
					m_heat = Mathf.Min(m_targetHeat, m_heat + Time.deltaTime * k_heatFadeUpRate);
					if (m_heat >= m_targetHeat) {
						// Clearing the target once it is reached sends every later frame into the
						// cooling branch.
						m_targetHeat = 0.0f;
					}
				} else {
					// Cooling removes one unit per m_cooldownDuration seconds, so with the
					// defaults a capped heat of 1.5 takes 6 s to clear.
					m_heat = Mathf.Max(0.0f, m_heat - Time.deltaTime / m_cooldownDuration);
				}
				bool bIsGlowing = m_heat > 0.0f;
				if (bIsGlowing != m_glow.gameObject.activeSelf) {
					m_glow.gameObject.SetActive(bIsGlowing);
				}

				Color col = m_initialCol;
				// Heat above 1 keeps alpha at full until it cools below 1.
				col.a = Mathf.Clamp01(m_heat);
				m_glow.material.color = col;
			}
		}
	}

	public void Trigger () {
		// Adds to the current heat rather than the target, so heat 0.8 plus 1.0 is capped at 1.5.
		m_targetHeat = Mathf.Clamp(m_heat + m_heatPerShot, 0.0f, m_heatCap);
	}
}
