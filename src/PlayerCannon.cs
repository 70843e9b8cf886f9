/*
 * Drives the player's primary cannon. While aiming is active it turns toward the target point, and
 * otherwise it eases back to its rest orientation. Shots are pooled projectiles that also trigger
 * optional recoil, heat glow and shell ejection. Each shot spends one charge from a PlayerCooldown
 * that LateUpdate refills over time. Start reads capacity and reload time from the equipped
 * weapon, with defaults when none is equipped. BeginAiming starts the autofire wait, and each shot
 * resets it.
 */
using UnityEngine;

public class PlayerCannon : MonoBehaviour
{
	private const float c_fTrackingSpeed = 8.0f;
	private const float c_fRecenterSpeed = 3.5f;

	public ParticleSystem[] m_MuzzleFlashEffects;
    public MuzzleFlash m_MuzzleFlash;
	public GameObject m_EndOfBarrel;
	public GameObject m_ProjectilePrefab;
	public float m_CooldownDuration;
	public bool m_Autofire = true;
	public float m_AutofireWaitTime = 0.7f;
	public GunBarrelRecoil m_Recoil;
	public GunBarrelHeatGlow m_HeatGlow;
	public ShellEjector m_ShellEjector;
	public AudioClip m_FireSound;
	public AudioClip m_DryFireSound;
	public AudioClip m_AimingSound;

	private bool m_bActive = false;
	protected Vector3 m_vTargetPos;
	protected Vector3 m_vNewPos;
	private Quaternion m_qPrevWorldRot;
	protected PlayerCooldown m_CoolDown = new PlayerCooldown();
	/// <summary>
	/// MaxValue keeps ShouldAutofire false until BeginAiming records a real start time.
	/// </summary>
	private float m_aimStartTime = float.MaxValue;

	public void OnAttach( GameObject playerRoot )
	{
		Player player = playerRoot.GetComponent<Player>();
		if ( player != null )
			player.m_PrimaryCannon = this;

		if ( m_MuzzleFlash != null )
			m_MuzzleFlash.Init();
	}

	/// <summary>
	/// Subclasses override this to allow single-touch use.
	/// </summary>
	public virtual bool AllowSingleTouch
	{
		get
		{
			return false;
		}
	}

	void Start()
	{
        // Get info from the equipped item if it exists
        InventoryItem equippedWeapon = GameData.GetInstance().GetActiveKnightState().GetEquippedItem(ItemSlot.Weapon_Cannon);
        // Without an equipped weapon the cannon holds 3 shots, each taking 9 s to reload.
        int capacity = 3;
        float timePerShot = 9.0f;
        
        if ( equippedWeapon != null )
        {
            capacity = (int)equippedWeapon.GetStats().m_fWeaponCapacity;
            // The stat is in milliseconds, so 1500 becomes 1.5 s per shot.
            timePerShot = (float)equippedWeapon.GetStats().m_fReloadRate / 1000.0f;			// convert ms -> s
        }
		Init(capacity, timePerShot);
	}

	protected virtual void Init( int capacity, float timePerShotReloaded)
	{
		// Charges come back one at a time, and both thresholds are zero.
		m_CoolDown.Init(capacity, timePerShotReloaded, 1, 0.0f, 0.0f);
		m_CoolDown.m_RechargeAudio = "Player_PrimaryAmmoUp";
		// The cooldown uses this transform's position when it plays the recharge sound.
		m_CoolDown.m_Parent = transform;
	}

	private void LateUpdate()
	{
		LateUpdate_Internal( Time.deltaTime );
	}

	void Update()
	{
		float dt = Time.deltaTime;
		if ( m_bActive )
		{
			Quaternion targetRot = Quaternion.identity;
			Vector3 vDirection = m_vTargetPos - transform.position;
			targetRot = Quaternion.LookRotation( vDirection );

			// At 60 fps the factor is about 0.13, so each frame covers that share of the remaining
			// angle; the clamp stops overshoot on long frames.
			float slerpFactor = Mathf.Clamp( dt * c_fTrackingSpeed, 0f, 1f );
			transform.rotation = Quaternion.Slerp( transform.rotation, targetRot, slerpFactor );
		}
		else
		{
			Quaternion targetRot = Quaternion.identity;
			float slerpFactor = Mathf.Clamp( dt * c_fRecenterSpeed, 0f, 1f );
			// Recentering works in local space toward the parent's orientation, and more slowly
			// than tracking.
			transform.localRotation = Quaternion.Slerp( transform.localRotation, targetRot, slerpFactor );
		}

		// The subclass hook runs after the rotation for this frame is applied.
		Update_Internal( dt );
	}

	protected virtual void Update_Internal( float fTimeStep )
	{
	}

	protected virtual void LateUpdate_Internal( float fTimeStep )
	{
		// Process powerup cooldown (recharge automatically)
		m_CoolDown.Process( fTimeStep, true, false );
	}

	public virtual void BeginAiming()
	{
		m_aimStartTime = Time.time;

		PTAudio.GetInstance().Play(m_AimingSound, transform.position, 1.0f, 200.0f, false);
	}

	public bool ShouldAutofire()
	{
		// If aiming starts at t=10 with the default 0.7 s wait, this returns true from t=10.7.
		return m_Autofire && Time.time >= m_aimStartTime + m_AutofireWaitTime;
	}

	public void UpdateAiming( bool bActive, Vector3 vTarget )
	{
		m_bActive = bActive;
		m_vTargetPos = vTarget;
	}

	public virtual void UpdateFiring( bool bFire )
	{
		if ( bFire )
		{
			// The aim point is captured at fire time, so the projectile flies to where the cannon
			// was aiming when it shot.
			m_vNewPos = m_vTargetPos;
			FireShot ();
		}
	}

	protected virtual void FireShot()
	{
		GameObject projectileGO = PTPoolManager.AllocFromPool( m_ProjectilePrefab, PTPoolManager.EObjectType.Projectile);
		Player player = Game.GetInstance ().GetPlayer ();
		Projectile newProjectile = projectileGO.GetComponent<Projectile>();
		// The projectile is launched from the barrel tip toward the captured point, with the
		// player as owner.
		newProjectile.Launch( m_EndOfBarrel.transform.position, m_vNewPos, Vector3.zero, player, Vector3.zero, FactionType.DarkAngel, 0, false, 1.0f);

		PTAudio.GetInstance().Play(m_FireSound, transform.position, 1.0f, 200.0f, false);
		for ( int i = 0; i < m_MuzzleFlashEffects.Length; i++ )
			m_MuzzleFlashEffects[i].Play();

		if ( m_Recoil != null )
			m_Recoil.Trigger();
		if ( m_HeatGlow != null )
			m_HeatGlow.Trigger();
		if ( m_ShellEjector != null )
			m_ShellEjector.Trigger();

		// Nothing here checks for a free charge; ConsumeCharge only clamps the count at zero.
		m_CoolDown.ConsumeCharge ();

		// Don't want this to auto-fire again unless the player taps again
		m_aimStartTime = float.MaxValue;
		Analytics.GetCastedInstance().GetStatsTracker().Count(AnalyticsStatsTracker.ECount.CannonUses);
	}

	public virtual void DryFire()
	{
		PTAudio.GetInstance().Play( "Player_PrimaryFail", transform.position, false );
	}

	public PlayerCooldown GetCooldown()
	{
		return m_CoolDown;
	}

	public virtual void CancelFiring()
	{
	}

	#region HUD Interactions

    public virtual void SetCrosshairState ( bool isActive, Vector2 screenPos, float colorLerp, float overheatFactor = 0, float zoomTimer = -1.0f )
	{
        // Always shows the BattleCannon crosshair; subclasses can override to use another.
        Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.BattleCannon, isActive, screenPos, colorLerp, overheatFactor, zoomTimer, false );
	}

	public virtual void OnEnterPause()
	{
	}
	#endregion
}
