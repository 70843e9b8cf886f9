/*
 * Keeps one PTPool per prefab name in a static dictionary, all parented under a single
 * "[PoolManager]" object that Init creates along with one holder object per EObjectType. The Alloc
 * methods fetch or create the pool, take a copy, optionally parent it under a type holder, then
 * give the pool to each PTPoolable on it and call its OnAllocFromPool. ReturnToPool calls
 * OnReturnToPool, finds the pool through the first PTPoolable and parks the copy. Init must run
 * before any pool is made, because PTPool's constructor parents its root to the manager root.
 */
using UnityEngine;
using System.Collections.Generic;

public class PTPoolManager
{
    public enum EObjectType
    {
        Attackable,
        Projectile,
        FX,
        /// <summary>
        /// Count is not an object type; it sizes s_ActiveRoots and bounds the loop over it.
        /// </summary>
        Count
    }

    static bool s_bObjectPoolingEnabled = true;
    static GameObject s_PoolManagerRoot = null;
    static Dictionary<string, PTPool> s_Pools = new Dictionary<string, PTPool>();
    static GameObject[] s_ActiveRoots = null;
    public static void Init()
    {
        // Flushing first means a second Init drops every earlier pool before a new root is built.
        Flush();
        s_PoolManagerRoot = new GameObject("[PoolManager]");
        s_ActiveRoots = new GameObject[(int)EObjectType.Count];
        // Indices follow the enum order: 0 Attackable, 1 Projectile, 2 FX.
        s_ActiveRoots[0] = new GameObject("[Active Attackables]");
        s_ActiveRoots[1] = new GameObject("[Active Projectiles]");
        s_ActiveRoots[2] = new GameObject("[Active FX]");

        for (int i = 0; i < (int)EObjectType.Count; ++i)
        {
            s_ActiveRoots[i].transform.SetParent(s_PoolManagerRoot.transform, false);
        }
    }

    public static void Flush()
    {
        // Destroying the root also destroys everything parented under it, including each pool root
        // with its parked copies and the holder objects; the dictionary is then emptied without
        // calling PTPool.Clear.
        Object.Destroy(s_PoolManagerRoot);
        s_PoolManagerRoot = null;
        s_Pools.Clear();
    }

    public static void InitPool(GameObject prefab, int iCount)
    {
        PTPool pool = GetPool(prefab);
        if (s_bObjectPoolingEnabled) //对象池开启,初始化
        {
            // Tops up to iCount free copies: with 3 free and iCount 5 it adds 2, with 5 or more it
            // adds none. With pooling off the pool is still created but left empty.
            while (pool.GetFreeCount() < iCount)
            {
                pool.AddInstance(Vector3.zero);
            }
        }
    }

    static PTPool GetPool(GameObject prefab)
    {
        PTPool pool = null;
        // Pools are keyed by name, so two prefabs with the same name share one pool, and the first
        // prefab seen is the one copied.
        if (!s_Pools.TryGetValue(prefab.name, out pool))
        {
            pool = new PTPool(prefab, s_PoolManagerRoot);
            s_Pools.Add(prefab.name, pool);
        }
        return pool;
    }
    
    public static void RemovePool(GameObject prefab)
    {
        PTPool pool = null;
        if (s_Pools.TryGetValue(prefab.name, out pool))
        {
            s_Pools.Remove(prefab.name);
            // Taken out of the dictionary first, so a later Alloc for this prefab builds a fresh
            // pool.
            pool.Clear();
        }
    }

    public static GameObject AllocFromPool(GameObject prefab)
    {
        PTPool pool = GetPool(prefab);

        GameObject instance = pool.GetInstance();

        PTPoolable[] poolableObjects = instance.GetComponents<PTPoolable>();
        for (int i = 0; i < poolableObjects.Length; ++i)
        {
            poolableObjects[i].SetPool(pool);
            poolableObjects[i].OnAllocFromPool();
        }
        return instance;
    }

    public static GameObject AllocFromPool(GameObject prefab, EObjectType eType)
    {
        PTPool pool = GetPool(prefab);

        GameObject instance = pool.GetInstance();
        instance.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);

        PTPoolable[] poolableObjects = instance.GetComponents<PTPoolable>();
        for (int i = 0; i < poolableObjects.Length; ++i)
        {
            poolableObjects[i].SetPool(pool);
            poolableObjects[i].OnAllocFromPool();
        }

        return instance;
    }

    /// <summary>
    /// Allocs from pool.
    /// For Explosions, it specifically sets the additional velocity that should be added to the debris.
    /// </summary>
    /// <returns>The from pool.</returns>
    public static GameObject AllocExplosionDebisWithCustomAdditionalVelocityFromPool(GameObject prefab, EObjectType eType, Vector3 velocity)
    {
        PTPool pool = GetPool(prefab);

        GameObject instance = pool.GetInstance();
        instance.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);

        ExplosionDebris ed = instance.GetComponent<ExplosionDebris>();
        // The prefab must carry an ExplosionDebris component; its velocity is set before
        // OnAllocFromPool runs.
        ed.SetCustomAdditionalVelocity(velocity);

        PTPoolable[] poolableObjects = instance.GetComponents<PTPoolable>();
        for (int i = 0; i < poolableObjects.Length; ++i)
        {
            poolableObjects[i].SetPool(pool);
            poolableObjects[i].OnAllocFromPool();
        }

        return instance;
    }

    public static GameObject AllocFromPool(GameObject prefab, EObjectType eType, Vector3 vPos, Quaternion qOrient)
    {
        PTPool pool = GetPool(prefab);
        // vPos only places a copy made on demand. After GetInstance the copy has no parent, so the
        // local pose set here is its world pose, and SetParent with worldPositionStays false keeps
        // these values relative to the holder.
        GameObject instance = pool.GetInstance(vPos);
        instance.transform.localPosition = vPos;
        instance.transform.localRotation = qOrient;
        instance.transform.SetParent(s_ActiveRoots[(int)eType].transform, false);

        PTPoolable[] poolableObjects = instance.GetComponents<PTPoolable>();
        for (int i = 0; i < poolableObjects.Length; ++i)
        {
            poolableObjects[i].SetPool(pool);
            poolableObjects[i].OnAllocFromPool();
        }

        return instance;
    }

    public static void ReturnToPool(GameObject inst)
    {
        PTPoolable[] poolableObjects = inst.GetComponents<PTPoolable>();
        PTPool pool = null;
        for (int i = 0; i < poolableObjects.Length; ++i)
        {
            poolableObjects[i].OnReturnToPool();
 
            // Only the first PTPoolable's pool is read, though every one gets OnReturnToPool; with
            // no PTPoolable at all, pool stays null and the object is destroyed below.
            if (i == 0)
            {
                pool = poolableObjects[i].GetPool();
                if (pool == null)  
                {
                    // A copy that never went through an Alloc method has no pool set, so one is
                    // looked up or created under the instance's own name.
                    pool = GetPool(inst);
                    poolableObjects[i].SetPool(pool);
                }
            }
 
         }

        if (pool != null)
        {
            if (s_bObjectPoolingEnabled)
            {
                // Any exception from ReturnInstance is caught and dropped, leaving the object
                // where it was.
                try
                {
                    pool.ReturnInstance(inst); //here the game object which is targeted to return to the pool, goes into a que inside the pool script
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                Object.Destroy(inst);               
            }

        }
        else
        {
            Object.Destroy(inst);
        }

    }

}
