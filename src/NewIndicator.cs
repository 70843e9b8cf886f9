/*
 * Spins two decorative spinners every frame using unscaled time, so they keep turning even when
 * Time.timeScale is zero. The second spins twice as fast in the opposite direction, and the array
 * needs at least two entries.
 */
using UnityEngine;

public class NewIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_spikySpinner;
    [SerializeField]
    private float m_spikySpinSpeed;

    private void Update()
    {
        m_spikySpinner[0].transform.Rotate(Vector3.forward, Time.unscaledDeltaTime * m_spikySpinSpeed);
        m_spikySpinner[1].transform.Rotate(Vector3.forward, Time.unscaledDeltaTime * -2.0f * m_spikySpinSpeed);
    }
}
