using UnityEngine;

public class TutorialScreenManager
{
	private const int		c_maxOutOfAmmoBeforeShowingAmmoHint = 3;
	private const float		c_timeShowingTutorialTexts = 3.0f; // time before the tut dialog closes to allow the player to play
	private const float		c_timeShowingAmmoHint = 3.0f; // how long the ammo hint is shown
	private const string	c_RS01_LevelID = "RS01";
	private const string	c_RS01_ChallengeID = "Story";

	// screen types
	private string[] tutorialScreens =
	{
		"Tutorial_WeaponDefault",
		"Tutorial_WeaponCannon",
		"Tutorial_WeaponCarapace"
	};

	private string[] tutorialAmmoHints =
	{
		"Tutorial_WeaponDefault_AmmoHint",
		"Tutorial_WeaponCannon_AmmoHint",
		"Tutorial_WeaponCarapace_AmmoHint"
	};

	// singleton instance
	private static TutorialScreenManager s_Instance = null;

	#region Variables

	// screen states
	private bool		m_TutorialDefaultWeaponScreenIsActive;	// Define wether the default stubber tutorial screen is shown (inc. both first and second stage)
	private bool		m_TutorialCannonWeaponScreenIsActive;	// Define wether the cannon tutorial screen is shown
	private bool		m_TutorialCarapaceWeaponScreenIsActive; // Define wether the carapace tutorial screen is shown

	private bool		m_cannonTutorialIsInPressureMode;		// whether the cannon tutorial is showing the 3d touch or mouse click

	// delayed tutorial
	private TutorialScreen	m_delayedTutorialScreen;
	private bool			m_delayedTutorialScreenQueued;
	private float			m_delayRestartTutorialScreen;
	private bool			m_delayedRestartTutorialWaiting;
	private TutorialScreen	m_delayedRestartTutorialScreen;

	// default tutorial variables
	private bool	m_bDefaultTutorialSecondStageActive;
	private float	m_timeDefaultTutorialSecondStageActivated;

	// cannon tutorial variables
	private float	m_timeCannonTutorialScreenActivated;
	private bool	m_delayedCannonTutorialScreenDeactivation;

	// crosshair
	private Vector2	m_CrossHairCanvasPosition	= Vector2.zero;
	private Vector3	m_tutorialTargetPosition	= Vector3.zero;    // used to store tutorial target
    private string  m_LastTargetID              = string.Empty;
    private AttackableObjectReference m_LastTargetRef;
    private bool    m_UpdateCrossHairPositionToTouch = false;
	private Vector2	m_TargetHoleScreenPos		= Vector2.zero;
	
	// Out of ammo hint when repeatedly pressing weapons
	private bool	m_allowedToShowOutOfAmmoHint			= true;			// for the first few levels of the game hide the hint (when player is struggling anyway)
	private int		m_defaultWeaponOutOfAmmoCount			= 0;			// how many times has the player tried to fire when there is no ammo?
	private int		m_cannonWeaponOutOfAmmoCount			= 0;			// how many times has the player tried to fire when there is no ammo?
	private int		m_carapaceWeaponOutOfAmmoCount			= 0;			// how many times has the player tried to fire when there is no ammo?
	private float	m_defaultWeaponOutOfAmmoTimer			= 0.0f;			// timer to hide the hint after a period of time
	private float	m_cannonWeaponOutOfAmmoTimer			= 0.0f;			// timer to hide the hint after a period of time
	private float	m_carapaceWeaponOutOfAmmoTimer			= 0.0f;			// timer to hide the hint after a period of time
	private bool	m_cannonHintActive								= false;			// if the hint screen is up or not
	private bool	m_carapaceHintActive							= false;			// if the hint screen is up or not
	private int		m_defaultWeaponOutOfAmmoHintShownCount			= 0;			// how many times has the hint been shown for this weapon
	private int		m_cannonWeaponOutOfAmmoHintShownCount 			= 0;			// how many times has the hint been shown for this weapon
	private int		m_carapaceWeaponOutOfAmmoHintShownCount			= 0;			// how many times has the hint been shown for this weapon
	private int		m_TryOtherWeaponCounter							= 0;			// keep track to see if we want to show the Try Alternative Weapon hint instead

	// Stubber out of ammo during RS01
	bool			m_bStubberOutOfAmmoDuring_RS01_Triggered		= false;		// used to check if the stubber hint has been triggered during RS01
	float			m_fStubberOutOfAmmoHintTimer					= 0.0f;			// timer for the hint

	#endregion
	#region Properties

	public bool TutorialDefaultWeaponScrnActive
	{
		get { return m_TutorialDefaultWeaponScreenIsActive; }
		set 
		{ 
			if(value)
			{
				// We're showing a tutorial, reset player input debug
				PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled();
			}
			m_TutorialDefaultWeaponScreenIsActive = value;			
		}
	}

	public bool TutorialCannonWeaponScrnActive
	{
		get { return m_TutorialCannonWeaponScreenIsActive; }
		set 
		{ 
			if(value)
			{
				PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled();
			}
			m_TutorialCannonWeaponScreenIsActive = value;
		}
	}

	public bool TutorialCarapaceWeaponScrnActive
	{
		get { return m_TutorialCarapaceWeaponScreenIsActive; }
		set 
		{ 
			if(value)
			{
				PlayerWeaponControl.GetInstance().OnTutorialScreenEnabled();
			}
			m_TutorialCarapaceWeaponScreenIsActive = value;
		}
	}

	#endregion
	#region Publics

	/// <summary>
	/// Get access to the singleton
	/// </summary>
	/// <returns></returns>
	public static TutorialScreenManager GetInstance()
	{
		// Created lazily on first access; Init reads saved settings and level unlocks, so game
		// data must be loaded before this is first called.
		if( s_Instance == null )
		{
			s_Instance = new TutorialScreenManager();
			s_Instance.Init();
		}

		return s_Instance;
	}

	private void Init()
	{
		// set up the variable used to trigger the tutorial
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		m_bStubberOutOfAmmoDuring_RS01_Triggered = settings.StubberOverheatDialogShown;
		// The ammo hint is allowed only until the level named in CoreValues is unlocked; this is
		// checked once, when the instance is created.
		m_allowedToShowOutOfAmmoHint = !GameDataUnlocking.GetLevelUnlocked( GameData.GetInstance().GetLevelIndexByID( CoreValues.Get().Tutorials.StopShowingAmmoHintLevel ) );
	}

	/// <summary>
	/// Restart a specific tutorial screen after a delay (for releasing the mouse button when paused)
	/// </summary>
	/// <param name="tutorialScreen"></param>
	/// <param name="delay"></param>
	public void RestartTutorialScreen (TutorialScreen tutorialScreen, float delay)
	{
		// Time is resumed at once even when the restart is delayed, so the game runs during the
		// wait.
		Time.timeScale = 1.0f;
		if( delay <= 0.0f )
		{
			RestartTutorialScreen(tutorialScreen);
		}
		else
		{
			m_delayRestartTutorialScreen = delay;
			m_delayedRestartTutorialScreen = tutorialScreen;
			m_delayedRestartTutorialWaiting = true;
		}
	}
	
	/// <summary>
	/// Restart a specific tutorial screen (e.g. mouse has been clicked you clicked on pause)
	/// </summary>
	/// <param name="tutorialScreen"></param>
	public void RestartTutorialScreen(TutorialScreen tutorialScreen) 
	{
		Time.timeScale = 1.0f;
		HideTutorialScreen(tutorialScreen);
		// The screen is not shown directly; it is queued and shown once no UI screen is current,
		// using the last target ID.
		DelayedShowTutorialScreen( tutorialScreen, m_LastTargetID );

		// stats track that you started a tutorial
		Analytics.GetCastedInstance().GetStatsTracker().OnTutorialStarted();

		// record the stat
		Analytics.GetCastedInstance().RecordEvent_TutorialStarted( tutorialScreen.ToString() );
	}
	
	private void DelayedShowTutorialScreen( TutorialScreen _tutorialScreen, string m_TargetID )
	{
		m_delayedTutorialScreen = _tutorialScreen;
		m_LastTargetID = m_TargetID;
		m_delayedTutorialScreenQueued = true;
	}

	/// <summary>
	/// Show a particular tutorial screen with defined target position and screen waiting time
	/// </summary>
	/// <param name="tutorialScreen"></param>
	public void ShowTutorialScreen( TutorialScreen tutorialScreen, string targetID )
	{
		GameDataTutorials tutorials = GameData.GetInstance().GetTutorials();

		// If the default weapon tutorial has been shown
		if( (tutorialScreen == TutorialScreen.DefaultWeapon && tutorials.WeaponTutorial_StubberTutorialShowCount >= 1) ||
			(tutorialScreen == TutorialScreen.CannonWeapon && tutorials.WeaponTutorial_BattleCannonTutorialShowCount >= 1) ||
			(tutorialScreen == TutorialScreen.CarapaceWeapon && tutorials.WeaponTutorial_CarapaceTutorialShowCount >= 1) )
		{
			// unlock the weapons
			switch(tutorialScreen)
			{
			case TutorialScreen.DefaultWeapon:
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
				break;
			case TutorialScreen.CannonWeapon:
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
				break;
			case TutorialScreen.CarapaceWeapon:
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, true);
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
				break;
			}

			return;
		}


		// No tutorial for a dead player, and none for the default weapon once the player has fired
		// long enough to have learned it.
		if( Game.GetInstance().GetPlayer().IsDead() )
			return;
		if(tutorialScreen == TutorialScreen.DefaultWeapon && PlayerWeaponControl.GetInstance().HasPlayerShotLongEnoughDefaultTutorial())
			return;

		m_LastTargetID = targetID;

		AttackableObjectReference tutorialTargetRef = AttackableObjectManager.GetFirstActiveObjectRefWithID( targetID );
        if ( tutorialTargetRef != null && tutorialTargetRef.IsValid() )
        {
            // The pause button stays hidden while the tutorial is up; HideTutorialScreen turns it back on.
            Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(false);
            // The screen array is indexed by the enum value, so the order of tutorialScreens must
            // match TutorialScreen.
            PTUIScreenManager.ActivateScreen( tutorialScreens[ (int)tutorialScreen ],
                                              PTUIScreenActivate.Normal,
                                              false,
                                              false );
			
			switch( tutorialScreen )
			{
			case TutorialScreen.DefaultWeapon:
				this.TutorialDefaultWeaponScrnActive = true;
				m_bDefaultTutorialSecondStageActive = false;

				// unlock the weapon
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);

				break;
			case TutorialScreen.CannonWeapon:
				this.TutorialCannonWeaponScrnActive = true;
				m_cannonTutorialIsInPressureMode = ForceTouchProcessor.ForceTouchActive;

				// unlock the weapon
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);

				// listen for the cannon weapon press
				Game.GetInstance().GetPlayer().OnWeaponPress += new Player.OnPressWeapon(OnWeaponPressed);
				break;
			case TutorialScreen.CarapaceWeapon:
				this.TutorialCarapaceWeaponScrnActive = true;
				
				// unlock the weapon
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.CarapaceWeapon, true);

				// Remove the old ones so we can see the carapace in the tutorial
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, false);
				GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, false);
				
				break;
			}
			
			// Pause the game
			Time.timeScale = 0.0f;

            ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetNextScreen()).ResetCrosshairPosition();

			// calculate world position of the tutorial target
			Vector3 viewOffset = Vector3.up * (tutorialTargetRef.Attackable.ApproxHeight / 2.0f);
			m_tutorialTargetPosition = tutorialTargetRef.Attackable.transform.position + viewOffset; // Position is inside the attackable we're targeting

			m_LastTargetRef = tutorialTargetRef;
			UpdateBlurHolePosition();
		}
	}

	public void ShowTutorialAmmoHint( TutorialAmmoHint m_tutorialAmmoHintScreen )
	{
		// Hint array is indexed by the enum value, so its order must match TutorialAmmoHint.
		PTUIScreenManager.ActivateScreen(tutorialAmmoHints[(int)m_tutorialAmmoHintScreen], PTUIScreenActivate.Normal, false, false);
    }

	/// <summary>
	/// Used for updating the tutorial screens
	/// </summary>
	public void Update()
	{
		// Delayed restarts run before the delayed show, so a restart whose delay ends this frame
		// can queue and show its screen on the same frame.
		Update_DelayedRestartTutorialScreen();
		Update_DelayedShowTutorialScreen();
		Update_DefaultWeaponOverheat();
		Update_DefaultWeaponScreen();

		Update_CannonWeaponTutorial();
		Update_CarapaceWeaponTutorial();

		// update out of ammo hints
		Update_DefaultWeaponAmmoHint();
		Update_CannonWeaponAmmoHint();
		Update_CarapaceWeaponAmmoHint();
	}

	private void Update_DelayedRestartTutorialScreen()
	{
		if (m_delayedRestartTutorialWaiting && m_delayRestartTutorialScreen > 0.0f)
		{
			// Timer only runs while a restart is waiting; once it reaches zero or below the
			// restart fires on the same frame, so a negative remainder is harmless.
			m_delayRestartTutorialScreen -= Time.unscaledDeltaTime; // Use unscaled delta time to ignore Time.timeScale, so it's not affected by pause (might be)
		}

		if (m_delayedRestartTutorialWaiting && m_delayRestartTutorialScreen <= 0.0f)
		{
			// Calling with the one-argument overload here means the restart itself queues the
			// screen, which then waits until no UI screen is current.
			RestartTutorialScreen (m_delayedRestartTutorialScreen);
			m_delayedRestartTutorialWaiting = false;
		}
	}

	private void Update_DelayedShowTutorialScreen()
	{
		// A queued screen is shown only when no UI screen is current, so a pause menu or other
		// dialog defers it rather than stacking on top.
		if( m_delayedTutorialScreenQueued && PTUIScreenManager.GetInstance().GetCurrentScreen() == null )
		{
			ShowTutorialScreen( m_delayedTutorialScreen, m_LastTargetID );
			m_delayedTutorialScreenQueued = false;
		}
	}

	private void Update_DefaultWeaponScreen()
	{
		if( m_bDefaultTutorialSecondStageActive )
		{
			// After 3 unscaled seconds (c_timeShowingTutorialTexts) the second stage closes
			// itself.
			m_timeDefaultTutorialSecondStageActivated += Time.unscaledDeltaTime;	// Use unscaled delta time to ignore Time.timeScale, so it's not affected by pause
			if( m_timeDefaultTutorialSecondStageActivated >= c_timeShowingTutorialTexts )
			{
				OnDefaultTutorialSecondStageFinished();
			}
		}
	}

	private void Update_DefaultWeaponOverheat()
	{
		if( m_bStubberOutOfAmmoDuring_RS01_Triggered && m_fStubberOutOfAmmoHintTimer > 0.0f )
		{
			m_fStubberOutOfAmmoHintTimer -= Time.unscaledDeltaTime;	// Use unscaled delta time to ignore Time.timeScale, so it's not affected by pause
		}
		
		// Once the RS01 hint has been triggered this turns the overheat HUD off every frame after
		// the timer runs out; a value saved from an earlier session skips showing it at all.
		if( m_bStubberOutOfAmmoDuring_RS01_Triggered && m_fStubberOutOfAmmoHintTimer <= 0.0f )
		{
			Game.GetInstance().GetHUD().ToggleWeaponOverheating(false);
		}
	}
	
	private void Update_CannonWeaponTutorial()
	{
		if( TutorialCannonWeaponScrnActive )
		{
			m_timeCannonTutorialScreenActivated += Time.unscaledDeltaTime;	// Use unscaled delta time to ignore Time.timeScale, so it's not affected by pause (we pause while showing the cannon tutorial)

			// update the crosshair position
			if( m_UpdateCrossHairPositionToTouch ) // don't do this during the first half of the tutorial
			{
				((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairPosition( m_CrossHairCanvasPosition );   
			}

			// if we are in 3dtouch mode, we have changed from being in 2 finger mode - refresh the screen.
			if( m_cannonTutorialIsInPressureMode != ForceTouchProcessor.ForceTouchActive )
			{
				((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).RefreshScreen();
				m_cannonTutorialIsInPressureMode = ForceTouchProcessor.ForceTouchActive;
			}

			UpdateBlurHolePosition();
		}

		// Set by HideTutorialScreen when the cannon tutorial was released within 2 seconds; this
		// keeps the screen open until at least 2 unscaled seconds have passed since the second
		// stage started.
		if( m_delayedCannonTutorialScreenDeactivation && m_timeCannonTutorialScreenActivated >= 2.0f )
		{
			// The tutorial counts as done only if the target is gone or dead by then; a living
			// target means the shot missed, so the cannon tutorial restarts.
			if(m_LastTargetRef.IsValid() == false
				 || (m_LastTargetRef.IsValid() == true && m_LastTargetRef.Attackable.IsDead()))
			{
				UIScreen_Tutorial_Weapon tutScreen = (UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen();
				if( null != tutScreen )
				{
					tutScreen.ResetCrosshairPosition();
				}
				//close the tut
				PTUIScreenManager.ActivateScreen(
					null, PTUIScreenActivate.ExitUI, false, false);
				
				this.TutorialCannonWeaponScrnActive = false; 
				m_delayedCannonTutorialScreenDeactivation = false;
				
				// release the weapon
				Game.GetInstance().GetPlayer().OnWeaponPress -= new Player.OnPressWeapon(OnWeaponPressed);

				// complete this tutorial forever in the player's save file
				if(m_cannonTutorialIsInPressureMode)
				{
					if(ForceTouchProcessor.IsPencilInUse)
					{
						GameData.GetInstance().GetSettings().SeenTutorial_Cannon_Pencil = true;
					}

					else
					{
						GameData.GetInstance().GetSettings().SeenTutorial_Cannon_3DTouch = true;
					}
				}
				else
				{
					GameData.GetInstance().GetSettings().SeenTutorial_Cannon_TwoFingers = true;
				}
			}
			else // target has left area prior to touch release
			{
				m_delayedCannonTutorialScreenDeactivation = false;
				// quit to main game - try again
				RestartTutorialScreen(TutorialScreen.CannonWeapon, 0.0f);
			}
		}
	}

	public void OnWeaponPressed( bool insideLargeFocusCircle )
	{
	}
	
	private void Update_CarapaceWeaponTutorial()
	{
		if( TutorialCarapaceWeaponScrnActive )
		{
			UpdateBlurHolePosition();
		}
	}

	private void UpdateBlurHolePosition()
	{
		m_TargetHoleScreenPos = Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint( m_tutorialTargetPosition );
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetNextScreen()).SetTargetScreenPos( m_TargetHoleScreenPos, ETutorialBackgroundHoleScale.Big, false );
	}

	/// <summary>
	/// Used for closing the tutorial screens
	/// </summary>
	public void HideTutorialScreen( TutorialScreen tutorialScreenType )
	{
		if( TutorialDefaultWeaponScrnActive && tutorialScreenType == TutorialScreen.DefaultWeapon)
		{
			// close the tut
			PTUIScreenManager.ActivateScreen(null, PTUIScreenActivate.ExitUI, false, false);
			
			this.TutorialDefaultWeaponScrnActive = false;
			Time.timeScale = 1.0f;

			// unlock the weapon
			GameFeatures.GetInstance().SetWeaponAvailability(GetWeaponTypeFromScreenType(TutorialScreen.DefaultWeapon), true);
		}
		else if( TutorialCannonWeaponScrnActive && tutorialScreenType == TutorialScreen.CannonWeapon )
		{
			((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideWeaponKnightImage();
			
			// Principal idea: we want the player to see the cannon image rendered underneath the dark transparent layer at the start of the tutorial showing the cannon, if shown very briefly.
			if( m_timeCannonTutorialScreenActivated < 2.0f )
			{
				((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
				// we'll wait a second until the cannon tutorial texts have been presented long enough
				m_delayedCannonTutorialScreenDeactivation = true;
			}
			else
			{
				((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
				//close the tut
				PTUIScreenManager.ActivateScreen(
					null, PTUIScreenActivate.ExitUI, false, false);
				
				this.TutorialCannonWeaponScrnActive = false; 
				
				// release the weapon
				Game.GetInstance().GetPlayer().OnWeaponPress -= new Player.OnPressWeapon(OnWeaponPressed);
			}
			
			m_UpdateCrossHairPositionToTouch = false;

			// Time resumes here even when the screen close is deferred, so the target can still
			// move and die during the wait.
			Time.timeScale = 1.0f;

			// fade out the bg
			TutorialBackgroundWithHole.GetInstance().FadeOut();
		}
		else if( TutorialCarapaceWeaponScrnActive && tutorialScreenType == TutorialScreen.CarapaceWeapon )
		{
			// Re-enables the other weapons
			GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.Default, true);
			GameFeatures.GetInstance().SetWeaponAvailability(SelectedWeaponType.PrimaryCannon, true);
			
			//close the tut
			PTUIScreenManager.ActivateScreen(
				null, PTUIScreenActivate.ExitUI, false, false);
			
			this.TutorialCarapaceWeaponScrnActive = false;
			Time.timeScale = 1.0f;
		}

		// reactivate the pause button after being hidden when we started the tutorial
		Game.GetInstance().GetHUD().GetPauseButton().ToggleButton(true);
	}

	public void OnCannonTutorialFirstStageStarted()
	{
		m_UpdateCrossHairPositionToTouch = false;
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText( 0 );
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowFingers();
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ResetCrosshairPosition();
	}

	public void OnCannonTutorialSecondStageStarted()
	{
        m_timeCannonTutorialScreenActivated = 0.0f;
        m_UpdateCrossHairPositionToTouch = true;
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
	}

	public void OnDefaultTutorialSecondStageStarted()
	{
        // Guards against a second call restarting the 3-second timer; it also does nothing unless
        // the default weapon screen is the current screen.
        if( m_bDefaultTutorialSecondStageActive )
            return;

		if( PTUIScreenManager.GetInstance().GetCurrentScreen() == null || PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() != tutorialScreens[0] )
			return;

		// change texts and things        
        ((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).ShowInfoText( 1 );
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideFingers();
		((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).HideWeaponKnightImage();

		// fade out the bg
		TutorialBackgroundWithHole.GetInstance().FadeOut();
		Time.timeScale = 1.0f;

		m_bDefaultTutorialSecondStageActive = true;
		m_timeDefaultTutorialSecondStageActivated = 0.0f;
	}
	
	private void OnDefaultTutorialSecondStageFinished()
	{
		m_bDefaultTutorialSecondStageActive = false;
		m_timeDefaultTutorialSecondStageActivated = 0.0f;

		// If another screen replaced the tutorial, the stage ends without analytics or closing
		// anything.
		if( PTUIScreenManager.GetInstance().GetCurrentScreen() == null || PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() != tutorialScreens[0] )
			return;

		// mark when the tutorial is complete
		Analytics analytics = Analytics.GetCastedInstance();
		analytics.GetStatsTracker().OnTutorialCompleted();		
		analytics.RecordEvent_Tutorial( TutorialScreen.DefaultWeapon.ToString() );
		HideTutorialScreen( TutorialScreen.DefaultWeapon );
	}

	/// <summary>
	/// This should only be called if there is no ammo and the player has tried to fire
	/// </summary>
	public void OnWeaponOutOfAmmo( SelectedWeaponType weaponType )
	{
        // Hints are suppressed while any tutorial is up and once the level from CoreValues has
        // been unlocked.
        if (IsATutorialActive() || !m_allowedToShowOutOfAmmoHint) 
            return;

		switch( weaponType )
		{
		case SelectedWeaponType.Default:

			// trigger overheat hud in the RS01 level
			if( m_bStubberOutOfAmmoDuring_RS01_Triggered == false 
			   && GameData.GetInstance().GetSelectedChallenge().GetID() == c_RS01_ChallengeID
			   && GameData.GetInstance().GetSelectedLevel().GetID() == c_RS01_LevelID )
			{				
				m_fStubberOutOfAmmoHintTimer = c_timeShowingAmmoHint;				
				Game.GetInstance().GetHUD().ToggleWeaponOverheating(true);
				m_bStubberOutOfAmmoDuring_RS01_Triggered = true;

				// save to user profile so we don't see the dialog again
				GameDataSettings settings = GameData.GetInstance().GetSettings();
				settings.StubberOverheatDialogShown = true;

			}

			// increment the off ammo counter
			m_defaultWeaponOutOfAmmoCount++;

			// have we gone off ammo many times?			
			if( m_defaultWeaponOutOfAmmoCount >= c_maxOutOfAmmoBeforeShowingAmmoHint )
			{
				m_defaultWeaponOutOfAmmoHintShownCount++;
				
				bool showJustPencilMessage = false;
				// The first two times a hint is shown for a weapon it passes true; from the third
				// time on it passes false.
				if( m_defaultWeaponOutOfAmmoHintShownCount <= 2 )
				{
					showJustPencilMessage = true;
				}

				Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.Default, true, showJustPencilMessage);

				// shows the alternative weapon message
				m_TryOtherWeaponCounter++;
				// The try-other-weapon counter is shared by all three weapons, so every third hint
				// shown, from any weapon, shows that message too.
				if(m_TryOtherWeaponCounter == 3)
				{
					Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
					m_TryOtherWeaponCounter = 0;
				}

				// start the restart hint timer - timer resets on each trigger
				m_defaultWeaponOutOfAmmoTimer = 0.0f;
			}
			break;

		case SelectedWeaponType.PrimaryCannon:
			// increment the off ammo counter
			if( m_cannonWeaponOutOfAmmoCount < c_maxOutOfAmmoBeforeShowingAmmoHint && !m_cannonHintActive)
			{
				m_cannonWeaponOutOfAmmoCount++;
				
				// have we gone off ammo many times?			
				if( m_cannonWeaponOutOfAmmoCount == c_maxOutOfAmmoBeforeShowingAmmoHint )
				{
					m_cannonWeaponOutOfAmmoHintShownCount++;

					bool showJustPencilMessage = false;
					if( m_cannonWeaponOutOfAmmoHintShownCount <= 2 )
					{
						showJustPencilMessage = true;
					}

					Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.PrimaryCannon, true, showJustPencilMessage);
					
					// shows the alternative weapon message
					m_TryOtherWeaponCounter++;
					if(m_TryOtherWeaponCounter == 3)
					{
						Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
						m_TryOtherWeaponCounter = 0;
					}

					// start the restart hint timer - timer resets on each trigger
					m_cannonWeaponOutOfAmmoTimer = 0.0f;
					m_cannonHintActive = true;
				}
			}
			break;

		case SelectedWeaponType.CarapaceWeapon:
			// increment the off ammo counter
			if(m_carapaceWeaponOutOfAmmoCount < c_maxOutOfAmmoBeforeShowingAmmoHint && !m_carapaceHintActive)
			{
				m_carapaceWeaponOutOfAmmoCount++;
				
				// have we gone off ammo many times?			
				if( m_carapaceWeaponOutOfAmmoCount == c_maxOutOfAmmoBeforeShowingAmmoHint )
				{
					m_carapaceWeaponOutOfAmmoHintShownCount++;

					bool showJustPencilMessage = false;
					if( m_carapaceWeaponOutOfAmmoHintShownCount <= 2 )
					{
						showJustPencilMessage = true;
					}

					Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.CarapaceWeapon, true, showJustPencilMessage);
					
					// shows the alternative weapon message
					m_TryOtherWeaponCounter++;
					if(m_TryOtherWeaponCounter == 3)
					{
						Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(true);
						m_TryOtherWeaponCounter = 0;
					}
					
					// start the restart hint timer - timer resets on each trigger
					m_carapaceWeaponOutOfAmmoTimer = 0.0f;
					m_carapaceHintActive = true;
				}
			}
			break;
		}
	}

	private void Update_DefaultWeaponAmmoHint()
	{
		// if we have reached the max out of ammo count start the timer
		if( m_defaultWeaponOutOfAmmoCount >= c_maxOutOfAmmoBeforeShowingAmmoHint )
		{
			// let the timer run before turning off the hint
			if( m_defaultWeaponOutOfAmmoTimer < c_timeShowingAmmoHint )
			{
				m_defaultWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
			}
			else // timer has expired
			{
				// turn off the message and reset the counter
				Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.Default, false, false);
				Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
				m_defaultWeaponOutOfAmmoCount = 0;
			}
		}
	}
	
	private void Update_CannonWeaponAmmoHint()
	{
		// if we have reached the max out of ammo count start the timer
		if( m_cannonHintActive )
		{
			// let the timer run before turning off the hint
			if( m_cannonWeaponOutOfAmmoTimer < c_timeShowingAmmoHint )
			{
				m_cannonWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
			}
			else // timer has expired
			{
				// turn off the message and reset the counter
				Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.PrimaryCannon, false, false);
				Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
				m_cannonWeaponOutOfAmmoCount = 0;
				m_cannonHintActive = false;
			}
		}
	}

	private void Update_CarapaceWeaponAmmoHint()
	{
		// if we have reached the max out of ammo count start the timer
		if(m_carapaceHintActive)
		{
			// let the timer run before turning off the hint
			if( m_carapaceWeaponOutOfAmmoTimer < c_timeShowingAmmoHint )
			{
				m_carapaceWeaponOutOfAmmoTimer += Time.unscaledDeltaTime;
			}
			else // timer has expired
			{
				// turn off the message and reset the counter
				Game.GetInstance().GetHUD().ToggleCooldownSetOutOfAmmo(SelectedWeaponType.CarapaceWeapon, false, false);
				Game.GetInstance().GetHUD().ToggleTryAlternativeWeapons(false);
				m_carapaceWeaponOutOfAmmoCount = 0;
				m_carapaceHintActive = false;
			}
		}
	}
	
	public bool IsATutorialActive()
	{
		// Returns is there is any tutorial active
		bool returnValue = TutorialDefaultWeaponScrnActive || TutorialCannonWeaponScrnActive || TutorialCarapaceWeaponScrnActive;
		return returnValue;
	}

	public bool CheckInputIsInsideFocusCircle(Vector2 screenPos, ETutorialBackgroundHoleScale eholeScale)
	{
		bool bIsInsideHole = false;
		
		// Radius is a share of screen width: on a 1920-pixel-wide screen Big is 288 pixels and the
		// other scale 134.4 pixels.
		float holeSizeModifier = (eholeScale == ETutorialBackgroundHoleScale.Big) ? 0.15f : 0.07f;
		// Checks if the press is inside the focus circle
		if ( Mathf.Pow( screenPos.x - m_TargetHoleScreenPos.x, 2.0f) + Mathf.Pow( screenPos.y - m_TargetHoleScreenPos.y, 2.0f) < Mathf.Pow(Screen.width * holeSizeModifier , 2.0f) )
		{
			bIsInsideHole = true;
		}

		return bIsInsideHole;
	}

	private SelectedWeaponType GetWeaponTypeFromScreenType( TutorialScreen tutorialScreen )
	{
		// Screen types without a case fall back to the default weapon.
		SelectedWeaponType tutorialWeaponType = SelectedWeaponType.Default;
		switch (tutorialScreen) 
		{
		case TutorialScreen.DefaultWeapon:
			tutorialWeaponType = SelectedWeaponType.Default;
			break;
			
		case TutorialScreen.CannonWeapon:
			tutorialWeaponType = SelectedWeaponType.PrimaryCannon;
			break;
			
		case TutorialScreen.CarapaceWeapon:
			tutorialWeaponType = SelectedWeaponType.CarapaceWeapon;
			break;
		}
		return tutorialWeaponType;
	}
	
	public void SetCrosshairPosition( Vector2 pos )
	{
		Vector2 crosshairCanvasPos = Game.GetInstance().GetHUD().ScreenCoordsToCanvasCoords( pos );
		m_CrossHairCanvasPosition = crosshairCanvasPos;
	}
	
	public void SetCrosshairColor( bool isValid )
	{
		if( isValid )
		{
			((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairColor( ECrossHairColor.Original );
		}
		else
		{
			((UIScreen_Tutorial_Weapon)PTUIScreenManager.GetInstance().GetCurrentScreen()).SetCrossHairColor( ECrossHairColor.GrayedOut );
		}
	}

	public void SetTargetHolePos(Vector2 targetHolePos)
	{
		m_TargetHoleScreenPos = targetHolePos;
	}
	#endregion
}
