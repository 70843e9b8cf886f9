/*
 * Flies a ballistic bomb. Launch asks Projectile.GetVelocityForShot for a starting velocity and an
 * expected flight time, and Update then moves the bomb each frame under Gravity, sweeping a ray
 * over each step to find impacts. CheckForHit handles hits on shields, on the launching object and
 * on same-faction objects, applying damage and spawning an explosion. OnKilled handles the bomb
 * itself being shot down. Dying hides the mesh, stops the looping sound and hands the object back
 * to the pool after a short delay, while a threat indicator fades in and spins during flight.
 */
using UnityEngine;

public class ProjectileBomb : Projectile
{
    public float Gravity = 9.81f;
    public string PTAudioID = string.Empty;

    public Renderer MainRenderer;
    public GameObject ExplosionPrefab;
    public GameObject ShotDownExplosionPrefab;
    public GameObject ThreatIndicator;
    public float BaseTrajectoryHeight = 5.0f;
	public float HeightScaleByRange = 0.35f;
	public float TargetHeightAdjust = -3f;

    public string LoopingAudioID = string.Empty;

    public bool FreefallBomb = false;
    public bool Skull = false;
    /// <summary>
    /// Upper limit on launch speed; zero or less leaves the solved velocity unchanged.
    /// </summary>
    public float m_clampVelocity = 0.0f;


	/// <summary>
	/// Any step ending below this height ends the flight, so a bomb that misses everything does not
	/// fall forever.
	/// </summary>
	const float k_fOffScreenYThreshold = -100f;
	const float k_fTimeBeforeDespawn = 2.0f;

    protected AttackableObject m_parent;

    /// <summary>
    /// FactionType.Count means no faction is known. It is replaced only when the bomb carries its
    /// own AttackableObject, and CheckForHit then ignores hits on objects of that faction.
    /// </summary>
    private FactionType m_bombProjectileFaction = FactionType.Count;

	Vector3 m_vFrom;
	Vector3 m_vAt;
	Vector3 m_vVel;

    float m_fTimeOffScreen;
	float m_fDespawnTimer;

    float m_fFlightTime;
    float m_fExpectedFlightTime;

    Renderer m_ThreatIndicatorRenderer;
    Material m_ThreatIndicatorMtl;

	enum EState
	{
		Active,
		Dead,
	}
    EState m_eState;

    AudioSource m_audioSrc;

    public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel,
                                AttackableObject parent, Vector3 vOffset,
                                FactionType sourceFaction, int iNPCAttackID=0,
                                bool bApplyDamageMod = false, float fDamageBuffFactor = 1.0f)
    {
        base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

		m_parent = parent;
        m_vFrom = vFrom;
		// Besides the starting velocity, the call writes the expected flight time that
		// UpdateThreatIndicator scales by. The same Gravity is then applied each frame in Update.
		m_vVel = Projectile.GetVelocityForShot(vFrom, vAt, vTargetVel, Gravity, TargetHeightAdjust, BaseTrajectoryHeight, HeightScaleByRange, out m_fExpectedFlightTime);

        if (m_clampVelocity > 0.0f)
        {
            // Keeps the direction and limits only the speed to between 0.1 and m_clampVelocity. A
            // solved speed of 30 with a limit of 20 becomes 20, so the bomb no longer follows the
            // solved arc.
            m_vVel = m_vVel.normalized * Mathf.Clamp(m_vVel.magnitude, 0.1f, m_clampVelocity);
        }
        m_fFlightTime = 0.0f;

        transform.localPosition = vFrom;
        transform.LookAt(vAt);
        SetVisible(true);

		m_fDespawnTimer = 0.0f;

		m_eState = EState.Active;

        if(ThreatIndicator != null)
        {
            m_ThreatIndicatorRenderer = ThreatIndicator.GetComponent<Renderer>();
            m_ThreatIndicatorRenderer.enabled = true;
            // Renderer.material gives this renderer its own material instance, so changing alpha
            // here leaves other bombs alone. Alpha starts at 0 and rises during flight.
            m_ThreatIndicatorMtl = m_ThreatIndicatorRenderer.material;

            Color threatColor = m_ThreatIndicatorMtl.color;
            threatColor.a = 0.0f;
            m_ThreatIndicatorMtl.color = threatColor;
        }

        PTAudio.GetInstance().Play(PTAudioID, vFrom, false);
        if(LoopingAudioID != string.Empty)
        {
            // The loop is attached to this transform so it follows the bomb. m_audioSrc is kept so
            // each path into Dead can stop it.
            m_audioSrc = PTAudio.GetInstance().Play(LoopingAudioID, Vector3.zero, 1.0f, true, transform);
        }

        AttackableObject attackableObject = GetComponent<AttackableObject>();
        if(null != attackableObject)
        {
            m_bombProjectileFaction = attackableObject.Faction;
        }
    }

    /// <summary>
    /// Empty: the per-flight state is set up again in Launch.
    /// </summary>
    public override void OnReturnToPool()
    {
    }

    // Update is called once per frame
    void Update()
    {
        float fDT = Time.deltaTime;

        switch (m_eState)
        {
            case EState.Active:
                {
                    Vector3 vFrom = transform.position;
                    // The step uses the velocity from before this frame's gravity, and the gravity
                    // change takes effect on the next frame.
                    Vector3 vTo = vFrom + m_vVel*fDT;

                    m_vVel.y -= Gravity * fDT;

                    // CheckForHit returns true only when the bomb is destroyed. A pass-through
                    // shield, a hit on the parent or a same-faction hit returns false, so the bomb
                    // still moves on to vTo.
                    if (!CheckForHit(vFrom, vTo))
                    {
                        transform.position = vTo;
                        m_fFlightTime += fDT;
                       

                        UpdateOrientation();

                        if(m_ThreatIndicatorRenderer != null)
                        {
                            UpdateThreatIndicator();
                        }

                        // Stopping the loop here matters because Dead never touches the audio
                        // again.
                        if (vTo.y < k_fOffScreenYThreshold)
                        {
                            m_eState = EState.Dead;
                            SetVisible(false);

                            if(m_audioSrc != null)
                            {
                                PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
                            }
                        }
                    }
                }
                break;

            case EState.Dead:
                {
                    // The indicator is hidden whichever way the bomb died: a hit, being shot down,
                    // or falling below the threshold.
                    if (m_ThreatIndicatorRenderer)
                    {
                        m_ThreatIndicatorRenderer.enabled = false;
                    }

                    // The timer is only advanced in Dead and starts from the zero set in Launch,
                    // so it measures time since death.
                    m_fDespawnTimer += Time.deltaTime;
                    if (m_fDespawnTimer > k_fTimeBeforeDespawn)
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
        // Casting from the current position over exactly the step length finds anything the bomb
        // passes through this frame, not just what lies at the end point.
        Ray r = new Ray(vFrom, vDelta.normalized);

        RaycastHit hit;
        if (Physics.Raycast(r, out hit, vDelta.magnitude, m_iCollisionLayers))
        {
            vTo = hit.point;
            // The bomb is moved to the impact point first. When the hit is then ignored, Update
            // moves it on to the step end anyway.
            transform.position = vTo;

            AttackableObject attackableObject = GetAttackable(hit.collider.gameObject);

            // Assuming the source faction and hit faction are the same, ignore hit.
            if (m_bombProjectileFaction != FactionType.Count && null != attackableObject)
            {
                // Own-faction hits are ignored only when a faction was recorded at launch and the
                // hit collider belongs to an attackable object.
                if (attackableObject.Faction == m_bombProjectileFaction)
                {
                    return false;
                }
            }

            EShieldHitResult eResult = EShieldHitResult.Impacted;

            bool bWasShield = false;
            bool bDestroy = true;

            m_AttackInfo.HitPos = hit.point;
            m_AttackInfo.HitNormal = hit.normal;
            m_AttackInfo.HitCollider = hit.collider;
			m_AttackInfo.OriginPos = m_vFrom;
			
            if (attackableObject != null)
            {
                // Only an object on the shield layer is asked to test for a block; every other hit
                // keeps the Impacted result.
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
                // Clearing the shield bit from the collision mask makes later raycasts in this
                // flight skip the shield layer, so the same shield is not hit again next frame.
                bDestroy = false;
                // We hit a shield that we can pass through
                // remove that shields layer from the ignore list.
                m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
            }
            else
            {
                // Hits on the launching object pass through without damage.
                if (attackableObject != null && attackableObject == m_parent)
                {
                    bDestroy = false;
                }
                else
                {
                    // attackableObject may be null here when the collider has no attackable
                    // object.
                    AttackableObjectManager.ApplyDamage(m_AttackInfo, attackableObject);

                    // A partly blocked hit still deals damage but spawns no explosion.
                    if (eResult != EShieldHitResult.PartBlocked)
                    {
                        //Spawn the explosion effect at the collision position
                        GameObject effect = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
                        if (effect)
                        {
                            if (!bWasShield)
                            {
                                // Shield hits keep the exact hit point; other hits move the effect
                                // with SnapToTarget within ExplosionSnapDist.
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
				m_eState = EState.Dead;
                SetVisible(false);

                if(m_audioSrc != null)
                {
                    PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
                }
            }

            return bDestroy;
        }

        return false;
    }

    void SetVisible(bool bEnable)
    {
        if (bEnable)
        {
            MainRenderer.enabled = true;
        }
        else 
        {
            MainRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Deals no damage. It only hides the bomb, stops its loop and spawns ShotDownExplosionPrefab
    /// at the current position.
    /// </summary>
    public override void OnKilled(AttackInfo atk)
    {
        m_eState = EState.Dead;
        SetVisible(false);

        if(m_audioSrc != null)
        {
            PTAudio.GetInstance().StopLoopingSound(m_audioSrc);
        }

        if (ShotDownExplosionPrefab != null)
        {
            GameObject destroyEffect = PTPoolManager.AllocFromPool(ShotDownExplosionPrefab, PTPoolManager.EObjectType.FX);
            if (destroyEffect)
            {
                destroyEffect.transform.localPosition = transform.position;
                destroyEffect.transform.localRotation = Quaternion.identity;
            }
        }

    }

    public void UpdateThreatIndicator()
    {
        // Alpha rises linearly over the first 30% of the expected flight time and then stays at 1.
        // For an expected flight of 2 s it reaches 0.5 at 0.3 s and 1 at 0.6 s.
        float fPct = Mathf.Clamp(m_fFlightTime / (m_fExpectedFlightTime * 0.3f), 0.0f, 1.0f);
        Color threatColor = m_ThreatIndicatorMtl.color;
        threatColor.a = fPct;
        m_ThreatIndicatorMtl.color = threatColor;
        // The indicator is first turned toward the main camera, then rolled about its own Z axis
        // by 180 degrees per second of flight.
        ThreatIndicator.transform.LookAt(Game.GetInstance().GetCameraManager().GetMainCamera().transform.position);
        ThreatIndicator.transform.localRotation = ThreatIndicator.transform.localRotation * Quaternion.Euler(0.0f, 0.0f, m_fFlightTime * 180.0f);
    }

    public void UpdateOrientation()
    {
        // FreefallBomb takes precedence over Skull when both are set. It faces along the velocity
        // and rolls 360 degrees per second.
        if (FreefallBomb)
        {
            transform.localRotation = Quaternion.LookRotation(m_vVel) * Quaternion.Euler(0.0f, 0.0f, m_fFlightTime * 360.0f);
        }
        else if (Skull)
        {
            transform.localRotation = Quaternion.LookRotation(m_vVel);
        }
        else
        {
            // Otherwise the bomb tumbles from flight time alone, at 500 degrees per second of yaw
            // and 200 of roll, whatever its direction.
            transform.localRotation = Quaternion.Euler(0.0f, m_fFlightTime * 500.0f, m_fFlightTime * 200.0f);
        }
    }
};
