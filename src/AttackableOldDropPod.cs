/*
 * Runs a drop pod as a per-frame state machine: it falls from FallHeight onto its landing point,
 * lands with shake, sound, a scorch decal and impact particles, then after OpeningDelay opens its
 * door and releases units, through BehaviourHandlerSpawnUnits when the first waypoint holds a
 * SpawnUnits command or else through its own Spawners. When the door animation ends units may
 * move, and a Pause command on that waypoint schedules a take-off that closes the door, fires
 * boosters and climbs until despawn. OnKilled switches any state to Dead and explodes the pod.
 * Exhaust particle caps ramp each frame.
 */
using System;
using UnityEngine;

public class AttackableOldDropPod : AttackableObject
{
    /// <summary>
    /// Visual child that is moved during the fall, hidden on death, and holds the door Animation.
    /// </summary>
    public GameObject RenderableRoot;
    public GameObject ExplosionPrefab;
    /// <summary>
    /// Each one is played once at the moment of landing.
    /// </summary>
    public ParticleSystem[] ImpactParticles;

    /// <summary>
    /// Seconds, counted from Init, before a Dead pod is returned to the pool; also passed to
    /// ScoreData for the kills credited in OnKilled.
    /// </summary>
    private const float k_fTimeBeforeFullDespawn = 10.0f;

    /// <summary>
    /// Seconds the reversed door animation gets before the pod starts to climb.
    /// </summary>
    private const float c_fTimeToRewindDoorAnim = 2.0f;

    private const int c_fExaustWeakParticleCount = 12;
    private const float c_fExaustWeakParticleRate = 8.0f;
    private const float c_fExaustWeakParticleStartSpeed = 1.146f;
    
    private const int c_fExaustStrongParticleCount = 300;
    private const float c_fExaustStrongParticleRate = 300.0f;
    private const float c_fExaustStrongParticleStartSpeed = 3.0f;

    /// <summary>
    /// Amount added to or removed from the exhaust particle cap each frame, not scaled by frame
    /// time.
    /// </summary>
    private const int c_ExaustParticleChangeSpeed = 5;

    /// <summary>
    /// Seconds into take-off before the boosters ignite; shorter than the door rewind, so exhaust
    /// starts while the pod is still grounded.
    /// </summary>
    private const float c_fDelayBeforeActivatingBoosters = 1.5f;
    
    /// <summary>
    /// Seconds for the full descent; its reciprocal is used as the per-second fall rate.
    /// </summary>
    public float FallTime = 2.0f;
    /// <summary>
    /// Height above the landing point where the fall starts; take-off also despawns the pod once
    /// its world Y passes this value.
    /// </summary>
    public float FallHeight = 250.0f;

    /// <summary>
    /// Seconds between touchdown and the door opening.
    /// </summary>
    public float OpeningDelay = 1.5f;
    /// <summary>
    /// Clip on RenderableRoot's Animation, played forwards to open the door and backwards to close
    /// it.
    /// </summary>
    public string OpenAnimationName = string.Empty;

    /// <summary>
    /// Current max-particle cap written to every exhaust system; starts at the weak count and moves
    /// by c_ExaustParticleChangeSpeed per frame.
    /// </summary>
    private int m_fExaustCurrentMaxParticles = c_fExaustWeakParticleCount;

    /// <summary>
    /// Driven in the Spawning state when no SpawnUnits waypoint command handled the release.
    /// </summary>
    public Spawner[] Spawners;

    /// <summary>
    /// Enabled on Init and disabled on death.
    /// </summary>
    public Collider m_Collider;

    /// <summary>
    /// Every child is expected to have a ParticleSystem; an Animator on this object receives
    /// Increase and Decrease triggers.
    /// </summary>
    public Transform m_ExaustsParent;

    /// <summary>
    /// Take-off speed multiplier, sampled by the seconds elapsed since the door rewind finished.
    /// </summary>
    public AnimationCurve LiftOffSpeed;

    public string m_LandAudioID;
    public string m_LiftOffAudioID;

    /// <summary>
    /// Falling goes to SpawnDelay on touchdown, then to Spawning or straight to Idle, then to
    /// TakeOff if a Pause delay exists; Dead is entered only from OnKilled.
    /// </summary>
    private enum EState
    {
        Falling,
        SpawnDelay,
        Spawning,
        Idle,
        Dead,
        TakeOff,
    }

    private EState m_eState;

    /// <summary>
    /// Goes from 1 at the top to 0 on the ground and scales FallHeight for the current offset.
    /// </summary>
    private float m_fFallTimer;
    private float m_fFallRate;

    /// <summary>
    /// Local position of RenderableRoot taken as the ground position; the fall offset is added to
    /// its Y.
    /// </summary>
    private Vector3 m_vLandingPos;

    private float m_fSpawnDelay;

    private Animation m_Animation;

    /// <summary>
    /// Counts down every frame from Init in every state; only the Dead state acts on it.
    /// </summary>
    private float m_fAllowedToDespawnTimer;

    /// <summary>
    /// Set only by the forward door animation, so finishing the closing animation does not release
    /// units again.
    /// </summary>
    private bool m_bDoorAnimIsPlaying;
    /// <summary>
    /// Mirrors the last SwitchExausts call; used to start the exhaust once during the fall and once
    /// at take-off.
    /// </summary>
    private bool m_bIsPlayingExaustParticles;
    /// <summary>
    /// Becomes true when the opened door animation finishes; the Idle take-off countdown waits for
    /// it.
    /// </summary>
    private bool m_bUnitsHaveBeenSpawnedAndMovedOut;
    /// <summary>
    /// Seconds to wait in Idle before take-off, taken from the Pause waypoint command; -1 means no
    /// take-off is scheduled.
    /// </summary>
    private float m_fDelayBeforeTakeOff = 0;

    /// <summary>
    /// Counts down from c_fTimeToRewindDoorAnim during take-off and keeps going negative; its
    /// magnitude past zero is the climb time fed to LiftOffSpeed.
    /// </summary>
    private float m_fDoorRewindAnimBeforeTakeOffDelay;

    private Animator m_exaustParticleAnimator;

    /// <summary>
    /// Direction Update_ExaustParticleCount is moving the cap; it becomes Unchanged once the ramp
    /// passes its bound.
    /// </summary>
    private enum EParticleMaxCountState
    {
        Unchanged,
        Increase,
        Decrease
    }

    private EParticleMaxCountState m_eParticleMaxCountState;
    private float m_fDelayBeforeActivatingBoosters;

    /// <summary>
    /// Resets the pod to the top of a fresh drop: fall timer at 1, door rewound, visuals and
    /// collider on, owned spawners reset, despawn timer restarted, and exhaust off with the cap
    /// ramping up from the weak count.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        m_Animation = RenderableRoot.GetComponent<Animation>();

        m_eState = EState.Falling;
        m_fFallTimer = 1.0f;
        // Example: a FallTime of 2 gives a rate of 0.5, so the timer reaches 0 after two seconds
        // of frames.
        m_fFallRate = 1.0f / FallTime;

        // Captured before any fall offset is applied; OnSpawn captures it again.
        m_vLandingPos = RenderableRoot.transform.localPosition;

        ResetDoorAnim();

        RenderableRoot.SetActive(true);

        m_Collider.enabled = true;

        if (Spawners != null)
        {
            for (int i = 0; i < Spawners.Length; ++i)
            {
                Spawners[i].ResetSpawning();
            }
        }

        m_fAllowedToDespawnTimer = k_fTimeBeforeFullDespawn;

        if(m_ExaustsParent != null)
        {
            m_exaustParticleAnimator = m_ExaustsParent.GetComponent<Animator>();
        }

        m_eParticleMaxCountState = EParticleMaxCountState.Increase;
        m_fExaustCurrentMaxParticles = c_fExaustWeakParticleCount;

        // Clears the playing flag too, so the first Falling frame switches the exhausts on.
        SwitchExausts(false);
    }
    /// <summary>
    /// Stops the exhaust and reactivates the visuals that OnKilled hid, so the pooled object can be
    /// reused.
    /// </summary>
    public override void OnReturnToPool()
    {
        base.OnReturnToPool();

        SwitchExausts(false);
        RenderableRoot.SetActive(true);
    }
    public override void OnSpawn(Spawner sp)
    {
        base.OnSpawn(sp);

        m_vLandingPos = RenderableRoot.transform.localPosition;
        // Runs the current state's step immediately in the spawn frame rather than waiting for the
        // next Update.
        Update();

        // -1 marks no take-off; the loop overwrites it with the parameter of each Pause command,
        // so the last one wins.
        m_fDelayBeforeTakeOff = -1.0f;
        foreach (WaypointCommand wpc in sp.GetWayPoint(0).lWaypointCommand)
        {
            if (wpc.eWaypointCommand == EWPCommand.Pause)
            {
                m_fDelayBeforeTakeOff = wpc.fCommandParam;
            }
        }

        BehaviourHandlerSpawnUnits bhsu = GetComponent<BehaviourHandlerSpawnUnits>();
        // Passes for BehaviourHandlerSpawnUnits and for any subclass of it.
        if (bhsu.GetType().IsSubclassOf(typeof(BehaviourHandlerSpawnUnits)) || bhsu.GetType() == typeof(BehaviourHandlerSpawnUnits))
        {
            bhsu.OnSpawned(m_Spawner);
        }

        // Local simulation space keeps the exhaust attached to the pod while it falls; it switches
        // to world space at landing.
        SetExaustsForceStrong(ParticleSystemSimulationSpace.Local);

        m_bUnitsHaveBeenSpawnedAndMovedOut = false;
    }

	private void Update ()
    {
        float fDeltaTime = Time.deltaTime;

        // Runs in every state, so time spent falling and waiting counts toward the despawn delay.
        m_fAllowedToDespawnTimer -= fDeltaTime;

        switch(m_eState)
        {
            case EState.Falling:
                {        
                    // Clamped at 0 so the pod never goes below the landing point; with FallTime 2
                    // and FallHeight 250, after 0.5 s the timer is 0.75 and the pod sits 187.5
                    // units up.
                    m_fFallTimer = Mathf.Max(0.0f, m_fFallTimer - (fDeltaTime * m_fFallRate));

                    Vector3 vPos = m_vLandingPos;
                    vPos.y += m_fFallTimer * FallHeight;
                    RenderableRoot.transform.localPosition = vPos;

                    // Checked here rather than in Init so the exhaust starts on the first falling
                    // frame.
                    if(!m_bIsPlayingExaustParticles)
                    {
                        SwitchExausts(true);
                    }

                    if (m_fFallTimer <= 0.0f)
                    {
                        // Touchdown: the pod waits OpeningDelay seconds before the door opens.
                        m_eState = EState.SpawnDelay;
                        m_fSpawnDelay = OpeningDelay;

                        Game.GetInstance().GetCameraManager().TriggerSmallShake();

                        PTAudio.GetInstance().Play(m_LandAudioID, transform.position);

                        // The decal is placed one unit above the pod's root, facing up.
                        Vector3 p = transform.position; p.y += 1f;
                        DecalManager.SpawnDecal("DropPodScorchMark", p, Vector3.up, 2f);

                        for (int i = 0; i < ImpactParticles.Length; ++i)
                        {
                            ImpactParticles[i].Play();
                        }

                        // World space leaves existing particles where they were emitted instead of
                        // following the pod, while the cap ramps down.
                        SetExaustsForceWeak(ParticleSystemSimulationSpace.World);
                    }
                }
                break;
            case EState.SpawnDelay:
                {
                    // Counts down only while positive; an OpeningDelay of 0 or less opens the door
                    // on the first frame.
                    if (m_fSpawnDelay > 0.0f)
                    {
                        m_fSpawnDelay -= fDeltaTime;
                    }

                    if (m_fSpawnDelay <= 0.0f)
                    {
                        // The exhaust stops as the door starts to open.
                        SwitchExausts(false);

                        BehaviourHandlerSpawnUnits bhsu = GetComponent<BehaviourHandlerSpawnUnits>();
                        if (bhsu != null && m_Spawner != null)
                        {
                            SpawnerWaypoint wp = m_Spawner.GetWayPoint(0);
                            if (wp.lWaypointCommand != null && wp.lWaypointCommand.Count > 0)
                            {
                                foreach (WaypointCommand wpc in wp.lWaypointCommand)
                                {
                                    // Each SpawnUnits command is handed to the behaviour handler
                                    // and moves the pod straight to Idle, skipping the Spawners.
                                    if (wpc.eWaypointCommand == EWPCommand.SpawnUnits)
                                    {
                                        bhsu.ProcessCommand(wpc);
                                        m_eState = EState.Idle;
                                    }

                                }
                            }
                        }

                        // Played in either case; the end of this animation is what lets units move
                        // in CheckIfUnitsCanJumpOut.
                        PlayDoorAnim();

                        if (m_eState != EState.Idle)
                        {
                            m_eState = EState.Spawning;
                        }
                    }
                }
                break;
            case EState.Spawning:
                {
                    bool bAtLeastOneSpawnerIsSpawning = false;
                    // A spawner found Ready is started and, if it then reports Spawning, is
                    // processed in the same frame.
                    for (int i = 0; i < Spawners.Length; ++i)
                    {
                        if (Spawners[i].GetState() == ESpawnerState.Ready)
                        {
                            Spawners[i].BeginSpawning();
                        }

                        if (Spawners[i].GetState() == ESpawnerState.Spawning)
                        {
                            Spawners[i].ProcessSpawning();
                            bAtLeastOneSpawnerIsSpawning = true;
                        }
                    }

                    // The pod goes Idle once no spawner reports Spawning, which includes an empty
                    // array.
                    if(!bAtLeastOneSpawnerIsSpawning)
                    {
                        m_eState = EState.Idle;
                    }
                }
                break;
            case EState.Idle:
                {                  
                    // Counts down only when a delay was set and the units have left; a Pause of 3
                    // takes off three seconds after the door animation ends.
                    if(m_fDelayBeforeTakeOff > -1.0f && m_bUnitsHaveBeenSpawnedAndMovedOut)
                    {
                        m_fDelayBeforeTakeOff -= fDeltaTime;
                        if (m_fDelayBeforeTakeOff < 0.0f)
                        {
                            m_eState = EState.TakeOff;

                            // The door closes over 2 s while the boosters ignite at 1.5 s, both
                            // timed from here.
                            m_fDoorRewindAnimBeforeTakeOffDelay = c_fTimeToRewindDoorAnim;
                            PlayDoorAnimReverse();
                            // Reset so that this branch cannot fire again.
                            m_fDelayBeforeTakeOff = -1.0f;

                            m_fDelayBeforeActivatingBoosters = c_fDelayBeforeActivatingBoosters;
                        }
                    }
                }
                break;
            case EState.Dead:
                {
                    // The timer started at Init, so a pod killed more than 10 s after Init is
                    // pooled on the next frame, and one killed at 4 s waits about 6 s more.
                    if (m_fAllowedToDespawnTimer < 0.0f)
                    {
                        PTPoolManager.ReturnToPool(this.gameObject);
                    }
                }
                break;
            case EState.TakeOff:
                {
                    Update_TakeOff();
                }
                break;
        }

        // Both run every frame after the state step, in every state including Dead.
        CheckIfUnitsCanJumpOut();
        Update_ExaustParticleCount();
	}
    /// <summary>
    /// Advances both take-off timers by the frame time.
    /// </summary>
    private void Update_TakeOff()
    {
        m_fDoorRewindAnimBeforeTakeOffDelay -= Time.deltaTime;
        m_fDelayBeforeActivatingBoosters -= Time.deltaTime;

        // The climb starts only after the door has had its rewind time.
        if (m_fDoorRewindAnimBeforeTakeOffDelay < 0.0f)
        {
            // The curve input is the seconds since the rewind ended: one second after, the delay
            // is -1 and the curve is sampled at 1.
            float fSpeedMultiplier = LiftOffSpeed.Evaluate(Mathf.Abs(m_fDoorRewindAnimBeforeTakeOffDelay));

            // Translate moves in the pod's local space; the base speed of 30 units per second is
            // scaled by the curve.
            transform.Translate(Vector3.up * 30.0f * fSpeedMultiplier * Time.deltaTime);

            // Ends the take-off once the pod is above FallHeight in world Y.
            if (transform.position.y > FallHeight)
            {
                DespawnNow();
            }
        }

        // Runs once, because SwitchExausts(true) sets the flag that later frames check.
        if(m_fDelayBeforeActivatingBoosters < 0.0f && !m_bIsPlayingExaustParticles)
        {
            SwitchExausts(true);
            SetExaustsForceStrong(ParticleSystemSimulationSpace.World);

            PTAudio.GetInstance().Play(m_LiftOffAudioID, transform.position);
        }
    }

    /// <summary>
    /// Fires once per door opening: when the forward door animation stops, units are released and
    /// the Idle take-off countdown may begin.
    /// </summary>
    private void CheckIfUnitsCanJumpOut()
    {
        if (!m_Animation.isPlaying && m_bDoorAnimIsPlaying && m_eState != EState.TakeOff)
        {
            BehaviourHandlerSpawnUnits bhsu = GetComponent<BehaviourHandlerSpawnUnits>();
            bhsu.AllowSpawnedUnitsToMove();

            m_bDoorAnimIsPlaying = false;

            m_bUnitsHaveBeenSpawnedAndMovedOut = true;
        }
    }

    private void ResetDoorAnim()
    {
        // Rewinds the Animation, leaving the door at its start pose.
        m_Animation.Rewind();
        m_bDoorAnimIsPlaying = false;
    }
    private void PlayDoorAnim()
    {
        m_Animation[OpenAnimationName].speed = 1.0f;
        m_Animation[OpenAnimationName].time = 0.0f;
        m_Animation.Play();

        m_bDoorAnimIsPlaying = true;
    }
    private void PlayDoorAnimReverse()
    {
        m_Animation[OpenAnimationName].speed = -1.0f;
        // Starts at the clip's end and plays backwards to close the door; m_bDoorAnimIsPlaying is
        // left false so the close does not release units.
        m_Animation[OpenAnimationName].time = m_Animation[OpenAnimationName].length;
        m_Animation.Play();
    }
    /// <summary>
    /// Works in any state: kills spawned units, credits extra kills, explodes the pod and leaves it
    /// Dead until the despawn timer runs out.
    /// </summary>
    public override void OnKilled(AttackInfo atk)
    {
        base.OnKilled(atk);

        BehaviourHandlerSpawnUnits bhSpawnUnits = GetComponent<BehaviourHandlerSpawnUnits>();
        if (bhSpawnUnits != null)
        {
            AttackType eAtkType = AttackType.VehicleExplosion;
            AttackSource eAtkSource = AttackSource.Environment;

            bhSpawnUnits.KillAllSpawnedUnits(eAtkType, eAtkSource);

            // When units were already spawned, five kills are reported to score, quests, analytics
            // and objectives, each through a temporary AttackableObject carrying a faction-based
            // score ID.
            if (bhSpawnUnits.GetSpawningState() == BehaviourHandlerSpawnUnits.ESpawningState.Spawned)
            {
                for (int Iidx = 0; Iidx < 5; ++Iidx)
                {
                    // Chaos, DarkAngel and Ork each map to a score block; other factions get an
                    // empty ID.
                    string sScoreBlockID = Faction == FactionType.Chaos ? "ChaosMarine" : Faction == FactionType.DarkAngel ? "DarkAngelsMarine" : Faction == FactionType.Ork ? "OrkBoy" : String.Empty;

                    AttackableObject a = new AttackableObject();
                    a.ScoreDefID = sScoreBlockID;
                    a.UnitID = bhSpawnUnits.GetFirstSpawnerUnitID();

                    ScoreData.GetInstance().OnAttackableKilled(a, sScoreBlockID, k_fTimeBeforeFullDespawn);
                    GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Kill, a, atk);
                    Analytics.GetCastedInstance().GetStatsTracker().OnAttackableKilled(atk, null);

                    ObjectiveManager.GetInstance().OnAttackableObjectEvent(EObjectiveAttackableEvent.AttackableKilled, a, 0);
                }
            }
        }

        Vector3 vExaustAdditionalVelocity = Vector3.zero;

        // A pod killed while climbing gives its debris an upward velocity of 7 times the current
        // speed multiplier.
        if (m_eState == EState.TakeOff)
        {
            float fSpeedMultiplier = LiftOffSpeed.Evaluate(Mathf.Abs(m_fDoorRewindAnimBeforeTakeOffDelay));

            vExaustAdditionalVelocity = new Vector3(0, fSpeedMultiplier * 7f, 0);
        }

        //PLAY EXPLOSION
        m_eState = EState.Dead;

        // Stops further hits on the wreck.
        m_Collider.enabled = false;

        GameObject obj = PTPoolManager.AllocExplosionDebisWithCustomAdditionalVelocityFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX, vExaustAdditionalVelocity);
        // The explosion sits one unit above the pod root.
        obj.transform.position = transform.position + new Vector3(0, 1f, 0);
        Game.GetInstance().GetCameraManager().TriggerSmallShake();

        ExplosionPooled kExplosionPooled = obj.GetComponent<ExplosionPooled>();
        if (null != kExplosionPooled)
        {
            // The blast centre and origin are both the pod's position, and the strength uses
            // m_iLevel.
            kExplosionPooled.ApplyBlastAOE(this.transform.position, this.transform.position, m_iLevel);
        }

        // Hides the pod; OnReturnToPool turns it back on.
        RenderableRoot.SetActive(false);

        MarkForDespawn();
    }
    /// <summary>
    /// Starts or stops every child ParticleSystem under m_ExaustsParent; the flag is set even when
    /// there is no parent.
    /// </summary>
    private void SwitchExausts(bool value)
    {
        m_bIsPlayingExaustParticles = value;

        if (null != m_ExaustsParent)
        {
            foreach (Transform child in m_ExaustsParent)
            {
                if (value)
                {
                    child.GetComponent<ParticleSystem>().Play();
                }
                else 
                {
                    child.GetComponent<ParticleSystem>().Stop();
                }
            }
        }
    }
    /// <summary>
    /// Makes the exhaust ramp up towards the strong cap and sets every child's simulation space.
    /// </summary>
    private void SetExaustsForceStrong(ParticleSystemSimulationSpace space)
    {
        if(m_exaustParticleAnimator != null)
        {
            m_exaustParticleAnimator.SetTrigger("Increase");
        }

        m_eParticleMaxCountState = EParticleMaxCountState.Increase;

        if (null != m_ExaustsParent)
        {
            foreach (Transform child in m_ExaustsParent)
            {
                ParticleSystem particleSys = child.GetComponent<ParticleSystem>();

                particleSys.simulationSpace = space;
            }
        }
    }
    /// <summary>
    /// Makes the exhaust ramp down towards the weak cap and sets every child's simulation space.
    /// </summary>
    private void SetExaustsForceWeak(ParticleSystemSimulationSpace space)
    {
        if (m_exaustParticleAnimator != null)
        {
            m_exaustParticleAnimator.SetTrigger("Decrease");
        }

        m_eParticleMaxCountState = EParticleMaxCountState.Decrease;

        if (null != m_ExaustsParent)
        {
            foreach (Transform child in m_ExaustsParent)
            {
                ParticleSystem particleSys = child.GetComponent<ParticleSystem>();

                particleSys.simulationSpace = space;
            }
        }
    }

    /// <summary>
    /// Moves the cap one step per frame: rising from 12 by 5, it passes 300 at 302 after 58 frames
    /// and stops; a later Decrease from 302 reaches 7 after 59 frames, below the weak count of 12.
    /// </summary>
    private void Update_ExaustParticleCount()
    {
        if(m_eParticleMaxCountState == EParticleMaxCountState.Decrease)
        {
            // With no exhaust parent the state stays Decrease and the cap does not change.
            if (null != m_ExaustsParent)
            {
                m_fExaustCurrentMaxParticles -= c_ExaustParticleChangeSpeed;

                foreach (Transform child in m_ExaustsParent)
                {
                    ParticleSystem particleSys = child.GetComponent<ParticleSystem>();
                    particleSys.maxParticles = m_fExaustCurrentMaxParticles;
                }

                if( m_fExaustCurrentMaxParticles < c_fExaustWeakParticleCount)
                {
                    m_eParticleMaxCountState = EParticleMaxCountState.Unchanged;
                }
            }
        }
        else
        {
            if (m_eParticleMaxCountState == EParticleMaxCountState.Increase)
            {
                if (null != m_ExaustsParent)
                {
                    m_fExaustCurrentMaxParticles += c_ExaustParticleChangeSpeed;

                    foreach (Transform child in m_ExaustsParent)
                    {
                        ParticleSystem particleSys = child.GetComponent<ParticleSystem>();
                        particleSys.maxParticles = m_fExaustCurrentMaxParticles;
                    }

                    if (m_fExaustCurrentMaxParticles > c_fExaustStrongParticleCount)
                    {
                        m_eParticleMaxCountState = EParticleMaxCountState.Unchanged;
                    }
                }
            }
        }
    }
}
