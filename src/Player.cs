/*
 * Drives the player character each frame. While the game is active, Update refreshes spline
 * progress, then runs movement, weapon control, upper-body aiming and facing direction, applies
 * any heal-over-time effect, and switches to Dead once HP reaches zero. LateUpdate then layers the
 * code-driven upper-body rotation on top of the animated pose. Touch presses come in through
 * TouchKit and go, in order, to the screen-tap delegate, the melee player, shield or melee threat
 * indicators, or weapon control. The Normal/Melee/Dead state decides whether shooting is allowed,
 * whether damage is taken and where enemies aim, and key-event handlers change the movement speed
 * or the spline. PlayerAttackBurstTarget pairs an attackable reference with a burst count.
 */
using UnityEngine;
using System.Collections;
using PigeonCoopToolkit.Effects.Trails;

public class Player : AttackableObject
{
    /// <summary>
    /// Nothing in this class moves the state back out of Dead. Melee turns shooting off and makes
    /// enemies aim at the hips.
    /// </summary>
    public enum EPlayerState { Normal, Melee, Dead }
    private const float c_fSteeringTargetDistFowards = 5.0f;

    private Animator m_Animator;
    /// <summary>
    /// Forwards to the weapon control singleton, so it only works once Awake has assigned
    /// m_playerWeaponControl.
    /// </summary>
    public PlayerInputControl InputController { get { return m_playerWeaponControl.InputController; } }
    public PlayerWeaponControl WeaponController { get { return m_playerWeaponControl; } }
    private PlayerMovement m_Movement;
    private MeleePlayer m_MeleePlayer;
    private GameSpline m_CurrentSpline;
    private int m_iSplineStartPoint;
    /// <summary>
    /// Holds the name of the game camera that was active when melee began, so EndMelee can switch
    /// back to it.
    /// </summary>
    private string m_strCamBeforeMelee = string.Empty;
    private bool m_bEnableShooting = true;
    public bool EnableShooting { get { return m_bEnableShooting; } set { m_bEnableShooting = value; } }
    /// <summary>
    /// Distance along the current spline. Each active Update and PlaceOnSpline refresh it, and
    /// GetSplinePosition measures its look-ahead from it.
    /// </summary>
    public float m_fSplineDistance;
    /// <summary>
    /// How far ahead along the spline the look-at point sits when there is no facing target.
    /// </summary>
    public float m_FocusDistAlongSpline = 15.0f;
    /// <summary>
    /// Smoothed upper-body yaw and pitch in degrees. Their targets are clamped to ±120 for yaw and
    /// ±45 for pitch.
    /// </summary>
    private float m_fUpperBodyLocalYRot;
    private float m_fUpperBodyLocalXRot;
    private const float c_fUpperBodyYRotLimit = 120.0f;
    private const float c_fUpperBodyYRotFromAnims = 90.0f;
    private const float c_fUpperBodyXRotLimit = 45.0f;
    /// <summary>
    /// Built by UpdateUpperBody and multiplied onto the animated upper-body rotation in LateUpdate.
    /// </summary>
    private Quaternion m_CodeDrivenUpperBodyRotation = Quaternion.identity;
    public GameObject m_GunCameraAttachPoint;
    public GameObject m_UpperBody;
    public PlayerGun m_SmallGun;
    public PlayerCannon m_PrimaryCannon;
    public PlayerCarapaceWeapon m_CarapaceWeapon;
    public PlayerMeleeWeapon m_MeleeWeapon;
    public PlayerShield m_Shield;
    public PlayerCameraAnimator m_CameraAnimator;
    public SmokePlume[] m_SmokePlumes;
    public float m_UnPauseDelay = 0.25f;
    public const float c_fHeadHeight = 8.0f;
    private GameSplineTracker m_SplineTracker = new GameSplineTracker();
    private bool m_ThreatIndicatorTapAllowed = true;
    /// <summary>
    /// The last rotation applied to the upper body. LateUpdate reapplies it on inactive frames so
    /// the pose holds.
    /// </summary>
    private Quaternion m_prevUpperBodyRotation = Quaternion.identity;
    private GameObject m_Hips;
    private GameObject m_FacingTarget;
    private FootstepAudio m_FootstepAudio;
    /// <summary>
    /// A serialized instance field, so the inspector can override the default of 5 unblocked
    /// blockable hits before the shield hint appears.
    /// </summary>
    public int c_iMaxTimesBlockableHitNotBlocked = 5;
    private int m_iBlockableAttacksMissed;
    /// <summary>
    /// Stores Update's active-state result so LateUpdate takes the same branch in the same frame.
    /// </summary>
    private bool m_updatedThisFrame;

    private TouchKit m_TouchKit;

    private Vector3 m_vLookAtPos = Vector3.zero;
    private Quaternion m_qFacingDir = Quaternion.identity;
    private Vector3 m_vPrevLookAtPos = Vector3.zero;
    private Quaternion m_qPrevFacingDir = Quaternion.identity;
    /// <summary>
    /// SetFacingTarget sets the duration and timer together. UpdateFacingDir counts the timer down
    /// to blend from the saved previous look-at and facing values.
    /// </summary>
    private float m_fFacingTargetBlendDuration;
    private float m_fFacingTargetBlendTimer;
    private EPlayerState m_eState;
    private PlayerWeaponControl m_playerWeaponControl;
    /// <summary>
    /// Set to -0.5 while aiming at a target, then rises by elapsed seconds to at most 1. It is
    /// clamped to 0..1 where it is used, so auto-centering starts about 0.5 s after the target is
    /// lost and reaches full speed about 1 s later.
    /// </summary>
    float m_fAutoCenterBodyRate;

    private bool m_ShieldThreatIndicatorTapAllowed;
    public delegate void OnThreatIndicatorTapped();
    public OnThreatIndicatorTapped OnTapMeleeThreatIndicator;
    public OnThreatIndicatorTapped OnTapShieldThreatIndicator;
    public delegate void OnTappedScreen();
    public OnTappedScreen m_onTapDel;
    public delegate void OnPressWeapon(bool insideLargeFocusCircle);
    public OnPressWeapon OnWeaponPress;
    [SerializeField] GameObject m_dynamicCarapaceTutorialPrefab;

    private void Awake()
    {
        // The performance manager chooses the Rigidbody interpolation mode.
        GetComponent<Rigidbody>().interpolation = PerformanceManager.GetPhysicsInterpolationMode();

        GameData.GetInstance().GetPlayerData().RecalcStats();
        WargearManager.GetInstance().Init(GameData.GetInstance().GetActiveKnightState(), gameObject);

        FindRenderers();
        // Uses the renderers just collected by FindRenderers, so that call must come first.
        m_Materials.Init(Renderers);

        GameFeatures.GetInstance().ResetAllWeaponsAndShield();

        Init();
        Friendly = true;

        // Assigns m_TouchKit. Update reads it on every frame, so this must run before the first
        // Update.
        EnableTouchGestures();

        m_Animator = GetComponent<Animator>();
        m_Movement = new PlayerMovement(this);
        m_MeleePlayer = GetComponent<MeleePlayer>();

        // Enable by default unless a cutscene specifies otherwise.
        m_bEnableShooting = true;

        m_playerWeaponControl = PlayerWeaponControl.GetInstance();
        // The weapon control singleton is bound to this player here. The InputController and
        // WeaponController properties depend on it.
        m_playerWeaponControl.Init(this);

        m_FootstepAudio = GetComponent<FootstepAudio>();

        // May come back null. Melee and death targeting then fall back to the base target point
        // and the transform position.
        m_Hips = SceneUtil.FindChildGameObjectRecursive(gameObject, "Hips");

        // Every smoke plume starts hidden, and null entries in the array are skipped.
        foreach (SmokePlume smokePlume in m_SmokePlumes)
        {
            if (smokePlume != null)
                smokePlume.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Without placement only the stored spline and start point change. The tracker is
    /// re-initialised only inside PlaceOnSpline.
    /// </summary>
    public void SetGameSpline(GameSpline gs, bool bPlaceOnSpline, int iStartPoint = 0)
    {
        m_CurrentSpline = gs;
        m_iSplineStartPoint = iStartPoint;

        if (bPlaceOnSpline)
        {
            PlaceOnSpline(iStartPoint);
        }
    }

    private void Update()
    {
        // Everything below runs only while the game is in its active state. TouchKit is switched
        // on and off to match, so gestures are ignored while the game is inactive.
        bool bUpdatedThisFrame = Game.GetInstance().IsInActiveState();
        m_updatedThisFrame = bUpdatedThisFrame;

        if (m_TouchKit.enabled != bUpdatedThisFrame)
        {
            m_TouchKit.enabled = bUpdatedThisFrame;
        }

        if (!bUpdatedThisFrame)
        {
            return;
        }

        float dt = Time.deltaTime;

        Vector3 vPos = transform.position;
        // The tracker is updated from the position before movement runs, so m_fSplineDistance
        // reflects where the player was at the start of this frame.
        m_SplineTracker.Update(vPos);
        m_fSplineDistance = m_SplineTracker.GetDistance();

        m_Movement.Process(dt);

        m_playerWeaponControl.Process(dt, IsShootingAllowed());

        UpdateUpperBody(dt);
        UpdateFacingDir(dt);

        // Update the player health if the item effect is in the battery
        float fHealtPercentRestorationAmount = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.HealthGainOnKill);
        // Spreads the effect's percentage of initial HP over the effect duration. For example,
        // initial HP 1000, percentage 0.2, duration 10 s and dt 0.02 give 200 × 0.002 = 0.4 HP per
        // frame, or 20 HP per second.
        if (fHealtPercentRestorationAmount > 0.0f)
        {
            ItemEffect itemEffect = ItemEffects.GetInstance().GetEffect(EItemEffectType.HealthGainOnKill);
            float fItemEffectDuration = itemEffect.GetDuration();
            float fFraction = dt/fItemEffectDuration;

            float fHealthPercentageAmount = GetInitialHP() * fHealtPercentRestorationAmount;
            
            float fHealthRestorationAmount = fHealthPercentageAmount*fFraction;

            AddHP(fHealthRestorationAmount);
        }

        // Death is found by checking HP here rather than in OnAttacked. It runs once, because the
        // state becomes Dead.
        if (m_eState != EPlayerState.Dead)
        {
            if (m_fCurrentHP <= 0.0f)
            {
                Game.GetInstance().GetHUD().OnGameOver();
                m_Movement.OnDeath();
                m_eState = EPlayerState.Dead;
                GameData.GetInstance().GetStatTracker().Increment("PlayerDeaths", 1);
                // During melee the anim-driven camera is left in place instead of switching to the
                // death camera.
                if (!IsInMeleeMode())
                {
                    Game.GetInstance().GetCameraManager().SwitchGameCamera("DeathCamera", 3.0f);
                }
                PTAudio.GetInstance().Play("Player_Death", transform.position);
                // Music fades out over 4 s, and the low-pass filter is switched on for both music
                // and sound effects.
                PTMusic.GetInstance().StopCurrentMusic(4.0f);
                PTMusic.GetInstance().EnableLowPassFilter();
                PTAudio.GetInstance().EnableLowPassFilter();
            }
        }
    }

    /// <summary>
    /// Runs after the Animator has posed the skeleton, so the code-driven rotation adds to this
    /// frame's animated pose instead of being overwritten.
    /// </summary>
    public override void LateUpdate()
    {
        base.LateUpdate();

        if (m_updatedThisFrame)
        {
            // Multiplying on the right applies the extra rotation in the upper body's own animated
            // frame.
            m_UpperBody.transform.localRotation = m_UpperBody.transform.localRotation * m_CodeDrivenUpperBodyRotation;
            m_prevUpperBodyRotation = m_UpperBody.transform.localRotation;
        }
        else
        {
            // On inactive frames the stored rotation is restored, which freezes the upper body in
            // its last pose.
            m_UpperBody.transform.localRotation = m_prevUpperBodyRotation;
        }
    }

    private void UpdateUpperBody(float fTimeStep)
    {
        // A busy weapon state keeps aiming going even in Melee or Dead.
        bool bOverrideMotion = (m_playerWeaponControl.State != WeaponControlState.Idle);
        if (m_eState == EPlayerState.Normal || bOverrideMotion)
        {
            Vector3 headOffset = new Vector3(0.0f, c_fHeadHeight, 0.0f);

            // With no facing target and no aim target the look direction is forward, which gives a
            // yaw target of 0.
            Vector3 vLookDir = transform.forward;
            if (m_FacingTarget != null)
            {
                vLookDir = m_FacingTarget.transform.position - (transform.position + headOffset);
            }

            // An aim target takes priority over the facing target.
            if ( m_playerWeaponControl.AimingHasTarget )
            {
                vLookDir = m_playerWeaponControl.AimingTarget - (transform.position + headOffset);

                m_fAutoCenterBodyRate = -0.5f;
            }
            else
            {
                m_fAutoCenterBodyRate = Mathf.Min( 1.0f, m_fAutoCenterBodyRate + fTimeStep );
            }

            // The blend factor is 4.5 × dt while aiming, otherwise 2.25 × dt × clamped rate. At dt
            // 0.02 that is 0.09 per frame while aiming, and 0 for the first half second after
            // losing the target.
            float blendT = fTimeStep * (m_playerWeaponControl.AimingHasTarget ? 4.5f : 2.25f * Mathf.Clamp01(m_fAutoCenterBodyRate));

            // Y Rot
            float fYRot = PTMath.XZAngleBetweenVectors(vLookDir, transform.forward);
            fYRot = Mathf.Clamp(fYRot, -c_fUpperBodyYRotLimit, c_fUpperBodyYRotLimit);
            // Lerping by a per-frame fraction gives an exponential approach to the target that
            // depends on frame rate.
            m_fUpperBodyLocalYRot = Mathf.Lerp(m_fUpperBodyLocalYRot, fYRot, blendT);

            // X Rot
            float fXRot = -Mathf.Atan(vLookDir.y / vLookDir.magnitude) * Mathf.Rad2Deg;
            fXRot = Mathf.Clamp(fXRot, -c_fUpperBodyXRotLimit, c_fUpperBodyXRotLimit);
            m_fUpperBodyLocalXRot = Mathf.Lerp(m_fUpperBodyLocalXRot, fXRot, blendT);
        }
        else
        {
            // Outside Normal with an idle weapon, both angles relax toward zero.
            float blendT = fTimeStep * (2.25f);
            m_fUpperBodyLocalYRot = Mathf.Lerp(m_fUpperBodyLocalYRot, 0f, blendT);
            m_fUpperBodyLocalXRot = Mathf.Lerp(m_fUpperBodyLocalXRot, 0f, blendT);
        }

        // Send Mecanim anim param.
        float fYRotAnimRatio = m_fUpperBodyLocalYRot / c_fUpperBodyYRotLimit;

        // The ratio lies in -1..1 because the yaw targets are clamped to ±120, so a yaw of 60
        // sends 0.5.
        m_Animator.SetFloat("LookDirection", fYRotAnimRatio);

        // Composite gun rot. Also add slight whole body turn.
        m_CodeDrivenUpperBodyRotation = Quaternion.Euler(new Vector3(m_fUpperBodyLocalXRot, 30f * fYRotAnimRatio, 0f));
    }

    /// <summary>
    /// Needs m_CurrentSpline to be set first, as SetGameSpline does. Zeroing the angles stops a
    /// blend from the old pose after the jump.
    /// </summary>
    private void PlaceOnSpline(int iStartPoint)
    {
        m_Movement.PlaceOnSpline(iStartPoint);
        m_SplineTracker.Init(m_CurrentSpline);
        m_SplineTracker.Update(transform.position);
        m_fSplineDistance = m_SplineTracker.GetDistance();

        m_fUpperBodyLocalXRot = 0.0f;
        m_fUpperBodyLocalYRot = 0.0f;
    }

    /// <summary>
    /// Casts a ray from the main camera through the touch point, up to 1000 units, against the
    /// weapon-select layer only.
    /// </summary>
    bool IsTouchOverPlayer( Vector2 vTouchScreenPos )
    {
        Camera mainCamera = CameraManager.GetInstance().GetMainCamera();

        Ray screenRay = mainCamera.ScreenPointToRay(new Vector3(vTouchScreenPos.x, vTouchScreenPos.y, 0f));

        RaycastHit hit;
        if (Physics.Raycast(screenRay, out hit, 1000.0f, LayerHelper.GetWeaponSelectLayer()))
        {
            return true;
        }

        return false;
    }

    private void EnableTouchGestures()
    {
        m_TouchKit = TouchKit.instance;
        // Touch distances are scaled against a 1080-pixel-high design. For 2560×1440 the modifier
        // is 1.333 and the design resolution is 1920×1080.
        m_TouchKit.runtimeDistanceModifier = Screen.height / 1080f;
        m_TouchKit.designTimeResolution = new Vector2(1080f * ((float)Screen.width / (float)Screen.height), 1080f);
        m_TouchKit.initScalers();

        TKArbitrarySwipeRecognizer recognizer = new TKArbitrarySwipeRecognizer(100f);
        // The swipe handler has an empty body, so recognised swipes do nothing.
        recognizer.gestureRecognizedEvent += BeginSwipeAction;
        TouchKit.addGestureRecognizer(recognizer);

        TKPressRecognizer pressRecognizer = new TKPressRecognizer();
        pressRecognizer.gestureRecognizedEvent += OnPress;
        TouchKit.addGestureRecognizer(pressRecognizer);
    }

    private void DisableTouchGestures()
    {
        // Removes every recognizer registered with TouchKit, not only the two added in
        // EnableTouchGestures.
        TouchKit.removeAllGestureRecognizers();
    }

    private void OnPress(TKPressRecognizer rec)
    {
        bool tapIsOverHUD = Game.GetInstance().GetHUD().IsTouchOverHUDButton(rec.touch().position);
        bool tapIsOverLootCrateMessage = LootCrateManager.CheckForTaps(rec.touch().position);

        // Fires for any press not over a HUD button, including presses over a loot crate message
        // and during melee.
        if (m_onTapDel != null && tapIsOverHUD == false)
        {
            m_onTapDel();
        }

        // Melee taps go to the melee player whether or not they are over the HUD.
        if (m_eState == EPlayerState.Melee && m_ThreatIndicatorTapAllowed)
        {
            m_MeleePlayer.OnTap();
        }
        if (tapIsOverLootCrateMessage == false && tapIsOverHUD == false)
        {
            // In melee, presses never reach weapons or threat indicators.
            if (IsInMeleeMode())
                return;

            HUDThreatIndicator ind = null;
            // When threat taps are disabled, ind stays null, so the press falls through to weapon
            // control.
            if (m_ThreatIndicatorTapAllowed)
            {
                ind = Game.GetInstance().GetHUD().CheckForShieldBlockTaps(rec.touch().position);
            }

            // A press over a threat indicator is used by it and does not reach the weapons.
            if (null == ind && IsShootingAllowed())
            {
                if (OnWeaponPress != null)
                {
                    // The tutorial hook is told whether the aim point lies inside the big focus
                    // circle. The weapon still receives the press either way.
                    bool bInsideLargeFocusCircle = TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle(PlayerWeaponControl.GetInstance().GetAimPosition(rec.touch().position, 1.0f), ETutorialBackgroundHoleScale.Big);
                    
                    OnWeaponPress(bInsideLargeFocusCircle);
                    m_playerWeaponControl.OnPress(rec);
                }
                else
                {
                    m_playerWeaponControl.OnPress(rec);
                }
            }
       
            if (null!=ind && ind.m_IsMelee && OnTapMeleeThreatIndicator != null)
            {
                OnTapMeleeThreatIndicator();
            }
            // Every shield indicator tap adds to the blocked-threat stat, even when no delegate is
            // set.
            if (null!=ind && !ind.m_IsMelee)
            {
                GameData.GetInstance().GetStatTracker().Increment("ShieldThreatsBlockedTotalCount", 1);

                if (OnTapShieldThreatIndicator != null)
                {
                    OnTapShieldThreatIndicator();
                }
            }
        }
    }
    
    public bool IsShootingAllowed()
    {
        return (m_eState != EPlayerState.Dead && m_eState != EPlayerState.Melee && m_bEnableShooting);
    }

    private void BeginSwipeAction(TKArbitrarySwipeRecognizer rec)
    {
    }

    /// <summary>
    /// Refused and returns false when dead. The camera name is saved before switching to the
    /// anim-driven camera. Damage to the player is off for the whole melee, and threat taps are
    /// re-allowed so melee taps reach MeleePlayer.
    /// </summary>
    public bool BeginMelee(AttackableObject meleeAttackable, MeleeEnemy meleeEnemy, bool bEnemyForcesMelee = false)
    {
        if (m_eState != EPlayerState.Dead)
        {
            m_MeleeWeapon.SetActive(true, 0.0f);
            m_MeleeWeapon.SwitchToLegacyAnimMode();
            m_bEnableDamage = false;
            m_eState = EPlayerState.Melee;
            m_MeleePlayer.BeginMelee(meleeAttackable, meleeEnemy, bEnemyForcesMelee);
            m_strCamBeforeMelee = Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName;
            Game.GetInstance().GetCameraManager().SwitchGameCamera("AnimDrivenCamera", 0.0f);
            Game.GetInstance().GetHUD().SetMeleeMode(true);
            m_ThreatIndicatorTapAllowed = true;
            return true;
        }
        return false;
    }

    public void EndMelee()
    {
        if (m_eState != EPlayerState.Dead)
        {
            // Damage is switched back on in both branches.
            m_bEnableDamage = true;
            // With HP left the player returns to Normal and the saved camera. Otherwise the player
            // is marked dead here.
            if (GetHP() > 0.0f)
            {
                m_eState = EPlayerState.Normal;
                Game.GetInstance().GetCameraManager().SwitchGameCamera(m_strCamBeforeMelee, 0.0f);
                m_MeleeWeapon.SetActive(false, 3.0f);
                m_MeleeWeapon.SwitchToMecanimMode();
            }
            else
            {
                // The player died
                m_eState = EPlayerState.Dead;
                GameData.GetInstance().GetStatTracker().Increment("PlayerDeaths", 1);
                Game.GetInstance().GetCameraManager().SwitchGameCamera("DeathCamera", 3.0f);
                m_MeleeWeapon.SetActive(false, 0.0f);
            }
            Game.GetInstance().GetHUD().SetMeleeMode(false);
        }
    }

    /// <summary>
    /// Scales damage so HP approaches but never goes below 10% of initial. For example, initial
    /// 100, current 50 and damage 20 give 0.3 - 0.1 = 0.2 and return 4. Damage 45 gives 0.05, which
    /// clamps to 0 and returns 0.
    /// </summary>
    public float Demo_ScaleDamageToKeepMeAlive(float dmgIn)
    {
        float hpAfterDmg = m_fCurrentHP - dmgIn;
        float fHPBeyond0 = Mathf.Clamp01(hpAfterDmg / GetInitialHP());
        float fHPPastAnchor = Mathf.Clamp01(fHPBeyond0 - 0.1f);
        return dmgIn * fHPPastAnchor;
    }

    public override void OnAttacked(AttackInfo atk)
    {
        // Ignores hits while damage is off or dead, hits from the player's own faction, and hits
        // with no attack source.
        if (m_bEnableDamage && atk.SourceFaction != this.Faction && IsDead() == false && atk.Source != AttackSource.NONE)
        {
            // Reduce the incoming damage if the item effect is in the battery
            float fDmgReductionPercentAmount = ItemEffects.GetInstance().GetItemEffectPercentage(EItemEffectType.DamageReduction);
            if (fDmgReductionPercentAmount > 0.0f)
            {
                // A reduction of 0.25 multiplies damage by 0.75. Reductions of 1 or more remove
                // all damage.
                float fDmgAmountAfterReduction = Mathf.Max(0.0f, 1.0f - fDmgReductionPercentAmount);
                atk.Damage = atk.Damage * fDmgAmountAfterReduction;
            }

            if (atk.Blockable && !atk.Blocked)
            {
                // Unblocked blockable hits are counted only while the shield is off cooldown.
                // Every fifth one resets the counter and shows the shield ammo hint for 3 seconds.
                if (!GetShield().IsOnCooldown())
                {
                    ++m_iBlockableAttacksMissed;
                    if (m_iBlockableAttacksMissed >= c_iMaxTimesBlockableHitNotBlocked)
                    {
                        m_iBlockableAttacksMissed = 0;

                        Game.GetInstance().GetHUD().ToggleShieldAmmoHint(true);
                        StartCoroutine(DelayedDisableShieldAmmoHint(3.0f));
                    }
                }
            }

            // The base handler receives the already-reduced damage.
            OnAttacked_Internal(atk, atk.Blockable, false, false);

            // Only allow the dynamic carapace weapon unlock if not first time playing the actual carapace weapon tutorial
            if (GameData.GetInstance().GetPlayerData().GetHasFirstTimeUseCarapaceDynamicTutBeenShown() == false
                && string.IsNullOrEmpty(atk.SourceUnitID) == false
                && GameDataUnlocking.GetLevelCompleted(CoreValues.Get().Tutorials.DynamicCarapaceWeaponAllowFromLvlCompleted)
                && Game.GetInstance().GetPlayer().GetSpecialWeaponCooldown() != null)
            {
                // Runs only until the tutorial flag is set. That happens inside
                // TriggerDynamicCarapaceTutorial, and only when an attacker is found.
                TriggerDynamicCarapaceTutorial(atk.SourceUnitID);
            }

            // Hit Flash!
            if (atk.HitFlash != AttackHitFlash.NONE)
            {
                Game.GetInstance().GetHUD().TriggerHitFlash(atk);
            }

            // Damage vertices
            foreach (Renderer renderer in Renderers)
            {
                if (renderer != null)
                {
                    MeshFilter meshFilter = renderer.gameObject.GetComponent<MeshFilter>();
                    if (meshFilter != null)
                    {
                        VertexAlphaDamage.Apply(meshFilter, atk.HitPos, 2.5f, 0.5f);
                    }
                }
            }
        }
    }

    void TriggerDynamicCarapaceTutorial(string nPCAttackID)
    {
        // If no valid active object with this ID is found, the flag stays clear and the next
        // qualifying hit tries again.
        AttackableObjectReference objRef = AttackableObjectManager.GetFirstActiveObjectRefWithID(nPCAttackID);

        if (objRef != null && objRef.IsValid())
        {
            GameObject hud = (GameObject)Instantiate(m_dynamicCarapaceTutorialPrefab);
            hud.GetComponent<WeaponTutorial>().AttackableObject = objRef.Attackable;
            hud.GetComponent<WeaponTutorial>().Show();

            // Saving the flag means the check in OnAttacked fails from then on, so the tutorial is
            // shown at most once per save.
            GameData.GetInstance().GetPlayerData().SetFirsttimeUseCarapaceDynamicTutShown(true);
            GameData.GetInstance().RequestSaveGame();
        }
    }

    public void WeaponButtonPressed()
    {
        m_playerWeaponControl.WeaponButtonPressed();
    }

    public void SpecialWeaponButtonPressed()
    {
        m_playerWeaponControl.SpecialWeaponButtonPressed();
    }


    public bool IsPrimaryWeaponActive()
    {
        return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.PrimaryCannon;
    }

    public PlayerCooldown GetPrimaryWeaponCooldown()
    {
        // Each cooldown getter returns null when its weapon slot is unassigned. OnAttacked uses
        // that null check for the special weapon.
        return (m_PrimaryCannon == null) ? null : m_PrimaryCannon.GetCooldown();
    }

    public bool IsSpecialWeaponActive()
    {
        return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.CarapaceWeapon;
    }

    public PlayerCooldown GetSpecialWeaponCooldown()
    {
        return (m_CarapaceWeapon == null) ? null : m_CarapaceWeapon.GetCooldown();
    }

    public bool IsStubberWeaponActive()
    {
        return m_playerWeaponControl.SelectedWeapon == SelectedWeaponType.Default;
    }

    public PlayerCooldown GetStubberWeaponCooldown()
    {
        return (m_SmallGun == null) ? null : m_SmallGun.GetCooldown();
    }

    //
    // Sound events
    //
    public void PlaySoundEvent(string clipName)
    {
    }

    //////////////////////////////////
    // *** KEY-EVENTS *** //
    //////////////////////////////////

    public void StartPlayerSprint(object target, string data = "")
    {
        // Key-event handlers share the (target, data) signature and ignore both arguments.
        StartMotion(EPlayerMovementSpeed.Sprint);
    }

    public void StartPlayerRun(object target, string data = "")
    {
        StartMotion(EPlayerMovementSpeed.Run);
    }

    public void StartPlayerPause(object target, string data = "")
    {
        // Unlike the other speed events, Pause calls RequestSpeed directly and leaves the control
        // point's key-event subscription in place.
        GetMovement().RequestSpeed(EPlayerMovementSpeed.Pause);
    }

    public void StartPlayerWalk(object target, string data = "")
    {
        StartMotion(EPlayerMovementSpeed.Walk);
    }

    public void StartPlayerSlowWalk(object target, string data = "")
    {
        StartMotion(EPlayerMovementSpeed.Slow);
    }

    public void SetGameFeaturesData(object target, string data)
    {
        // Expects four booleans in the order stubber, primary cannon, carapace weapon, shield, for
        // example "true,false,true,false". bool.Parse throws on any other text, and fewer than
        // four items throws.
        string[] items = data.Split(','); // Looks like "{0},{1},{2},{3}"

        GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, bool.Parse(items[0]));
        GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, bool.Parse(items[1]));
        GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, bool.Parse(items[2]));
        GameFeatures.GetInstance().SetShieldAvailability(bool.Parse(items[3]));
    }

    public void SwitchSpline(object target, string splineID = "")
    {
        // The responder at the furthest passed control point is unsubscribed even when splineID is
        // not found and the spline stays unchanged.
        GameSplineControlPoint controlPoint = m_CurrentSpline.GetControlPoint(GetFurthestSplinePointPassed());
        KeyEventResponder responder = controlPoint.GetKeyEventResponder();
        KeyEventManager.GetInstance().GetListenerByID(responder.GetListenerID()).MarkUnsubscribe(responder, m_sKeyEventRefID);

        if (GameSpline.SplinesList.ContainsKey(splineID))
        {
            GameSplineControlPoint oldControlPoint = m_CurrentSpline.GetControlPoint(GetFurthestSplinePointPassed());
            GameSpline newSpline = GameSpline.SplinesList[splineID];
            GameSplineControlPoint newControlPoint = newSpline.GetControlPoint(0);
            // Moves the new spline's first control point onto the old one, so the new spline
            // starts where the old one was left. This changes the shared spline data.
            newControlPoint.m_vPos = oldControlPoint.m_vPos;
            SetGameSpline(newSpline, true, 0);
        }
    }

    private void StartMotion(EPlayerMovementSpeed speed)
    {
        // Unsubscribes this player's responder at the current control point before requesting the
        // new speed.
        KeyEventResponder responder = m_CurrentSpline.GetControlPoint(GetFurthestSplinePointPassed()).GetKeyEventResponder();
        if (string.IsNullOrEmpty(responder.GetListenerID()) == false) // for some reason this function could be called when responder id is null or empty
        {
            KeyEventManager.GetInstance().GetListenerByID(responder.GetListenerID()).MarkUnsubscribe(responder, m_sKeyEventRefID);
        }
        GetMovement().RequestSpeed(speed);
    }

    public override Vector3 GetLocalTargetPoint()
    {
        if (m_eState == EPlayerState.Melee && m_Hips != null)
        {
            // We are in melee mode, and are attempting to be targeted by an enemy. In
            // this mode, we want to make the enemies only target the "core" of the
            // player, not the limbs.
            Vector3 toReturn = Random.insideUnitSphere;
            // Picks a random point in an ellipsoid around the hips. X spans ±0.25 × radius, Z
            // spans ±0.125 × radius, and Y spans 0.5 to 1.0 × height, so height 10 gives Y between
            // 5 and 10.
            toReturn.x *= (ApproxRadius * 0.25f);
            toReturn.z *= (ApproxRadius * 0.125f);
            toReturn.y *= (ApproxHeight * 0.25f);
            toReturn.y += (ApproxHeight * 0.75f);
            toReturn.x += (m_Hips.transform.localPosition.x);
            toReturn.z += (m_Hips.transform.localPosition.z);
            return toReturn;
        }

        // Call the base version for default behavior.
        return base.GetLocalTargetPoint();
    }

    public override Vector3 GetPosition()
    {
        AttackableObject validAttackable = null;

        // In Melee or Dead with hips found, X and Z follow the animated hips while Y stays at the
        // root, so targets track the body's movement.
        if (m_eState == EPlayerState.Melee && m_Hips != null)
        {
            validAttackable = this;
        }
        else if (m_eState == EPlayerState.Dead && m_Hips != null)
        {
            validAttackable = this;
        }

        if (validAttackable != null)
        {
            Vector3 toReturn = transform.position;
            Vector3 hipsPosition = m_Hips.transform.position;
            toReturn.x = hipsPosition.x;
            toReturn.z = m_Hips.transform.position.z;

            return toReturn;
        }
        else
        {
            return transform.position;
        }
    }

    public EPlayerState GetState() { return m_eState; }

    public Transform GetTransform() { return transform; }
    public PlayerMovement GetMovement() { return m_Movement; }
    public Vector3 GetSplinePosition(float fDistanceAhead)
    {
        float fLookAheadDist = m_fSplineDistance + fDistanceAhead;
        // Samples the current spline at the tracked distance plus the requested look-ahead.
        GameSplineSample ss = m_CurrentSpline.SampleAtDistance(fLookAheadDist);

        return ss.vPos;
    }

    public AttackableObject GetMeleeOpponent() { return m_MeleePlayer.GetOpponent(); }
    public Vector3 GetGunCameraPosition() { return m_GunCameraAttachPoint.transform.position; }
    public GameSpline GetSpline() { return m_CurrentSpline; }
    public int GetSplineStartPoint() { return m_iSplineStartPoint; }
    public GameSplineTracker GetSplineTracker() { return m_SplineTracker; }
    public int GetFurthestSplinePointPassed() { return m_SplineTracker.GetFurthestControlPointPassed(); }
    public bool HasPassedLastCheckpoint() { return m_SplineTracker.PassedLastCheckpoint(); }
    public bool IsMovingQuickly() { return m_Movement.IsMovingQuickly(); }
    public Animator GetAnimator() { return m_Animator; }
    public float GetHealthBarFillValue()
    {
        // Floored at 0, so negative HP shows an empty bar; for example, -20 / 100 gives 0.
        return Mathf.Max(0.0f, m_fCurrentHP / m_fInitialHP);
    }
    public float GetEnemyHealthBarFillValue()
    {
        AttackableObject enemy = GetMeleeOpponent();
        // Needs a melee opponent, so it is only meaningful during melee.
        return Mathf.Max(0.0f, enemy.GetHP() / enemy.GetInitialHP());
    }
    /// <summary>
    /// Based only on state, so HP at or below zero counts as dead only after Update or EndMelee has
    /// set Dead.
    /// </summary>
    public override bool IsDead() { return m_eState == EPlayerState.Dead; }
    public MeleePlayer GetMeleePlayer() { return m_MeleePlayer; }
    public PlayerShield GetShield() { return m_Shield; }
    public PlayerGun GetGun() { return m_SmallGun; }
    public PlayerCannon GetCannon() { return m_PrimaryCannon; }
    public PlayerCameraAnimator GetCameraAnimator() { return m_CameraAnimator; }
    public bool IsInMeleeMode() { return m_eState == EPlayerState.Melee; }
    
    public float InvMeleeTimeScale() { return m_MeleePlayer.InvMeleeTimeScale(); }

  
    /// <summary>
    /// A positive blend time saves the current look-at and facing so UpdateFacingDir blends away
    /// from them. Zero or a negative time switches at once, and null goes back to the spline
    /// look-ahead.
    /// </summary>
    public void SetFacingTarget(GameObject t, float fBlendTime)
    {
        m_FacingTarget = t;
        if(fBlendTime > 0f)
        {
            m_fFacingTargetBlendDuration = fBlendTime;
            m_fFacingTargetBlendTimer = fBlendTime;
            m_qPrevFacingDir = m_qFacingDir;
            m_vPrevLookAtPos = m_vLookAtPos;
        }
    }

    public Vector3 GetFacingTarget()
    {
        return m_vLookAtPos;
    }
    public Quaternion GetFacingDir()
    {
        return m_qFacingDir;
    }

    public void UpdateFacingDir(float fTimeStep)
    {
        if (m_FacingTarget == null)
        {
            m_vLookAtPos = GetSplinePosition(m_FocusDistAlongSpline);
            m_qFacingDir = transform.rotation;
        }
        else
        {
            m_vLookAtPos = m_FacingTarget.transform.position;
            m_qFacingDir = Quaternion.LookRotation(m_FacingTarget.transform.position - transform.position);
        }
        // t falls from 1 to 0 as the timer runs down, and the lerp weights the previous value by
        // smoothstep(t). With duration 1 and timer 0.5 the result is halfway. The timer may end
        // slightly below zero, which stops the blend.
        if(m_fFacingTargetBlendTimer > 0f)
        {
            float t = m_fFacingTargetBlendTimer / m_fFacingTargetBlendDuration;
            float s = Mathf.SmoothStep(0, 1, t);
            m_vLookAtPos = Vector3.Lerp(m_vLookAtPos, m_vPrevLookAtPos, s);
            m_qFacingDir = Quaternion.Slerp(m_qFacingDir, m_qPrevFacingDir, s);
            m_fFacingTargetBlendTimer -= fTimeStep;
        }
    }

    public void Toggle(bool enabled)
    {
        // While inactive, Update and LateUpdate do not run.
        gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Controls both the melee taps and the shield threat lookup in OnPress.
    /// </summary>
    public void SetThreatIndicatorTapEnabled(bool enabled) { m_ThreatIndicatorTapAllowed = enabled; }

    private IEnumerator DelayedDisableShieldAmmoHint(float delay)
    {
        // WaitForSeconds uses scaled time, so the hint stays longer while time is slowed.
        yield return new WaitForSeconds(delay);
        Game.GetInstance().GetHUD().ToggleShieldAmmoHint(false);
    }

    public FootstepAudio GetFootStepAudio() { return m_FootstepAudio; }

    public bool HasPowerFist( )
    {
        return m_MeleeWeapon.IsPowerFist();
    }
}

/// <summary>
/// Container class for weapon attack targets during a burst attack
/// </summary>
public class PlayerAttackBurstTarget
{
    /// <summary>
    /// objRef must have a non-null Attackable, because RefID is taken from its name at construction
    /// and keeps that name.
    /// </summary>
    public PlayerAttackBurstTarget(AttackableObjectReference objRef, int numBursts)
    {
        m_objRef = objRef;
        m_numBursts = numBursts;
        m_refID = m_objRef.Attackable.name;
    }

    private AttackableObjectReference m_objRef;
    public AttackableObjectReference AttackRef
    {
        get
        {
            return m_objRef;
        }
    }

    private int m_numBursts;
    public int NumBursts
    {
        get
        {
            return m_numBursts;
        }
        set
        {
            m_numBursts = value;
        }
    }

    private string m_refID;
    public string RefID
    {
        get
        {
            return m_refID;
        }
    }

    /// <summary>
    /// Asks the attackable for its position each time. For the player this follows the hips during
    /// melee or death.
    /// </summary>
    public Vector3 GetPosition()
    {
        return m_objRef.Attackable.GetPosition();
    }
}
