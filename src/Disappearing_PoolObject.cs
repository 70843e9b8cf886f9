/*
 * A pooled object that returns itself to the pool once m_timeToLive seconds of scaled game time
 * have passed since it was taken from the pool.
 */
using UnityEngine;

public class Disappearing_PoolObject : PTPoolable
{
    float m_TimeLeftToLive;
    [SerializeField]
    float m_timeToLive = 5.0f;

    public override void OnAllocFromPool()
    {
        m_TimeLeftToLive = m_timeToLive;
    }

    void Update()
    {
        m_TimeLeftToLive -= Time.deltaTime;
        if (m_TimeLeftToLive <= 0.0f)
        {
            PTPoolManager.ReturnToPool(gameObject);
        }
    }
}
