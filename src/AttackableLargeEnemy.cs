/*
 * A large waypoint-following enemy run by a four-state machine: Active, Melee, Dying and Jumping.
 * Melee and Jump waypoint commands reach ProcessCommand, which allows, forces or disables a melee
 * takedown or starts a jump. In Active, Update keeps a HUD melee indicator while melee is allowed.
 * It switches to Melee once the player takes this enemy as opponent, and EndMelee later returns it
 * to Active or sends it through OnKilled. OnKilled picks an immediate explosion, an explosion
 * after the death animation, or a dissolve; Update_Dying then runs m_fDeathTimer down to
 * DespawnNow, and Init undoes the death-time changes.
 */
using UnityEngine;

[SelectionBase]
public class AttackableLargeEnemy : AttackableWaypointNPC {

	/// <summary>
	/// Decal spawned one unit above the explosion point on death; an empty string skips the decal.
	/// </summary>
	public string m_DeathDecal = string.Empty;

	/// <summary>
	/// Degrees per second of yaw, doubled while jumping.
	/// </summary>
	private const float c_fTurnRate = 150.0f;
	/// <summary>
	/// Bounds of jump progress (1 - m_fJumpTimer) between which horizontal travel happens; before
	/// 0.18 the body stays at the source and from 0.65 on it sits at the destination.
	/// </summary>
	private const float c_fJumpAnimStartT = 0.18f;
	private const float c_fJumpAnimEndT = 0.65f;


	public NPCWeapon							m_PrimaryWeapon;
	public GameObject							m_MeleeIndicatorAttach;
	public GameObject							m_ExplosionPrefab;
	/// <summary>
	/// With an explosion prefab and a death outside melee, the explosion waits until layer 0 of the
	/// animator leaves its transition and reaches normalized time 1.
	/// </summary>
	public bool									m_ExplodeAfterDeathAnim;
	/// <summary>
	/// For a death during melee, spawn the explosion at once instead of dissolving.
	/// </summary>
	public bool									m_ExplodeAfterMeleeDeath = false;
	public Transform							m_ExplosionTransform;
	public ParticleSystem[]						m_SmokeParticles;
	public GameObject[]							m_HideObjectsOnDeath;


	private Animator							m_Animator;
	private MeleeEnemy							m_MeleeEnemy;
	private BehaviourHandlerWaypointMovement	m_MovementBehaviour;
	private HUDThreatIndicator					m_MeleeIndicator;
	private GameObject							m_Hips;
	/// <summary>
	/// Forced-melee countdown in seconds, also passed to the HUD indicator; only Init sets it back
	/// to 1, so after one forced melee it stays at zero.
	/// </summary>
	private float								m_fMeleeIndicatorTimer = 1.0f;
	
	private enum EState {
		Active,
		Melee,
		Dying,
		Jumping,
	};

	
	private EState		m_eState;
	/// <summary>
	/// Set to 1 on death and reduced by a quarter of delta time, so a dissolve lasts about four
	/// seconds.
	/// </summary>
	private float		m_fDeathTimer;
	/// <summary>
	/// Set by melee commands; while true, the Active state keeps a HUD melee indicator.
	/// </summary>
	private bool		m_bMeleeAllowed;
	/// <summary>
	/// Set by ForceInitiate; Update starts the melee itself once m_fMeleeIndicatorTimer reaches
	/// zero.
	/// </summary>
	private bool		m_bForceMelee;

	/// <summary>
	/// Armed in OnKilled; Update_Dying spawns one explosion and clears it.
	/// </summary>
	private bool		m_explodeOnDeathAnimCompleted;
	/// <summary>
	/// Records that Update_Dying turned colliders off, so Init turns them back on.
	/// </summary>
	private bool		m_disabledColliders;
	private bool		m_bDissolveOnDeath = false;



	//Jump vars
	private Vector3		m_vJumpSrc;
	/// <summary>
	/// Landing point: the next waypoint's path position, shifted sideways by the spawn offset.
	/// </summary>
	private Vector3		m_vJumpDst;
	/// <summary>
	/// Runs from 1 down to 0 over the jump.
	/// </summary>
	private float		m_fJumpTimer;
	/// <summary>
	/// Scales delta time while jumping; at 0.75 a jump takes about 1.33 seconds.
	/// </summary>
	private float		m_fJumpSpeedScale;

	
	public delegate void OnForceMeleeStart();
	/// <summary>
	/// Invoked just before a forced melee calls Player.BeginMelee.
	/// </summary>
	public OnForceMeleeStart OnMeleeForceStart;


	public override AttackableLockType BaseType { 
		get { return AttackableLockType.LargeUnit; } 
	}

	protected override void Init() {
		base.Init();
		m_eState = EState.Active;
		m_MeleeEnemy = GetComponent<MeleeEnemy>();
		m_bMeleeAllowed = false;
		m_bForceMelee = false;
		m_fMeleeIndicatorTimer = 1.0f;

		// Only a present MeleeEnemy is initialised.
		if (m_MeleeEnemy != null) {
			m_MeleeEnemy.Init();
		}
		m_MovementBehaviour = GetComponent<BehaviourHandlerWaypointMovement>();
		// Movement is re-enabled because melee and OnKilled switch it off.
		m_MovementBehaviour.enabled = true;

		BehaviourHandlerAttack behaviourAttack = GetComponent<BehaviourHandlerAttack>();
		if(null != behaviourAttack) { behaviourAttack.enabled = true; }

		m_Hips = SceneUtil.FindChildGameObjectRecursive(gameObject, "Hips");

		// Undo the collider switch-off left by a dissolve death.
		if (m_disabledColliders) {
			m_disabledColliders = false;
			SetColliderEnabledRecursively(transform, true);
		}

		// Restart the smoke that OnKilled stopped.
		SetSmokeState(true);

		// Unhide anything we hid on death
		HideObjectsOnDeath(false);
	}

	// Called after Init at time of spawn
	public override void OnSpawn(Spawner sp) {
		
		base.OnSpawn(sp);
		// The Animator is fetched and enabled here; jumping and dying both drive it.
		m_Animator = GetComponent<Animator>();
		m_Animator.enabled = true;
	}

	public override void OnReturnToPool() {
		base.OnReturnToPool();
	}

	public override void ProcessCommand(WaypointCommand wpComm) {

		base.ProcessCommand(wpComm);
		if (wpComm.eWaypointCommand == EWPCommand.Melee) {
			// The melee mode travels as a float in fCommandParam. The optional MeleeDef comes in
			// oCommandObjParam and the confined-space flag in bCommandObjParam.
			EWPCommandMelee eMelee = (EWPCommandMelee) (int) wpComm.fCommandParam;
			MeleeDef meleeDef = wpComm.oCommandObjParam as MeleeDef;
			// Keep the current MeleeDef while a melee is running.
			if (meleeDef != null && m_eState != EState.Melee) {
				m_MeleeEnemy.SetMeleeDef(meleeDef);
			}
			if (eMelee != EWPCommandMelee.Disable) {
				m_MeleeEnemy.SetConfinedSpace(wpComm.bCommandObjParam);
			}
			if (eMelee == EWPCommandMelee.Enable_CamA) {
				m_bMeleeAllowed = true;
				m_MeleeEnemy.SetRequestedCameraIdx(0);
			}
			if (eMelee == EWPCommandMelee.Enable_CamB) {
				m_bMeleeAllowed = true;
				m_MeleeEnemy.SetRequestedCameraIdx(1);
			}

			if (eMelee == EWPCommandMelee.Enable_CamC) {
				m_bMeleeAllowed = true;
				m_MeleeEnemy.SetRequestedCameraIdx(2);
			}
			if (eMelee == EWPCommandMelee.Disable) {
				m_bMeleeAllowed = false;
			}
			if (eMelee == EWPCommandMelee.ForceInitiate) {
				m_bMeleeAllowed = true;
				m_bForceMelee = true;
			}
		}
		if (wpComm.eWaypointCommand == EWPCommand.Jump) {
			Prepare_Jump(wpComm);
		}

	}

	protected override void Update() {
		float fTimeStep = Time.deltaTime;
		base.Update();

		switch (m_eState) {
		case EState.Active:
		{
			if (m_MeleeEnemy != null && m_MeleeIndicator == null && m_bMeleeAllowed) {
				ReleaseMeleeIndicator();
				m_MeleeIndicator = Game.GetInstance().GetHUD().AllocMeleeIndicator();
				m_MeleeIndicator.OnMeleeIndicatorStart(this, m_MeleeEnemy);
			}
			
			if (m_MeleeIndicator != null || m_bForceMelee == true) {
				//Check to see if we should melee the player
				Player oPlayer = Game.GetInstance().GetPlayer();
				
				// With the timer at its initial 1.0, a forced melee begins about one second after
				// ForceInitiate.
				if (m_bForceMelee) {
					m_fMeleeIndicatorTimer = Mathf.Max(0.0f, m_fMeleeIndicatorTimer - Time.deltaTime);
					if(m_fMeleeIndicatorTimer <= 0.0f) {
						m_bForceMelee = false;
						if(null != OnMeleeForceStart) { OnMeleeForceStart(); }
						oPlayer.BeginMelee(this, m_MeleeEnemy, true);
					}
				}
				if (m_MeleeIndicator != null) {
					m_MeleeIndicator.UpdateState(m_MeleeIndicatorAttach.transform.position, m_fMeleeIndicatorTimer);
				}

				// Once the player is fighting this enemy, path movement stops until EndMelee.
				if (oPlayer.GetMeleeOpponent() == (AttackableObject) this) {
					m_MovementBehaviour.enabled = false;
					m_eState = EState.Melee;
				}
				else if (!m_bMeleeAllowed && m_MeleeIndicator != null) {
					m_MeleeIndicator.OnThreatEnded();
					m_MeleeIndicator = null;
				}
			}
			break;
		}
		case EState.Melee:
		{
			// Nothing runs per frame here; the exit is through EndMelee.
			break;
		}
		case EState.Dying:
		{
			Update_Dying(fTimeStep);
			break;
		}
		case EState.Jumping:
		{
			Update_Jumping();
			break;
		}
		}
	}

	public void EndMelee() {
		// A death during melee goes through OnKilled while the state is still Melee. No "Dead"
		// trigger is set then, and m_ExplodeAfterMeleeDeath chooses between explosion and
		// dissolve.
		if (IsDead()) {
			OnKilled(null);
		}
		else {
			m_eState = EState.Active;
			m_MovementBehaviour.enabled = true;
		}
	}

	protected override void OnDisable()
	{
		// Hand the indicator back to the HUD whenever this component is disabled.
		ReleaseMeleeIndicator();
		base.OnDisable();
	}

	void ReleaseMeleeIndicator()
	{
		if (m_MeleeIndicator != null) {
			m_MeleeIndicator.OnThreatEliminated();
			m_MeleeIndicator = null;
		}
	}

	void Update_Dying(float fTimeStep) {
		bool bExploding = false;
		if (m_ExplodeAfterDeathAnim) {
			// While the death animation is transitioning or unfinished, every step below is held
			// back except the despawn check.
			if (m_Animator.IsInTransition(0)) {
				bExploding = true;
			}
			else if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
				bExploding = true;
			}
		}

		if (!bExploding) {
			// A 0.25 factor takes the timer from 1 to 0 in four seconds, while _DissolveAmount
			// rises from 0 to 1.
			m_fDeathTimer -= Time.deltaTime * 0.25f;

			if (m_bDissolveOnDeath) {
				if (!m_disabledColliders) {
					m_disabledColliders = true;

					SetColliderEnabledRecursively(transform, false);
				}
				m_Materials.UseInstancedMaterials();
				m_Materials.SetShaderVariant("_Dissolve");
				m_Materials.SetFloat("_DissolveAmount", 1.0f - m_fDeathTimer);
			} else if (null != m_ExplosionPrefab) {
				// An explosion prefab without a dissolve ends the timer now, so the object
				// despawns this frame.
				m_fDeathTimer = 0f; 
			}
			
			if (m_explodeOnDeathAnimCompleted) {
				
				GameObject explosion = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
				explosion.transform.position = GetExplosionPos();
				explosion.transform.localRotation = Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 0.0f);
				m_explodeOnDeathAnimCompleted = false;
			}
		}
		if (m_fDeathTimer <= 0.0f) {
			DespawnNow();
		}
	}

	private void SetColliderEnabledRecursively(Transform t, bool toggle) {
		// Depth-first over the whole hierarchy, switching the one Collider GetComponent returns on
		// each transform.
		Collider collider = t.GetComponent<Collider>();
		if (collider != null) {
			collider.enabled = toggle;
		}

		for(int i = 0; i < t.childCount; ++i) {
			SetColliderEnabledRecursively(t.GetChild(i), toggle);
		}
	}

	protected virtual void Prepare_Jump(WaypointCommand wpComm) {

		//If there's a waypoint to jump to, calculate the jump values
		if (m_iLastWaypointPassed < m_Spawner.GetWaypoints().Count-1) {
			m_eState = EState.Jumping;
			
			m_vJumpSrc = transform.position;

			SpawnerPathSample oSample = m_Spawner.SampleAtWayPoint(m_iLastWaypointPassed+1);
			// Flattening and normalising the path direction keeps the sideways offset horizontal.
			oSample.vDir.y = 0f;
			oSample.vDir.Normalize();

			m_vJumpDst = oSample.vPos;

			//Apply horizontal spawn position offset
			m_vJumpDst.x += (m_vSpawnOfs.x * oSample.vDir.z * (oSample.fHalfWidth));
			m_vJumpDst.z += (m_vSpawnOfs.x * -oSample.vDir.x * (oSample.fHalfWidth));

			m_fJumpTimer = 1f;
			m_fJumpSpeedScale = 0.75f;

			m_Animator.SetTrigger("Jump");
		}
	}

	void Update_Jumping() {
		// The arc peaks at 35% of the height difference between source and destination, so a jump
		// between equal heights has no arc.
		float fHeight = Mathf.Abs(m_vJumpSrc.y - m_vJumpDst.y) * 0.35f;
		float fTimeStep = Time.deltaTime * m_fJumpSpeedScale;

		m_fJumpTimer -= fTimeStep;
			float fAnimT = 1f - m_fJumpTimer;
			// Example: at progress 0.415, fAnimT is (0.415 - 0.18) / 0.47 = 0.5. The body is
			// halfway across and at the arc's peak, sin(π/2) × fHeight.
			fAnimT = Mathf.Clamp((fAnimT-c_fJumpAnimStartT)/(c_fJumpAnimEndT-c_fJumpAnimStartT), 0f, 1f);
			Vector3 vPos = Vector3.Lerp(m_vJumpSrc, m_vJumpDst, fAnimT);
			vPos.y += Mathf.Sin(fAnimT*Mathf.PI)*fHeight;
			transform.position = vPos;

			Vector3 vFwd = transform.forward;
			Vector3 vDif = m_vJumpDst - m_vJumpSrc;
			vDif.y = 0f;
			float fRot = PTMath.XZAngleBetweenVectors(vFwd, vDif.normalized);

			// Easing by x·|x|: 45° or more of error turns at the full 300° per scaled second, and
			// 22.5° at a quarter of that, 75°.
			float fSteer = Mathf.Clamp(-fRot / 45f, -1f, 1f);
			//	ease-in-out steering curve
			fSteer = fSteer * Mathf.Abs(fSteer);	//x * |x|
			float fDeltaRot = c_fTurnRate * 2.0f * fSteer * fTimeStep;
			transform.Rotate(new Vector3(0.0f, fDeltaRot, 0.0f));

		// From progress 0.65 the position already sits at the destination, so returning to Active
		// lands cleanly.
		if (m_fJumpTimer <= 0f)
			m_eState = EState.Active;
	}

	public override void OnKilled(AttackInfo atk) {
		base.OnKilled(atk);
		ReleaseMeleeIndicator();
		BehaviourHandlerWaypointMovement behaviourMovement = GetComponent<BehaviourHandlerWaypointMovement>();
		BehaviourHandlerAttack behaviourAttack = GetComponent<BehaviourHandlerAttack>();
		if(null != behaviourMovement) { behaviourMovement.enabled = false; }
		if(null != behaviourAttack) { behaviourAttack.enabled = false; }

		Vector3 vExplodePos = GetExplosionPos();
		if (null != m_ExplosionPrefab) {
			// Outside melee, either arm the post-animation explosion or dissolve; during melee,
			// explode now or dissolve. Without a prefab neither happens, and the timer simply runs
			// out.
			if(m_eState != EState.Melee) {

				if (m_ExplodeAfterDeathAnim) {
					m_explodeOnDeathAnimCompleted = true;
				} 
				else {
					m_bDissolveOnDeath = true;
				}
			}
			else if (m_ExplodeAfterMeleeDeath) {
				GameObject explosion = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
				explosion.transform.position = vExplodePos;
				explosion.transform.localRotation = Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 0.0f);
			}
			else {
				m_bDissolveOnDeath = true;
			}
		}

		if (m_DeathDecal != string.Empty) {
			Vector3 vDecalExplodePos = vExplodePos;
			vDecalExplodePos.y += 1.0f;
			DecalManager.SpawnDecal (m_DeathDecal, vDecalExplodePos, Vector3.up, 5.0f);
		}

		Game.GetInstance().GetCameraManager().TriggerSmallShake();
		// The "Dead" trigger is set only for deaths outside melee.
		if (m_eState != EState.Melee) {
			m_Animator.SetTrigger("Dead");
		}
		SetSmokeState(false);
		HideObjectsOnDeath(true);
	
		// The state changes last because the branches above test the state the enemy died in.
		m_eState = EState.Dying;
		m_fDeathTimer = 1.0f;
	}

	Vector3 GetExplosionPos() {
		Vector3	vExplodePos = GetPosition();
		if (m_ExplosionTransform != null) {
			
			vExplodePos = m_ExplosionTransform.position;
			// The ray starts one unit above the explosion transform and reaches 6 units, so it
			// finds default-layer ground down to 5 units below it; on a miss the transform's own
			// position is kept.
			Ray		oRay = new Ray(vExplodePos + Vector3.up, -Vector3.up);
			RaycastHit	oHitInfo = new RaycastHit();
		
			if(Physics.Raycast(oRay, out oHitInfo, 6.0f, 1 << LayerHelper.GetDefaultLayer())) {
				vExplodePos = oHitInfo.point;
			}
		}
		return vExplodePos;
	}

	public override Vector3 GetPosition() {
		// During melee, use the Hips bone's horizontal position with the root's height, so the
		// point follows the animated body.
		if (m_eState != EState.Melee || m_Hips == null) {
			return base.transform.position;
		}

		Vector3 vPos = base.transform.position;
		vPos.x = m_Hips.transform.position.x;
		vPos.z = m_Hips.transform.position.z;
		return vPos;
	}
	
	protected override void OnAttacked_Internal(AttackInfo atk, bool bAllowHitFlash = true, bool ResistancesAlreadyApplied = false, bool ignoreArmorBuff = false) {
		// During melee, hits from other slots get resistances applied here and are capped so they
		// cannot bring HP below 300. For example, HP 350 and damage 120 give 50, and HP 250 gives
		// 0. Outside melee, both override flags are passed as false.
		if (m_eState == EState.Melee && atk.Slot != ItemSlot.Weapon_Melee) {
			ArmorDef.ApplyResistances(atk, this);
			atk.Damage = Mathf.Clamp(atk.Damage, atk.Damage, Mathf.Max(0.0f, m_fCurrentHP - 300.0f));
			base.OnAttacked_Internal(atk, bAllowHitFlash, true, ignoreArmorBuff);
		}
		else {
			base.OnAttacked_Internal(atk, bAllowHitFlash, false, false);
		}
	}

	public HUDThreatIndicator GetMeleeIndicator() { return m_MeleeIndicator; }

	/// <summary>
	/// True while a HUD indicator exists or a melee is running.
	/// </summary>
	public bool IsInMeleeOrMeleeable() {
		if (m_MeleeIndicator != null) {
			return true;
		}

		if (m_eState == EState.Melee) {
			return true;
		}

		return false;
	}

	void SetSmokeState( bool enabled ) {
		if (m_SmokeParticles != null) {
			for(int i = 0; i < m_SmokeParticles.Length; ++i) {
				ParticleSystem particles = m_SmokeParticles[i];
				if (particles != null) {
					if (enabled) {
						particles.Play();
					}
					else {
						particles.Stop();
					}
				}
			}
		}
	}

	/// <summary>
	/// Clear removes the smoke already emitted without stopping the systems.
	/// </summary>
	public void ResetParticlesOnMeleeCameraCut() {
		if (m_SmokeParticles != null) {
			for(int i = 0; i < m_SmokeParticles.Length; ++i) {
				ParticleSystem particles = m_SmokeParticles[i];
				if (particles != null) {
					particles.Clear();
				}
			}
		}
	}

	void HideObjectsOnDeath( bool hidden ) {
		if (m_HideObjectsOnDeath != null) {
			for(int i = 0; i < m_HideObjectsOnDeath.Length; ++i) {
				GameObject go = m_HideObjectsOnDeath[i];
				if (go != null) {
					// Init calls this with false to bring the hidden objects back.
					go.SetActive(!hidden);
				}
			}
		}
	}


};
