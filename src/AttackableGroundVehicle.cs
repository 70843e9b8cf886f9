/*
 * Ground vehicle enemy that follows waypoints through its base class and is locked onto as a large
 * unit. On spawn it puts itself on a hitbox layer chosen by whether it is friendly. On death the
 * base class runs first. The vehicle then kills any units it spawned, plays a pooled explosion,
 * and optionally leaves a decal and deals area damage. Finally it shakes the camera and returns
 * itself to the pool.
 */
using UnityEngine;
//-----------------------------------------------
[SelectionBase]
public class AttackableGroundVehicle : AttackableWaypointNPC
{
    public GameObject m_ExplosionPrefab = null;
    public float m_BaseSpeed = 4.0f;
    public float m_BrakingDistance = 4f;
    public string m_DeathDecal = string.Empty;

    public bool m_AOEExplosionOnKilled = false;

    //-----------------------------------------------

    public override AttackableLockType BaseType
    {
        get
        {
            return AttackableLockType.LargeUnit;
        }
    }
    //-----------------------------------------------
    
    protected override void Init()
    {
        base.Init();
    }

    //-----------------------------------------------
    
    public override void OnSpawn( Spawner sp )
    {
        base.OnSpawn( sp );

        // Friendly and hostile vehicles go on separate named hitbox layers, and the layer is
        // applied recursively from the root object.
        if (Friendly)
        {
            int layerID = LayerMask.NameToLayer("Hitbox - FriendlyVehicle");
            SetLayerRecursively(gameObject, layerID);
        }
        else
        {
            int layerID = LayerMask.NameToLayer("Hitbox - Vehicle");
            SetLayerRecursively(gameObject, layerID);
        }
    }
	
   public override void OnReturnToPool()
    {
        base.OnReturnToPool();
    }

	protected override void Update ()
	{
		base.Update ();
	}
    //-----------------------------------------------
    public override void OnKilled( AttackInfo atk )
    {
        base.OnKilled( atk );

        // Units this vehicle spawned die with it, credited to an environment vehicle explosion
        // rather than to the killer.
        BehaviourHandlerSpawnUnits behaviour = this.GetComponent<BehaviourHandlerSpawnUnits>();
        if ( null != behaviour )
        {
            AttackType type = AttackType.VehicleExplosion;
            AttackSource src = AttackSource.Environment;
            behaviour.KillAllSpawnedUnits( type, src );
        }
        
        Vector3 pos     = this.transform.position;

        // Forward is flattened onto the ground plane and renormalised, so the explosion stays
        // upright however the vehicle is pitched.
        Vector3 rot     = transform.forward;
        rot.y = 0f;
        rot.Normalize();
        Quaternion quat = Quaternion.LookRotation( rot );
        
        // Push explosion effects
        GameObject fx   = PTPoolManager.AllocFromPool( m_ExplosionPrefab, PTPoolManager.EObjectType.FX, pos, quat );

        // An empty decal name means no decal; otherwise the decal is placed one unit above the
        // vehicle's origin and faces straight up.
        if ( m_DeathDecal != string.Empty )
        {
            Vector3 contactPoint = this.transform.position;
            contactPoint.y += 1;
            DecalManager.SpawnDecal( m_DeathDecal, contactPoint, Vector3.up, 3f );
        }

        if ( m_AOEExplosionOnKilled )
        {
            ExplosionPooled expl = fx.GetComponent<ExplosionPooled>();
            if ( null != expl )
            {
                expl.ApplyBlastAOE( transform.position, transform.position, m_iLevel );
            }
        }

        Game.GetInstance().GetCameraManager().TriggerSmallShake();

        // Deallocate unit
        PTPoolManager.ReturnToPool( this.gameObject );
        // The path tracker reference is dropped only after the vehicle has gone back to the pool
        // and every effect above has used its position.
        m_PathTracker = null;
    }

    protected override void HandleQuestEvent()
    {
        // A kill of this vehicle is reported to the quest system as a vehicle kill.
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.Vehicle, null );
    }
}
