/*
 * A large enemy that, on death, kills every unit spawned by its attached
 * BehaviourHandlerSpawnUnits.
 */
using UnityEngine;

public class AttackableGargantuanSquiggoth : AttackableLargeEnemy
{
	public override void OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );
		
		BehaviourHandlerSpawnUnits spawnUnits = GetComponent<BehaviourHandlerSpawnUnits>();

		if( null != spawnUnits )
		{
			spawnUnits.KillAllSpawnedUnits( AttackType.VehicleExplosion, AttackSource.Environment );
		}
	}
}
