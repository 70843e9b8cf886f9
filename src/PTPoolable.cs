/*
 * Base component that stores its pool; the manager calls the overridable alloc and return hooks.
 */
using UnityEngine;

public class PTPoolable : MonoBehaviour
{
    protected PTPool m_Pool = null;
    public void SetPool(PTPool p)
    {
        m_Pool = p;
    }

    public PTPool GetPool()
    {
        return m_Pool;
    }

    public virtual void OnAllocFromPool()
    {
    }

    public virtual void OnReturnToPool()
    {
    }
}
