/*
 * Drives the in-game HUD. LateInit must run first: it makes the screen visible, sets root alpha
 * from HideHUD, takes the HUD camera, picks the cooldown widget for each weapon from the saved
 * subtypes and hides prologue-excluded panels. After that, Update runs each frame: it swaps the
 * gameplay and letterboxed roots by cinematic state, feeds the player's cooldowns, health and
 * buffs to their widgets, fires a delayed health-bar warning and fades the weapon-disabled
 * notices. Crosshairs, indicators, floating and combat text and objectives are allocated from
 * PTPoolManager under parent objects, and Reset destroys them. Screen-to-canvas conversion is
 * shared by crosshair placement and shield-tap checks.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Video;

public class HUD : PTUIScreen {

	/// <summary>
	/// Each value is cast to int to index m_CrosshairTemplates, so that array must follow this
	/// order, MachineGun at 0 through GatlingCannon at 3.
	/// </summary>
	public enum ECrosshairType
	{
		MachineGun,
		BattleCannon,
		LockOn,
		GatlingCannon,
	}

	public TextMeshProUGUI	m_HUDDebugText;

	public TextMeshProUGUI	m_MeleeDebugPlayerDmg;
	public TextMeshProUGUI	m_MeleeDebugEnemyDmg;
	public TextMeshProUGUI	m_MeleeDebugDifficulty;
	public TextMeshProUGUI	m_MeleeDebugCam;

	//Root of the actual on-screen hud elements
	public GameObject		m_HUDRoot_Gameplay;
	public GameObject		m_HUDRoot_Letterboxed;
	public GameObject		m_HUDRoot_Dialogue;

	public GameObject[]		m_CrosshairTemplates;
	public GameObject		m_CrosshairParent;

	public GameObject		m_ScoreboxRoot;
	public GameObject		m_TimerRoot;
	public GameObject		m_ShieldChargesRoot;
	public GameObject		m_PlayerHealthRoot;

	public HUDThreatIndicator	m_ThreatIndicatorTemplate;
	public HUDThreatIndicator	m_MeleeIndicatorTemplate;
	public HUDFloatingText		m_FloatingTextTemplate;
	public HUDLockedTarget		m_LockedTargetTemplate;
	/// <summary>
	/// Parent shared by threat, melee and locked-target indicators, floating text and combat text;
	/// Reset clears it and shield-tap checks scan its children.
	/// </summary>
	public GameObject		m_ThreatIndicatorParent;

	public HUDCombatText	m_CombatTextTemplate;
	public GameObject		m_CombatTextParent;

	public CanvasScaler		m_CanvasScaler;

	public GameObject		m_WeaponButtonsRoot;
	public HUDCooldownSet	m_CannonCooldowns;
	public HUDCooldownSet	m_CarapaceCooldowns;
	public HUDCooldownSet	m_StubberCooldowns;
	public HUDCooldown		m_ShieldCooldown;

	public HUDHealthBar			m_HealthBar;
	public HUDEnemyHealthBar	m_EnemyHealthBar;
	public HUDFloatingHealthBars	m_FloatingHealthBars;

	public GameObject			m_MeleeIndicatorsRoot;
	public HUDMeleeTimingIndicator	m_MeleeTimingIndicator;

	public HUDObjective[]	m_ObjectiveTemplates;
	public GameObject		m_ObjectivesRoot;

	public HUDCheckpointNotification m_CheckpointNotification;

	public HUDMissionDialog	m_DialogPopups;
	public HUDBuffBar		m_BuffBar;

	public HUDPause			m_PauseBtn;

	/// <summary>
	/// Set from the screen manager's background camera in LateInit; IsTouchOverHUDButton needs it
	/// set.
	/// </summary>
	Camera					m_HUDCamera;

	/// <summary>
	/// At most one crosshair is tracked; SetCrosshairState allocates it on activation and drops it
	/// on deactivation.
	/// </summary>
	BaseCrosshair			m_CurrentCrosshair		 = null;

	/// <summary>
	/// Null when the set's weapon subtype is None, as HUDCooldownSet.SelectWeapon returns; Update
	/// skips null widgets.
	/// </summary>
	HUDCooldown				m_CannonWeaponCooldown	 = null;
	HUDCooldown				m_CarapaceWeaponCooldown = null;
	HUDCooldown				m_StubberWeaponCooldown  = null;

	public GameObject		m_TryOtherWeaponsPanel = null;
	public GameObject		m_WeaponOverHeatingPanel = null;
	public GameObject		m_ShieldAmmoHint = null;
	public GameObject		m_cutsceneWeaponsDisabled;
	public GameObject		m_meleeWeaponsDisabled;
	/// <summary>
	/// Seconds left on the weapon-disabled notices; both trigger methods set it to 3 and Update
	/// counts it down in unscaled time.
	/// </summary>
	float m_weaponDisabledInfoTimer;

	/// <summary>
	/// One-shot health-bar warning, decided in LateInit and fired by Update after the delay below,
	/// outside cinematics.
	/// </summary>
	bool m_needToFlashHealthbar;
	float m_minTimeBeforeHealthBarWarning;
	/// <summary>
	/// Last cinematic state; Update keeps it unchanged while the level is ending.
	/// </summary>
	bool m_bCinematic = false;

	/// <summary>
	/// When false, CheckForShieldBlockTaps still returns melee indicators but no others.
	/// </summary>
	bool m_AllowedToBlockShield = true;

	void Awake()
	{
		// Templates start hidden; AddObjective clones them and calls Activate on each clone.
		foreach(HUDObjective objective in m_ObjectiveTemplates)
		{
			objective.gameObject.SetActive(false);
		}
	}

	public void LateInit()
	{
		gameObject.SetActive(true);

		CanvasGroup hudGameplay		= m_HUDRoot_Gameplay.GetComponent<CanvasGroup>();
		CanvasGroup hudLetterboxed	= m_HUDRoot_Letterboxed.GetComponent<CanvasGroup>();
		CanvasGroup hudDialogue		= m_HUDRoot_Dialogue.GetComponent<CanvasGroup>();

		// HideHUD hides the three roots through alpha only; they stay active.
		float alpha = (!GameData.GetInstance().HideHUD) ? 1.0f : 0.0f;

		hudGameplay.alpha	= alpha;
		hudLetterboxed.alpha= alpha;
		hudDialogue.alpha	= alpha;

		m_HUDCamera = PTUIScreenManager.GetBackgroundCamera();

		// Starts out of melee, so weapon buttons show and melee indicators are hidden.
		SetMeleeMode(false);

		PlayerStats stats = GameData.GetInstance().GetPlayerData().GetStats();
		// Each set shows the widget for the saved subtype; a None subtype hides the set and yields
		// null.
		m_CannonWeaponCooldown = m_CannonCooldowns.SelectWeapon( stats.m_cannonSubtype );
		m_CarapaceWeaponCooldown = m_CarapaceCooldowns.SelectWeapon(stats.m_carapaceSubtype);
		m_StubberWeaponCooldown = m_StubberCooldowns.SelectWeapon(stats.m_gunSubtype);

		AudioBankSetup sound = GetComponent<AudioBankSetup>();
		if (sound != null)
			sound.Initialize();

		// The prologue hides score, timer, shield charges and player health.
		bool prologueActive = GameData.GetInstance().IsPrologueActive();
		m_ScoreboxRoot.SetActive(!prologueActive);
		m_TimerRoot.SetActive(!prologueActive);
		m_ShieldChargesRoot.SetActive(!prologueActive);
		m_PlayerHealthRoot.SetActive(!prologueActive);

		//check if it can occur and if, start timer to punish player if not done within tome time
		m_needToFlashHealthbar = CheckIfNeedToFlashHealthBar();

		//while level loading the warning does not fade, so let it start after 2 seconds
		m_minTimeBeforeHealthBarWarning = 2.0f;
	}

	public void Reset()
	{
		DespawnPoolableChildren( m_ThreatIndicatorParent );
		DespawnPoolableChildren( m_CrosshairParent );
		DespawnPoolableChildren( m_CombatTextParent );
		// True here, so only active pooled children of the objectives root are destroyed and
		// inactive ones stay.
		DespawnPoolableChildren( m_ObjectivesRoot, true );

		m_DialogPopups.Reset();
		m_HealthBar.Reset();
		m_EnemyHealthBar.Reset();
		m_BuffBar.Reset();
		m_FloatingHealthBars.Reset();

		// A reset always returns to weapon-button mode.
		SetMeleeMode( false );
	}

	public void Update()
	{
		//don't want to update the hud when were not playing;

		Player player = Game.GetInstance().GetPlayer();

		// With no player there is nothing to feed the widgets, so the HUD keeps its last state.
		if ( player == null )
			return;

		// While the level ends, the last cinematic state is kept so the roots don't switch over.
		if( !Game.GetInstance().GetLevelManager().IsLevelEnding() )
		{	
			m_bCinematic = IsCinematicViewActive();
		}

		// The letterbox root shows exactly when cinematic and the gameplay root exactly when not;
		// the comparisons keep SetActive from running every frame.
		if (m_HUDRoot_Letterboxed.activeSelf != m_bCinematic)
		{
			m_HUDRoot_Letterboxed.SetActive(m_bCinematic);
		}

		//so, this is odd. but the Video Player will start playing plausibly 
		//sometime in the future. where we disable the rest of the hud.
		if (m_HUDRoot_Gameplay.activeSelf == m_bCinematic)
		{
			m_HUDRoot_Gameplay.SetActive(!m_bCinematic);
		}

		// Cooldown widgets can be null when a weapon subtype is None.
		if (m_CannonWeaponCooldown != null)
			m_CannonWeaponCooldown.Process(player.GetPrimaryWeaponCooldown());

		if (m_CarapaceWeaponCooldown != null)
			m_CarapaceWeaponCooldown.Process(player.GetSpecialWeaponCooldown());

		if (m_StubberWeaponCooldown != null)
			m_StubberWeaponCooldown.Process(player.GetStubberWeaponCooldown());

		m_ShieldCooldown.Process( player.GetShield().GetCooldown());

		m_HealthBar.Process( player );
		m_EnemyHealthBar.Process();
		m_BuffBar.Process( Time.deltaTime );

		//need to trigger flash after damage file done
		if (m_minTimeBeforeHealthBarWarning > 0.0f)
		{
			// Scaled time, so the two-second delay from LateInit stalls while timeScale is zero.
			m_minTimeBeforeHealthBarWarning -= Time.deltaTime;
		}
		// During a cinematic the warning stays pending and fires once afterwards, then is cleared.
		if (m_needToFlashHealthbar && !m_bCinematic && m_minTimeBeforeHealthBarWarning <= 0.0f)
		{
			m_HealthBar.TriggerWarningFlash();
			m_needToFlashHealthbar = false;
		}

		//update floating health bar enemy - we do it here because they can be sucked into cutscene before death and would not be spawned then
		AttackableObjectReference currentEnemyForHealthBar = AttackableObjectManager.GetCurrentEnemyForHealthBar();
		// Re-activated every frame while there is a current enemy, not only when it appears.
		if (currentEnemyForHealthBar != null )
		{
			m_FloatingHealthBars.ActivateBar(currentEnemyForHealthBar);
		}

		if (m_weaponDisabledInfoTimer > 0.0f)
		{
			// Unscaled time, so the fade still runs while timeScale is zero.
			m_weaponDisabledInfoTimer -= Time.unscaledDeltaTime;

			// In the last second the alpha equals the time left, e.g. 0.4 s left gives alpha 0.4;
			// the first child fades along with the root.
			if (m_weaponDisabledInfoTimer <= 1.0f)
			{
				if (m_meleeWeaponsDisabled.activeSelf)
				{
					m_meleeWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
					m_meleeWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
				}
				if (m_cutsceneWeaponsDisabled.activeSelf)
				{
					m_cutsceneWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
					m_cutsceneWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(m_weaponDisabledInfoTimer);
				}
			}
			// Both notices hide together because they share one timer.
			if (m_weaponDisabledInfoTimer <= 0.0f)
			{
				m_meleeWeaponsDisabled.SetActive(false);
				m_cutsceneWeaponsDisabled.SetActive(false);
			}
		}
	}

	public void TriggerHitFlash( AttackInfo atk )
	{
		m_HealthBar.TriggerHitFlash( atk );
	}

	/// <summary>
	/// Ranks integrity against MH, the midpoint of TFP and MH, and TFP, in that order; e.g. with MH
	/// 30 and TFP 70 the midpoint is 50, so an integrity of 40 gives 2. Only whether the rank is
	/// above zero is returned.
	/// </summary>
	bool CheckIfNeedToFlashHealthBar()
	{
		float structuralIntegrity = GameData.GetInstance().GetPlayerData().GetStructuralIntegrity();
		int peakDamage = 0;
		if (structuralIntegrity < CoreValues.Get().StrInt.MH)
		{
			peakDamage = 3;
		}
		else if (structuralIntegrity < (CoreValues.Get().StrInt.TFP + CoreValues.Get().StrInt.MH) * 0.5f)
		{
			peakDamage = 2;
		}
		else if (structuralIntegrity < CoreValues.Get().StrInt.TFP)
		{
			peakDamage = 1;
		}

		//but not in an active challenge
		if (GameData.GetInstance().IsPeriodicChallengeActive())
			peakDamage = 0;

		return peakDamage > 0;
	}

	public void SetMeleeMode(bool bEnable)
	{
		// Debug texts are set only when entering melee; leaving melee leaves them as they are.
		if (bEnable) {
			bool bDebugText = GameData.GetInstance().MeleeDebugTextEnabled;
			m_MeleeDebugPlayerDmg.gameObject.SetActive(bDebugText);
			m_MeleeDebugEnemyDmg.gameObject.SetActive(bDebugText);
			m_MeleeDebugDifficulty.gameObject.SetActive(bDebugText);
			m_MeleeDebugCam.gameObject.SetActive(bDebugText);
		}

		m_MeleeIndicatorsRoot.SetActive(bEnable);
		// Weapon buttons and melee indicators are always opposite after this call.
		m_WeaponButtonsRoot.SetActive(!bEnable);
	}
	/// <summary>
	/// Toggles only the melee indicators and leaves the weapon buttons alone.
	/// </summary>
	public void ToggleMeleeBar(bool bEnabled)
	{
		m_MeleeIndicatorsRoot.SetActive(bEnabled);
	}

	public void InitMeleeTimingIndicator(bool bEnemyFirstStrike, float fNormalizedHitWindowSize, float fNormalizedCritWindowSize)
	{
		m_MeleeTimingIndicator.Init(bEnemyFirstStrike, fNormalizedHitWindowSize, fNormalizedCritWindowSize);
	}

	public void UpdateMeleeTimingIndicator(float fNormalisedTimeOffset)
	{
		m_MeleeTimingIndicator.SetState(fNormalisedTimeOffset);
	}

	public void SetMeleeTimingIndicatorResult(EMeleeOutcomeType outcome)
	{
		m_MeleeTimingIndicator.SetOutcome(outcome);
	}

	public void SetDetailedMeleeDescriptionActive(bool bEnabled)
	{
		m_MeleeTimingIndicator.SetDetailedMeleeDescriptionActive(bEnabled);
	}

	/// <summary>
	/// Loops by index while destroying: Destroy is deferred to the end of the frame, so childCount
	/// and the indices stay valid. Children without PTPoolable are skipped.
	/// </summary>
	void DespawnPoolableChildren( GameObject parent, bool bOnlyEnabledObjects = false )
	{
		for( int i = 0; i < parent.transform.childCount; i++ )
		{
			PTPoolable pooled = parent.transform.GetChild(i).GetComponent<PTPoolable>();
			if( pooled != null && ( !bOnlyEnabledObjects || pooled.gameObject.activeSelf ) )
			{
				Destroy( pooled.gameObject );
			}
		}
	}

	public bool IsTouchOverHUDButton( Vector2 vTouchScreenPos )
	{
		// True only if a collider on the HUD layer lies within 1000 units along the ray from the
		// HUD camera.
		Ray ray = m_HUDCamera.ScreenPointToRay( new Vector3( vTouchScreenPos.x, vTouchScreenPos.y, 0.0f ) );
		if( Physics.Raycast( ray, 1000.0f, LayerHelper.HUDLayerMask() ) )
		{
			return true;
		}

		return false;
	}

	public void PauseButtonPressed()
	{
		Game.GetInstance().PauseButtonPressed();
	}

	public bool PauseButtonEnabled()
	{
		return m_PauseBtn.IsEnabled();
	}

	public void SetDebugText( string strDebug )
	{
		m_HUDDebugText.text = strDebug;
		m_HUDDebugText.gameObject.SetActive( true );
	}

	/// <summary>
	/// eType picks a template only when no crosshair is current, so a type change needs a
	/// deactivating call first. Charges always come from the primary weapon, whatever the type.
	/// </summary>
	public void SetCrosshairState( ECrosshairType eType, bool bActive, Vector2 vScreenPos, float fColorLerp = 0, float fOverheatFactor = 0, float fZoomTimer = -1, bool deactivateImmediatly = false )
	{
		//numcharges
		Player player = Game.GetInstance().GetPlayer();
		int charges = player.GetPrimaryWeaponCooldown().GetNumCharges();
		bool hasCharges = charges > 0;

		// MachineGun gets the reloading key and every other type the no-ammo key.
		string reloadString = (eType != ECrosshairType.MachineGun) ? "STRHUD_NO_AMMO" : "STRHUD_RELOADING";

		if ( !bActive )
		{
			if (m_CurrentCrosshair)
			{
				//activate charged ammo display
				m_CurrentCrosshair.SetState( false, Vector2.zero, hasCharges, fColorLerp, fOverheatFactor, fZoomTimer, reloadString, deactivateImmediatly );
				// Dropping the reference makes the next activation allocate a fresh crosshair from
				// the pool.
				m_CurrentCrosshair = null;
			}
		}
		else
		{
			if (m_CurrentCrosshair == null)
			{
				m_CurrentCrosshair = PTPoolManager.AllocFromPool( m_CrosshairTemplates[(int)eType] ).GetComponent<BaseCrosshair>();
				m_CurrentCrosshair.transform.SetParent( m_CrosshairParent.transform, false );
				m_CurrentCrosshair.transform.localScale = Vector3.one;
				m_CurrentCrosshair.gameObject.SetActive( true );
			}
			// Unity's object bool, which is also false for a destroyed crosshair.
			if (m_CurrentCrosshair)
			{
				// The crosshair receives canvas coordinates, not screen pixels.
				Vector2 vCanvasPos = ScreenCoordsToCanvasCoords( vScreenPos );
				m_CurrentCrosshair.SetState(true, vCanvasPos, hasCharges, fColorLerp, fOverheatFactor, fZoomTimer, reloadString, false);
			}
		}
	}

	/// <summary>
	/// Canvas height is fixed to the scaler's reference height and width follows the screen aspect;
	/// e.g. a 1920x1080 screen with reference height 720 gives a 1280x720 canvas, so screen point
	/// (960, 540) maps to (640, 360).
	/// </summary>
	public Vector2 ScreenCoordsToCanvasCoords( Vector2 vScreenPos )
	{
		Vector2 vNormalizedPos = new Vector2( vScreenPos.x / Screen.width, vScreenPos.y / Screen.height );

		//x scales with canvas scaler's reference width, y scales with its reference height
		float fCanvasScaleFactor = m_CanvasScaler.referenceResolution.y;
		float fNativeCanvasAspectRatio = (float)Screen.width / Screen.height;

		//calculate referenceResolution.x from the height we don't want to change and the given aspect ratio
		float fCanvasWidth = fCanvasScaleFactor * fNativeCanvasAspectRatio;
		float fCanvasHeight = fCanvasScaleFactor;

		vNormalizedPos.x = vNormalizedPos.x * fCanvasWidth;
		vNormalizedPos.y = vNormalizedPos.y * fCanvasHeight;

		return vNormalizedPos;
	}

	public void OnGameOver()
	{
	}

	/// <summary>
	/// Threat, melee and locked-target indicators share one parent, which CheckForShieldBlockTaps
	/// and GetFirstThreatIndicator scan.
	/// </summary>
	public HUDThreatIndicator AllocThreatIndicator()
	{
		GameObject newIndicator = PTPoolManager.AllocFromPool( m_ThreatIndicatorTemplate.gameObject );
		newIndicator.transform.SetParent( m_ThreatIndicatorParent.transform, false );
		newIndicator.transform.localScale = Vector3.one;
		newIndicator.transform.localPosition = Vector3.zero;
		newIndicator.SetActive( true );

		HUDThreatIndicator indic = newIndicator.GetComponent<HUDThreatIndicator>();

		return indic;
	}

	public HUDThreatIndicator AllocMeleeIndicator()
	{
		GameObject newIndicator = PTPoolManager.AllocFromPool( m_MeleeIndicatorTemplate.gameObject );
		newIndicator.transform.SetParent( m_ThreatIndicatorParent.transform, false );
		newIndicator.transform.localScale = Vector3.one;
		newIndicator.transform.localPosition = Vector3.zero;
		newIndicator.SetActive( true );

		HUDThreatIndicator indic = newIndicator.GetComponent<HUDThreatIndicator>();

		return indic;
	}

	public HUDLockedTarget AllocLockedTargetIndicator()
	{
		GameObject newIndicator = PTPoolManager.AllocFromPool(m_LockedTargetTemplate.gameObject);
		newIndicator.transform.SetParent(m_ThreatIndicatorParent.transform, false);
		newIndicator.transform.localScale = Vector3.one;
		newIndicator.transform.localPosition = Vector3.zero;
		newIndicator.SetActive(true);

		HUDLockedTarget indic = newIndicator.GetComponent<HUDLockedTarget>();

		return indic;
	}

	/// <summary>
	/// Check the given screen position for an active threat indicator that can be blocked with the shield.
	/// </summary>
	/// <param name="vScreenPos">The screen position.</param>
	/// <returns>A valid HUDThreatIndicator under the given screen position, or null if no blockable indicator found there.</returns>
	public HUDThreatIndicator CheckForShieldBlockTaps( Vector2 vScreenPos )
	{
		Vector2 vCanvasPos = ScreenCoordsToCanvasCoords( vScreenPos );
		int numIndicators = m_ThreatIndicatorParent.transform.childCount;

		for( int i = 0; i < numIndicators; i++ )
		{
			// Children that lack this component are skipped.
			HUDThreatIndicator indic = m_ThreatIndicatorParent.transform.GetChild(i).GetComponent<HUDThreatIndicator>();

			if( indic != null )
			{
				Vector3 vIndicatorPos = indic.transform.localPosition;

				//just use x and y; it's canvas space, so "z" is actually "distance from camera"
				float fDeltaX = vIndicatorPos.x - vCanvasPos.x;
				float fDeltaY = vIndicatorPos.y - vCanvasPos.y;
				float fDistance = Mathf.Sqrt( fDeltaX*fDeltaX + fDeltaY*fDeltaY );

				// Within 100 canvas units, e.g. indicator (600, 350) and tap (640, 360) are about
				// 41.2 apart. Children are checked in order and the first that qualifies wins.
				if( fDistance < 100.0f && indic.ThreatBlocked() )
				{
					// Melee indicators are returned even when shield blocking is switched off.
					if(indic.m_IsMelee)
					{
						return indic;
					}
					if (m_AllowedToBlockShield)
					{
						return indic;
					}
				}
			}
		}

		return null;
	}

	public void SpawnFloatingText( string strMsg, Color col, Vector2 vPos )
	{
		GameObject newFloater = PTPoolManager.AllocFromPool(m_FloatingTextTemplate.gameObject);
		newFloater.transform.SetParent(m_ThreatIndicatorParent.transform, false);
		newFloater.transform.localScale = Vector3.one;
		// vPos is used directly as local position, with no screen-to-canvas conversion.
		newFloater.transform.localPosition = new Vector3(vPos.x, vPos.y, 0);
		newFloater.SetActive(true);

		HUDFloatingText floater = newFloater.GetComponent<HUDFloatingText>();
		floater.Init( strMsg, col );
	}

	public void SpawnCombatText(Vector3 vWorldPos, string strMsg, HUDCombatText.Style eStyle, bool bCrit)
	{
		GameObject newCombatText = PTPoolManager.AllocFromPool(m_CombatTextTemplate.gameObject);
		newCombatText.transform.SetParent(m_ThreatIndicatorParent.transform, false);
		newCombatText.transform.localScale = Vector3.one;
		newCombatText.SetActive(true);

		HUDCombatText combatText = newCombatText.GetComponent<HUDCombatText>();
		// No local position is set here; placement uses the world position given to Init.
		combatText.Init(vWorldPos, strMsg, eStyle, bCrit);
	}

	public HUDObjective AddObjective( EHUDObjectiveLayout eLayout )
	{
		//determine which template this objective is to use
		HUDObjective kTemplate = null;
		// There is no break, so when several templates share a layout the last one is used.
		for ( int i = 0; i < m_ObjectiveTemplates.Length; ++i )
		{
			if ( m_ObjectiveTemplates[i].Layout == eLayout )
			{
				kTemplate = m_ObjectiveTemplates[i];
			}
		}

		GameObject newObjective = PTPoolManager.AllocFromPool(kTemplate.gameObject);
		// The clone takes the template's parent and local transform, so it appears where the
		// template sits.
		newObjective.transform.SetParent( kTemplate.transform.parent, false );
		newObjective.transform.localPosition = kTemplate.transform.localPosition;
		newObjective.transform.localRotation = kTemplate.transform.localRotation;
		newObjective.transform.localScale = kTemplate.transform.localScale;

		HUDObjective objective = newObjective.GetComponent<HUDObjective>();
		objective.Activate();

		return objective;
	}

	public void ShowCheckpointReached()
	{
		m_CheckpointNotification.Show();
	}

	public void ClearDialogPopups()
	{
		m_DialogPopups.ClearDialogs();
	}

	public HUDPause GetPauseButton()
	{
		return m_PauseBtn;
	}

	public void ToggleCooldownSet( SelectedWeaponType weaponType, bool bEnabled )
	{
		switch( weaponType )
		{
		// Default maps to the stubber set.
		case SelectedWeaponType.Default:
			m_StubberCooldowns.ToggleCooldownSet( bEnabled );
			break;
		case SelectedWeaponType.PrimaryCannon:
			m_CannonCooldowns.ToggleCooldownSet( bEnabled );
			break;
		case SelectedWeaponType.CarapaceWeapon:
			m_CarapaceCooldowns.ToggleCooldownSet( bEnabled );
			break;
		}
	}

	/// <summary>
	/// Enabling one weapon's out-of-ammo panel first clears the other two, so at most one shows
	/// after an enabling call; disabling touches only the named weapon.
	/// </summary>
	public void ToggleCooldownSetOutOfAmmo(SelectedWeaponType weaponType, bool bEnabled, bool highlightWeaponCooldown = false)
	{
		switch (weaponType)
		{
		case SelectedWeaponType.Default:
			if (bEnabled)
			{
				if (null != m_CannonWeaponCooldown)
					m_CannonWeaponCooldown.ToggleOutOfAmmoPanel(false);
				if (null != m_CarapaceWeaponCooldown)
					m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel(false);
			}

			m_StubberWeaponCooldown.ToggleOutOfAmmoPanel( bEnabled );
			if (highlightWeaponCooldown)
				m_StubberWeaponCooldown.TriggerHighlight(3.0f);
				break;
		case SelectedWeaponType.PrimaryCannon:
			if (bEnabled)
			{
				if (null != m_StubberWeaponCooldown)
					m_StubberWeaponCooldown.ToggleOutOfAmmoPanel(false);
				if (null != m_CarapaceWeaponCooldown)
					m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel(false);
			}

			m_CannonWeaponCooldown.ToggleOutOfAmmoPanel( bEnabled );
			if (highlightWeaponCooldown)
				m_CannonWeaponCooldown.TriggerHighlight(3.0f);
			break;
		case SelectedWeaponType.CarapaceWeapon:
			if (bEnabled)
			{
				if (null != m_StubberWeaponCooldown)
					m_StubberWeaponCooldown.ToggleOutOfAmmoPanel(false);
				if (null != m_CannonWeaponCooldown)
					m_CannonWeaponCooldown.ToggleOutOfAmmoPanel(false);
			}

			m_CarapaceWeaponCooldown.ToggleOutOfAmmoPanel( bEnabled );
			if (highlightWeaponCooldown)
				m_CarapaceWeaponCooldown.TriggerHighlight(3.0f);
			break;
		}
		
	}

	public void ToggleTryAlternativeWeapons(bool bEnabled)
	{
		m_TryOtherWeaponsPanel.SetActive(bEnabled);
	}

	public void ToggleWeaponOverheating(bool bEnabled)
	{
		m_WeaponOverHeatingPanel.SetActive(bEnabled);
	}

	public bool IsCinematicViewActive()
	{
		// Cinematic when the current game camera is named CinematicCamera or a cutscene sequence
		// is running.
		return Game.GetInstance().GetCameraManager().GetCurrentGameCamera().m_CameraName == "CinematicCamera" || CutsceneSequencer.IsActive;
	}

	public void SetMeleeDebugInfo( float playerDmg, float enemyDmg, float diff )
	{
		// n0 gives group separators and no decimals, e.g. 1234.6 becomes 1,235 under an English
		// culture; n2 keeps two decimals.
		m_MeleeDebugPlayerDmg.text = playerDmg.ToString("n0");
		m_MeleeDebugEnemyDmg.text = enemyDmg.ToString("n0");
		m_MeleeDebugDifficulty.text = diff.ToString("n2");
	}

	public void SetMeleeCameraDebugInfo( string camInfo )
	{
		m_MeleeDebugCam.text = camInfo;
	}

	public void ToggleAbilityToBlockWithShield( bool bEnabled )
	{
		// Read by CheckForShieldBlockTaps; melee indicators ignore it.
		m_AllowedToBlockShield = bEnabled;
	}

	public void ToggleShieldAmmoHint(bool bEnabled)
	{
		// Ignored during the prologue, where LateInit also hides the shield charges.
		if (!GameData.GetInstance().IsPrologueActive())
		{
			m_ShieldAmmoHint.SetActive(bEnabled);
		}
	}

	public void DespawnAllCrosshairs()
	{
		DespawnPoolableChildren(m_CrosshairParent);
	}

	public void TriggerMeleeWeaponsDisabledText()
	{
		bool unlocked = false;
		// Shown only when GetLevelUnlocked returns false for the tutorial cap level.
		if (!GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.CutsceneAndMeleeWeaponLockoutInfoLevelCap, ref unlocked))
		{
			m_meleeWeaponsDisabled.SetActive(true);
			// Alphas go back to 1 because an earlier fade may have left them lower.
			m_meleeWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			m_meleeWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			// Three seconds: fully visible for two, then Update fades it over the last one.
			m_weaponDisabledInfoTimer = 3;
		}
	}

	public void TriggerCutsceneWeaponsDisabledText()
	{
		bool unlocked = false;
		if (!GameDataUnlocking.GetLevelUnlocked(CoreValues.Get().Tutorials.CutsceneAndMeleeWeaponLockoutInfoLevelCap, ref unlocked))
		{
			m_cutsceneWeaponsDisabled.SetActive(true);
			m_cutsceneWeaponsDisabled.GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			m_cutsceneWeaponsDisabled.transform.GetChild(0).GetComponent<CanvasRenderer>().SetAlpha(1.0f);
			m_weaponDisabledInfoTimer = 3;
		}
	}

	public HUDThreatIndicator GetFirstThreatIndicator()
	{
		int numIndicators = m_ThreatIndicatorParent.transform.childCount;
		if (numIndicators > 0)
		{
			// The first child's HUDThreatIndicator, which is null if that child has none.
			return m_ThreatIndicatorParent.transform.GetChild(0).GetComponent<HUDThreatIndicator>();
		}

		return null;
	}
}
