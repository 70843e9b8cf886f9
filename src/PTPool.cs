/*
 * Keeps a queue of inactive copies of one prefab under its own inactive root object, creating a
 * new copy whenever the queue is empty. GetInstance takes a copy out, moves it to the scene root
 * and activates it. ReturnInstance puts it back under the root and deactivates it. Clear destroys
 * the free copies and the root, after which returned copies are destroyed instead of queued.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class PTPool
{
    GameObject m_SourcePrefab = null;
    GameObject m_PoolRoot = null;
    Queue<GameObject> m_Instances = new Queue<GameObject>();
    /// <summary>
    /// Counts copies made since construction or the last Clear and numbers their names, so the
    /// third copy of a prefab named Bullet is "Bullet [Inst #2]".
    /// </summary>
    int m_iTotalInstantiated = 0;

    public PTPool(GameObject prefab, GameObject poolMgrRoot)
    {
        m_SourcePrefab = prefab;
        m_PoolRoot = new GameObject(string.Format("Pool [{0}]", prefab.name));
        m_PoolRoot.transform.SetParent(poolMgrRoot.transform, false);
        // With the root inactive, every copy parked under it stays inactive in the hierarchy.
        m_PoolRoot.SetActive(false);
    }

    public void Clear()
    {
        while (m_Instances.Count > 0)
        {
            GameObject ob = m_Instances.Dequeue();
            UnityEngine.Object.Destroy(ob);
        }
        m_iTotalInstantiated = 0;
        m_SourcePrefab = null;
        UnityEngine.Object.Destroy(m_PoolRoot);
        m_PoolRoot = null;
    }

    public GameObject GetPrefab()
    {
        return m_SourcePrefab;
    }

    public int GetFreeCount()
    {
        return m_Instances.Count;
    }

    public void AddInstance(Vector3 vPos)
    {
        // The SetParent below uses worldPositionStays false, so vPos ends up as the local position
        // under the pool root.
        GameObject instance = UnityEngine.Object.Instantiate(m_SourcePrefab, vPos, Quaternion.identity) as GameObject;
        instance.name = string.Format("{0} [Inst #{1}]", m_SourcePrefab.name, m_iTotalInstantiated);
        instance.transform.SetParent(m_PoolRoot.transform, false);
        instance.SetActive(false);
        m_Instances.Enqueue(instance);
        ++m_iTotalInstantiated;
    }

    public void AddInstance()
    {
        GameObject instance = UnityEngine.Object.Instantiate(m_SourcePrefab) as GameObject;
        instance.name = string.Format("{0} [Inst #{1}]", m_SourcePrefab.name, m_iTotalInstantiated);
        instance.transform.SetParent(m_PoolRoot.transform, false);
        instance.SetActive(false);
        m_Instances.Enqueue(instance);
        ++m_iTotalInstantiated;
    }

    public GameObject GetInstance(Vector3 vPos)
    {
       
        if (m_Instances.Count == 0)
        {
            AddInstance(vPos);
        }
        GameObject instance = m_Instances.Dequeue();
        instance.transform.SetParent(null, false);
        instance.SetActive(true);
        return instance;
    }

    public GameObject GetInstance()
    {
      
        if (m_Instances.Count == 0)
        {
            AddInstance();

        }
        GameObject instance = m_Instances.Dequeue();
        instance.transform.SetParent(null, false);
        instance.SetActive(true);
        return instance;
    }

    public void ReturnInstance(GameObject inst)
    {
        if (null == inst)
        {
            return;
        }

        //当对象池摧毁获取对象时-不在执行队列操作
        if (m_PoolRoot == null)
        {
            // Copies handed out before Clear end up here when they are returned.
            UnityEngine.Object.Destroy(inst);
        }
        else if (inst.transform.parent != m_PoolRoot.transform)
        {
            // Reached only when the copy is not already under the pool root, so returning the same
            // object twice does not enqueue it twice.
            inst.transform.SetParent(m_PoolRoot.transform, false);
            inst.SetActive(false);
            m_Instances.Enqueue(inst);
        }
    }

}
