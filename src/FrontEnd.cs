/*
 * Drives the front-end scene. Awake picks the start screen and the first camera, Start activates
 * that screen, and Update steps an Init, Active, Exiting state machine. LateUpdate places the 3D
 * camera. Camera positions are named children of m_FE3DCameraPositions: ChangeCamera records a
 * source pose and a target transform, and UpdateCamera moves from source to target, either by a
 * timed lerp or, when the two positions carry different tags, by cutting under the UI screen fade.
 * Player drag rotation, per-position FECameraRotationLimits and photo-mode zoom, pan and roll are
 * layered on the target pose, and other code reaches the instance through s_Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class FrontEnd : MonoBehaviour
{
	public string					m_StartScreen;
	
	public Camera					m_FE3DCamera;
	public GameObject				m_FE3DCameraPositions;
	public PTPhotoCapture			m_photoCapture;
	public GameObject				m_KnightGroup;
	public GameObject				m_KnightRoot;
	public GameObject				m_KnightReflectionRoot;
	public GameObject				m_KnightLocator_Main;
	public GameObject				m_KnightLocator_OtherKnightProfile;
	public GameObject				m_KnightLocator_EventKnight;
	public GameObject				m_Environment;
	public MapElements				m_Map;
	[SerializeField]private SupplyRun				m_supplyRun;
	[SerializeField]private SupplyDrop 				m_supplyDrop;
	[SerializeField]private QuestsNPC				m_questsNPC;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetInstance returns null outside the front end's
	/// lifetime.
	/// </summary>
	public static FrontEnd			  s_Instance;
	/// <summary>
	/// Screen to open on the next front-end entry; Awake reads it only on its default branch and
	/// then sets it back to null.
	/// </summary>
	static string					  s_returnToFEScreen;

	enum EState
	{
		Init,
		Active,
		Exiting
	}
	
	EState							m_eState;
	/// <summary>
	/// Frames left before the loading screen is dismissed or the fade-in starts; set to 2 on
	/// leaving Init.
	/// </summary>
	int								m_iScreenFadeDelay;
	
	/// <summary>
	/// Transition progress, from 1 at the source pose to 0 at the target, lowered in UpdateCamera
	/// by m_cameraTransitionSpeed per second; at the default speed of 2 a full blend takes 0.5 s.
	/// </summary>
	float							m_f3DCamLerp;
	Transform						m_3DCamTarget;
	Vector3							m_3DCamSourceOffset;
	Vector3							m_3DCamTargetOffset;

    const float k_fWideScreenFoV = 45.0f;
    const float k_fNarrowScreenFoV = 52.0f;

	bool							m_cameraDragActive;
	Vector2							m_cameraDragStart;
	/// <summary>
	/// Accumulated player orbit in degrees: x is yaw about world up, y is pitch about the camera's
	/// right axis.
	/// </summary>
	Vector2							m_cameraRot = Vector2.zero;
	Vector2							m_cameraRotVel = Vector2.zero;
	/// <summary>
	/// UI screen that was current when the last camera change began; a fade change holds the source
	/// pose until the current screen differs from this one.
	/// </summary>
	PTUIScreen                      m_screenAtStartOfCamChange = null;

	bool							m_photoModeCameraEnabled = false;
	Transform						m_photoModeZoomedTransform = null;
	Transform						m_photoModeZoomedPivot = null;
	/// <summary>
	/// Blend weight between the normal pose and the photo-mode zoomed transform, also used to blend
	/// the rotation limits.
	/// </summary>
	float							m_photoModeZoom = 0.0f;
	Vector2							m_photoModePan = Vector2.zero;
	float							m_photoModeRoll = 0.0f;
	FECameraRotationLimits			m_photoModeZoomedRotLimits = null;
    const float                     k_fMaxPhotoModeCameraRoll = 20.0f;
    const float                     k_fPhotoModeOffCenterProjectionY = -0.04f;
		
	float                           m_cameraTransitionSpeed = 2.0f;

	/// <summary>
	/// Vector3.zero here means no camera change has matched a position yet, which makes
	/// ChangeCamera take the source pose from the target itself rather than from the live camera.
	/// </summary>
	Vector3							m_3DCamSourcePos = Vector3.zero;
	Quaternion						m_3DCamSourceRot = Quaternion.identity;
	Vector2							m_sourceClipPlanes;
	Vector2							m_targetClipPlanes;
	bool							m_blendClipPlanes;
    bool                            m_cameraChangeWithFade;

    string                          m_cameraName = string.Empty;
    
    /// <summary>
    /// IsDraggingCamera turns true once a drag moves past k_isDraggingCameraDistThreshold times the
    /// screen width (48 px on a 1920 px wide screen) and stays true until a couple of frames after
    /// the drag ends.
    /// </summary>
    const int                       k_isDraggingCameraFrames = 2;
    const float                     k_isDraggingCameraDistThreshold = 0.025f;
    FECameraRotationLimits          m_camRotLimits;
    WargearAdvisor                  m_wargearAdvisor;
    int                             m_isDraggingCamera = 0;

    /// <summary>
    /// Start screen priority: unfinished name entry, then pending new-features info, then a
    /// selected periodic challenge that is enterable, else any stored return screen with the home
    /// camera. The forced branches also set back screens so that backing out leads toward Home.
    /// UpdateAspectRatioModifier runs before any ChangeCamera call because ChangeCamera reads
    /// s_aspectModifier to decide whether to look for a _43 variant.
    /// </summary>
    void Awake()
	{
        Global.SetInGame(false);
		s_Instance = this;

		PerformanceManager.Init();
		Global.Init();
		PTPoolManager.Init();

        if (LoadingScreen.GetInstance() != null)
            LoadingScreen.GetInstance().DisableAudioListener();

        UpdateAspectRatioModifier();

		bool bPeriodicEventEntered = false;
		GameDataChallenge selectedChallenge = GameData.GetInstance().GetSelectedChallenge();
		if(selectedChallenge != null && selectedChallenge.IsPeriodicChallenge())
		{
			GameDataPeriodicChallengeBase activePeriodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
			if(activePeriodicChallenge != null && activePeriodicChallenge.IsChallengeEnterable())
			{
				bPeriodicEventEntered = true;
			}
		}

		AudioBankSetup audioBankSetup = this.GetComponent<AudioBankSetup>();
		if(audioBankSetup != null)
		{
			audioBankSetup.Initialize();
		}

		if(!GameData.GetInstance ().GetPlayerData ().GetDoneNameEntry ())
		{
			this.m_StartScreen = "EnterName";
			ChangeCamera("FEScreen_NameKnight", true);
			PTUIScreenManager.GetInstance().SetBackScreen( this.m_StartScreen, "Home" );
			UIActions.GetInstance().SetCustomiseScreenMode(CustomiseScreenMode.NoExit);
		}
		else if (GameData.GetInstance().GetDisplayNewFeatures())
		{
			GameData.GetInstance().ClearDisplayNewFeatures();

			this.m_StartScreen = "UpdateInfo";
			ChangeCamera("FEScreen_EventsOverview", false);
			PTUIScreenManager.GetInstance().SetBackScreen( this.m_StartScreen, "Home" );
		}
		else if(bPeriodicEventEntered)
		{
			PTUIScreenManager.GetInstance().SetBackScreen("EventDetails", "EventsOverview");
			PTUIScreenManager.GetInstance().SetBackScreen("EventsOverview", "Home");

			this.m_StartScreen = "EventDetails";
			ChangeCamera("FEScreen_EventDetails", true);
		}
		else
		{
			if (s_returnToFEScreen != null)
			{
				this.m_StartScreen = s_returnToFEScreen;
				s_returnToFEScreen = null;
			}

            GetInstance().ChangeCamera("FEScreen_Home");
        }

		PTUIScreenManager.LoadScreenGroups(1, false);

		m_Map.gameObject.SetActive(true);

		UIScreenBase_Map.ClearMapShowing();

		m_wargearAdvisor = new WargearAdvisor();

		GameData.GetInstance().IAPCollection.RefreshCurrentIAPList();
	}
	
	private void OnDestroy()
	{
		PTPoolManager.Flush();
		s_Instance = null;
	}
	
	/// <summary>
	/// Runs after Awake, so m_StartScreen is final here. The screen snaps on without a fade, and if
	/// it is a UIFrontEndScreen the camera snaps to that screen's scene camera, replacing the
	/// camera chosen in Awake.
	/// </summary>
	void Start()
	{
		// activate the screen we want to start on and have it snap to "on" (skipfadeout)
		PTUIScreenManager.ActivateScreen(this.m_StartScreen, PTUIScreenActivate.SkipFadeOut, false, false);
		
		// Set camera position to that of screen's if it has one.
		UIFrontEndScreen screen = PTUIScreenManager.GetInstance().FindScreenByName(this.m_StartScreen) as UIFrontEndScreen;
		if(screen != null)
		{
			ChangeCamera( screen.GetSceneCamera(), true);
		}
		
		// always autosave the player profile and statistics when transitioning to the FE.
		GameData.GetInstance().SetBeenInFrontEnd();
	    GameData.GetInstance().RequestSaveGame();

        if (!ServerSettingsInterface.IsInitialised())
        {
            bool preview_build = GameSparksSettings.PreviewBuild;            
            ServerSettingsInterface.Init(preview_build);
        }

        Analytics.GetCastedInstance().GetStatsTracker().OnFrontEndEntered();
        Analytics.GetCastedInstance().RecordEvent_FrontEnd();
		PTAudio.GetInstance().ToggleMuteTaggedAudioSources("VO", GameData.GetInstance().GetSettings().VOVolume == 0.0f);
	}

    static float s_aspectModifier = 1.0f;

    /// <summary>
    /// Example: at 16:9 the modifier is 0, at 4:3 it is 1, and at 16:10 (aspect 1.6) it is (1.778 -
    /// 1.6) / 0.444, about 0.4; aspects outside that range give values below 0 or above 1, since
    /// nothing clamps them.
    /// </summary>
    void UpdateAspectRatioModifier()
    {
        // The cameras get tweaked when the game is run in a 4:3 window, so we use the camera aspect
        // ratio to calculate a blend modifier that will remove the need for FE assets to consider
        // aspect ratio.

        s_aspectModifier = (16.0f / 9.0f - GetInstance().m_FE3DCamera.aspect) / (16.0f / 9.0f - 4.0f / 3.0f);
    }
	
	// Update is called once per frame
	void Update()
	{
        // Recomputed every frame, so a resized window is reflected the next time ChangeCamera
        // runs.
        UpdateAspectRatioModifier();

		switch(m_eState)
		{
		// Waits for the global scene before placing the knight at the main locator and
		// initialising the wargear manager with the active knight state.
		case EState.Init:
			if (Global.IsGlobalSceneReady())
			{
				m_cameraDragActive = false;
				m_eState = EState.Active;
				m_iScreenFadeDelay = 2;
					
				KnightState state = SetupKnight(FEKnightLocation.Default, null, false);
				WargearManager.GetInstance().Init(state, m_KnightRoot, m_KnightReflectionRoot, true);
	
				PTUIScreenManager.EnableCameras(false, true, true, true);
			}			
			break;
			
		case EState.Active:
			// Counts down two Active frames before revealing the scene: the loading screen is
			// dismissed if one exists, otherwise a 2 s fade-in starts, and the front-end music
			// begins. From then on, game systems are ticked once per frame.
			if (m_iScreenFadeDelay > 0)
			{
				m_iScreenFadeDelay -= 1;
				if (m_iScreenFadeDelay == 0)
				{
					if(LoadingScreen.GetInstance() != null)
						LoadingScreen.GetInstance().Dismiss(false);
					else
						Global.StartScreenFade(ScreenFades.Direction.In, ScreenFades.Style.Default, 2.0f);

					PTMusic.GetInstance().PlayMusic("FE_Main", true);
				}
			}
			else
			{
				GameData.GetInstance().GetCraftingData().UpdatePipelines();
				GameData.GetInstance().GetQuestSystem().Process();
				GameData.GetInstance().GetPlayerData().UpdateStructuralIntegrity(true);
				m_supplyRun.CheckSalvageTeamAvailable();
				IAPPackManager.CheckForExpiredDeals();
				GameData.GetInstance().GetPeriodicChallengeCollection().RefreshPeriodicChallengesIfNeeded();
			}
			break;
			
		// Waits for the fade-out started by ExitFE, unfreezes the exiting screen, and loads the
		// selected level only once the screen manager reports it is inactive; until then this
		// repeats every frame.
		case EState.Exiting:
			if (!Global.IsScreenFadeActive())
			{
				PTUIScreenManager.GetInstance().FreezeExitingScreen(false);
				
				if (!PTUIScreenManager.GetInstance().IsActive())
				{
					PTUIScreenManager.UnloadScreenGroups(PTUIScreenUnloadFlags.CloseAll);
					Global.LoadSelectedLevel();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Runs after every Update in the frame, so the camera uses that frame's screen and photo-mode
	/// state.
	/// </summary>
	void LateUpdate()
	{
		UpdateCamera();
	}
	
	/// <summary>
	/// Falls back to the active knight state when none is given, optionally refreshes wargear, and
	/// moves m_KnightGroup to the locator for loc, using the main locator for any other value.
	/// Returns the state actually used.
	/// </summary>
	public KnightState SetupKnight(FEKnightLocation loc = FEKnightLocation.Default, KnightState state = null, bool updateWargear=true)
	{
		if (state == null)
		{
			state = GameData.GetInstance().GetActiveKnightState();
		}
		WargearManager.GetInstance().SetKnightState(state);
        if (updateWargear)
        {
            WargearManager.GetInstance().RefreshKnight();
        }

        Transform loci = m_KnightLocator_Main.transform;
		if (loc == FEKnightLocation.OtherKnightProfile)
		{
			loci = m_KnightLocator_OtherKnightProfile.transform;
		}
		if (loc == FEKnightLocation.EventKnight)
		{
			loci = m_KnightLocator_EventKnight.transform;
		}

		m_KnightGroup.transform.localPosition = loci.localPosition;
		m_KnightGroup.transform.localRotation = loci.localRotation;

		return state;
	}

	/// <summary>
	/// Works in stages: turns drag input into orbit velocity and rotation within limits, builds the
	/// target pose with any photo-mode blend, orbits that pose around a pivot by m_cameraRot, then
	/// blends from the source pose by fLerp and sets the fade quad, FoV and clip planes.
	/// </summary>
	void UpdateCamera()
	{
        // Decremented before the drag check below, which sets it back to k_isDraggingCameraFrames
        // while the drag continues, so it reaches 0 only a couple of frames after the drag stops.
        if (m_isDraggingCamera > 0)
            m_isDraggingCamera--;

		// Tap and drag to rotate camera.
		UIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen() as UIScreen;
		bool allowRotation = currentScreen != null && currentScreen.IsCameraRotationAllowed();

		if (allowRotation)
		{
			bool mouseDown = Input.GetMouseButtonDown(0);
			bool mousePressed = Input.GetMouseButton(0);
			Vector2 mousePos = Input.mousePosition;
		
			// On touch devices the first touch replaces the mouse position.
			if (Input.touchSupported && Input.touchCount > 0)
			{
				mousePos = Input.GetTouch(0).position;
			}

			// Initiate Drag if we're over an empty space
			if(mouseDown)
			{
				EventSystem pointerSystem = EventSystem.current;
				PointerEventData pointerData = new PointerEventData(pointerSystem);
				List<RaycastResult> hitList = new List<RaycastResult>();
				
				pointerData.position = mousePos;
				EventSystem.current.RaycastAll(pointerData,hitList);
				
				// Counts the hits that are not tagged CanDragCameraThrough, so a drag starts only
				// when nothing is under the pointer or every hit carries that tag.
				int numTagMatches = 0;				
				for(int i = 0; i < hitList.Count; ++i )
				{
					if(hitList[i].gameObject.tag != "CanDragCameraThrough")
					{
						numTagMatches++;
					}
				}
				
				if(numTagMatches == 0 )
				{
					m_cameraDragActive = true;
					m_cameraDragStart = pointerData.position;
				}
			}

            if (m_cameraDragActive)
            {
                float dist = (mousePos - m_cameraDragStart).magnitude;
                // Once past the threshold, the second condition keeps the flag set for the rest of
                // the drag, even if the pointer comes back near its start.
                if (dist > k_isDraggingCameraDistThreshold * Screen.width || m_isDraggingCamera > 0)
                    m_isDraggingCamera = k_isDraggingCameraFrames;
            }

            Vector2 dragVel = Vector2.zero;

			if (m_cameraDragActive)
			{
				// The drag start trails the pointer by 2 x deltaTime each frame, and velocity
				// comes from the pointer's lead over that point; for example, a 108 px lead on a
				// 1080 px tall screen gives 0.1 x 400 = 40 degrees per second.
				m_cameraDragStart = Vector2.Lerp(m_cameraDragStart, mousePos, 2.0f * Time.deltaTime);
				dragVel = mousePos - m_cameraDragStart;
				dragVel /= Screen.height;
				m_cameraRotVel = dragVel * 400.0f;
			}

			// Exponential damping, about 3% per frame at 60 fps, so the rotation coasts to a stop
			// after release.
			m_cameraRotVel *= 1.0f - Time.deltaTime * 2.0f;
			// Without limits only pitch is clamped; yaw is unbounded.
			if(m_camRotLimits == null)
            {            
				m_cameraRot += m_cameraRotVel * Time.deltaTime;
	            
                //NOTE: This is as requested by art - IF CHANGING THESE YOU MUST ASK THE FE ARTIST
				m_cameraRot.y = Mathf.Clamp(m_cameraRot.y, -45.0f, 20.0f);
			}
			else
			{
				//NOTE: Changes to these limits will require adjustment to the background image size ( BG2 needs roughly +200 width for every -1 unit in YMin)
				float xMin = m_camRotLimits.XMin;
				float xMax = m_camRotLimits.XMax;
				float yMin = m_camRotLimits.YMin;
				float yMax = m_camRotLimits.YMax;
				if (m_photoModeCameraEnabled != false)
				{
					xMin = Mathf.Lerp(xMin, m_photoModeZoomedRotLimits.XMin, m_photoModeZoom);
					xMax = Mathf.Lerp(xMax, m_photoModeZoomedRotLimits.XMax, m_photoModeZoom);
					yMin = Mathf.Lerp(yMin, m_photoModeZoomedRotLimits.YMin, m_photoModeZoom);
					yMax = Mathf.Lerp(yMax, m_photoModeZoomedRotLimits.YMax, m_photoModeZoom);
				}

				// Within 7.5 degrees of a limit, motion toward it is scaled down linearly to zero
				// at the limit; for example, with yMax 10 and y at 6 moving up, (6 - 2.5) / 7.5 =
				// 0.47, so only 53% of the step applies. Motion away from a limit is not slowed.
				const float kGradatedBorder				= 7.5f; 
				
				float fLimitDistY						= 0.0f;
				
				if(m_cameraRotVel.y > 0 && m_cameraRot.y > (yMax - kGradatedBorder) )
					fLimitDistY =  Mathf.Clamp01((m_cameraRot.y-(yMax - kGradatedBorder))/kGradatedBorder);
				
				if(m_cameraRotVel.y < 0 && m_cameraRot.y < (yMin + kGradatedBorder) )
					fLimitDistY = Mathf.Clamp01(-((m_cameraRot.y-(yMin + kGradatedBorder))/kGradatedBorder));
				
				m_cameraRot.y += m_cameraRotVel.y * Time.deltaTime * (1.0f - fLimitDistY);
				m_cameraRot.y = Mathf.Clamp( m_cameraRot.y, yMin, yMax);
				
				// Equal XMin and XMax mean yaw is left unlimited; this test reads the unblended
				// limits, not the photo-mode blended ones.
				if(m_camRotLimits.XMin != m_camRotLimits.XMax)
				{
					float fLimitDistX						= 0.0f;
				
					if(m_cameraRotVel.x > 0 && m_cameraRot.x > (xMax - kGradatedBorder) )
						fLimitDistX =  Mathf.Clamp01((m_cameraRot.x-(xMax - kGradatedBorder))/kGradatedBorder);
				
					if(m_cameraRotVel.x < 0 && m_cameraRot.x < (xMin + kGradatedBorder) )
						fLimitDistX = Mathf.Clamp01(-((m_cameraRot.x-(xMin + kGradatedBorder))/kGradatedBorder));

					m_cameraRot.x += m_cameraRotVel.x * Time.deltaTime * (1.0f - fLimitDistX);
					m_cameraRot.x = Mathf.Clamp( m_cameraRot.x, xMin, xMax);
				}
				else
				{
					m_cameraRot.x += m_cameraRotVel.x * Time.deltaTime;
				}
			}
            if (!mousePressed)
            {
                m_cameraDragActive = false;
            }
		}
		else
		{
			// Screens that do not allow rotation snap the orbit back to zero at once.
			m_cameraRot = Vector2.zero;
			m_cameraDragActive = false;
		}
		
		Vector3 cameraPos = m_3DCamTarget.position + m_3DCamTargetOffset;
		Quaternion cameraRot = m_3DCamTarget.rotation;

		// The orbit pivot sits 5 units above the knight root, unless photo mode blends it toward
		// the zoomed pivot.
		Vector3 cameraRotPoint = m_KnightRoot.transform.position + Vector3.up * 5.0f;

		if (m_photoModeCameraEnabled != false)
		{
			cameraPos = Vector3.Lerp(cameraPos, m_photoModeZoomedTransform.position, m_photoModeZoom);
			cameraRot = Quaternion.Slerp(cameraRot, m_photoModeZoomedTransform.rotation, m_photoModeZoom);
			cameraRotPoint = Vector3.Lerp(cameraRotPoint, m_photoModeZoomedPivot.position, m_photoModeZoom);

			// Pan becomes pitch (-y) and yaw (x) in the camera's local frame, and roll is scaled
			// by k_fMaxPhotoModeCameraRoll, so a roll of 1 gives 20 degrees.
			cameraRot = cameraRot * Quaternion.Euler(-m_photoModePan.y, m_photoModePan.x, m_photoModeRoll * k_fMaxPhotoModeCameraRoll);
		}

		// Pitch is taken about the 3D camera's right axis as it was last placed, combined with yaw
		// about world up. The result rotates both the pivot-to-camera offset and the camera's
		// rotation, so the camera keeps the same facing relative to the pivot.
		Quaternion cameraRotDelta = Quaternion.AngleAxis(-m_cameraRot.y, m_FE3DCamera.transform.right)* Quaternion.Euler(0.0f, m_cameraRot.x, 0.0f);
		Vector3 dirToCamera = cameraPos - cameraRotPoint;
		dirToCamera = cameraRotDelta * dirToCamera;			
		cameraPos = cameraRotPoint + dirToCamera;
		cameraRot = cameraRotDelta * cameraRot;

		// fLerp 1 means the source pose and 0 the target; SmoothStep eases both ends of the timed
		// blend.
		float fLerp = 0.0f;
		if(!m_cameraChangeWithFade)
		{
			m_f3DCamLerp = Mathf.Max(0.0f, m_f3DCamLerp - Time.deltaTime * m_cameraTransitionSpeed);
			fLerp = Mathf.SmoothStep(0.0f, 1.0f, m_f3DCamLerp);
		}

		float fDarkness = 0.0f;

		// Fade changes skip the timed blend: the camera holds the source pose while the starting
		// screen is current and cuts to the target once another screen is current. Darkness
		// follows that screen's fade, and once the new screen has fully faded in, fade mode ends
		// with m_f3DCamLerp at 0, so no timed blend follows.
		if(m_cameraChangeWithFade)
        {
			PTUIScreen activeScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();
			//Once we have moved to our destination ( screen has a set camera )
			if(activeScreen == m_screenAtStartOfCamChange)
			{
				fLerp = 1.0f;
			}
			else
			{
				fLerp = 0.0f;
			}

			if(activeScreen != null)
			{
				fDarkness = 1.0f - activeScreen.GetFadeValue();
			}

			if(activeScreen != m_screenAtStartOfCamChange && fDarkness <= 0)
			{
				m_f3DCamLerp = 0.0f;
				m_cameraChangeWithFade = false;
			}
		}

		// Called every frame, so the quad is set back to 0 whenever no fade change is running.
		Global.SetFE3DFadeQuadState(fDarkness);
		
		// The source offset is added to the stored source position here; the target offset was
		// already added to cameraPos.
		Vector3 pos = Vector3.Lerp(cameraPos, m_3DCamSourcePos + m_3DCamSourceOffset, fLerp);
		Quaternion rot = Quaternion.Slerp(cameraRot, m_3DCamSourceRot, fLerp);

		// Windows at least 3:2 wide use a 45 degree vertical FoV and narrower ones use 52; photo
		// mode always uses 45.
		float fCurrentWindowAR = (float)Screen.width / (float)Screen.height;
		bool isWideScreen = fCurrentWindowAR >= (3.0f / 2.0f);
		
		float fVFoV = isWideScreen ? k_fWideScreenFoV : k_fNarrowScreenFoV;
		if(m_photoModeCameraEnabled)
		{
			fVFoV = k_fWideScreenFoV;
		}
		
		m_FE3DCamera.fieldOfView = fVFoV;

		m_FE3DCamera.transform.position = pos;
		m_FE3DCamera.transform.rotation = rot;
		
		// Clip planes are blended only when the target position has a Camera; otherwise they keep
		// their current values.
		if(m_blendClipPlanes)
		{
			Vector2 clipPlanes = Vector2.Lerp( m_targetClipPlanes, m_sourceClipPlanes, fLerp );
			m_FE3DCamera.nearClipPlane = clipPlanes.x;
			m_FE3DCamera.farClipPlane = clipPlanes.y;
		}
	}
    
    public bool IsDraggingCamera()
    {
        return m_isDraggingCamera > 0;
    }

    /// <summary>
    /// Two positions can blend when they share a tag. If either name is not a child of
    /// m_FE3DCameraPositions, as with the empty name before the first change, the result is true.
    /// </summary>
    public bool CanCamerasBlend( string srcCam, string dstCam )
    {
        Transform srcTransform = null;
        Transform dstTransform = null;
        for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
        {
            Transform trans = m_FE3DCameraPositions.transform.GetChild(i);
            if (trans.name == srcCam)
            {
                srcTransform = trans;
            }
            if (trans.name == dstCam)
            {
                dstTransform = trans;
            }
        }

        if (srcTransform == null || dstTransform == null)
        {
            return true;
        }

        return srcTransform.tag == dstTransform.tag;
    }

	/// <summary>
	/// Resets drag state, starts the transition (m_f3DCamLerp 1, or 0 when instant), and picks the
	/// fade path when the old and new positions cannot blend. The screen recorded here is what the
	/// fade path compares against later.
	/// </summary>
	public void ChangeCamera(string strCam, bool bInstant = false)
	{
		m_cameraRot = Vector2.zero;
		m_cameraRotVel = Vector2.zero;
		m_cameraDragActive = false;
		m_f3DCamLerp = bInstant ? 0.0f : 1.0f;
        m_cameraChangeWithFade = !CanCamerasBlend(m_cameraName, strCam);
        m_cameraName = strCam;
        m_camRotLimits = null;
        m_screenAtStartOfCamChange = PTUIScreenManager.GetInstance().GetCurrentScreen();
        
        // A second pass looks for strCam with _43 appended when s_aspectModifier is above 0.5,
        // that is, aspect below about 1.556; a match in that pass replaces the first pass's target
        // and limits.
        int numAspectVariations = 1;
        if (s_aspectModifier > 0.5f)
            numAspectVariations++;
        for (int i = 0; i < numAspectVariations; i++)
	    {
            if (i > 0)
                strCam = strCam + "_43";

	        for (int childIndex = 0; childIndex < m_FE3DCameraPositions.transform.childCount; childIndex++)
	        {
		        Transform trans = m_FE3DCameraPositions.transform.GetChild(childIndex);
                if (trans.name == strCam)
			    {
                    m_camRotLimits = trans.GetComponent<FECameraRotationLimits>();
                    // Only the first matching change starts from the position's own pose; later
                    // ones start from wherever the 3D camera is now, so an interrupted blend
                    // carries on from the current view.
                    if (m_3DCamSourcePos == Vector3.zero)
                    {
                        m_3DCamSourcePos = trans.position;
                        m_3DCamSourceRot = trans.rotation;
                    }
                    else
                    {
                        m_3DCamSourcePos = m_FE3DCamera.transform.position;
                        m_3DCamSourceRot = m_FE3DCamera.transform.rotation;
                    }

				    m_3DCamTarget = trans;
				    m_3DCamTargetOffset = Vector3.zero;
			    }
            }
        }

		// If no child matched, m_3DCamTarget keeps the previous target while m_camRotLimits stays
		// null.
		Camera cam = m_3DCamTarget.gameObject.GetComponent<Camera>();
	
		// Instant changes copy the target pose and clip planes now; timed changes record source
		// and target clip planes for UpdateCamera to blend.
		if (bInstant)
		{
			m_FE3DCamera.transform.rotation = m_3DCamTarget.rotation;
			m_FE3DCamera.transform.position = m_3DCamTarget.position;
			if(cam != null)
			{
				m_FE3DCamera.nearClipPlane = m_3DCamTarget.GetComponent<Camera>().nearClipPlane;
				m_FE3DCamera.farClipPlane = m_3DCamTarget.GetComponent<Camera>().farClipPlane;
			}
		}
		else if (cam != null)
		{
			m_sourceClipPlanes.x = m_FE3DCamera.nearClipPlane;
			m_sourceClipPlanes.y = m_FE3DCamera.farClipPlane;
			m_targetClipPlanes.x = m_3DCamTarget.GetComponent<Camera>().nearClipPlane;
			m_targetClipPlanes.y = m_3DCamTarget.GetComponent<Camera>().farClipPlane;
			m_blendClipPlanes = true;
		}
		else
		{
			m_blendClipPlanes = false;
		}
		
        // Every call resets the speed, so the float overload sets its custom speed after calling
        // this.
        m_cameraTransitionSpeed = DEFAULT_CAMERA_TRANSITION_SPEED;
	}

    const float DEFAULT_CAMERA_TRANSITION_SPEED = 2.0f;

    /// <summary>
    /// Timed change at a custom rate: m_f3DCamLerp falls by transitionSpeed per second, so a speed
    /// of 4 gives a 0.25 s blend.
    /// </summary>
    public void ChangeCamera(string strCam, float transitionSpeed)
    {
        ChangeCamera(strCam, false);
        m_cameraTransitionSpeed = transitionSpeed;
    }

	/// <summary>
	/// Same as ChangeCamera, but shifts the target by an offset given in the target's local axes;
	/// the 0 in w makes the matrix rotate and scale the offset without translating it. Instant
	/// changes apply the offset to the camera at once; otherwise UpdateCamera applies it, with the
	/// source offset zeroed.
	/// </summary>
	public void ChangeCameraWithOffset(string strCam, Vector3 offset, bool bInstant = false)
	{
		ChangeCamera(strCam, bInstant);

		if (bInstant)
		{
			m_3DCamTargetOffset = m_3DCamTarget.transform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 0);
			m_FE3DCamera.transform.position += m_3DCamTargetOffset;
		}
		else
		{
			m_3DCamSourceOffset = new Vector3(0, 0, 0);
			m_3DCamTargetOffset = m_3DCamTarget.transform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 0);
		}
        m_cameraTransitionSpeed = DEFAULT_CAMERA_TRANSITION_SPEED;
	}
	
	/// <summary>
	/// Finds the zoomed and pivot transforms by child name, leaving either null if no child
	/// matches. Enabling also moves the projection centre down by 0.04 when an OffCenterProjection
	/// is present, and takes zoomed rotation limits from the zoomed transform, which UpdateCamera
	/// blends in by m_photoModeZoom.
	/// </summary>
	public void EnablePhotoModeCamera(bool enable, string zoomedObject, string pivotObject)
	{
		m_photoModeCameraEnabled = enable;

		m_photoModeZoomedTransform = null;
		m_photoModeZoomedPivot = null;
		for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
		{
			Transform trans = m_FE3DCameraPositions.transform.GetChild(i);
			if (trans.name == zoomedObject)
			{
				m_photoModeZoomedTransform = trans;
			}
			if (trans.name == pivotObject)
			{
				m_photoModeZoomedPivot = trans;
			}
		}

		OffCenterProjection offCenterProjection = m_FE3DCamera.GetComponent<OffCenterProjection>();
		if (offCenterProjection != null)
		{
			offCenterProjection.YOfs = enable ? k_fPhotoModeOffCenterProjectionY : 0.0f;
		}
		m_photoModeZoomedRotLimits = m_photoModeZoomedTransform != null ? m_photoModeZoomedTransform.GetComponent<FECameraRotationLimits>() : null;
	}

	/// <summary>
	/// Read by UpdateCamera every LateUpdate while photo mode is enabled; zoom is the weight
	/// between the normal and zoomed poses.
	/// </summary>
	public void SetPhotoModeCameraParams(float zoom, float roll, Vector2 pan)
	{
		m_photoModeZoom = zoom;
		m_photoModeRoll = roll;
		m_photoModePan = pan;
	}

	public static FrontEnd GetInstance()
	{
		return s_Instance;
	}
	
	/// <summary>
	/// Switches to Exiting, where Update waits for this 2 s fade-out before loading the level, and
	/// sets m_StartScreen to Home.
	/// </summary>
	public void ExitFE()
	{
		m_eState = EState.Exiting;
		Global.StartScreenFade(ScreenFades.Direction.Out, ScreenFades.Style.Default, 2.0f);
		
		PTUIScreenManager.GetInstance().FreezeExitingScreen(true);
		PTUIScreenManager.ActivateScreen(string.Empty, PTUIScreenActivate.ExitUIWithoutFadeOut, false, false);
		PTMusic.GetInstance().StopCurrentMusic(1.0f);

		m_StartScreen = "Home";
	}
	
	/// <summary>
	/// Held in a static field, so it survives scene loads; the next Awake reads it once on its
	/// default branch.
	/// </summary>
	public static void SetReturnToFEScreen(string screen)
	{
		s_returnToFEScreen = screen;
	}
	
	public void EnableMap(bool enable)
	{
		if (enable)
		{
			m_Map.Enter();
		}
		else
		{
			m_Map.Exit();
		}
	}
	
	public void EnableEnvironment(bool enable)
	{
		m_Environment.SetActive(enable);
		m_KnightRoot.SetActive(enable);
		m_KnightReflectionRoot.SetActive(enable);
	}
	
	public MapElements GetMapElements()
	{
		return m_Map;
	}
	
	/// <summary>
	/// Searches only direct children, by name, and returns the first match or null.
	/// </summary>
	public GameObject GetCameraPositionObject(string name)
	{
		for (int i = 0; i < m_FE3DCameraPositions.transform.childCount; i++)
		{
			Transform trans = m_FE3DCameraPositions.transform.GetChild(i);
			if (trans.name == name)
			{
				return trans.gameObject;
			}
		}
		
		return null;
	}
	
	public SupplyRun GetSupplyRun()
	{
		return m_supplyRun;
	}

	public SupplyDrop GetSupplyDrops()
	{
		return m_supplyDrop;
	}
	
	public QuestsNPC GetQuestsNPC()
	{
		return m_questsNPC;
	}

    public static float GetAspectModifier()
    {
        return s_aspectModifier;
    }

    public Camera Get3DCamera()
    {
        return m_FE3DCamera;
    }

    public PTPhotoCapture GetPhotoCapture()
    {
        return m_photoCapture;
    }

    public WargearAdvisor GetWargearAdvisor()
    {
        return m_wargearAdvisor;
    }
}
