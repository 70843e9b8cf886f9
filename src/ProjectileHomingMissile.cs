/*
 * Flies a homing missile that each frame steers toward a point on its target and then moves one
 * straight step along its current direction, checking that step with a raycast. Launch records the
 * target and the starting geometry that the curved paths need. Update blends the direction toward
 * the target at a rate that depends on PathType and on distance. CheckForHit handles shields, the
 * parent and colliders with no attackable object, applies damage and spawns the explosion. A hit,
 * a long flight or a short time unseen puts the missile into Dead, which hides it and later
 * returns it to the pool.
 */
using UnityEngine;

public class ProjectileHomingMissile : Projectile
{
    public float Acceleration;
    public string PTAudioID = string.Empty;
    public float BaseSpeed = 10.0f;
    public ParticleSystem SmokeParticles;
    public Renderer MainRenderer;
    public GameObject ExplosionPrefab;
    public bool DoRaycasts;
    public enum EPathType
    {
        Curved,
        Straight,
        CurvedChaotic
    };
    public EPathType PathType;

    const float k_fTimeOffScreenThreshold = 0.2f;
    const float k_fFlightTimeBeforeDespawn = 5.0f;
    const float k_fTimeBeforeDespawn = 2.0f;

    public AudioClip[] m_TrailSounds;
    public AnimationCurve m_ChaoticCurve;
    protected AudioSource m_AudioSrc;
    protected AttackableObject m_parent;
    Vector3 m_vFrom;
    Vector3 m_vAt;
    Vector3 m_vDir;

    /// <summary>
    /// Target point in the target's local space, read once at launch. Update transforms it each
    /// frame so the aim follows the target as it moves and turns.
    /// </summary>
    Vector3 m_vTargetLocalTargetPoint;
    float m_fTimeOffScreen;
    float m_fDespawnTimer;

    enum EState
    {
        Active,
        Dead,
    }
    EState m_eState;
    
    AttackableObjectReference m_Target;
    /// <summary>
    /// Reset to 0.375 on every frame the target is valid and counted down otherwise. The steering
    /// block runs only while it is positive.
    /// </summary>
    float m_fValidTargetTimer;
    float m_fCurrentSpeed;


    Vector3 m_vTargetPos;

    float m_totalDistToTarget;
    /// <summary>
    /// Random side factor in [-1, 1] chosen per launch, scaling the sideways swerve of
    /// CurvedChaotic paths.
    /// </summary>
    float m_horizontalOffsetAmount;
    /// <summary>
    /// Horizontal unit vector at right angles to the launch-to-target direction. The mapping (x, y,
    /// z) to (z, 0, -x) turns a target straight along +Z into +X.
    /// </summary>
    Vector3 m_perpendicularToOriginalDirWithFlatVertical;
    float m_estimatedTimeToTarget;
    float m_timeAlive;

    const float k_maxTurnLerpAtCloseProximity = 0.5f;

    public void Launch(Vector3 vFrom, Vector3 vDir, AttackableObjectReference target, AttackableObject parent, 
                        Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false)
    {
        // Only the aim direction matters to the base launch.
        base.Launch(vFrom, vFrom + vDir, Vector3.zero, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod);

        m_vFrom = vFrom;
        m_vDir = vDir;
        m_Target = target;
		m_parent = parent;

        transform.localPosition = vFrom;
        transform.LookAt(m_vFrom + m_vDir);
        SetVisible(true);

        m_fTimeOffScreen = 0.0f;
        m_fDespawnTimer = 0.0f;

        m_eState = EState.Active;

        m_fCurrentSpeed = BaseSpeed;
        
        // m_Target and its Attackable are read without a null check, so Launch needs a live
        // target.
        m_vTargetLocalTargetPoint = m_Target.Attackable.GetLocalTargetPoint();

        m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);
        m_totalDistToTarget = Vector3.Distance(m_vTargetPos, transform.position);

        // Time to reach the target at the launch speed, ignoring acceleration and steering.
        m_estimatedTimeToTarget = m_totalDistToTarget / m_fCurrentSpeed;
        m_timeAlive = 0.0f;

        m_horizontalOffsetAmount = Random.Range(-1.0f, 1.0f);

        Vector3 dirToTarget = m_vTargetPos - m_vFrom;
        m_perpendicularToOriginalDirWithFlatVertical = new Vector3(dirToTarget.z, 0.0f, -dirToTarget.x).normalized;

        PTAudio.GetInstance().Play(PTAudioID, vFrom, false);
    
        m_AudioSrc = GetComponent<AudioSource>();
        
        // A random trail clip plays only when the object has an AudioSource and at least one clip
        // is assigned.
        if (m_AudioSrc != null && m_TrailSounds.Length > 0)
        {
            m_AudioSrc.clip = m_TrailSounds[Random.Range(0, m_TrailSounds.Length)];
            m_AudioSrc.Play();
        }
    }

    public override void OnReturnToPool()
    {
        // Stopping and clearing the smoke keeps particles from an earlier flight from showing on a
        // reused missile.
        SmokeParticles.Stop();
        SmokeParticles.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        float fDT = Time.deltaTime;

        switch (m_eState)
        {
            case EState.Active:
                {
                    m_timeAlive += fDT;
                    Vector3 vFrom = transform.position;
                    // With no target reference the Active branch does nothing, so the missile
                    // neither moves nor times out.
                    if(m_Target != null)
                    {
                        if (m_Target.IsValid())
                        {
                            m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);
                            m_fValidTargetTimer = 0.375f;
                        }

                        if (m_fValidTargetTimer > 0.0f)
                        {
                            m_fValidTargetTimer -= Time.deltaTime;

                            // Uses the last known target point, which is kept when the target
                            // stops being valid.
                            Vector3 vDirToTarget = (m_vTargetPos - vFrom).normalized;


                            if(PathType == EPathType.CurvedChaotic)
                            {
                                float distToTarget = Vector3.Distance(m_vTargetPos, transform.position);
                                float normalizedDistToTarget = distToTarget / m_totalDistToTarget;

                                float modifierToStraightPath = 0.0f;
                                float maxTime = 1.07f;
                                if(m_timeAlive < maxTime)
                                {
                                    // For the first 1.07 s the curve is sampled by time, not
                                    // distance. The input is 1.07 - t/1.07 clamped to [0, 1], so
                                    // it is 1 at launch, about 0.57 at t = 0.535 s and 0.07 just
                                    // before 1.07 s.
                                    normalizedDistToTarget = Mathf.Clamp01(maxTime - (m_timeAlive / maxTime));
                                    modifierToStraightPath = m_ChaoticCurve.Evaluate(Mathf.Clamp01(normalizedDistToTarget));
                                }
                                else
                                {
                                    modifierToStraightPath = 0.0f;
                                }
                               
                                // The curve value lifts the aim and pushes it sideways along the
                                // perpendicular by m_horizontalOffsetAmount. After 1.07 s both
                                // terms are zero. vDirToTarget is not renormalised here, but the
                                // Lerp result below is.
                                vDirToTarget.y += modifierToStraightPath;

                                Vector3 horizontalOffset = (m_perpendicularToOriginalDirWithFlatVertical * m_horizontalOffsetAmount) * modifierToStraightPath;
                                vDirToTarget += horizontalOffset;
                            }
                           
                            Vector3 flatDirToTarget = m_vTargetPos - vFrom;
                            flatDirToTarget.y = 0.0f;

                            float maxTurnPerSecDegrees = 20.0f;

                            if(PathType == EPathType.Curved || PathType == EPathType.CurvedChaotic)
                            {
                                float flatDist = flatDirToTarget.magnitude;
                                // Curved paths turn faster when close: the rate goes from 20 at
                                // zero horizontal distance to 4 at 20 units or more, so 10 units
                                // gives 12. Straight paths keep 20. The rate times fDT is a Lerp
                                // fraction, so 12 at 60 frames per second gives 0.2 per frame.
                                maxTurnPerSecDegrees = Mathf.Lerp(20.0f, 4.0f, Mathf.Clamp(flatDist / 20.0f, 0.0f, 1.0f));
                            }

                            // The direction changes only on frames when the target is valid;
                            // otherwise m_vDir is kept.
                            if (m_Target.IsValid())
                            {
                                float distToTarget = Vector3.Distance(m_vTargetPos, transform.position);
                                if (distToTarget < 5.0f)
                                {
                                    // Within 5 units the missile slerps straight at the target
                                    // point by distance/5, capped at
                                    // k_maxTurnLerpAtCloseProximity. At 4 units the fraction is
                                    // 0.5, at 1 unit 0.2. The chaotic offsets are not used here.
                                    float amountToSlerp = Mathf.Clamp(distToTarget / 5.0f, 0.0f, k_maxTurnLerpAtCloseProximity);
                                    m_vDir = Vector3.Slerp(m_vDir, (m_vTargetPos - transform.position).normalized, amountToSlerp);
                                }
                                else
                                {
                                    m_vDir = Vector3.Lerp(m_vDir, vDirToTarget, fDT * maxTurnPerSecDegrees).normalized;
                                }
                            }
                        }

                        // Acceleration is added once per frame, not multiplied by fDT, so the
                        // speed gained per second depends on frame rate.
                        m_fCurrentSpeed += Acceleration;

                        Vector3 vTo = vFrom + m_vDir * m_fCurrentSpeed * fDT;
                    
                        if (!CheckForHit(vFrom, vTo))
                        {
                            transform.position = vTo;
                            transform.LookAt(vTo + m_vDir);

                            // m_fDespawnTimer accumulates flight time while Active; past
                            // k_fFlightTimeBeforeDespawn the missile dies.
                            m_fDespawnTimer += fDT;

                            // Renderer.isVisible is true while any camera renders the mesh. The
                            // off-screen count resets whenever the mesh is seen, so only 0.2 s of
                            // continuous absence kills the missile.
                            if (MainRenderer.isVisible)
                            {
                                m_fTimeOffScreen = 0.0f;
                            }
                            else
                            {
                                m_fTimeOffScreen += fDT;
                            }

                            if (m_fTimeOffScreen > k_fTimeOffScreenThreshold ||
                                m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
                            {
                                m_eState = EState.Dead;
                                SetVisible(false);
                            }
                        }
                    }
                }
                break;

            case EState.Dead:
                {
                    // Dead continues m_fTimeOffScreen as its delay counter without resetting it. A
                    // missile that died off-screen with 0.25 s counted waits about 1.75 s more
                    // before returning to the pool.
                    m_fTimeOffScreen += Time.deltaTime;
                    if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
                    {
                        PTPoolManager.ReturnToPool(gameObject);
                    }
                }
                break;
        }
    }

    bool CheckForHit(Vector3 vFrom, Vector3 vTo)
    {
        Vector3 vDelta = vTo - vFrom;
        Ray r = new Ray(vFrom, vDelta.normalized);

        RaycastHit hit;
        if (Physics.Raycast(r, out hit, vDelta.magnitude, m_iCollisionLayers))
        {
            vTo = hit.point;
            transform.position = vTo;

            AttackableObject attackableObject = GetAttackable(hit.collider.gameObject);
            EShieldHitResult eResult = EShieldHitResult.Impacted;

            bool bWasShield = false;
            bool bDestroy = true;

            m_AttackInfo.HitPos = hit.point;
            m_AttackInfo.HitNormal = hit.normal;
            m_AttackInfo.HitCollider = hit.collider;
			m_AttackInfo.OriginPos = m_vFrom;
			
            if (attackableObject != null)
            {
                bWasShield = (attackableObject.gameObject.layer == LayerHelper.GetShieldLayer());
                if (bWasShield)
                {
                    PlayerShield shield = attackableObject as PlayerShield;
                    eResult = shield.TestForBlock(m_AttackInfo);
                }
            }

            if (eResult == EShieldHitResult.Blocked)
            {
                // Blocked! Do nothing!
            }
            else if (eResult == EShieldHitResult.PassedThrough)
            {
                bDestroy = false;

                // We hit a shield that we can pass through
                // remove that shields layer from the ignore list. 
                m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
            }
            else
            {
                // A hit on the parent, or on a collider with no attackable object, deals no
                // damage, and the missile keeps flying.
                if (attackableObject == m_parent || attackableObject == null)
                {
                    bDestroy = false;
                }
                else
                {
                    AttackableObjectManager.ApplyDamage(m_AttackInfo, attackableObject);

                    // A partly blocked hit still damages but spawns no explosion.
                    if (eResult != EShieldHitResult.PartBlocked)
                    {
                        //Spawn the explosion effect at the collision position
                        GameObject effect = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
                        if (effect)
                        {
                            if (!bWasShield)
                            {
                                vTo = SnapToTarget(vTo, attackableObject, ExplosionSnapDist);
                            }

                            effect.transform.localPosition = vTo;
                            effect.transform.localRotation = Quaternion.identity;
                        }
                    }
                }
            }

            if (bDestroy)
            {
                // A true return tells Update to skip its own move this frame, leaving the missile
                // at the hit point.
                m_eState = EState.Dead;
                SetVisible(false);
            }

            return bDestroy;
        }

        return false;
    }

    void SetVisible(bool bEnable)
    {
        // Smoke and mesh are always shown and hidden together.
        if (bEnable)
        {
            SmokeParticles.Play();
            MainRenderer.enabled = true;
        }
        else
        {
            SmokeParticles.Stop();
            MainRenderer.enabled = false;
        }
    }

};
