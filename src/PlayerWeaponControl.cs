using UnityEngine;

public class PlayerWeaponControl 
{
	const float TARGETING_CROSSHAIR_ZOOM_SPEED = 4.0f;
	const float BASIC_SHOOTING_CROSSHAIR_ZOOM_SPEED = 2.0f;
	const float PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED = 1.25f;

	const float AIMED_SHOT_Y_OFFSET = 0.16f;

    const float MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL = 0.5f;
    const float MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL = 0.5f;
    const float MIN_TIME_BEFORE_RELEASING_CANNON_SHOT_TUTORIAL = 0.3f;
    
    // Editor input adjustments
    const float EDITOR_BORDER_ONE_FINGER = 0.02f;
    const float EDITOR_BORDER_TWO_FINGER_LR = 0.06f;
		
	static PlayerWeaponControl m_instance = null;

	WeaponControlState m_inputState = WeaponControlState.Idle;
	SelectedWeaponType m_selectedWeapon = SelectedWeaponType.Default;
	Player m_player = null;

	PlayerInputControl m_playerInputControl = null;
    				
	bool m_aimingHasTarget = false;
	Vector3 m_aimingTarget = Vector3.zero;
	Vector2 m_aimingTouchPos = Vector2.zero;
	Vector2 m_aimingTouchOffset = Vector2.zero;

	float m_aimedShotYOffset = AIMED_SHOT_Y_OFFSET; // Adjusted for iPads
	float m_aimingZoomTimer = 1.0f;
	bool m_firstTimeOverHeating = true;

    // TUTORIAL STUFF
    bool m_TutorialScreenActive = false;
    float m_timeSinceTutorialScreenActive = 0;
    float m_timeSinceTutorialWeaponBegan = 0;
    bool m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;

	public bool m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = false;

	float m_idleTimer = float.MaxValue;
	
    public PlayerWeaponControl()
    {
        
    }
        
    public WeaponControlState State
    {
        get { return m_inputState; }
    }

    public SelectedWeaponType SelectedWeapon
    {
        get { return m_selectedWeapon; }
    }

    public bool AimingHasTarget
    {
        get { return m_aimingHasTarget; }
    }

    public Vector3 AimingTarget
    {
        get { return m_aimingTarget; }
    }

	public PlayerInputControl InputController
	{
		get { return m_playerInputControl; }
	}

	public bool ForceTouchZoomingAllowed
	{
		get { return m_forceTouchZoomingAllowed; }
		set { m_forceTouchZoomingAllowed = value; }
	}
    
    /// <summary>
    /// Lazily created singleton; Init must be called before Process or any input callback, since
    /// both use m_player.
    /// </summary>
    public static PlayerWeaponControl GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new PlayerWeaponControl();
        }

        return m_instance;
    }

    public void Init(Player playerRef)
    {
		m_player = playerRef;
		m_playerInputControl = PlayerInputControl.GetInstance();
		m_playerInputControl.Init(new PlayerInputControl.OnTouchStateChanged(OnInputStateChanged));

        GameFeatures.GetInstance().OnGameFeaturesDataChanged += OnGameFeaturesStateChange;

        m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;

        // Adjust the shoot position if running on iPad
        if (Screen.dpi != 0)
        {
            float fInches = Screen.height / Screen.dpi;
            if (fInches > 2.0f)    // Assume iPhone
            {
                // Scales the aimed-shot lift by physical screen height in inches; 2 in or less
                // keeps the full offset. The divisor is 9.6 - 3.84 = 5.76, so t reaches 1 at about
                // 7.76 in and the offset never drops below half. Example: a 5 in screen gives t =
                // 3/5.76 ≈ 0.52, tt ≈ 0.74, offset ≈ 0.118.
                float t = Mathf.Clamp((fInches - 2.0f) / (9.6f - 3.84f), 0.0f, 1.0f);
                float tt = Mathf.Lerp(1.0f, (1.0f / 2.0f), t);
                m_aimedShotYOffset = AIMED_SHOT_Y_OFFSET * tt;
            }
        }
    }

    public void Process(float timeStep, bool isShootingAllowed)
    {
        // In melee every weapon mode is ended each frame before the state switch, so none of the
        // update methods run during melee.
        if(m_player.GetState() == Player.EPlayerState.Melee)
        {
            EndBasicShooting();
            EndCannonShooting();
            EndTargetLocking();
        }

        switch (m_inputState)
        {		
		    case WeaponControlState.BasicShooting:
			    UpdateBasicShooting(timeStep);			
			    break;
							
		    case WeaponControlState.CannonShooting:
                UpdateCannonShooting(timeStep);
			    break;

		    case WeaponControlState.TargetLocking:
			    UpdateTargetLocking(timeStep);
			    break;
        }

        // Update the tutorial timer.
        if (m_TutorialScreenActive || TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
        {
            // Unscaled time is used so the tutorial timers keep running if the game's time scale
            // is slowed or paused while a tutorial screen is shown.
            m_timeSinceTutorialScreenActive += Time.unscaledDeltaTime;
            m_timeSinceTutorialWeaponBegan += Time.unscaledDeltaTime;
        }

		m_playerInputControl.Process(isShootingAllowed);

        //if we are not shooting at the time
        if (m_inputState == WeaponControlState.Idle)
        {
            // Idle timer starts at float.MaxValue and is not incremented then, so the footstep
            // audio reset below only fires after some shooting state has set it to 0. It fires
            // once, on the frame the timer crosses 0.5 s.
            float prevTimer = m_idleTimer;//we want to increment idle timer for 0.5 seconds
            //we need this for audio player not to be able to fire from machine gun starter sound milliseconds after coming from melee
            if (m_idleTimer < float.MaxValue)
            {
                m_idleTimer += Time.unscaledDeltaTime;
            }
            if (m_idleTimer >= 0.5f && prevTimer < 0.5f)
            {
                Game.GetInstance().GetPlayer().GetFootStepAudio().ResetAudioToMax();//set the timer to the most audible value
            }
        }//and if we are
        else { m_idleTimer = 0; }
    }

    private void OnGameFeaturesStateChange()
    {
        if (m_inputState == WeaponControlState.BasicShooting && !GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
        {
            EndBasicShooting();
            // Forces the player to lift all fingers before this weapon can start again, so a held
            // finger does not resume firing when the feature becomes available again. Cleared only
            // when touch goes idle while the input state is idle.
            m_waitingForReleaseFinger = true;
        }

        if (m_inputState == WeaponControlState.CannonShooting && !GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
        {
            EndCannonShooting();
            m_waitingForReleaseFinger = true;
        }

        if (m_inputState == WeaponControlState.TargetLocking && !GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.CarapaceWeapon))
        {
            EndTargetLocking();
        }
    }
    
    public void OnPress(TKPressRecognizer touch)
    {
        m_playerInputControl.OnPress(touch);
    }
    
    private void BeginBasicShooting()
    {
	    if(m_player.m_SmallGun == null)
	    {
		    return;
	    }
        
        // Check if we're using the tutorial
        TutorialScreenManager tutorialManager = TutorialScreenManager.GetInstance();
        
        // Cannot use Machineguns during Cannon Tutorial
        if( tutorialManager.TutorialCannonWeaponScrnActive )
        {
            return;
        }

        // Check if we have to be inside the focus circle for beginning
        // this action...
        if (m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle)
        {
            // When this flag is set, a touch outside the big focus circle never starts the machine
            // gun, even outside a tutorial.
            if (!tutorialManager.CheckInputIsInsideFocusCircle( GetAimPosition( m_playerInputControl.PrimaryTouch.position, 1.0f ), ETutorialBackgroundHoleScale.Big ) )
            {
                return;
            }
        }
        
        // If we're shooting too early right after winding up the weapon from touching
        // the screen, then we ignore the input...
        if(m_waitingForReleaseFinger)
        {
            return; 
        }

        // The begin event fires before the tutorial focus-circle check below, so listeners may be
        // notified even when shooting does not actually start.
        if (OnDefaultWeaponBegin != null)
        {
            OnDefaultWeaponBegin.Invoke();
        }

        bool bInputIsInsideFocusCircle = tutorialManager.CheckInputIsInsideFocusCircle( GetAimPosition( m_playerInputControl.PrimaryTouch.position, 1.0f ), ETutorialBackgroundHoleScale.Big );
        if( tutorialManager.TutorialCannonWeaponScrnActive ||
            tutorialManager.TutorialDefaultWeaponScrnActive )
        {
            if( !bInputIsInsideFocusCircle )
            {
                return;
            }
        }

        // Update the tutorial panel.
        if (TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
            m_TutorialScreenActive && 
            m_timeSinceTutorialScreenActive >= MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL)
	    {
            if( bInputIsInsideFocusCircle )
            {
                TutorialScreenManager.GetInstance().OnDefaultTutorialSecondStageStarted();
                m_timeSinceTutorialWeaponBegan = 0;
            }
	    }

        // Resets zoom so the crosshair eases in from the raw touch position on every new burst.
        m_aimingZoomTimer = 0.0f;
        m_aimingTarget = Vector3.zero;

        m_inputState = WeaponControlState.BasicShooting;

        // Update the basic shooting once so that the LevelTouchHeldTimer will be updated here...
        // This wasn't being updated before, and therefore wasn't matching the second
        // stage of the tutorial scene.
        UpdateBasicShooting(Time.deltaTime);
    }

    private void UpdateBasicShooting(float fTimeStep)
    {
        CameraManager cameraManager = Game.GetInstance().GetCameraManager();
        
        // The timer saturates at 1.0; at speed 2 the machine-gun crosshair reaches full zoom in
        // half a second of real time.
        m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + RealTime.deltaTime * BASIC_SHOOTING_CROSSHAIR_ZOOM_SPEED);

        Vector3 target = Vector3.zero;

        if (m_playerInputControl.PrimaryTouch == null)
        {
            return;
        }

        Vector2 realAimPos = GetAimPosition(m_playerInputControl.PrimaryTouch.position, m_aimingZoomTimer);
        // With force touch active and allowed, the pressure-derived zoom replaces the fixed zoom
        // speed.
        float zoomSpeed = (ForceTouchProcessor.ForceTouchActive && m_forceTouchZoomingAllowed) ? ForceTouchProcessor.GetCurrentZoom : PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED;
        cameraManager.ZoomInOn(GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1.0f), zoomSpeed);
        if(cameraManager.RaycastAimPos(realAimPos, out target))
        {
            m_aimingTarget = target;
            m_aimingHasTarget = true;
        }

        // Once a raycast has hit, the last target is kept and firing continues even on frames
        // where the raycast misses, until shooting ends.
        if (m_aimingHasTarget)
        {			
			if(!m_player.m_SmallGun.IsOverheated())
			{
				// Machinegun can fire
				m_player.m_SmallGun.UpdateFiring(true, m_aimingTarget);	
				m_firstTimeOverHeating = true;		
			}
			else
			{			
				// The out-of-ammo notice is sent once per overheat; it is re-armed only after the
				// gun can fire again.
				if(m_firstTimeOverHeating)
				{
					Game.GetInstance().OnWeaponOutOfAmmo(SelectedWeaponType.Default);
					m_firstTimeOverHeating = false;
				}
                
				m_player.m_SmallGun.UpdateFiring(false, m_aimingTarget);
			}

            // Color of the target indicator is:  
            // [1.0f, 1.0f, 1.0f] when the weapon segment is active ( ammoCharge is decreasing ), 
            // interpolate from [1.0f, 1.0f, 1.0f] to [0.5f, 0.5f, 1.0f] when the weapon segment went through with it's cooldown
            // ( Can fire gun )
            float lerpToRed = 0.0f;
            if (m_player.m_SmallGun.IsRecharging() && !m_player.m_SmallGun.IsFiring())
            {
                lerpToRed = 1.0f;
            }

            // The last argument passes zoom progress to the HUD; when recharging and not firing,
            // lerpToRed is 1 and the fill term becomes 1 regardless of ammo.
            Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.MachineGun, true, realAimPos, lerpToRed, 1.0f - (m_player.m_SmallGun.GetAmmoPercentage() * (1.0f - lerpToRed)), m_aimingZoomTimer );
        }

        // Check if the player shot long enough... if so, keep it as acceptable
        if( TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
            m_TutorialScreenActive &&
            m_timeSinceTutorialWeaponBegan >= MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL )
        {
            m_bPlayerHasShotLongEnoughDuringDefaultTutorial = true;
        }

        // Ends shooting in the same frame the finger lifts, after firing and HUD updates have run
        // once more.
        if (m_playerInputControl.PrimaryTouch == null || m_playerInputControl.PrimaryTouch.isReleased())
        {
            EndBasicShooting();
        }
    }
    
    private void EndBasicShooting()
    {
        if( m_player.m_SmallGun == null )
        {
            return;
        }
        
        // Check if we're using the tutorial
        if (TutorialScreenManager.GetInstance().TutorialDefaultWeaponScrnActive &&
            m_TutorialScreenActive &&
            m_timeSinceTutorialWeaponBegan < MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL )
	    {
            TutorialScreenManager.GetInstance().RestartTutorialScreen( TutorialScreen.DefaultWeapon, 1.0f );
	    }

        CameraManager cameraManager = Game.GetInstance().GetCameraManager();

        m_inputState = WeaponControlState.Idle;
        m_aimingHasTarget = false;
        // The target passed is unused by a non-firing update in this call; any vector would serve.
        m_player.m_SmallGun.UpdateFiring(false, Vector3.one * 0.5f);

        float lerpToRed = (m_player.m_SmallGun.IsOverheated() ? 1.0f : 0.0f);
        Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.MachineGun, false, Vector2.zero, lerpToRed, 0, -1.0f );
        // A zero zoom speed with a zero position returns the camera from the aim zoom.
        cameraManager.ZoomInOn(Vector2.zero, 0.0f);

        // Track end of default weapon fire for incremental save
        Analytics.GetCastedInstance().GetStatsTracker().OnEndBasicShooting();

	}
    
    private void BeginCannonShooting()
    {
	    if(m_player.m_PrimaryCannon == null)
	    {
		    return;
	    }
        
        // Same release-finger gate as the machine gun; the cannon cannot begin until all fingers
        // have lifted.
        if (m_waitingForReleaseFinger)
        {
            return;
        }

        if (OnCannonWeaponBegin != null)
        {
            OnCannonWeaponBegin.Invoke();
        }
        
        // If we are in the tutorial, check...
        if(	TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive &&
            m_playerInputControl.PrimaryTouch != null && 
            m_playerInputControl.SecondaryTouch != null )
	    {
            // Gets -- in pixels -- where the center of the aim will be...
            Vector2 avgPosOfTwoFingerInputs = (m_playerInputControl.PrimaryTouch.position + m_playerInputControl.SecondaryTouch.position) * 0.5f;

            // Notify tutorial that the primary cannon shot has begun, so set stage accordingly
            if (TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle(GetAimPosition(avgPosOfTwoFingerInputs, 1.0f), ETutorialBackgroundHoleScale.Big))
            {
                ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText(1);//show info text
                TutorialScreenManager.GetInstance().OnCannonTutorialSecondStageStarted();
                m_timeSinceTutorialWeaponBegan = 0;
            }
            // Return out if we aren't initiating the touch on the focus circle...
            else
            {
                // In the cannon tutorial, a two-finger press centered outside the focus circle
                // does not start aiming at all.
                return;
            }

	    }

	    TrySelectWeapon(SelectedWeaponType.PrimaryCannon);
        m_aimingZoomTimer = 0.0f;
        m_aimingTarget = Vector3.zero;
        m_aimingTouchOffset = Vector2.zero;
        m_aimingTouchPos = m_playerInputControl.PrimaryTouch.position;

		// Spanwn appropriate crosshair
		if(m_player.m_PrimaryCannon.AllowSingleTouch)
		{
			Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.GatlingCannon, true, m_aimingTouchPos, 0.0f, 0, -1.0f );
		}
		else
		{
			Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.BattleCannon, true, m_aimingTouchPos, 0.0f, 0, -1.0f );
		}

	    m_inputState = WeaponControlState.CannonShooting;
		m_player.m_PrimaryCannon.BeginAiming();

	    // Aiming still begins with no charges so the player sees the crosshair; only the
	    // out-of-ammo notice is raised.
	    if (m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() <= 0)
	    {
		    Game.GetInstance().OnWeaponOutOfAmmo(SelectedWeaponType.PrimaryCannon);
	    }

        // Update the cannon shooting once so that the LevelTouchHeldTimer will be updated here...
        // This wasn't being updated before, and therefore wasn't matching the second
        // stage of the tutorial scene.
	    UpdateCannonShooting(Time.deltaTime);
    }

    private void UpdateCannonShooting(float fTimeStep)
    {
        CameraManager cameraManager = Game.GetInstance().GetCameraManager();
        
        m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + Time.deltaTime * PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED);
        
        // Aim position is the touch position (averaged over both fingers when two are down) plus
        // an offset. The offset keeps the crosshair from jumping when one finger lifts and the
        // remaining finger's position alone would be used.
        Vector2 aimPos = m_aimingTouchOffset;
        int touchCount = 0;
        if (m_playerInputControl.PrimaryTouch != null)
        {
            aimPos += m_playerInputControl.PrimaryTouch.position;
            touchCount++;
            if (m_playerInputControl.PrimaryTouch.isReleased() && m_playerInputControl.PrimaryTouch != null)
            {
                // When a finger is released, the offset is recorded as the last averaged aim point
                // minus the primary finger. Later frames then add it back to that single finger,
                // so the crosshair stays continuous.
                m_aimingTouchOffset = m_aimingTouchPos - m_playerInputControl.PrimaryTouch.position;
            }
        }
        if(m_playerInputControl.SecondaryTouch != null)
        {
            aimPos += m_playerInputControl.SecondaryTouch.position;
            touchCount++;
            if (m_playerInputControl.SecondaryTouch.isReleased() && m_playerInputControl.PrimaryTouch != null)
            {
                m_aimingTouchOffset = m_aimingTouchPos - m_playerInputControl.PrimaryTouch.position;
            }
        }
        // Divides by two only when both fingers are counted; with one finger the sum is already a
        // single position, and with none it is just the offset.
        if (touchCount == 2)
        {
            aimPos *= 0.5f;
        }
        // Stores this frame's aim point so the next release computes its offset from it;
        // EndCannonShooting also tests this point against the focus circle.
        m_aimingTouchPos = aimPos;

        Vector3 target = Vector3.zero;

        // Force res
        if(TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
        {
            // In the cannon tutorial the zoom is forced to full so the crosshair sits exactly
            // where the focus-circle check measures it.
            m_aimingZoomTimer = 1.0f;
        }

	    Vector2 realAimPos = GetAimPosition(aimPos, m_aimingZoomTimer);
	    cameraManager.ZoomInOn(GetAimPosition(aimPos, 1.0f), 1.8f);
        
		if(cameraManager.RaycastAimPos(realAimPos, out target))
		{
			m_aimingTarget = target;
			m_aimingHasTarget = true;
		}

		// Update target graphic color
        // Color of the target indicator is:  
        // [1.0f, 1.0f, 1.0f] when the weapon segment is active ( ammoCharge is decreasing ), 
        // interpolate from [1.0f, 1.0f, 1.0f] to [0.5f, 0.5f, 1.0f] when the weapon segment went through with it's cooldown
		// This is for the Gatling Cannon
        float lerpToRed = m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() <= 0 ? 1.0f : 0.0f;

        if(m_aimingHasTarget)
	    {
            m_player.m_PrimaryCannon.UpdateAiming(true, m_aimingTarget);

		    // Set crosshair state...
		    if(TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
            {
                // Move the crosshair position to center on focus circle...
                TutorialScreenManager.GetInstance().SetCrosshairPosition(GetAimPosition(aimPos, 1.0f));
                // Check which color the crosshair should appear...
                TutorialScreenManager.GetInstance().SetCrosshairColor(TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle( GetAimPosition( aimPos, 1.0f ), ETutorialBackgroundHoleScale.Big ) );
                m_player.m_PrimaryCannon.SetCrosshairState(false, realAimPos, lerpToRed, 0, m_aimingZoomTimer );
            }
            else
            {
                // Update center of screen crosshairs
                m_player.m_PrimaryCannon.SetCrosshairState(true, realAimPos, lerpToRed, 0, m_aimingZoomTimer );
            }
        }
    }
    
    private void EndCannonShooting()
    {
	    if(m_player.m_PrimaryCannon == null)
	    {
		    return;
	    }

        CameraManager cameraManager = Game.GetInstance().GetCameraManager();
        
        m_aimingHasTarget = false;
	    m_inputState = WeaponControlState.Idle;	 

		// Color of the target indicator is:  
		// [1.0f, 1.0f, 1.0f] when the weapon segment is active ( ammoCharge is decreasing ), 
		// interpolate from [1.0f, 1.0f, 1.0f] to [0.5f, 0.5f, 1.0f] when the weapon segment went through with it's cooldown
		// This is for the Gatling Cannon
        float lerpToRed = 0;
        
        // Check for if we're in the tutorial screen...
        if(TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive)
	    {
            // Tutorial checks only apply after the screen has been up 0.5 s; earlier releases fall
            // through to normal firing.
            if( m_timeSinceTutorialScreenActive >= MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL )
            {
                // Check if the user let go of the screen too early to fire this weapon -- thus canceling it...
                if( m_timeSinceTutorialWeaponBegan < MIN_TIME_BEFORE_RELEASING_CANNON_SHOT_TUTORIAL )
                {
                    // Back to first stage of cannon tutorial...
                    TutorialScreenManager.GetInstance().OnCannonTutorialFirstStageStarted();
                    m_player.m_PrimaryCannon.CancelFiring();
                    OnEndCannonShot( cameraManager, lerpToRed );
                    // Early release or release outside the circle cancels the shot and returns to
                    // the first stage; m_TutorialScreenActive stays set so the tutorial continues.
                    return;
                }

                // Check if we let go of the screen while we're still over the focus circle...
                if( TutorialScreenManager.GetInstance().CheckInputIsInsideFocusCircle( GetAimPosition( m_aimingTouchPos, 1.0f ), ETutorialBackgroundHoleScale.Big ) )
                {
                    Analytics analytics = Analytics.GetCastedInstance();
                    analytics.GetStatsTracker().OnTutorialCompleted();
                    analytics.RecordEvent_Tutorial(TutorialScreen.CannonWeapon.ToString());

                    // User did excellent on this panel...
                    // Hide the panel so that the user doesn't have to look at it any longer...
                    TutorialScreenManager.GetInstance().HideTutorialScreen( TutorialScreen.CannonWeapon );
                }
                else
                {
                    // Back to first stage of cannon tutorial...
                    TutorialScreenManager.GetInstance().OnCannonTutorialFirstStageStarted();
                    m_player.m_PrimaryCannon.CancelFiring();
                    OnEndCannonShot( cameraManager, lerpToRed );
                    return;
                }
            }
	    }

        if (m_player.IsShootingAllowed())
        {
			// If we're in the tutorial, set the cannons to have at least 1 charge...
			if(TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive &&
				m_TutorialScreenActive)
			{
				// Guarantees the tutorial shot can fire even if the cannon's charges are used up.
				m_player.m_PrimaryCannon.GetCooldown().SetAtLeastOneCharge();
			}

		    // Dry fire.
		    if (m_player.m_PrimaryCannon.GetCooldown().GetNumCharges() > 0) 
	        {
                // Forces the last aim position to be respected
                m_player.m_PrimaryCannon.UpdateFiring(true);
            }
            else
            {
                lerpToRed = 1.0f;
                m_player.m_PrimaryCannon.DryFire();
            }
        }
	    else
	    {
		    m_player.m_PrimaryCannon.CancelFiring();
        }	
		
        m_TutorialScreenActive = false;
        OnEndCannonShot( cameraManager, lerpToRed );
        
	}

    private void OnEndCannonShot(CameraManager camMgr, float lerpToRed)
    {
        // Single-touch cannons skip ending aim here.
        if (!m_player.m_PrimaryCannon.AllowSingleTouch)
        {
            m_player.m_PrimaryCannon.UpdateAiming(false, Vector3.zero);
        }
        m_player.m_PrimaryCannon.SetCrosshairState(false, Vector2.zero, lerpToRed, 0, -1.0f );
        camMgr.ZoomInOn(Vector2.zero, 0.0f);
        // Selection always returns to the machine gun after a cannon shot or cancel.
        m_selectedWeapon = SelectedWeaponType.Default;        
    }
    
    private void BeginTargetLocking()
    {
	    if(m_player.m_CarapaceWeapon == null)
	    {
		    return;
	    }
        
        if (OnCarapaceWeaponBegin != null)
        {
            OnCarapaceWeaponBegin.Invoke();
        }

        // Default to starter zoom
        m_aimingZoomTimer = 0.0f;
        m_aimingTarget = Vector3.zero;
        m_aimingTouchOffset = Vector2.zero ;
        // Assumes a primary touch exists; a double tap is expected to provide one.
        m_aimingTouchPos = m_playerInputControl.PrimaryTouch.position ;

        Vector2 aimPos = GetAimPosition(m_aimingTouchPos, m_aimingZoomTimer);
        
        // Spawn the lock on graphic
	    TrySelectWeapon(SelectedWeaponType.CarapaceWeapon);
		Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.LockOn, true, m_aimingTouchPos, 0.0f, 0, -1.0f );

	    m_inputState = WeaponControlState.TargetLocking;

        // Begin target locking on first tap.
        m_player.m_CarapaceWeapon.BeginTargetLocking( aimPos );
    }

    private void UpdateTargetLocking(float fTimeStep)
    {        
        // At speed 4 the lock-on crosshair reaches full zoom in 0.25 s.
        m_aimingZoomTimer = Mathf.Min(1.0f, m_aimingZoomTimer + UnityEngine.Time.deltaTime * TARGETING_CROSSHAIR_ZOOM_SPEED);
        
        if (m_playerInputControl.PrimaryTouch == null)
        {
            return;
        }

		Vector2 realAimPos = GetAimPosition(m_playerInputControl.PrimaryTouch.position, m_aimingZoomTimer);
		
		CameraManager cameraManager = Game.GetInstance().GetCameraManager();
		cameraManager.ZoomInOn(GetAimPosition(m_playerInputControl.PrimaryTouch.position, 1.0f), PRIMARY_WEAPON_CROSSHAIR_ZOOM_SPEED);
		// Unlike the other modes, the target flag follows this frame's raycast, so a miss clears
		// it.
		m_aimingHasTarget = cameraManager.RaycastAimPos(realAimPos, out m_aimingTarget);

      	// Set weapon when lock has reached 100% (should take a couple of tries)
        Game.GetInstance().GetPlayer().m_CarapaceWeapon.UpdateTargetLocking( realAimPos, m_aimingZoomTimer );
    }

    public void EndTargetLocking()
    {
	    if(m_player.m_CarapaceWeapon == null)
	    {
		    return;
	    }
        
        CameraManager cameraManager = Game.GetInstance().GetCameraManager();
        
        m_aimingHasTarget = false;
	    m_inputState = WeaponControlState.Idle;
    
        Game.GetInstance().GetHUD().SetCrosshairState(HUD.ECrosshairType.LockOn, false, Vector2.zero, 0.0f, 0, -1.0f );
        cameraManager.ZoomInOn(Vector2.zero, 0.0f);

        // The carapace weapon decides whether to fire from whether shooting is allowed at release.
        m_player.m_CarapaceWeapon.EndTargetLocking(m_player.IsShootingAllowed());
        m_selectedWeapon = SelectedWeaponType.Default;
        
        // Check for if we're in the tutorial screen...
        if(TutorialScreenManager.GetInstance().TutorialCarapaceWeaponScrnActive &&
            m_TutorialScreenActive &&
            m_timeSinceTutorialScreenActive >= MIN_TIME_BEFORE_SHOOTING_DURING_TUTORIAL )
	    {            
            Analytics analytics = Analytics.GetCastedInstance();
            analytics.GetStatsTracker().OnTutorialCompleted();
            analytics.RecordEvent_Tutorial(TutorialScreen.CarapaceWeapon.ToString());

            // User did excellent on this panel...
            // Hide the panel so that the user doesn't have to look at it any longer...
            TutorialScreenManager.GetInstance().HideTutorialScreen( TutorialScreen.CarapaceWeapon );
	    }
        
    }
    
    public void OnInputStateChanged(TouchState oldState, TouchState newState)
    {
        switch (newState)
        {
            case TouchState.Idle:

                // Stop default weapon forcing the player to pick up their finger
                // after unavailable...
                if(m_waitingForReleaseFinger == true &&
                   m_inputState == WeaponControlState.Idle )
                {
                   m_waitingForReleaseFinger = false;
                }
                
                // Any time touch state hits Idle, all button control is released...
                if( m_selectedWeapon == SelectedWeaponType.Default )
                {
                    EndBasicShooting();
                }
                else if (m_selectedWeapon == SelectedWeaponType.CarapaceWeapon)
                {
                    EndTargetLocking();
                }
                else if (m_selectedWeapon == SelectedWeaponType.PrimaryCannon)
                {
                    EndCannonShooting();
                }

                break;

            case TouchState.DoubleTapActive:
                if( TutorialScreenManager.GetInstance().TutorialCannonWeaponScrnActive )
                {
                    break;
                }
                // Double tap only switches to lock-on from the machine gun; it is ignored during
                // the cannon tutorial.
                if (m_selectedWeapon == SelectedWeaponType.Default && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.CarapaceWeapon))
                {
                    EndBasicShooting();
                    BeginTargetLocking();
                }
                break;
            case TouchState.DualTouchHeld:
				if( TutorialScreenManager.GetInstance().TutorialCarapaceWeaponScrnActive )
				{
					break;
				}
                if (m_selectedWeapon == SelectedWeaponType.Default && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
                {
                    EndBasicShooting();
                    BeginCannonShooting();
                }
                else if (m_selectedWeapon == SelectedWeaponType.CarapaceWeapon && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.PrimaryCannon))
                {
                    EndTargetLocking();
                    BeginCannonShooting();
                }
                break;

            case TouchState.SingleTouchHeld:

                // Going from two fingers back to one ends the cannon shot, firing it, and resumes
                // the machine gun.
                if (m_selectedWeapon == SelectedWeaponType.PrimaryCannon && GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
                {
                    EndCannonShooting();
                    BeginBasicShooting();
                }                
                break;
           
            case TouchState.SingleTapActive:
                if (GameFeatures.GetInstance().IsWeaponAvailable(SelectedWeaponType.Default))
                {
                    // Prevent User from trying to fire too early, right after the tutorial starts...
		            if( m_TutorialScreenActive && 
			            m_timeSinceTutorialScreenActive < MIN_TIME_SHOOTING_DEFAULT_WEAPON_TUTORIAL )
		            {
				        break;
		            }
                    BeginBasicShooting();
                }
                break;
        }        
    }
        
    public void WeaponButtonPressed()
    {
        if (m_inputState == WeaponControlState.Idle)
        {
            if (m_selectedWeapon != SelectedWeaponType.PrimaryCannon)
            {
                TrySelectWeapon(SelectedWeaponType.PrimaryCannon);
            }
            else
            {
                m_selectedWeapon = SelectedWeaponType.Default;
            }
        }
    }
	
	public void SpecialWeaponButtonPressed()
    {		
        if (m_inputState == WeaponControlState.Idle)
        {
            if (m_selectedWeapon != SelectedWeaponType.CarapaceWeapon)
            {
                TrySelectWeapon(SelectedWeaponType.CarapaceWeapon);
            }
            else
            {
                m_selectedWeapon = SelectedWeaponType.Default;
            }
        }
	}

    private bool TrySelectWeapon(SelectedWeaponType newWeapon)
    {
        // Selection changes only while idle; a weapon whose component is missing is not selected
        // and false is returned.
        if (m_inputState == WeaponControlState.Idle)
        {
            if (newWeapon == SelectedWeaponType.PrimaryCannon && m_player.m_PrimaryCannon != null)
            {
                m_selectedWeapon = SelectedWeaponType.PrimaryCannon;
                return true;
            }
            else if (newWeapon == SelectedWeaponType.CarapaceWeapon && m_player.m_CarapaceWeapon != null)
            {
                m_selectedWeapon = SelectedWeaponType.CarapaceWeapon;
                return true;
            }
            else if (newWeapon == SelectedWeaponType.Default)
            {
                m_selectedWeapon = SelectedWeaponType.Default;
                return true;
            }
        }
        return false;
    }
            
    /// <summary>
    /// Takes a touch position in pixels and returns it lifted upward by the zoom-dependent offset.
    /// Callers pass 1.0 to get the final resting aim point, used for camera zoom and focus-circle
    /// checks.
    /// </summary>
    public Vector2 GetAimPosition(Vector2 touchPos, float zoomTimer)
    {
        float aimingZoom = PTMath.EaseIn(zoomTimer);
		float y = (ForceTouchProcessor.IsPencilInUse) ? 0.008f : m_aimedShotYOffset;
        // The eased zoom timer grows the vertical lift from 0 to the full offset, so the crosshair
        // slides up above the finger as zoom builds rather than jumping. At zoomTimer 1 the full
        // offset applies.
        float yOffset = Mathf.Lerp(0.0f, y, aimingZoom); // Emulate a slightly more dramatic offset entry
        
        // The offset is a fraction of screen height converted to pixels. Example: 0.16 on a 1080
        // px tall screen lifts the aim point 172.8 px above the touch.
        touchPos.y += yOffset * Screen.height;

        return touchPos;
    }

    public void OnTutorialScreenEnabled()
    {
        // The tutorial flag and shooting are switched off while ending every mode, so the End
        // methods neither fire nor run tutorial logic; shooting is then restored and the tutorial
        // timer restarts.
        m_TutorialScreenActive = false;
        bool oldEnableShooting = Game.GetInstance().GetPlayer().EnableShooting;
        Game.GetInstance().GetPlayer().EnableShooting = false;
        ForceHideCrosshairs();
        EndBasicShooting();
        EndCannonShooting();
        EndTargetLocking();
        Game.GetInstance().GetPlayer().EnableShooting = oldEnableShooting;
        m_TutorialScreenActive = true;
        m_timeSinceTutorialScreenActive = 0;
        m_bPlayerHasShotLongEnoughDuringDefaultTutorial = false;
    }

	public void ForceHideCrosshairs()
	{
		Game.GetInstance().GetHUD().DespawnAllCrosshairs();
	}

	public void ForceStopShooting()
	{
		EndBasicShooting();
		EndCannonShooting();
		EndTargetLocking();
	}

	// This is used to specify if the player passed the tutorial for the shooting down enemies...
    public bool HasPlayerShotLongEnoughDefaultTutorial()
    {
        return m_bPlayerHasShotLongEnoughDuringDefaultTutorial;
    }

    bool m_waitingForReleaseFinger = false;
	bool m_forceTouchZoomingAllowed = true;
	
    public delegate void OnWeaponBegin();
    public OnWeaponBegin OnDefaultWeaponBegin; 
    public OnWeaponBegin OnCannonWeaponBegin;
    public OnWeaponBegin OnCarapaceWeaponBegin;
}
