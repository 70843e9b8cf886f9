/*
 * Makes a projectile a killable target with the Projectile lock type; killing it notifies any
 * Projectile component, then despawns it.
 */
using UnityEngine;

public class AttackableProjectile : AttackableObject
{
    public override AttackableLockType BaseType { get { return AttackableLockType.Projectile; } }

    public override void OnKilled(AttackInfo atk)
    {
        Projectile pProjectile = GetComponent<Projectile>();
        if (pProjectile != null)
        {
            pProjectile.OnKilled(atk);
        }

        // Despawn right away
        DespawnNow();
    }
}
