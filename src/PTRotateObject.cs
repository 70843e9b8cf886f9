/*
 * Spins the object steadily around its forward axis.
 */
using UnityEngine;

public class PTRotateObject : MonoBehaviour {

    [SerializeField]
    private float m_rotSpeed = 25f;

    void Awake() {
        // A random start angle keeps objects from spinning in sync.
        transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
    }

    void Update() {
        transform.Rotate(Vector3.forward, Time.deltaTime * m_rotSpeed);
    }
}
