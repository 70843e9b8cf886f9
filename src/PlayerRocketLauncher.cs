/*
 * Launches pooled missiles for a rotating launcher, one per burst. Each missile starts at a side
 * offset that alternates between right and left. Against a small humanoid target it is aimed
 * straight at the target; otherwise it leaves in a random cone around the launcher's forward axis.
 */
using UnityEngine;

public class PlayerRocketLauncher : PlayerRotatingLauncher 
{
	[SerializeField] protected ProjectileMissile 		m_missile;
	
	public override AttackDef AmmoDef
	{
		get { return m_missile.AttackDef; }
	}

	/// <summary>
	/// Gets the burst damage attack info.
	/// </summary>
	/// <returns>The burst damage.</returns>
	public override AttackInfo GetBurstDamage()
	{	
		// One AttackInfo is cached and refilled for the current player level, so every caller gets
		// the same object.
		if(m_attackInfo == null)
		{
			m_attackInfo = new AttackInfo();
		}
		Player player = Game.GetInstance().GetPlayer();
		int playerLevel = player.GetLevel();
		
		m_missile.AttackDef.GetAttackInfo(m_attackInfo, playerLevel);
		return m_attackInfo;
	}
	
	protected override bool WeaponCanTarget( AttackableObject obj )
	{
		if (obj.BaseType == AttackableLockType.GroundTroop)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
	
	protected override void FireBurst ()
	{
		ProjectileMissile missile = (PTPoolManager.AllocFromPool( m_missile.gameObject, PTPoolManager.EObjectType.Projectile ) as GameObject).GetComponent<ProjectileMissile>();
		Vector3 side =  this.transform.right * m_side * Random.Range(0.0f,m_launchOffset);
		m_side *= -1.0f;
		
		Vector3 travelVec;
		
		// if currently aimed ar small human target, aim firing dir directly at it
		if ( m_currentTarget.AttackRef.IsValid() && m_currentTarget.AttackRef.Attackable as AttackableSmallHumanoid != null )
		{
			Vector3 target = m_currentTarget.AttackRef.Attackable.GetWorldTargetPosition();
			// The direction is taken from the actual launch point, including the side offset, so
			// the missile points exactly at the target.
			Quaternion chargeRot = Quaternion.LookRotation(target - (transform.position + side + m_barrellOffset));
			travelVec = chargeRot * Vector3.forward;
		}
		else
		{
			// Rotation calculation for the "charging".
			float maxAngle = m_rotRandomisation;
			// Pitch and yaw are each chosen at random within plus or minus m_rotRandomisation
			// degrees, applied in local space, then turned into a world direction.
			Quaternion chargeRot = Quaternion.Euler(UnityEngine.Random.Range(-maxAngle,maxAngle),UnityEngine.Random.Range(-maxAngle,maxAngle),0.0f);
			travelVec = transform.TransformDirection(chargeRot * Vector3.forward);
		}
		
		Player player = Game.GetInstance().GetPlayer();
		missile.Launch(transform.position+side+m_barrellOffset, travelVec, m_currentTarget.AttackRef, player, side*2.0f, FactionType.DarkAngel);
	}
}
