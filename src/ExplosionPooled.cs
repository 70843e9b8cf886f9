using UnityEngine;

/// <summary>
/// Runs a pooled explosion on its own, outside the character-effect system. Allocation triggers
/// sub-volumes and trails, plays the particle systems, plays an optional positional sound and
/// caches an optional ExplosionDebris. Update returns the object to the pool itself once every
/// particle system, the debris, the sub-volumes and the trails have all stopped. ApplyBlastAOE
/// deals damage separately from m_AttackDef, using whatever attackable a raycast finds.
/// </summary>
public class ExplosionPooled : PTPoolable
{
	[SerializeField] private ParticleSystem[] m_particles;
	[SerializeField] private ParticleSystem[] m_particleSubEmitters;
    [SerializeField] private VolumeExplosion[] m_subVolumes;
    [SerializeField] private VolumeTrails[] m_subTrails;

    [SerializeField] private AttackDef m_AttackDef;
	/// <summary>
	/// Zero selects no layers, so the blast raycast finds nothing and the damage call gets a null
	/// direct target.
	/// </summary>
	[SerializeField] private LayerMask m_iCollisionLayers = (LayerMask)0;
    [SerializeField] private string m_PTAudioID;

    private AttackInfo m_AttackInfo;
    private ExplosionDebris m_Debris;

    public override void OnAllocFromPool()
    {
        for(int iSub = 0; iSub < m_subVolumes.Length; ++iSub) {
            m_subVolumes[iSub].Trigger();
        }
        for(int iSub = 0; iSub < m_subTrails.Length; ++iSub) {
            m_subTrails[iSub].Trigger();
        }
        for(int i = 0; i < m_particles.Length; ++i) {
            m_particles[i].Play();
        }

        // Both null and empty IDs skip the sound.
        if (!string.IsNullOrEmpty(m_PTAudioID)) {
            PTAudio.GetInstance().Play(m_PTAudioID, transform.position);
        }

        // When present, the debris keeps the explosion out of the pool until it reports inactive.
        m_Debris = gameObject.GetComponent<ExplosionDebris>();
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
            // Any one system still running, including active debris, holds the object out of the
            // pool for another frame.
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
            // The object returns itself to the pool here, on the first frame when nothing is
            // running.
            PTPoolManager.ReturnToPool(gameObject);
        }
	}

    private AttackInfo GetAttackInfo(AttackDef m_AttackDef, int explosionLevel)
    {
        //Create Attack Info for this enemy;
        AttackInfo TempAtkInfo = new AttackInfo();
        // The definition's base values are copied into a new AttackInfo before the level
        // adjustment is applied.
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

        Vector3 vVec = (vTo - vFrom);
        // The ray reaches twice the vFrom-to-vTo distance: vFrom (0,0,0) and vTo (0,0,5) cast 10
        // units.
        Ray ForwardRay = new Ray(vFrom, vVec.normalized);
        RaycastHit rViewCast;
        AttackableObject TargetAttackableObject = null;
        if(Physics.Raycast(ForwardRay, out rViewCast, vVec.magnitude * 2f, m_iCollisionLayers.value)) {
            TargetAttackableObject = Projectile.GetAttackable(rViewCast.collider.gameObject);
        }
        // Damage is centred on the explosion's own position with an up normal, whatever the ray
        // hit.
        m_AttackInfo.HitPos = transform.position;
        m_AttackInfo.HitNormal = Vector3.up;
        
        AttackableObjectManager.ApplyDamage(m_AttackInfo, TargetAttackableObject);
    }
}
