/*
 * Pulses the object's scale along a sine wave.
 */
using UnityEngine;

public class PTPulseObject : MonoBehaviour {

    [SerializeField]
    private float m_pulseSpeed = 6f; //sine wave speed. accounts for radians

    void Awake() {
        transform.localScale = Vector3.one;
    }

    void Update() {
        // Sine times 0.05 minus 0.05 keeps scale between 0.9 and 1.0.
        transform.localScale = Vector3.one * (1f + (-0.05f + (Mathf.Sin(Time.time * m_pulseSpeed) * 0.05f)));
    }
}
