/*
 * Pooled Unity component for anything that can be targeted and damaged: it derives hit points from
 * a level, runs incoming attacks through faction checks, resistances, item and armor modifiers,
 * and reports kills to score, objectives, quests, analytics and its spawner. Init runs once per
 * pool cycle, from Awake or OnAllocFromPool, guarded by m_bInitialised; OnReturnToPool clears that
 * flag so the next allocation re-initialises. Damage flows OnAttacked → OnAttacked_Internal →
 * OnKilled, while Kill and DecrementHPForMelee are side doors that skip some of those steps.
 * LateUpdate drives the off-screen despawn timer, the delayed armor-buff expiry and the velocity
 * estimate. Key events are bound by method name through reflection, and the waypoint commands they
 * deliver are forwarded to the object's behaviour handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derives from PTPoolable, so instances are reused; any per-life state must be reset in Init or
/// OnReturnToPool.
/// </summary>
public class AttackableObject : PTPoolable
{
    [HideInInspector]
    public AttackableObjectReference		Ref = new AttackableObjectReference();
    public string							DisplayName = "DISPLAYNAME NOT SET!";
    public bool								AllowHealthBar = true;
    public string							ScoreDefID = string.Empty;
    public FactionType						Faction = FactionType.Ork;
    /// <summary>
    /// Together with ApproxRadius, used for frustum checks, random target points and health bar
    /// placement.
    /// </summary>
    public float							ApproxHeight = 1f;
    public float							ApproxRadius = 1f;
    public string							AttackableTag = string.Empty;
    public ArmorDef							Armor;
    /// <summary>
    /// A null loot definition means DropLoot never rolls.
    /// </summary>
    public LootDef							Loot;
    /// <summary>
    /// Swapped onto child NPCWeapons by DisableWeaponBuff; BuffedBulletDef is swapped on by
    /// EnableWeaponBuff.
    /// </summary>
    public BulletDef						NormalBulletDef;
    public BulletDef						BuffedBulletDef;
    /// <summary>
    /// Overwritten in OnSpawn from the spawner and forced true for the DarkAngel faction.
    /// </summary>
    public bool								Friendly;
    public bool								LookedAt;
    /// <summary>
    /// When set, target points and the targeting centre are computed in this transform's space
    /// instead of the object's own.
    /// </summary>
    public Transform						TargettingOriginOverride;
    
    protected Vector3						m_vSpawnOfs = Vector3.zero;
    protected int							m_iLevel = 1;
    /// <summary>
    /// Divisor applied to incoming damage while the armor buff is active; SetArmorBuffFactorValue
    /// can change it at runtime.
    /// </summary>
    public float							m_armorBuffFactor = 2.0f;
    /// <summary>
    /// Captured from m_armorBuffFactor in Init so DisableArmorBuff can restore the inspector value.
    /// </summary>
    protected float							m_defaultArmorBuffFactor = 2.0f;
    /// <summary>
    /// 1.0 means no reduction; EnableArmorBuff copies m_armorBuffFactor in here.
    /// </summary>
    protected float							m_fActiveArmorBuffFactor = 1.0f;
    /// <summary>
    /// Only computed in Init for DarkAngel objects; it stays 1.0 for every other faction.
    /// </summary>
    private float							m_patrolDamageModifier = 1.0f;
    public bool								m_MaterialsAlwaysInstanced = false;
    /// <summary>
    /// Listener ID and the ref ID it handed back; both are needed to unsubscribe in
    /// Prepare_KeyEvents and OnKilled.
    /// </summary>
    protected string						m_sKeyEventListenerID = string.Empty;
    protected string						m_sKeyEventRefID = string.Empty;
    /// <summary>
    /// Unit IDs; OnAttacked_Internal may retarget to the attacker, and TargetHasChanged compares
    /// the two.
    /// </summary>
    protected string						m_sTargetID = string.Empty;
    protected string						m_sPrevTargetID = string.Empty;
    public string                           UnitID = string.Empty;
    public string                           m_SpawnAudioID = string.Empty;
    public string                           m_DeathAudioID = string.Empty;
    public string                           m_GroupSpawnAudioID = string.Empty;
    /// <summary>
    /// When true and the spawner spawns more than one, only the member with m_GroupNumber 0 plays
    /// the group sound.
    /// </summary>
    public bool                             m_GroupSpawnAudioActive = false;
    [HideInInspector]
    public int                              m_GroupNumber;
    public string                           m_ResistantAudioID = string.Empty;

    /// <summary>
    /// Seconds an object marked for despawn must stay continuously off-screen before it is returned
    /// to the pool.
    /// </summary>
    private const float k_fDespawnTime = 0.5f;
    
    protected Spawner				m_Spawner;
    
    protected bool					m_bEnableDamage = true;
    protected Vector3				m_vVelocity = Vector3.zero;
    protected Vector3				m_vPrevPos = Vector3.zero;
	protected float					m_fInitialHP;
	/// <summary>
	/// Current HP may exceed m_fInitialHP for the player, because SetLevel scales it by the
	/// structural integrity multiplier.
	/// </summary>
	protected float					m_fCurrentHP;protected AttackableObjectMaterials m_Materials = new AttackableObjectMaterials();
    protected float					m_fTimeAlive = 0.0f;
    /// <summary>
    /// Countdown in seconds; LateUpdate disables the armor buff when it crosses zero.
    /// </summary>
    private float					m_armorBuffDisableDelay = 0.0f;
    protected bool					m_bInitialised = false;
    protected int					m_iSpawnerFlags = 0;
    protected bool					m_bMarkedForDespawn = false;
    protected float					m_fDespawnTimer = 0.0f;
    /// <summary>
    /// While true, incoming attacks never change m_sTargetID.
    /// </summary>
    private bool                    m_keepAttackingTarget = false;
    /// <summary>
    /// Set by OnDefaultCommand and cleared only in Init, so it blocks waypoint commands for the
    /// rest of this pool life.
    /// </summary>
    protected bool					m_bCancelCommands = false;

    //object components
    protected BehaviourHandlerBase[]	m_abBehaviourHandlerList = null;
    protected Transform					m_cachedTrans;
    protected Rigidbody					m_cachedRB;
    
    protected Renderer[]		Renderers;
    
    // effects
    protected DamageFX			m_DamageFX;

    public bool IsFriendly()
    {
        return Friendly;
    }

    /// <summary>
    /// Only OnAttacked checks this flag; Kill and DecrementHPForMelee bypass it.
    /// </summary>
    public void EnableDamage( bool enable )
    {
        m_bEnableDamage = enable;
    }

    //=============================================================================
    public string TargetID
    {
        set { m_sTargetID = value; }
        get { return m_sTargetID; }
    }

    //=============================================================================
    public string PrevTargetID
    {
        set { m_sPrevTargetID = value; }
        get { return m_sPrevTargetID; }
    }

    //=============================================================================
    void Awake()
    {
        // Both Awake and pool allocation try Init; the flag keeps it to once per life, whichever
        // comes first.
        if ( !m_bInitialised ) Init();
    }

    //=============================================================================
    public override void OnAllocFromPool()
    {
        if ( !m_bInitialised ) Init();
    }

    //=============================================================================
    public int GetSpawnerFlags()
    {
        return m_iSpawnerFlags;
    }

    //=============================================================================
    public void SetSpawnerFlags( int iFlags )
    {
        m_iSpawnerFlags = iFlags;
    }

    public string KeyEventRef
    {
        get { return m_sKeyEventRefID; }
        set { m_sKeyEventRefID = value; }
    }

    public virtual AttackableLockType BaseType
    {
        get { return AttackableLockType.Default; }
    }

    /// <summary>
    /// Has a side effect: a detected change copies the current ID into the previous one, so each
    /// change is reported once. Target "A" with previous "B" returns true, and an immediate second
    /// call returns false.
    /// </summary>
    public bool TargetHasChanged()
    {
        bool bTargetChanged = (m_sTargetID != m_sPrevTargetID);
        if ( bTargetChanged ) m_sPrevTargetID = m_sTargetID;
        return bTargetChanged;
    }

    //=============================================================================
    protected virtual void Init()
    {
        // Set first so a re-entrant Awake or pool allocation cannot run Init again.
        m_bInitialised = true;

        m_cachedTrans = transform;
        m_cachedRB = this.rigidbody;

        // A level below 1 tells SetLevel to derive the level from game data.
        SetLevel( 0 );

        m_bCancelCommands = false;
        m_vVelocity = Vector3.zero;
        m_fTimeAlive = 0.0f;

        // set a default value for the active armor buff
        m_fActiveArmorBuffFactor = 1.0f;

        // Must run before any buff is applied, so that the captured default is the unbuffed
        // inspector value.
        m_defaultArmorBuffFactor = m_armorBuffFactor;

        // Find the active object materials
        FindRenderers();
        // Renderers must be gathered before the materials wrapper and DamageFX, which receives
        // m_Materials, are set up.
        m_Materials.Init(Renderers, false);

        if (m_MaterialsAlwaysInstanced)
        {
            m_Materials.UseInstancedMaterials();
        }

        m_DamageFX = GetComponent<DamageFX>();
        if (m_DamageFX != null)
            m_DamageFX.Init(this, m_Materials);

        // get the behaviours
        RetrieveBehaviourHandlers();
        InitializeAudioBank();

        for (int i = 0; i < m_abBehaviourHandlerList.Length; i++)
            m_abBehaviourHandlerList[i].Init();

        // Resets child weapons to the normal bullet definition, since a previous pooled life may
        // have left them buffed.
        DisableWeaponBuff();

        if (Faction == FactionType.DarkAngel)
        {
            m_patrolDamageModifier = GetPatrolDamageModifier();
        }
    }

    /// <summary>
    /// Collects every mesh and skinned-mesh renderer on this object and its descendants, then
    /// applies the current shadow settings from PerformanceManager to each one.
    /// </summary>
    protected void FindRenderers()
    {
	    List<Renderer> rl = new List<Renderer>();
	    FindRenderersRecursive( transform, rl );
	
	    Renderers = rl.ToArray();
    	
	    for ( int x = 0; x < Renderers.Length; x++ )
	    {
		    Renderers[x].castShadows = PerformanceManager.ShadowsEnabled(false);
		    Renderers[x].receiveShadows = PerformanceManager.SelfShadowingEnabled(false);
	    }
    }

    void FindRenderersRecursive( Transform t, List<Renderer> rl )
    {
	    Renderer r = t.GetComponent<Renderer>();
	    if ( r != null )
	    {
		    // Other renderer types, such as particle or line renderers, are left out.
		    if ( (r as MeshRenderer) != null || ( r as SkinnedMeshRenderer ) != null )
		    {
			    rl.Add( r );
		    }
	    }
    	
	    for ( int x = 0; x < t.childCount; ++x )
	    {
		    FindRenderersRecursive( t.GetChild(x), rl );
	    }
    }
    
    /// <summary>
    /// Levels below 1 are resolved from game data: the player uses its current level; other objects
    /// use the selected challenge's enemy level, or 1 when no level is selected. For example,
    /// SetLevel(0) on an enemy with no selected level gives level 1.
    /// </summary>
    public void SetLevel( int iLevel )
    {
    	float fSIMod = 1.0f;

    	int iTargetLevel = iLevel;
	    if ( iLevel < 1 )
	    {
            // player
	        if ( this as Player != null )
	        {
		        iTargetLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
	        }
	        else
			{
				if ( GameData.GetInstance().GetSelectedLevel() == null )
				{
					iTargetLevel = 1;
				}
				else
				{
		         	iTargetLevel = GameData.GetInstance().GetSelectedChallenge().GetEnemyLevel();
				}
	        }
	    }
	    
	    // Only the player's starting HP is scaled by the structural integrity multiplier; other
	    // objects keep a multiplier of 1.
	    if ( this as Player != null )
	    {
		    m_iLevel = iTargetLevel;
	    	
	        fSIMod = GameData.GetInstance().GetPlayerData().GetStructuralIntegrityMultiplier();
	    }
	    else
	    {
	    	m_iLevel = iTargetLevel;
	    }
				
	    // Clamped to at least 1 so a freshly levelled object never starts out dead.
	    m_fInitialHP = Mathf.Max( 1.0f, ArmorDef.CalcInitialHP(this) );
	    m_fCurrentHP = m_fInitialHP * fSIMod;
    }

    //=============================================================================
    void Start()
    {
    	// Registration happens both on Start and on every enable; OnDisable and OnKilled remove
    	// the object again.
    	AttackableObjectManager.AddObject( this );
    }

    //=============================================================================
    protected virtual void OnEnable()
    {
    	AttackableObjectManager.AddObject( this );
    }
    
    //=============================================================================
    protected virtual void OnDisable()
    {
    	AttackableObjectManager.RemoveObject( this );
    }

    //=============================================================================
    public virtual void OnSpawn( Spawner sp )
    {
        // Takes the spawn offset, spawner and friendliness from the spawner, records the start
        // position for velocity, reports the spawn to objectives, then picks the spawn sound.
        m_vSpawnOfs = sp.GetSpawnOffset();
        m_Spawner = sp;
        
        Friendly = sp.IsFriendly();

        if (Faction == FactionType.DarkAngel)
        {
            Friendly = true;
        }
        
        m_vPrevPos = this.transform.position;
        
        int iNumToSpawn = sp.GetNumberToSpawn();
        
        ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableSpawned, this, 0.0f );

        // For a spawn of three with group audio active, only group member 0 plays the group sound,
        // and no member plays m_SpawnAudioID even if it is set.
        if (iNumToSpawn > 1 && m_GroupSpawnAudioActive)
        {
            if (m_GroupNumber == 0)
            {
                PTAudio.GetInstance().Play(m_GroupSpawnAudioID, this.transform.position);
            }
        }
        else if (!String.IsNullOrEmpty(m_SpawnAudioID))
        {
            PTAudio.GetInstance().Play(m_SpawnAudioID, this.transform.position);
        }
    }

    //=============================================================================
    public override void OnReturnToPool()
    {
        // Clearing the flag makes the next OnAllocFromPool run Init again; handlers are
        // un-initialised in the reverse role of Init.
        m_bInitialised = false;
        m_bMarkedForDespawn = false;
        m_fDespawnTimer = 0.0f;

        for ( int i=0; i<m_abBehaviourHandlerList.Length; i++ )
            m_abBehaviourHandlerList[i].UnInit();
    }

    //=============================================================================
    public virtual void MarkForDespawn()
    {
        // Despawn is deferred; LateUpdate returns the object to the pool only once it has been
        // off-screen long enough.
        m_bMarkedForDespawn = true;
    }

    //=============================================================================
    public virtual void DespawnAfterDelay( float delay )
    {
        // Runs on this MonoBehaviour, so the pending despawn stops if the object is disabled
        // before the delay ends.
        StartCoroutine( DelayedDespawn( delay ) );
    }

    //=============================================================================
    private IEnumerator DelayedDespawn( float delay )
    {
        yield return new WaitForSeconds( delay );

        DespawnNow();
    }

    //=============================================================================
    public virtual void DespawnNow()
    {
        //fix for berserkers not resetting walking sounds prior to despawning
        BehaviourHandlerWaypointMovement behaveWayPtMove = null;
        // Waypoint movement audio is shut down before pooling, passing whether the object died.
        behaveWayPtMove = this.GetComponent<BehaviourHandlerWaypointMovement>();
        if (behaveWayPtMove != null)
        {
            behaveWayPtMove.UnInitAudio(IsDead());
        }

        // An object leaving alive counts as missed for scoring.
        if ( !IsDead() ) 
            ScoreData.GetInstance().OnAttackableMissed( ScoreDefID );
        
        ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableDespawned, this, 0.0f );
            
        PTPoolManager.ReturnToPool( this.gameObject );
    }

    //=============================================================================
    public bool IsOnScreen()
    {
        return CameraManager.GetInstance().FrustumCheck( this.transform.position, ApproxRadius );
    }

    //=============================================================================
    // monitor markDespawn
    public virtual void LateUpdate()
    {
        // The timer grows only while the object is outside the camera frustum and resets whenever
        // it is visible again. With 0.5 s, it takes more than half a second of unbroken off-screen
        // time to despawn.
        if ( m_bMarkedForDespawn )
    	{
    	    if ( !CameraManager.GetInstance().FrustumCheck( this.transform.position, ApproxRadius ) )
            {
                m_fDespawnTimer += Time.deltaTime;
                if ( m_fDespawnTimer > k_fDespawnTime )
		        {
                    DespawnNow();
                    // Return immediately, because the object has already been handed back to the
                    // pool.
                    return;
                }
            }
            else
            {
                m_fDespawnTimer = 0.0f;
            }
        }
        
        // A delay of zero or less is never counted, so only a positive value set by
        // DisableArmorBuffAfterDelay expires the buff.
        if ( m_armorBuffDisableDelay > 0.0f )
        {
            m_armorBuffDisableDelay -= Time.deltaTime;
            
            if ( m_armorBuffDisableDelay <= 0.0f )
            {
                DisableArmorBuff();
            }
        }
        
        float fTimeDelta = Time.deltaTime;
        // Skips the velocity update when no time has passed, such as when paused, to avoid
        // dividing by zero; the last velocity is kept.
        if ( fTimeDelta != 0.0f )
        {
    	    {
    	        Vector3 vNewPos = transform.position;
                m_vVelocity = ( vNewPos - m_vPrevPos ) / fTimeDelta;
                m_vPrevPos = vNewPos;
            }
        }
        
        m_fTimeAlive += fTimeDelta;
    }
    
    //=============================================================================
    public void Kill( AttackType atkType, AttackSource atkSrc )
    {
        // Deals exactly the current HP and skips resistances and the armor buff. The DarkAngel
        // patrol modifier and, for player attacks, the item and structural modifiers still scale
        // the HP loss.
        float fDamage = m_fCurrentHP;
        AttackInfo atkInfo = new AttackInfo( atkType, atkSrc, fDamage, string.Empty );
        OnAttacked_Internal( atkInfo, true, true, true );
    }
    
    //=============================================================================
    public virtual void OnAttacked( AttackInfo atk )
    {
        // Ignored entirely when damage is disabled or when the attacker belongs to the same
        // faction.
        if ( m_bEnableDamage )
        {
            if ( atk.SourceFaction != Faction )
            {
                float prevHP = m_fCurrentHP;
                
                OnAttacked_Internal( atk, true, false );

                // HP is sampled before and after, so dmgDone includes every modifier. Only player
                // hits on a surviving non-friendly object are offered as health-bar candidates.
                if ( AllowHealthBar )
                {
                    if ( m_fCurrentHP > 0.0f && !IsFriendly() && atk.Source == AttackSource.Player )
                    {
                        float dmgDone = prevHP - m_fCurrentHP;
                        AttackableObjectManager.AttackableHealthbarCandidate( dmgDone, this );
                    }
                }
            }
        }
    }

    //=============================================================================
    protected virtual void OnAttacked_Internal( AttackInfo atk, bool bAllowHitFlash = true, bool ResistancesAlreadyApplied = false, bool ignoreArmorBuff = false )
    {
        // dmgPerc scales only the HP loss. atk.Damage itself is rescaled in place by the patrol
        // modifier, resistances and armor buff, and that value is what is shown as combat text and
        // reported to objectives. For example, 100 damage vs Chaos with a 0.2 bonus, multiplier 1
        // and armor factor 2 displays 50 and removes 60 HP.
        float dmgPerc = 1.0f;

        if ( Faction == FactionType.DarkAngel )
        {
            atk.Damage *= m_patrolDamageModifier;
        }

        if ( !ResistancesAlreadyApplied )
        {
            ArmorDef.ApplyResistances( atk, this );
        }

        //If dead dont continue
        if ( m_fCurrentHP <= 0.0f )
        {
            return;
        }

        if ( atk.Source == AttackSource.Player )
        {
            ItemEffects.GetInstance().OnTriggerEvent( EItemEffectTrigger.OnHit );
            dmgPerc = CalculateItemEffectDamageModifier();
            dmgPerc *= GameData.GetInstance().GetPlayerData().GetStructuralIntegrityMultiplier();
        }

        if ( !ignoreArmorBuff )
        {
            //apply armor buff to reduce damage
            ApplyArmorBuff( atk );
        }

        if ( atk.Source == AttackSource.Player )
        {
            if ( GameFeatures.GetInstance().IsDamageTextEnabled() )
            {
                HUDCombatText.Style style = HUDCombatText.Style.Default;
                if ( atk.Type == AttackType.Continuous || !atk.DirectHit )
                {
                    style = HUDCombatText.Style.RapidFire;
                }

                int iDisplayDamage = Mathf.RoundToInt( atk.Damage );
                // Damage that rounds to 0 shows no combat text.
                if ( iDisplayDamage > 0 )
                {
                    Game.GetInstance().GetHUD().SpawnCombatText( atk.HitPos, iDisplayDamage.ToString(), style, atk.Crit );
                }
            }
        }

        ApplyObjectiveDamage( atk.Damage );

        m_fCurrentHP -= atk.Damage * dmgPerc;

        float resistance = ArmorDef.ReturnResistance(atk, this);

        // A resistance of 0.05 or less counts as resisted: the resistant sound plays and the
        // hit-flash flag is cleared.
        if (resistance <= 0.05f)
        {
            bAllowHitFlash = false;
            PTAudio.GetInstance().Play(m_ResistantAudioID, this.transform.position);
        }

        // HP is clamped to 0 before OnKilled so that later reads never see negative health.
        if ( m_fCurrentHP <= 0.0f )
        {
            m_fCurrentHP = 0.0f;
            OnKilled( atk );
        }

        if ( m_DamageFX != null )
            m_DamageFX.OnAttacked( atk );
        
        // The target changes only when the attacker's ID and the current target differ and exactly
        // one of them is empty, and the target is not locked. Target "" hit by "A" becomes "A";
        // target "A" hit by "B" stays "A"; target "A" hit by an attacker with no ID becomes "".
        if (atk.SourceUnitID != m_sTargetID && (atk.SourceUnitID != String.Empty && m_sTargetID == String.Empty || atk.SourceUnitID == String.Empty && m_sTargetID != String.Empty) && !m_keepAttackingTarget)
        {
            m_sPrevTargetID = m_sTargetID;
            m_sTargetID = atk.SourceUnitID;
        }
    }

    /// <summary>
    /// Lerps between the two configured modifiers by how far the furthest completed level lies
    /// between the two configured levels. Modifiers [1, 2] at progress 0.5 give 1.5. Outside a
    /// patrol challenge the result is 1.
    /// </summary>
    private float GetPatrolDamageModifier()
    {
        float patrolDamageModifier = 1.0f;
        
        GameDataChallenge activeChallenge = GameData.GetInstance().GetSelectedChallenge();
        
        if (activeChallenge != null && activeChallenge.IsPatrol())
        {
            string[] levelsCompleted = CoreValues.Get().Patrols.EnemyPatrolDamageModifierLevelCompleted;
            if (levelsCompleted != null && levelsCompleted.Length > 0)
            {
                string levelFurthestCompleted = GameDataUnlocking.GetLevelIDFurthestCompleted();
                // Reads indices 0 and 1 of both configured arrays, although only a non-empty
                // length is checked.
                float oneLevelProgress = GameDataUnlocking.GetDistanceOneLevelBetweenTwoOther(levelFurthestCompleted, levelsCompleted[0], levelsCompleted[1]);
                float[] modifier = CoreValues.Get().Patrols.EnemyPatrolDamageModifier;
                patrolDamageModifier = Mathf.Lerp(modifier[0], modifier[1], oneLevelProgress);
            }
        }

        return patrolDamageModifier;
    }

    /// <summary>
    /// Bonuses add to 1.0 by case-sensitive substring match on ScoreDefID. A 0.25 Chaos bonus on an
    /// ID containing "Chaos" gives 1.25, and an ID containing both words takes both bonuses.
    /// </summary>
    private float CalculateItemEffectDamageModifier()
    {
        float result = 1.0f;

        float addDamageVsChaos = ItemEffects.GetInstance().GetItemEffectPercentage( EItemEffectType.BonusDamageVsChaos );
        if ( addDamageVsChaos > 0.0f &&
             this.ScoreDefID.Contains( "Chaos" ) )
        {
            result += addDamageVsChaos;
        }

        float addDamageVsOrk = ItemEffects.GetInstance().GetItemEffectPercentage( EItemEffectType.BonusDamageVsOrks );
        if ( addDamageVsOrk > 0.0f &&
             this.ScoreDefID.Contains( "Ork" ) )
        {
            result += addDamageVsOrk;
        }

        return result;
    }

    /// <summary>
    /// With the buff inactive, the factor is 1 and damage is unchanged; a factor of 2 halves it.
    /// Subclasses may override this.
    /// </summary>
    protected virtual void ApplyArmorBuff( AttackInfo attInfo )
    {
        attInfo.Damage /= m_fActiveArmorBuffFactor;
    }

    /// <summary>
    /// Reports damage capped at the remaining HP, so with 30 HP left a 50-damage hit reports 30.
    /// </summary>
    private void ApplyObjectiveDamage( float damage )
    {
        float remaning = m_fCurrentHP - damage;
        float value = damage;
        if( remaning < 0.0f ) value = m_fCurrentHP;

        ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableAttacked, this, value );
    }

    //=============================================================================
    public void DecrementHPForMelee( float fAmount, float fClampMin = 0.0f )
    {
        ApplyObjectiveDamage( fAmount );
        
        m_fCurrentHP = Mathf.Max( fClampMin, m_fCurrentHP - fAmount );
        
        if ( m_DamageFX != null )
            m_DamageFX.OnAttacked( null );
    }

    //=============================================================================
    public virtual void OnKilled( AttackInfo atk )
    {
		DropLoot();

        bool bTriggerKillEffect = !IsFriendly() && ((atk == null) || (atk.Source == AttackSource.Player)) && (Faction != FactionType.DestructibleObject);

        if(bTriggerKillEffect)
        {
            ItemEffects.GetInstance().OnTriggerEvent(EItemEffectTrigger.OnKill);
        }
        else
        {
            GameObject corpse = null;

            //check if explodable
            AttackableSmallHumanoid smallHumanoid = this.gameObject.GetComponent<AttackableSmallHumanoid>();

            if(smallHumanoid != null)
            {
                corpse = smallHumanoid.ExplosionPrefab;
            }

            //play death sound if not explodable
            if (corpse == null)
                PTAudio.GetInstance().Play(m_DeathAudioID, this.transform.position);
        }

        // Score, quests, analytics and achievements are notified before the subclass hook, the
        // spawner, the manager removal and the objective event.
        ScoreData.GetInstance().OnAttackableKilled( this, ScoreDefID, m_fTimeAlive );
        GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, this, atk );
        Analytics.GetCastedInstance().GetStatsTracker().OnAttackableKilled( atk, this );
        AchievementManager.GetInstance().OnAttackableKilled( atk, this );
        HandleQuestEvent();

        if ( m_Spawner != null )
            m_Spawner.OnDespawn( this );

		AttackableObjectManager.RemoveObject( this );

		ObjectiveManager.GetInstance().OnAttackableObjectEvent( EObjectiveAttackableEvent.AttackableKilled, this, 0.0f );

		// Drops the object's key event subscriptions so a pooled object cannot receive commands
		// after death.
		if( m_sKeyEventListenerID != string.Empty )
                KeyEventManager.GetInstance().GetListenerByID( m_sKeyEventListenerID ).UnsubscribeAll( m_sKeyEventRefID );

        UnitHighlightManager.GetInstance().Remove( Ref, EUnitHighlightType.BuffEnemy );
    }
    
    /// <summary>
    /// Skipped while a periodic challenge is active. A rolled item of quality 2 instantiates the
    /// "LootCrateQ2" prefab, and the crate is given the item only when both the prefab and its
    /// LootCrate exist.
    /// </summary>
    public void DropLoot()
    {
        if(GameData.GetInstance().IsPeriodicChallengeActive()) return;

        if( Loot != null)
		{
			InventoryItem item = LootDrops.GetInstance().DoLootRoll( Loot, GetLevel() );
			
			if( item != null )
			{
				int quality = (int)item.GetQuality();
				string lootCrate = string.Format( "LootCrateQ{0}", quality );

				GameObject crateobj = GlobalPrefabs.Instantiate( lootCrate, transform.position, transform.rotation );
				if( crateobj != null )
				{
					LootCrate crate = crateobj.GetComponent<LootCrate>();
					if( crate != null )
						crate.Spawn( item, this );
				}
			}
		}
    }

    //=============================================================================
    public float GetHP()
    {
        return m_fCurrentHP;
    }
    
    //=============================================================================
    public float GetInitialHP()
    {
        return m_fInitialHP;
    }
    
    //=============================================================================
    public void AddHP( float hp )
    {
        // Clamped to the range 0 to initial HP. A negative amount can reach 0 but never calls
        // OnKilled.
        m_fCurrentHP = Mathf.Clamp( m_fCurrentHP + hp, 0, m_fInitialHP );
    }
    
    //=============================================================================
    public int GetLevel()
    {
        return m_iLevel;
    }

    //=============================================================================
    public virtual bool IsDead()
    {
        return m_fCurrentHP <= 0.0f;
    }

    public bool CanTakeDamage()
    {
        return m_bEnableDamage;
    }

    //=============================================================================

    public virtual bool IsLookedAt()
    {
        // An object waiting to despawn no longer reports being looked at.
        return LookedAt && !m_bMarkedForDespawn;
    }
    
    //=============================================================================
    public static AttackableObject FindParentAttackable( Transform obj )
    {
        AttackableObject attackableComponent = obj.GetComponent<AttackableObject>();

        if ( attackableComponent != null )
        {
            return attackableComponent;
        }
        else if ( obj.transform.parent != null )
        {
            return FindParentAttackable( obj.transform.parent );
        }
        
        return null;
    }
    
    //=============================================================================
    public virtual Vector3 GetLocalTargetPoint()
    {
        Vector3 v = UnityEngine.Random.insideUnitSphere;
        v.x = v.x * ( ApproxRadius * 0.25f );
        v.z = v.z * ( ApproxRadius * 0.125f );
        v.y = v.y * ( ApproxHeight * 0.25f ) + ( ApproxHeight * 0.75f );

        if ( TargettingOriginOverride != null )
        {
            v = TargettingOriginOverride.TransformPoint( v );
            v = transform.InverseTransformPoint( v );
        }

        return v;
    }
    
    //=============================================================================
    public virtual Vector3 GetWorldTargetPosition()
    {
        Vector3 v = GetLocalTargetPoint();
        Vector3 tv = transform.TransformPoint( v );
        return tv;
    }
    
    /// <summary>
    /// The default of 0.5 gives the vertical middle of the object; GetWorldHealthBarPos passes 1.0
    /// for the top.
    /// </summary>
    public virtual Vector3 GetWorldTargetingCenterPos( float normalisedHeightOnTarget=0.5f )
    {
        Vector3 p;
        
        Vector3 c = Vector3.zero;
        c.y = ApproxHeight * normalisedHeightOnTarget;

        if ( TargettingOriginOverride != null )
        {
            p = TargettingOriginOverride.TransformPoint( c );
        }        
        else
        {
            p = transform.TransformPoint( c );
        }
        
        return p;
    }

    public virtual Vector3 GetWorldHealthBarPos()
    {
        Vector3 p = GetWorldTargetingCenterPos( 1.0f );
        // Lifts the bar 0.75 units above the targeting top so that it clears the model.
        p.y +=0.75f;
        return p;
    }
    
    //=============================================================================
    public virtual Vector3 GetPosition()
    {
        return this.transform.position;
    }

    //=============================================================================
    public virtual Quaternion GetRotation()
    {
        return this.transform.rotation;
    }

    //=============================================================================
    public virtual Vector3 GetVelocity()
    {
        return m_vVelocity;
    }
    
    //=============================================================================
    public float GetTimeAlive()
    {
        return m_fTimeAlive;
    }

    //=============================================================================
    public void SetTimeAlive( float timeAlive)
    {
        m_fTimeAlive = timeAlive;
    }
	
    /// <summary>
    /// Empty fallback; Prepare_KeyEvents binds it by name as the default callback, so its signature
    /// must match KeyEventListener.OnNotify.
    /// </summary>
    public virtual void StartDefaultBehaviour( object target, string data="" ) {
    }
 
    /// <summary>
    /// Wrapper with the OnNotify signature, so key events can trigger a despawn by method name.
    /// </summary>
    public void MarkDespawn( object target, string data="" ) { MarkForDespawn(); }

    //=============================================================================
    protected void SetLayerRecursively( GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }
        
        obj.layer = newLayer;
        
        foreach (Transform child in obj.transform) 
        {
            if (null == child)
            {
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }
    
    //=============================================================================
    private void RetrieveBehaviourHandlers()
    {
        m_abBehaviourHandlerList = GetComponents<BehaviourHandlerBase>();

		BehaviourHandlerBase behaviour = null;
		int index = 0;

		for( int i = 0; i < m_abBehaviourHandlerList.Length; i++ )
		{
			if( m_abBehaviourHandlerList[i].GetType() == typeof( BehaviourHandlerWaypointMovement ) ||
				m_abBehaviourHandlerList[i].GetType().IsSubclassOf( typeof( BehaviourHandlerWaypointMovement ) ) )
			{
				behaviour = m_abBehaviourHandlerList[i];
				index = i;
				break;
			}
		}

		if( behaviour != null && index != m_abBehaviourHandlerList.Length - 1 )
		{
			BehaviourHandlerBase lastItem = m_abBehaviourHandlerList[m_abBehaviourHandlerList.Length - 1];

			m_abBehaviourHandlerList[m_abBehaviourHandlerList.Length - 1] = behaviour;
			m_abBehaviourHandlerList[index] = lastItem;
		}
    }

    //=============================================================================
    // Keyevent subscription management methods
    public void Prepare_KeyEvents( string newListenerID, List<KeyEventSub> eventsToSub )
    {
        // Unsubscribe currently subscribed responder from the event manager
        if( (m_sKeyEventRefID != string.Empty) && (m_sKeyEventListenerID != string.Empty) )
        {
            KeyEventManager.GetInstance().GetListenerByID( m_sKeyEventListenerID ).UnsubscribeAll( m_sKeyEventRefID );
            m_sKeyEventListenerID = string.Empty;
        }

		if( newListenerID != string.Empty )
        {
            if(eventsToSub.Count > 0)
            {
                m_sKeyEventListenerID = newListenerID;

				foreach( KeyEventSub sub in eventsToSub )
				{
					string functionName = sub.GetFunctionName();
					if( functionName != string.Empty )
					{
						System.Reflection.MethodInfo callbackMethod = this.GetType().GetMethod( functionName );
						System.Reflection.MethodInfo defaultMethod = this.GetType().GetMethod( "StartDefaultBehaviour" );

						KeyEventListener.OnNotify callback = (KeyEventListener.OnNotify)Delegate.CreateDelegate( typeof( KeyEventListener.OnNotify ), this, callbackMethod );
						KeyEventListener.OnNotify defaultCallback = (KeyEventListener.OnNotify)Delegate.CreateDelegate( typeof( KeyEventListener.OnNotify ), this, defaultMethod );

						KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID( newListenerID );

						if( listener != null )
							listener.Subscribe( sub, callback, defaultCallback, ref m_sKeyEventRefID );
					}
					else
					{
						KeyEventListener listener = KeyEventManager.GetInstance().GetListenerByID( newListenerID );

						if( listener != null )
							listener.Subscribe( sub, OnProcessCommand, OnDefaultCommand, ref m_sKeyEventRefID );
					}
				}
            }
        }
    }

    /// <summary>
    /// Unsubscribes each of the responder's events under this object's ref ID; a null responder
    /// does nothing.
    /// </summary>
    public void UnsubscribeCurrentWaypointEvents( KeyEventResponder keyEventResponder )
    {
        if( keyEventResponder != null )
        {
			List<KeyEventSub> subs = keyEventResponder.GetKeyEventSubs();

			foreach( KeyEventSub sub in subs )
			{
				KeyEventManager.GetInstance().GetListenerByID( keyEventResponder.GetListenerID() ).Unsubscribe( sub.GetEventID(), m_sKeyEventRefID );
			}
        }
    }

    public void UnsubscribeAllWaypointEvents( Spawner spawner )
    {
        List<SpawnerWaypoint> wpList = spawner.GetWaypoints();

		foreach( SpawnerWaypoint wp in wpList )
		{
			UnsubscribeCurrentWaypointEvents( wp.GetKeyEventResponder() );
		}
    }

    /// <summary>
    /// The cancel flag is checked before every handler, so commands stop for the whole object once
    /// OnDefaultCommand has run.
    /// </summary>
    public virtual void ProcessCommand( WaypointCommand wpComm )
    {
        for ( int i=0; i<m_abBehaviourHandlerList.Length; i++ )
        {
	        if( !m_bCancelCommands )
		        m_abBehaviourHandlerList[i].ProcessCommand( wpComm );
        }
    }

	/// <summary>
	/// A null command becomes "movement speed 1". A ToggleDestructibleBodyPart command with
	/// parameter 0 sets whether damage is enabled; with any other parameter it is forwarded even
	/// when the object is dead. All other commands are dropped once the object is dead.
	/// </summary>
	public virtual void OnProcessCommand( object target, WaypointCommand wpComm )
	{
		if( wpComm == null )
			wpComm = new WaypointCommand( EWPCommand.SetMovementSpeed, 1.0f );

		if( wpComm.eWaypointCommand == EWPCommand.ToggleDestructibleBodyPart )
		{
			if( wpComm.fCommandParam == 0.0f )
				EnableDamage( wpComm.bCommandObjParam );
			else
				ProcessCommand( wpComm );
		}
		else
		{
			if( !IsDead() )
				ProcessCommand( wpComm );
		}

	}

	public virtual void OnDefaultCommand( object target, WaypointCommand wpComm )
	{
        m_bCancelCommands = true;
    }

    public void SetStayOnTargetAttack(bool val)
    {
        m_keepAttackingTarget = val;
    }

    public bool GetStayOnTargetAttack()
    {
        return m_keepAttackingTarget;
    }

    /// <summary>
    /// Does nothing without NormalBulletDef. Weapons whose bullet definition is null are skipped,
    /// and GetComponentsInChildren ignores inactive children.
    /// </summary>
    public void DisableWeaponBuff()
    {
        if (NormalBulletDef == null)
            return;

        NPCWeapon[] weapons = GetComponentsInChildren<NPCWeapon>();
        foreach (var weapon in weapons)
        {
            if (weapon.BulletDefinition != null)
                weapon.BulletDefinition = NormalBulletDef;
        }
    }

    public void EnableWeaponBuff()
    {
        if (BuffedBulletDef == null)
            return;

        NPCWeapon[] weapons = GetComponentsInChildren<NPCWeapon>();
        foreach (var weapon in weapons)
        {
            if (weapon.BulletDefinition != null)
                weapon.BulletDefinition = BuffedBulletDef;
        }
    }

    /// <summary>
    /// Copies the factor at this moment; a later SetArmorBuffFactorValue takes effect only after
    /// another EnableArmorBuff.
    /// </summary>
    public void EnableArmorBuff()
    {
        m_fActiveArmorBuffFactor = m_armorBuffFactor;
    }

    public void SetArmorBuffFactorValue(float val)
    {
        m_armorBuffFactor = val;
    }

    /// <summary>
    /// LateUpdate counts this down. Calling it again restarts the countdown, and zero or a negative
    /// value never fires.
    /// </summary>
    public void DisableArmorBuffAfterDelay(float delay)
    {
        m_armorBuffDisableDelay = delay;
    }

    /// <summary>
    /// Returns damage to unscaled and restores the factor captured in Init.
    /// </summary>
    public void DisableArmorBuff()
    {
        m_fActiveArmorBuffFactor = 1.0f;
        m_armorBuffFactor = m_defaultArmorBuffFactor;
    }

    private void InitializeAudioBank()
    {
        AudioBankSetup audioBankSetup = GetComponent<AudioBankSetup>();

        if (audioBankSetup != null)
        {
            audioBankSetup.Initialize();
        }
    }

    /// <summary>
    /// Subclass hook called from OnKilled after the generic score, quest, analytics and achievement
    /// notifications.
    /// </summary>
    protected virtual void HandleQuestEvent()
    {

    }
}
