/*
 * Serves as the base for pooled projectiles: Launch copies the AttackDef values for the parent's
 * level into m_AttackInfo, tags them with attack ID, unit and faction, scales damage and picks
 * collision layers. Derived classes such as ProjectileBeam then move the shot and use that data on
 * impact. Static helpers find the AttackableObject above a collider and compute a ballistic launch
 * velocity.
 */
using UnityEngine;

public class Projectile : PTPoolable
{
	public AttackDef AttackDef;
	public float ExplosionSnapDist = 2f;

	protected AttackInfo m_AttackInfo = new AttackInfo();
	private int m_iLevel = 1;
    protected int m_iCollisionLayers = 0;
    protected Transform m_launchTransform = null;
    protected float m_yOffsetToCollision = 0f;

	public virtual void Launch( Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bModifyDamage = false, float fDamageBuffFactor = 1f )
	{
		m_iLevel = parent.GetLevel();
		AttackDef.GetAttackInfo( m_AttackInfo, m_iLevel );
		m_AttackInfo.NPCAttackID = iNPCAttackID;
		m_AttackInfo.SourceUnitID = parent.UnitID;
		m_AttackInfo.SourceFaction = sourceFaction;

		if ( bModifyDamage )
		{
			float damageMod = GameData.GetInstance().GetSelectedLevel().GetNPCDamage();
			// Example: base damage 10, NPCDamageModifier 1.5 and a level NPC damage of 2 give 30,
			// which the buff factor then multiplies.
			m_AttackInfo.Damage = m_AttackInfo.Damage * AttackDef.NPCDamageModifier * damageMod;
		}

		m_AttackInfo.Damage = m_AttackInfo.Damage * fDamageBuffFactor;

		// Friendly parents and enemy-source attacks get the layer mask for their source; any other
		// case collides with both friendly and enemy shot layers.
		if( parent.IsFriendly() || ( m_AttackInfo.Source == AttackSource.Enemy ) )
		{
			m_iCollisionLayers = LayerHelper.GetLayerMaskForAttack( m_AttackInfo.Source );
		}
		else
		{
			m_iCollisionLayers = LayerHelper.FriendlyAndEnemyShotMask();
		}
	}

    public void SetLaunchTransform(Transform t)
    {
        m_launchTransform = t;
    }

	/// <summary>
	/// Walks up the parent chain until an object has an AttackableObject, returning null once past
	/// the root.
	/// </summary>
	public static AttackableObject GetAttackable( GameObject obj )
	{
		AttackableObject attackable = obj.GetComponent<AttackableObject>();
		if( attackable != null )
		{
			return attackable;
		}
		if( obj.transform.parent != null )
		{
			return GetAttackable( obj.transform.parent.gameObject );
		}
		return null;
	}

	protected Vector3 SnapToTarget( Vector3 vPos, AttackableObject target, float fSnapDist )
	{
		if( target != null )
		{
			Vector3 targetPos = target.transform.position;
			// Snaps to the target's mid-height point only when that point lies within fSnapDist of
			// vPos.
			targetPos.y = targetPos.y + target.ApproxHeight * 0.5f;
			if( (targetPos - vPos).magnitude < fSnapDist )
			{
				return targetPos;
			}
		}
		return vPos;
	}

	public virtual void OnKilled( AttackInfo atk )
	{
	}

	/// <summary>
	/// Gravity is a positive magnitude. Example: from the origin to (20,0,0) with Gravity 10, base
	/// height 5 and no range scaling, the shot rises 5 units in 1 second, falls back in 1 second,
	/// and returns (10,10,0) with a 2-second flight time.
	/// </summary>
	public static Vector3 GetVelocityForShot( Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, float Gravity, float TargetHeightAdjust, float BaseTrajectoryHeight, float HeightScaleByRange, out float ExpectedFlightTime  )
	{
		Vector3 vGroundDelta = vAt - vFrom;
		vGroundDelta.y = 0f;
		float ground_dist = vGroundDelta.magnitude;

		vAt.y += TargetHeightAdjust;
		float height_diff = vAt.y - vFrom.y;

		float fTrajectoryHeight = BaseTrajectoryHeight + HeightScaleByRange * ground_dist;
		// A target higher than the planned arc raises the peak to the target's height, so the
		// descent time becomes 0.
		if (height_diff > fTrajectoryHeight)
		{
			fTrajectoryHeight = height_diff;
		}

		float vertical_vel = Mathf.Sqrt( fTrajectoryHeight * 2f * Gravity );
		float time_to_peak = vertical_vel / Gravity;

		float time_to_target_after_peak = Mathf.Sqrt(( fTrajectoryHeight - height_diff ) / ( 0.5f * Gravity ));

		// Time
		float time_to_target = time_to_target_after_peak + time_to_peak;
		ExpectedFlightTime = time_to_target;

		// Account for target velocity
		vGroundDelta += ( vTargetVel * ExpectedFlightTime );
		ground_dist = vGroundDelta.magnitude;
		vGroundDelta.Normalize();
		float ground_speed = ground_dist / (time_to_target_after_peak + time_to_peak);

		return new Vector3( ( ground_speed * vGroundDelta.x ), vertical_vel, ( ground_speed * vGroundDelta.z ) );
	}

	public void SetCollisionYOffset(float yOffsetToCollision)
	{
		m_yOffsetToCollision = yOffsetToCollision;
	}
}
