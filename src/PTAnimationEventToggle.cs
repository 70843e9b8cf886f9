/*
 * Switches two groups of GameObjects to opposite active states, or back, for animation events.
 */
using UnityEngine;

public class PTAnimationEventToggle : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_toggleOn;
    [SerializeField]
    private GameObject[] m_toggleOff;

    public void Toggle() {
        foreach (GameObject toggleOn in m_toggleOn) {
            toggleOn.SetActive(true);
        }

        foreach (GameObject toggleOff in m_toggleOff) {
            toggleOff.SetActive(false);
        }
    }

    /// <summary>
    /// Reverses Toggle: the first group is deactivated and the second activated.
    /// </summary>
    public void InverseToggle() {
        foreach (GameObject toggleOn in m_toggleOn) {
            toggleOn.SetActive(false);
        }

        foreach (GameObject toggleOff in m_toggleOff) {
            toggleOff.SetActive(true);
        }
    }


}
