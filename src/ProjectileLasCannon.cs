/*
 * Drives a beam from the launching object's launch transform. Each frame the beam is re-anchored
 * there and grows along the mesh's forward axis at Speed, and a raycast only slightly longer than
 * the beam cuts it short. While it touches an attackable object it applies damage on a tick timer.
 * On the first frame it touches anything, it may fire lightning arcs to nearby enemies through
 * DoArcing. Length and fade reach the shader through a MaterialPropertyBlock. The beam stays
 * Active for Duration seconds or until its source stops being valid, then fades at FadeSpeed and
 * returns to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileLasCannon : Projectile
{
    public float Duration = 1.5f;
    public float TimePerTick = 0.2f;
    public float Speed = 10.0f;
    public float MaxRange = 500.0f;
    public string PTAudioID = string.Empty;
    public float FadeSpeed = 2.0f;
    public EStyle Style;

    public GameObject MeshObject;

    public bool OneDamageTickOnly;

    public GameObject ArcPrefab;
    public int ArcCount;
    public AttackDef ArcAttackDef;
    public ParticleSystem[] ImpactEffects;
    public GameObject ImpactEffectRoot;

    /// <summary>
    /// Separate attack data for the arcs, filled from ArcAttackDef at the parent's level.
    /// </summary>
    protected AttackInfo m_ArcAttackInfo = new AttackInfo();

    /// <summary>
    /// Reference to the launching object; the beam dies as soon as it stops being valid.
    /// </summary>
    AttackableObjectReference m_srcObject;

    Vector3 m_vFrom;
    Vector3 m_vAt;
    Vector3 m_vDir;
    Vector3 m_vPos;
    Vector3 m_vScale;
    Vector4 m_vShaderControl;

    public enum EStyle
    {
        Laser,
        Lightning
    }

    enum EState
    {
        Active,
        Dead,
    }
    EState m_eState;

    float m_fTimeToLive;
    float m_fTimeToTick;
    float m_fIntensity;
    float m_fLength;
    
    bool m_ticking;
    bool m_arcingDone;

    int m_colorPropertyId;
    int m_effectControlPropertyId;
    int m_animTimeId;
    MaterialPropertyBlock m_mtlPropertyBlock;
    Color m_initialCol;

    bool m_blockable;
    float m_originalDmg;

    float m_animTimer;

    public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction,
                                int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1.0f)
    {
        // Read before base.Launch. parent's Ref is read directly, so parent must not be null.
        m_srcObject = parent.Ref;
        base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

        m_effectControlPropertyId = Shader.PropertyToID("_Control");
        m_colorPropertyId = Shader.PropertyToID("_Color");
        m_animTimeId = Shader.PropertyToID("_AnimTime");
        m_mtlPropertyBlock = new MaterialPropertyBlock();
        // The shared material's colour is the base for every frame's colour. Per-frame changes go
        // through the property block, leaving the shared material unmodified.
        m_initialCol = MeshObject.renderer.sharedMaterial.color;

        m_fLength = 0.5f;
        m_vFrom = vFrom;
        m_vDir = (vAt - vFrom).normalized;
        m_vPos = vFrom;

        transform.localPosition = vFrom;
        transform.LookAt(vAt);

        m_eState = EState.Active;
        m_fIntensity = 1.0f;
        m_fTimeToLive = Duration;
        m_fTimeToTick = 0.0f;

        // The mesh is scaled along Z to the beam length. It starts at zero length and inactive,
        // and Update activates it once the length is positive.
        m_vScale = MeshObject.transform.localScale;
        m_vScale.z = 0.0f;
        MeshObject.transform.localScale = m_vScale;

        MeshObject.SetActive(false);

        PTAudio.GetInstance().Play(PTAudioID, vFrom, false);

        // Starting shader values; Update overwrites all four components on its first frame.
        m_vShaderControl.Set(10.0f, 2.0f, 20.0f, 0.0f);
        m_mtlPropertyBlock.SetVector(m_effectControlPropertyId, m_vShaderControl);
        MeshObject.renderer.SetPropertyBlock(m_mtlPropertyBlock);

        // Blockable and Damage are saved so every damage tick starts from the launch values.
        m_blockable = m_AttackInfo.Blockable;
        m_originalDmg = m_AttackInfo.Damage;

        for (int i = 0; i < ImpactEffects.Length; i++)
        {
            // Each impact system is cleared and kept playing with emission off; Update then only
            // toggles emission.
            ImpactEffects[i].Clear();
            ImpactEffects[i].Play();
            ImpactEffects[i].enableEmission = false;
        }

        // A random start time puts each beam's lightning animation at a different phase.
        m_animTimer = Random.Range(0.0f, 100.0f);

        m_arcingDone = false;

        if (ArcAttackDef != null)
        {
            int atkLevel = parent.GetLevel();

            ArcAttackDef.GetAttackInfo(m_ArcAttackInfo, atkLevel);
            m_ArcAttackInfo.NPCAttackID = iNPCAttackID;
            m_ArcAttackInfo.SourceUnitID = parent.UnitID;
            m_ArcAttackInfo.SourceFaction = sourceFaction;
        }
    }

    public override void OnReturnToPool()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float dt = Time.deltaTime;

        bool bDmgTick = false;

        switch (m_eState)
        {
            case EState.Active:
                {
                    m_fTimeToLive -= Time.deltaTime;
                    // The source check ends the beam at once if the launching object goes away,
                    // even with time left.
                    if (m_fTimeToLive <= 0.0f || !m_srcObject.IsValid())
                    {
                        m_eState = EState.Dead;
                    }
                    else
                    {
                        // Re-anchoring every frame lets the beam follow a moving launch transform.
                        Vector3 vFrom = m_launchTransform.position;
                        m_vPos = vFrom;
                        transform.position = m_vPos;

                        MeshObject.transform.localPosition = Vector3.zero;

                        float len = MaxRange;

                        Ray r = new Ray(vFrom, MeshObject.transform.forward);
                        
                        // When the shield reports this NPC attack ID as blocked, the shield layer
                        // is added so the beam stops on the shield. Otherwise the layer is removed
                        // and the beam passes through it.
                        bool wasAttackBlocked = Game.GetInstance().GetPlayer().GetShield().IsAttackBlocked(m_AttackInfo.NPCAttackID);
                        if (wasAttackBlocked)
                        {
                            // The NPC that did this attack was health blocked.
                            m_iCollisionLayers |= (1 << LayerHelper.GetShieldLayer());
                        }
                        else 
                        {
                            m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
                        }

                        // Casting only one unit past the current length keeps the beam growing
                        // until its tip reaches a collider, instead of jumping to the first hit
                        // within MaxRange.
                        float rad = m_fLength + 1.0f;

                        AttackableObject targetObject = null;
                        RaycastHit hit;
                        if (Physics.Raycast(r, out hit, rad, m_iCollisionLayers))
                        {
                            targetObject = GetAttackable(hit.collider.gameObject);
                            if (targetObject != null)
                            {
                                bool bWasShield = (targetObject.gameObject.layer == LayerHelper.GetShieldLayer());

                                m_AttackInfo.HitPos = hit.point;
                                m_AttackInfo.HitNormal = hit.normal;
                                m_AttackInfo.HitCollider = hit.collider;
								m_AttackInfo.OriginPos = m_vFrom;

                                if(m_fTimeToTick <= 0.0f)
                                {
                                    // OneDamageTickOnly sets the timer to 100 and clears m_ticking
                                    // so the timer never counts down, giving one damage
                                    // application per launch. Otherwise the first contact damages
                                    // at once and repeats every TimePerTick. With 0.2 and a 1.5 s
                                    // Duration, that is about eight ticks if the beam touches from
                                    // the start.
                                    m_fTimeToTick = OneDamageTickOnly ? 100.0f : TimePerTick;
                                    m_ticking = !OneDamageTickOnly;

                                    if(bWasShield)
                                    {
                                        PlayerShield shield = targetObject as PlayerShield;
                                                                          
                                        // The result is not read; damage is applied whatever the
                                        // outcome.
                                        shield.TestForBlock(m_AttackInfo);
                                    }

                                    AttackableObjectManager.ApplyDamage(m_AttackInfo, targetObject);
                                    // Restoring these fields keeps a change made during one tick
                                    // from carrying into the next.
                                    m_AttackInfo.Blocked = false;
                                    m_AttackInfo.Blockable = m_blockable;
                                    m_AttackInfo.Damage = m_originalDmg;
                                }
                            }

                            // A hit on any collider, attackable or not, shortens the beam and
                            // turns on the impact effects.
                            len = Mathf.Min(hit.distance, len);

                            bDmgTick = true;

                            // Arcing happens at most once per launch, on the first frame the beam
                            // hits anything; targetObject may be null.
                            if (bDmgTick && ArcCount > 0 && !m_arcingDone)
                            {
                                m_arcingDone = true;
                                DoArcing(hit.point, targetObject);
                            }
                        }

                        if(m_ticking)
                        {
                            // The timer also runs on frames when nothing is hit, so after a gap
                            // the next contact can damage at once.
                            m_fTimeToTick = Mathf.Max(0.0f, m_fTimeToTick - Time.deltaTime);
                        }

                        // The beam grows by Speed per second but drops to the hit distance at
                        // once. With Speed 10 it grows from 0.5 to 20 units in 1.95 s.
                        m_fLength = Mathf.Min(m_fLength + dt * Speed, len);
                    }
                }
                break;

            case EState.Dead:
                {
                    bDmgTick = false;

                    // In Dead the beam keeps its last length while intensity fades. With FadeSpeed
                    // 2 it reaches zero and is pooled after 0.5 s.
                    m_fIntensity = Mathf.Max(0.0f, m_fIntensity - Time.deltaTime * FadeSpeed);
                    if (m_fIntensity <= 0.0f)
                    {
                        PTPoolManager.ReturnToPool(gameObject);
                    }
                }
                break;
        }

        m_vScale.z = m_fLength;
        MeshObject.transform.localScale = m_vScale;

        Color col = m_initialCol;
        // Intensity scales only alpha, so the fade is a transparency fade of the shared colour.
        col.a = col.a * m_fIntensity;   

        if (Style == EStyle.Laser)
        {
            // Laser and Lightning scale the first shader value differently: a 10-unit beam gives
            // 1.5 for Laser and 0.2 for Lightning, while y and z are 20 for both.
            m_vShaderControl.x = m_fLength * 0.15f;
        }
        else
        {
            m_animTimer += Time.deltaTime;
            m_mtlPropertyBlock.SetFloat(m_animTimeId, m_animTimer);

            m_vShaderControl.x = m_fLength * 0.02f; 
        }

        m_vShaderControl.y = m_fLength * 2.0f;
        m_vShaderControl.z = m_fLength * 2.0f;
        m_vShaderControl.w = m_fIntensity;
        m_mtlPropertyBlock.SetVector(m_effectControlPropertyId, m_vShaderControl);
        m_mtlPropertyBlock.SetColor(m_colorPropertyId, col);
        MeshObject.renderer.SetPropertyBlock(m_mtlPropertyBlock);

        // The impact effects sit at the beam tip, m_fLength along the mesh's local Z.
        Vector3 localImpactPos = MeshObject.transform.localPosition;
        localImpactPos.z = m_fLength;
        ImpactEffectRoot.transform.localPosition = localImpactPos;

        ImpactEffectRoot.transform.localRotation = MeshObject.transform.localRotation;

        bool bMeshActive = m_fLength > 0.0f;
        if (MeshObject.activeSelf != bMeshActive)
        {
            MeshObject.SetActive(bMeshActive);
        }

        for (int i = 0; i < ImpactEffects.Length; i++)
        {
            // Emission is on only for frames in which the Active raycast hit something.
            ImpactEffects[i].enableEmission = bDmgTick;
        }
    }

    public void DoArcing(Vector3 impactPoint, AttackableObject initialHitTarget)
    {
        // The lists are built fresh on each call.
        List<AttackableObject> enemyObjects = new List<AttackableObject>();
        List<AttackableObject> arcTarget = new List<AttackableObject>();

        AttackableObjectManager.GetEnemyObjects(enemyObjects);

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();

        float minArcDistThreshold = 1.5f;
        // Arcs reach from beyond 1.5 units out to the player's cannon blast radius, both limits
        // exclusive. Distance is measured from the impact point to each enemy's targeting centre.
        float maxArcDist = playerStats.m_fCannonBlastRadius;

        for (int i = 0; i < enemyObjects.Count; i++)
        {
            AttackableObject testAttackableObject = enemyObjects[i];

            if (testAttackableObject == initialHitTarget)
                continue;

            Vector3 worldTargetPos = enemyObjects[i].GetWorldTargetingCenterPos();
            Vector3 dir = worldTargetPos - impactPoint;

            // Only Ork and Chaos objects can receive arcs; the object the beam hit is skipped
            // above.
            bool canArcToFaction = testAttackableObject.Faction == FactionType.Ork || testAttackableObject.Faction == FactionType.Chaos;
            
            if (canArcToFaction && dir.magnitude > minArcDistThreshold && dir.magnitude < maxArcDist)
            {
                arcTarget.Add(testAttackableObject);
            }
        }

        int initialArcCount = ArcCount;

        // Up to ArcCount distinct targets are picked at random, and removing each pick stops it
        // being chosen twice. With ArcCount 3, five candidates give 3 arcs and two candidates give
        // 2.
        while (arcTarget.Count > 0 &&
              (initialArcCount) > 0)
        {
            initialArcCount--;

            AttackableObject arcObj = arcTarget[Random.Range(0, arcTarget.Count)];

            Vector3 worldTargetPos =  arcObj.GetWorldTargetingCenterPos();
            
            GameObject arcGO = PTPoolManager.AllocFromPool(ArcPrefab, PTPoolManager.EObjectType.FX);
            LightningArc lightningArc = arcGO.GetComponent<LightningArc>();
            lightningArc.Init(impactPoint, worldTargetPos);
       
            // Apply damage to the enemy too.
            m_ArcAttackInfo.HitPos = worldTargetPos;
            // The normal points from the target back toward the impact point. No collider is set
            // because the arc hits by position, not by raycast.
            m_ArcAttackInfo.HitNormal = (impactPoint- worldTargetPos).normalized;
            m_ArcAttackInfo.HitCollider = null;
            m_ArcAttackInfo.OriginPos = impactPoint;
            AttackableObjectManager.ApplyDamage(m_ArcAttackInfo, arcObj);

            arcTarget.Remove(arcObj);
        }
    }
};
