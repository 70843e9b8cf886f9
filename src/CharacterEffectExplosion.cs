/*
 * Runs a pooled explosion as a character effect. Allocation starts every sub-volume, trail and
 * particle system, and looks for an optional ExplosionDebris on the same object. Update polls all
 * of these each frame and clears m_bActive once none is still running. IsFinished reports that
 * flag, so CharacterEffects can return the effect to the pool. ApplyBlastAOE is called on its own:
 * it builds damage data from m_AttackDef and hands it to AttackableObjectManager, along with any
 * attackable that a raycast finds.
 */
using UnityEngine;

public class CharacterEffectExplosion : CharacterEffect
{

    [SerializeField] private ParticleSystem[] m_particles;
    [SerializeField] private ParticleSystem[] m_particleSubEmitters;
    [SerializeField] private VolumeExplosion[] m_subVolumes;
    [SerializeField] private VolumeTrails[] m_subTrails;

    [SerializeField] private AttackDef m_AttackDef;
    /// <summary>
    /// Zero selects no layers, so unless this is set in the inspector the blast raycast never hits
    /// and ApplyBlastAOE deals damage with a null direct target.
    /// </summary>
    [SerializeField] private LayerMask m_iCollisionLayers = (LayerMask)0;

    private AttackInfo m_AttackInfo;
    private ExplosionDebris m_Debris;
    private bool m_bActive;

    public override void OnAllocFromPool()
    {
        base.OnAllocFromPool();
        
        for(int iSub = 0; iSub < m_subVolumes.Length; ++iSub) {
            m_subVolumes[iSub].Trigger();
        }
        for(int iSub = 0; iSub < m_subTrails.Length; ++iSub) {
            m_subTrails[iSub].Trigger();
        }
        for(int i = 0; i < m_particles.Length; ++i) {
            m_particles[i].Play();
        }

        // Cached so Update can keep the effect alive while debris is still flying or dissolving;
        // it is null when the prefab has no debris component.
        m_Debris = gameObject.GetComponent<ExplosionDebris>();

        m_bActive = true;
    }

    public override void OnReturnToPool()
    {
        base.OnReturnToPool();
        for (int i = 0; i < m_particleSubEmitters.Length; ++i)
        {
            m_particleSubEmitters[i].Clear();
            m_particleSubEmitters[i].Stop();
        }
        for (int i = 0; i < m_particles.Length; ++i) {
            m_particles[i].Clear();
            m_particles[i].Stop();
        }
    }

	void Update ()
	{
        bool bParticlesPlaying = false;
        for (int i = 0; i < m_particles.Length; ++i) {
            // The flags are ORed, so any single system still playing keeps the effect alive; it
            // ends only when particles, debris, volumes and trails are all idle.
            bParticlesPlaying |= m_particles[i].isPlaying;
        }
        if(m_Debris != null) {
            bParticlesPlaying |= m_Debris.IsActive();
        }

        bool bSubFX = false;
        for (int i = 0; i < m_subVolumes.Length; ++i)
        {
            bSubFX |= m_subVolumes[i].isPlaying;
        }
        bool bSubTrails = false;
        for (int i = 0; i < m_subTrails.Length; ++i) {
            bSubTrails |= m_subTrails[i].isPlaying;
        }
        if(!bParticlesPlaying && !bSubFX && !bSubTrails) {
            // Once cleared, m_bActive stays false until the next OnAllocFromPool, and IsFinished
            // returns true in the meantime.
            m_bActive = false;
        }
	}

    private AttackInfo GetAttackInfo(AttackDef m_AttackDef, int explosionLevel)
    {
        //Create Attack Info for this enemy;
        AttackInfo TempAtkInfo = new AttackInfo();
        // The base values are copied from the definition into a new AttackInfo, so the level
        // adjustment below works on that object and not on the definition's fields.
        TempAtkInfo.DamageType = m_AttackDef.DamageType;
        TempAtkInfo.BlastRadius = m_AttackDef.BlastRadius;
        TempAtkInfo.AoEPercentage = m_AttackDef.AoEPercentage;
        TempAtkInfo.Damage = m_AttackDef.Damage;
        TempAtkInfo.FalloffPercentage = m_AttackDef.FalloffPercentage;
        TempAtkInfo.Source = m_AttackDef.Source;

        // Apply additional damage or radius for enhanced explosives.
        m_AttackDef.GetAttackInfo(TempAtkInfo, explosionLevel);
        return TempAtkInfo;
    }

    public void ApplyBlastAOE(Vector3 vFrom, Vector3 vTo, int explosionLevel = 1)
    {
        if(null == m_AttackDef) {
            return;
        }
        m_AttackInfo = GetAttackInfo(m_AttackDef, explosionLevel);

        // The ray starts at vFrom and points toward vTo but reaches twice their distance: vFrom
        // (0,0,0) and vTo (0,0,5) cast 10 units along +Z.
        Vector3 vVec = (vTo - vFrom);
        Ray ForwardRay = new Ray(vFrom, vVec.normalized);
        RaycastHit rViewCast;
        AttackableObject TargetAttackableObject = null;
        if(Physics.Raycast(ForwardRay, out rViewCast, vVec.magnitude * 2f, m_iCollisionLayers.value)) {
            // Only the first collider hit becomes the direct target; with no hit, the damage call
            // gets null.
            TargetAttackableObject = Projectile.GetAttackable(rViewCast.collider.gameObject);
        }
        // The damage centre is the explosion's own position with an up normal, not the point where
        // the ray hit.
        m_AttackInfo.HitPos = transform.position;
        m_AttackInfo.HitNormal = Vector3.up;
        
        AttackableObjectManager.ApplyDamage(m_AttackInfo, TargetAttackableObject);
    }

    public override bool IsFinished()
    {
        return(!m_bActive);
    }
}
