/*
 * Drives a test scene: it initialises the pool manager, then every m_loopTime seconds (5) takes
 * one explosion prefab instance from the pool and places it at m_spawnPos.
 */
using UnityEngine;

public class EffectTestWorld : MonoBehaviour
{
    [SerializeField] private GameObject m_explosionPrefab;

    private float m_timer = 0.0f;
    [SerializeField] private Vector3 m_spawnPos = Vector3.zero;
    private float m_loopTime = 5.0f;

    void Start()
    {
        PTPoolManager.Init();
    }

    void Update()
    {
        if(m_timer < m_loopTime) {
            m_timer += Time.deltaTime;
        }
        else {
            m_timer = 0.0f;
            // Spawns on the frame the timer first reaches 5 s, then restarts the count from zero.
            GameObject newFlare = PTPoolManager.AllocFromPool(m_explosionPrefab, PTPoolManager.EObjectType.FX);
            newFlare.transform.position = m_spawnPos;
        }
    }
}
