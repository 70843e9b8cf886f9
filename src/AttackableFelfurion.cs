using UnityEngine;

[SelectionBase]
public class AttackableFelfurion : AttackableLargeEnemy
{
	/// <summary>
	/// Empty override, so jump commands do nothing for this enemy.
	/// </summary>
	protected override void Prepare_Jump( WaypointCommand wpComm )
	{
		// currently felfurion doesn't have a jump
	}
}
