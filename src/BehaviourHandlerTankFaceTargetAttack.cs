/*
 * Drives a ground unit's attack as three small state machines (overall phase, attack animation and
 * weapon), stepped in that order on each Update_Attacking call and then reconciled by
 * Update_BehaviourState. While preparing, it turns the unit toward the target through the waypoint
 * movement handler. Once the weapon is enabled, ready and able to fire, it splits WeaponDelay into
 * an animation delay and a weapon delay, can halt movement, and starts both countdowns. The weapon
 * fires when its countdown ends, and OnShootBurst, hooked as the weapon's burst callback, then
 * spends a burst and either re-arms or ends shooting, which restores speed and forward facing.
 * Init must run first so the movement handler and the callback are in place.
 */
using UnityEngine;

public class BehaviourHandlerTankFaceTargetAttack : BehaviourHandlerAttack
{
    /// <summary>
    /// Signature of OnShotFired, which OnShootBurst raises after every burst the weapon reports.
    /// </summary>
    public delegate void OnShotFiredDelegate();

    enum EAnimState
    {
        Idle,
        PrepareAnimation,
        Active
    };

    protected enum EBehaviourState
    {
        Inactive,
        PreparingAttack,
        Attacking
    };

    enum EWeaponState
    {
        Idle,
        PreparingShooting,
        Active
    };

	public string AnimTrigger = "Attack";
	public bool StopWhenAttack = true;

    public float WeaponDelay;

    protected BehaviourHandlerWaypointMovement m_MovementBehaviour;
    /// <summary>
    /// Overall phase. Update_BehaviourState recomputes it at the end of every Update_Attacking, so
    /// a value set elsewhere lasts only if that check agrees with it.
    /// </summary>
    protected EBehaviourState m_eBehaviourState = EBehaviourState.Inactive;
    private EAnimState m_eAnimState = EAnimState.Idle;
    private EWeaponState m_eWeaponState = EWeaponState.Idle;

    /// <summary>
    /// Seconds left before the attack trigger is sent or the shot is fired.
    /// Process_PreparingAttacking sets them, and with StopWhenAttack they only count down once the
    /// unit has stopped.
    /// </summary>
    protected float m_fAnimDelayTimer;
    protected float m_fWeaponDelayTimer;

    public OnShotFiredDelegate OnShotFired;

    public override void Init()
    {
        m_eBehaviourState = EBehaviourState.Inactive;
        m_eAnimState = EAnimState.Idle;
        m_eWeaponState = EWeaponState.Idle;

        m_MovementBehaviour = GetComponent<BehaviourHandlerWaypointMovement>();

        // This is an assignment, not an addition, so this handler replaces any burst callback
        // already on the weapon. Every burst the weapon reports then passes through OnShootBurst.
        Weapon.OnBurstFired = OnShootBurst;

        base.Init();
    }

    protected override void Update_Attacking()
    {
        float fTimeStep = Time.deltaTime;

        // The phase is handled first, so an attack started here moves the animation and weapon
        // into their preparing states in time for the two switches below in this same frame.
        switch(m_eBehaviourState)
        {
            case EBehaviourState.Attacking:
                Process_AttackingActive(fTimeStep);
                break;
            case EBehaviourState.PreparingAttack:
                Process_PreparingAttacking();
                break;
            case EBehaviourState.Inactive:
            default:
                Process_Inactive();
                break;
        }

        switch (m_eAnimState)
        {
            case EAnimState.PrepareAnimation:
                Update_PrepareAnim();
                break;
            case EAnimState.Active:
                Update_AnimActive();
                break;
            case EAnimState.Idle:
            default:
                Update_AnimIdle();
                break;
        }

        switch (m_eWeaponState)
        {
            case EWeaponState.PreparingShooting:
                Update_WeaponPreparingShooting();
                break;
            case EWeaponState.Active:
                Update_WeaponActive();
                break;
            case EWeaponState.Idle:
            default:
                Update_WeaponIdle();
                break;
        }

        // Runs last so the phase reflects the transitions made by the switches above.
        Update_BehaviourState();
    }

    protected virtual void Update_BehaviourState()
    {
        // The attack counts as running while both the animation and the weapon are Active, or
        // while either is still preparing. Otherwise, once either is Idle, the state falls back to
        // preparing or inactive, depending on the bursts left.
        if(m_eAnimState == EAnimState.Active && m_eWeaponState == EWeaponState.Active)
        {
            m_eBehaviourState = EBehaviourState.Attacking;
        }
        else if(m_eAnimState == EAnimState.PrepareAnimation || m_eWeaponState == EWeaponState.PreparingShooting)
        {
            // Either half still counting down keeps the attack running even if the other has
            // already gone Idle. For example, with no animator the animation goes Idle while the
            // weapon delay is still pending.
            m_eBehaviourState = EBehaviourState.Attacking;
        }
        else if(m_eAnimState == EAnimState.Active || m_eWeaponState == EWeaponState.Active)
        {
            /* ANOMALY - WE SHOULD NEVER BE IN THIS STATE */
            m_eBehaviourState = EBehaviourState.Inactive;
        }
        else if(m_iNumBurstsToFire > 0 || m_iNumBurstsToFire == -1)
        {
            // Reached only when both the animation and the weapon are Idle. A count of -1 keeps
            // the unit preparing with no limit, and any other count that is not positive drops the
            // phase to Inactive.
            m_eBehaviourState = EBehaviourState.PreparingAttack;
        }
        else
        {
            m_eBehaviourState = EBehaviourState.Inactive;
        }
    }

    private void UpdateTargetToFacePos()
    {
        // With no valid target, the previous facing request is left as it is.
        if(m_TargetObjRef != null && m_TargetObjRef.IsValid())
        {
            // The attack point is held in the target's local space. It is moved to world space and
            // the heading is flattened, so only a horizontal turn is requested.
            Vector3 v3TargetPosWorld = m_TargetObjRef.Attackable.transform.TransformPoint(m_vAttackPosOnTarget);
            Vector3 v3TargetFaceDir = v3TargetPosWorld - this.transform.position;
            v3TargetFaceDir.y = 0.0f;
            v3TargetFaceDir.Normalize();

            m_MovementBehaviour.TargetFaceDir = v3TargetFaceDir;
            m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
        }
    }

    protected override void HandleWaypointCommand_Weapon(WaypointCommand waypComm)
    {
        base.HandleWaypointCommand_Weapon(waypComm);

        // With StopWhenAttack, only a parameter of -1 changes facing, setting it to UnChanged.
        // Without it, any non-zero parameter starts facing the target. A parameter of 0 leaves
        // facing alone in both cases.
        if(StopWhenAttack)
        {
            if (waypComm.fCommandParam == -1.0f)
            {
                m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.UnChanged;
            }
        }
        else
        {
            if (waypComm.fCommandParam != 0.0f)
            {
                m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.TowardsTarget;
            }
        }

        // Update_BehaviourState overwrites this on the next Update_Attacking if nothing is running
        // and the burst count is neither positive nor -1.
        m_eBehaviourState = EBehaviourState.PreparingAttack;
    }

    protected override void OnFinishShooting()
    {
        base.OnFinishShooting();

        // Clearing m_bWeaponActive stops Process_PreparingAttacking from starting another attack
        // until something enables the weapon again.
        m_eWeaponState = EWeaponState.Idle;
        m_eBehaviourState = EBehaviourState.Inactive;
        m_bWeaponActive = false;

        if(StopWhenAttack)
        {
            // Undoes the zero multiplier applied when the attack began.
            m_MovementBehaviour.SetTargetSpeedMultiplier(1.0f);
        }

        m_MovementBehaviour.FaceTargetState = BehaviourHandlerWaypointMovement.EFaceDir.Forward;
    }

    private void OnShootBurst()
    {
        // A positive count spends one burst. Reaching zero ends shooting; otherwise the weapon
        // goes back to Idle, so the phase returns to PreparingAttack once the animation is also
        // Idle. For example, a count of 3 re-arms twice and finishes on the third burst.
        if(m_iNumBurstsToFire > 0)
        {
            m_iNumBurstsToFire--;

            if (m_iNumBurstsToFire == 0)
            {
                /* Weapon is now done; notify */
                OnFinishShooting();
            }
            else
            {
                m_bWeaponActive = true;
                m_eWeaponState = EWeaponState.Idle;
            }
        }
        else if (m_iNumBurstsToFire == 0)
        {
            /* We're not in 'Burst Mode'; so just keep resetting the weapon state to Idle */
            m_bWeaponActive = true;
            m_eWeaponState = EWeaponState.Idle;
        }
        else if(m_iNumBurstsToFire == -1)
        {
            /* We're in infinite burst mode; attack regardless */
            m_bWeaponActive = true;
            m_eWeaponState = EWeaponState.Idle;
        }

        if(OnShotFired != null)
        {
            OnShotFired.Invoke();
        }
    }

    private void Process_Inactive()
    {
    }

    protected virtual void Process_PreparingAttacking()
    {
        UpdateTargetToFacePos();

        // No target is chosen until the weapon is enabled and reports ready. Until then the unit
        // only keeps turning toward its current target.
        if (m_bWeaponActive && Weapon.IsReady())
        {
            SelectTarget();

            if (Weapon.CanFire(m_TargetObjRef, m_vAttackPosOnTarget))
            {
                /* Threat indicator will be capped at weapon delay time */
                float fAnimDelay = 0.0f;
                float fWeaponDelay = 0.0f;
                // Let d = 1 / ThreatIndicatorSpeed. If d fits within WeaponDelay, the weapon waits
                // the remainder; otherwise the weapon waits 0 and the animation waits the excess.
                // With WeaponDelay 2: speed 1 gives d 1, weapon delay 1 and animation delay 0;
                // speed 0.25 gives d 4, weapon delay 0 and animation delay 2.
                if (Weapon.UseThreatIndicator)
                {
                    if (1.0f / Weapon.ThreatIndicatorSpeed <= WeaponDelay)
                    {
                        fWeaponDelay = WeaponDelay - (1.0f / Weapon.ThreatIndicatorSpeed);
                        fAnimDelay = 0.0f;
                    }
                    else
                    {
                        fWeaponDelay = 0.0f;
                        fAnimDelay = 1.0f / Weapon.ThreatIndicatorSpeed - WeaponDelay;
                    }
                }
                else
                {
                    fWeaponDelay = WeaponDelay;
                    fAnimDelay = 0.0f;
                }

                m_fAnimDelayTimer = fAnimDelay;
                m_fWeaponDelayTimer = fWeaponDelay;

                // The zero multiplier is what both prepare states wait on. With StopWhenAttack
                // they hold their timers until CurrentSpeedMultiplier reaches 0.
                if (m_MovementBehaviour && StopWhenAttack)
                {
                    m_MovementBehaviour.SetTargetSpeedMultiplier(0.0f);
                }

                m_eBehaviourState = EBehaviourState.Attacking;
                m_eAnimState = EAnimState.PrepareAnimation;
                m_eWeaponState = EWeaponState.PreparingShooting;

                // Called once per attack, after all three states are set.
                OnBeginAttack();
            }
        }
    }

    private void Update_AnimIdle()
    {
    }

    private void Update_PrepareAnim()
    {
        if(StopWhenAttack)
        {
            if(m_MovementBehaviour.CurrentSpeedMultiplier > 0.0f)
            {
                return;
            }
        }

        m_fAnimDelayTimer -= Time.deltaTime;
        if (m_fAnimDelayTimer <= 0.0f)
        {
            // If m_Attackable reports dead, no trigger is sent and the animation state simply
            // returns to Idle.
            if (m_Attackable.IsDead())
            {
                m_eAnimState = EAnimState.Idle;
            }
            else
            {
                if (string.IsNullOrEmpty(AnimTrigger))
                {
                    /* Nothing to do; move state straight to complete - assume attack is done outside of this script */
                    m_eAnimState = EAnimState.Idle;
                }
                else
                {
                    if (m_Animator != null)
                    {
                        m_Animator.SetTrigger(AnimTrigger);
                        // Stays Active until OnAttackAnimFinished or
                        // OnSecondaryAttackAnimFinished, whichever matches this handler's
                        // WeaponType, resets it. Until then Update_BehaviourState sends the phase
                        // to Inactive rather than starting the next burst.
                        m_eAnimState = EAnimState.Active;
                    }
                    else
                    {
                        /* No animator on this vehicle - this is certainly called by any child entities using attacks */
                        m_eAnimState = EAnimState.Idle;
                    }
                }
            }
        }
    }

    private void Update_AnimActive()
    {
    }

    private void Update_WeaponIdle()
    {
    }

    private void Update_WeaponPreparingShooting()
    {
        if (StopWhenAttack)
        {
            if (m_MovementBehaviour.CurrentSpeedMultiplier > 0.0f)
            {
                return;
            }
        }

        // Because counting only starts once stopped, the total wait is the time for the speed
        // multiplier to reach 0 plus the weapon delay.
        m_fWeaponDelayTimer -= Time.deltaTime;
        if (m_fWeaponDelayTimer <= 0.0f)
        {
            /* We should be facing the target nicely now; Fire! */
            m_eWeaponState = EWeaponState.Active;
            // The weapon stays Active until OnShootBurst or OnFinishShooting moves it back to
            // Idle.
            Weapon.Fire();
        }
    }

    private void Update_WeaponActive()
    {
    }

    void Process_AttackingActive(float fTimeStep)
    {
        // Keeps turning toward the target, which may move, for as long as the attack runs.
        UpdateTargetToFacePos();
    }

    /// <summary>
    /// Empty hook, called from Process_PreparingAttacking when an attack starts; subclasses can
    /// override it.
    /// </summary>
    protected virtual void OnBeginAttack()
    {

    }

	public void OnAttackAnimFinished()
	{
        // Only a Primary handler reacts here. A Secondary handler clears its state through
        // OnSecondaryAttackAnimFinished.
        if (WeaponType == EBHWeaponType.Primary)
        {
		    m_eAnimState = EAnimState.Idle;
		}
	}

    public void OnSecondaryAttackAnimFinished()
    {
        if (WeaponType == EBHWeaponType.Secondary)
        {
            m_eAnimState = EAnimState.Idle;
        }
    }
}
