/*
 * Any attack destroys this object: it spawns a pooled explosion one unit above itself, shakes the
 * camera, then returns itself to the pool.
 */
using UnityEngine;

public class AttackablePlaceholderBox : AttackableObject
{
    public GameObject m_ExplosionPrefab;
    public override void OnAttacked(AttackInfo atk)
    {
        OnKilled(atk);
    }

    public override void OnKilled(AttackInfo atk)
    {
        GameObject obj = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
        obj.transform.position = transform.position + new Vector3(0, 1f, 0);
        Game.GetInstance().GetCameraManager().TriggerSmallShake();
        base.OnKilled(atk);
        PTPoolManager.ReturnToPool(this.gameObject);
    }
}
