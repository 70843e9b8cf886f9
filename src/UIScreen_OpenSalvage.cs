/*
 * Runs the screen that opens the player's pending rewards and inventory crates one at a time as
 * animated 3D crates, listing each result as it is revealed. EnterSalvageScreen gathers the
 * rewards and crates and activates the screen, then Enter builds one CrateToOpen per reward
 * followed by one per converted crate and lays them out in the 3D scene. Update drives a state
 * machine: it waits a few frames, then spawns, brings on, opens and moves past each crate in turn,
 * and ends in Done, which enables the continue button. Holding the pointer speeds up every timer,
 * animation and camera move, and the camera eases between crates on its own lerp timer.
 * ContinueButtonPressed leaves for the destination, source or previous screen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIScreen_OpenSalvage : UIScreen
{
	/// <summary>
	/// Set by the constructor, so GetInstance returns the most recently constructed instance.
	/// </summary>
	private static UIScreen_OpenSalvage s_instance;

	private List<RewardInstance> m_rewardsToOpen;
	private List<InventoryItem> m_itemsToOpen;

	[SerializeField] PTTextMeshPro m_titleText;
	[SerializeField] PTUIScreenButton m_continueButton;
	[SerializeField] InventoryItemListEntry m_itemListEntryTemplate;
	[SerializeField] UIRewardView m_rewardListEntryTemplate;
	[SerializeField] OpeningCratePanel m_openingCratePanel;
	[SerializeField] Transform m_listParent;

	[SerializeField] GameObject m_crateSceneRoot;
	[SerializeField] Transform m_crateSpawningParent;
	[SerializeField] Camera m_crateCamera;
	[SerializeField] OffCenterProjection m_crateCameraOffsetProjection;
	[SerializeField] GameObject m_cratePrefab;

	[SerializeField] UIScrollRectFocus m_scrollRectFocus;

	[SerializeField] WargearItemInfoPanel m_selectedItemInfo;
	[SerializeField] GameObject m_lootBoosterPanel;
	[SerializeField] ResultsBoosterTweener m_lootBoosterTweener;
	[SerializeField] GameObject m_fastForwardIcon;

	Inventory m_inventory;
	RewardSystem m_rewardSystem;
	/// <summary>
	/// Index of the next entry in m_cratesToOpen that SpawnCrate will take.
	/// </summary>
	int m_crateIdx = 0;
	List<CrateToOpen> m_cratesToOpen = new List<CrateToOpen>();

	private CrateToOpen m_currentCrate;
	private CrateToOpen m_cameraTargetCrate;
	private EState m_state = EState.Init;
	private float m_stateTimer = 0.0f;

	/// <summary>
	/// Multiplier on all state timers, crate animation and camera movement; it stays between 1 and
	/// m_maxSpeed.
	/// </summary>
	private float m_speedScale = 1.0f;
	private float m_maxSpeed = 4.0f;

	private Vector3 m_srcCamPos;
	private Vector3 m_srcCamLookAt;
	private Vector3 m_destCamPos;
	private Vector3 m_destCamLookAt;

	private Vector3 m_camPos;
	private Vector3 m_camLookAt;

	private float m_camLerpTimer = 0.0f;

	private float m_fScanlineScroll = 0.0f;
	private float m_fCameraXOfs = 0.0f;
	private float m_fCameraZoom = 0.0f;

	private string m_destinationScreen;
	private string m_sourceScreen;

	private float m_fFade;

	private InventoryItem m_equipThisItem = null;
	private bool m_equippedSomething = false;

	private bool m_showLootBooster = false;

	/// <summary>
	/// True from a successful EnterSalvageScreen until Enter runs, so a second request made while
	/// activation is pending is refused.
	/// </summary>
	private bool m_enteringSalvageScreen = false;

	public UIScreen_OpenSalvage()
	{
		s_instance = this;
	}
	
	public static UIScreen_OpenSalvage GetInstance()
	{
		return s_instance;
	}

	/// <summary>
	/// Returns false, and changes no screen, when an activation is already pending or there is
	/// nothing to open. That guarantees Enter has at least one crate to aim the camera at. A source
	/// of "Crafting" or an item to equip picks the crafting title.
	/// </summary>
	public bool EnterSalvageScreen(string destinationScreen=null, InventoryItem equipThisCraftedItem=null, string sourceScreen=null)
	{
		if( m_enteringSalvageScreen == true )
			return false;

		m_inventory = GameData.GetInstance().GetInventory();
		m_rewardSystem = GameData.GetInstance().GetRewardSystem();
		m_itemsToOpen = m_inventory.GetAllCrates();
		m_rewardsToOpen = m_rewardSystem.GetPendingRewards();

		if( m_itemsToOpen.Count == 0 && m_rewardsToOpen.Count == 0 )
			return false;

		m_destinationScreen = destinationScreen;
		m_sourceScreen = sourceScreen;
		m_equipThisItem = equipThisCraftedItem;
		m_equippedSomething = false;

		if (sourceScreen == "Crafting" || equipThisCraftedItem != null)
		{
			m_titleText.text = GameText.Get("STR_CRATESCREEN_TITLE_FROM_CRAFTING");
		} else {
			m_titleText.text = GameText.Get("STR_CRATESCREEN_TITLE");
		}

		m_enteringSalvageScreen = true;
		PTUIScreenManager.ActivateScreen("OpenSalvage", PTUIScreenActivate.Normal, false, false);
		return true;
	}

    /// <summary>
    /// Builds the crate list in a fixed order, pending rewards first and then inventory crates, and
    /// that order is the order they are opened in.
    /// </summary>
    public override void Enter()
    {
		base.Enter();

		m_enteringSalvageScreen = false;

		m_itemListEntryTemplate.gameObject.SetActive(false);
		m_rewardListEntryTemplate.gameObject.SetActive(false);
		ClearList();

		m_cratesToOpen.Clear();

		// The currency bar's locked state is pushed here and popped in the Done state, so counters
		// stay frozen while crates open.
		UICurrencyBar.GetInstance().PushLockedState();
		UICurrencyBar.GetInstance().LockDisplay( true, true, true );

		foreach( RewardInstance reward in m_rewardsToOpen )
		{
			CrateToOpen crate = new CrateToOpen(reward, null);
			m_cratesToOpen.Add( crate );
		}

		// Each reward is marked opened as soon as the screen is entered, before its crate is
		// shown.
		foreach( CrateToOpen crate in m_cratesToOpen )
		{
			if( crate.m_reward != null )
			{
				// Mark reward as awarded/shown to the player so we don't keep awarding them over and over.
				GameData.GetInstance().GetRewardSystem().OpenPendingReward(crate.m_reward);
			}
		}

		foreach( InventoryItem item in m_itemsToOpen )
		{
			// Convert the item.
			InventoryItem choppedItem = m_inventory.CreateItemFromCrate( item );

			CrateToOpen crate = new CrateToOpen( null, choppedItem );
			m_cratesToOpen.Add( crate );
		}

		m_crateIdx = 0;
		m_cameraTargetCrate = null;

		m_continueButton.SetInteractable( false );
        m_selectedItemInfo.gameObject.SetActive(false);

		m_crateSceneRoot.SetActive(true);
		m_cratePrefab.SetActive(false);
		InitCratePositions();

		// The first crate exists here because EnterSalvageScreen refused empty input;
		// firstTimeInit snaps the camera instead of easing it.
		SetCameraTarget( m_cratesToOpen[0], true );

		m_state = EState.Init;
		m_initFrameCount = 0;
		
		m_fScanlineScroll = 0f;

		UICurrencyBar.GetInstance().SetButtonsEnabled(false);

		// The booster panel is shown only outside the front end while the loot booster consumable
		// is active.
		m_showLootBooster = FrontEnd.GetInstance( ) == null && GameData.GetInstance().GetConsumables().IsCurrentlyActive( EConsumable.BoostLoot ) == true;
		m_lootBoosterPanel.SetActive( m_showLootBooster );
		m_lootBoosterTweener.Reset();

		m_openingCratePanel.SetProgress( 0f );
		m_openingCratePanel.gameObject.SetActive( false );

		float fAspect = (float)Screen.width / (float)Screen.height;

		float fWideCameraZO = 0.135f;
		float fWideCameraZoom = 1.0f;

		float fNarrowCameraZO = 0.17f;
		float fNarrowCameraZoom = 0.8f;

		// InverseLerp clamps, so 16:9 or wider gives 0 (x offset 0.135, zoom 1) and 4:3 or
		// narrower gives 1 (offset 0.17, zoom 0.8); 16:10 falls in between.
		float fer = Mathf.InverseLerp( 16f / 9f, 4f / 3f, fAspect );
		m_fCameraXOfs = Mathf.Lerp( fWideCameraZO, fNarrowCameraZO, fer );
		m_fCameraZoom = Mathf.Lerp( fWideCameraZoom, fNarrowCameraZoom, fer );

		m_crateCameraOffsetProjection.XOfs = m_fCameraXOfs;
		m_crateCameraOffsetProjection.YOfs = 0f;
		m_crateCameraOffsetProjection.Zoom = m_fCameraZoom;

		m_fFade = 1f;

		if( FrontEnd.GetInstance( ) == null)
		{
			// Game time is paused in game, which is why this screen times itself with RealTime and
			// unscaled delta time.
			Time.timeScale = 0f;
			InGameUIBanners.GetInstance().SetBannerMode(InGameUIBanners.BannerMode.Off);
			InGameUIBackground.GetInstance().FadeIn();
		}
		m_fastForwardIcon.SetActive( false );
    }

    public override void Exit()
    {
		if( FrontEnd.GetInstance( ) == null)
		{
			Time.timeScale = 1f;
			InGameUIBackground.GetInstance().FadeOut();
		}

		// Pool 3d crates
		List<GameObject> crates = new List<GameObject>();
		for(int i=0; i<m_crateSpawningParent.childCount; i++)
		{
			crates.Add( m_crateSpawningParent.GetChild(i).gameObject );
		}
		foreach( GameObject crate in crates )
		{
			PTPoolManager.ReturnToPool( crate );
		}

		ClearList();
		m_crateSceneRoot.SetActive(false);
    }

	private void Update()
	{
		bool done = false;

		if( m_eScreenState == PTUIScreenState.FadingOut )
		{
			// The fade drops from 1 to 0 in about a third of a second, and the eased value raises
			// the projection offset from 0 to 1.2 to slide the crate view away.
			m_fFade = Mathf.Max(0f, m_fFade - RealTime.deltaTime*3f);
			m_crateCameraOffsetProjection.YOfs = (1f-PTMath.EaseIn(m_fFade))*1.2f;
		}

		float speedRamp = 10.0f;

		bool bPointerDown = Input.GetMouseButton(0);

		// With a ramp of 10 per second, holding the pointer takes speed from 1 to the maximum of 4
		// in 0.3 seconds, and releasing brings it back as fast. After a Masterwork or Artifact
		// crate spawns, speed-up is blocked until the pointer is released once.
		if( bPointerDown == true && m_state != EState.Done && m_stopFastForwardForEpicCrate == false )
		{
			m_speedScale = Mathf.Min( m_speedScale + RealTime.deltaTime * speedRamp, m_maxSpeed );
		}
		else
		{
			if( m_stopFastForwardForEpicCrate == true && bPointerDown == false)
			{
				m_stopFastForwardForEpicCrate = false;
			}
			m_speedScale = Mathf.Max( m_speedScale - RealTime.deltaTime * speedRamp, 1.0f );
		}

		// The fast-forward icon is toggled only when its state changes.
		bool showFastFwd = m_speedScale > 1.5f;

		if( m_fastForwardIcon.activeSelf != showFastFwd )
		{
			m_fastForwardIcon.SetActive( showFastFwd );
		}

		switch( m_state )
		{
			case EState.Init:
			{
				// Frames are counted only once the screen is fully active, so a screen that is
				// still fading in does not advance.
				if (m_eScreenState == PTUIScreenState.Active)
				{
					if (m_initFrameCount == 0) // allow one frame GUI update, so that any new rewards are visible when this screen is entered
					{
						GameData.GetInstance().SaveGameNow(); // make sure we save our game state, as opening crates can affect e.g. the mission we are doing
						PTPoolManager.InitPool(m_cratePrefab, m_cratesToOpen.Count);
					}
					
					if (m_initFrameCount == 3) // give realtime ->timescale a frame to realize we are paused.
					{
						// Tween the booster panel, if we're showing it.
						if( m_showLootBooster == true )
						{
							m_lootBoosterTweener.Play( true );
							m_showLootBooster = false;
						}
						
						m_state = EState.SpawnCrate;
					}
					++m_initFrameCount;
				}
			}
			break;
			
			case EState.SpawnCrate:
			{
				// Reached again after every opened crate; once the index passes the last crate the
				// sequence ends.
				if( m_crateIdx >= m_cratesToOpen.Count )
				{
					m_state = EState.Done;
				}
				else
				{
					m_currentCrate = m_cratesToOpen[m_crateIdx];
					m_crateIdx++;

					// The list entry is created inactive here and only made visible when the crate
					// finishes opening.
					CreateListEntry( m_currentCrate );

					// Pop Progress Bar on.
					m_openingCratePanel.gameObject.transform.SetSiblingIndex(0);
					m_openingCratePanel.SetProgress( 0f );
					m_openingCratePanel.gameObject.SetActive( true );

					Spawn3DCrate(m_currentCrate);

					SetCameraTarget( m_currentCrate );

					m_state = EState.BringOnCrate;
					// A 0.5 second bring-on delay, shortened by fast-forward; at speed 4 it lasts
					// 0.125 seconds.
					m_stateTimer = 0.5f;

					m_currentCrate.m_crateScript.SetSpeedScale( m_speedScale );
				}
			}
			break;

			case EState.BringOnCrate:
			{
				m_stateTimer -= RealTime.deltaTime*m_speedScale;
				done = (m_stateTimer <= 0f);

				// Keeps the scroll view on the progress panel while the crate comes on.
				m_scrollRectFocus.SetSelectedItem( m_openingCratePanel.gameObject, false );
				if( done == true )
				{
					m_state = EState.OpenCrate;
					m_stateTimer = 1.5f;
					
					m_currentCrate.m_crateScript.Play();
				}

				m_currentCrate.m_crateScript.SetSpeedScale( m_speedScale );
			}
			break;

			case EState.OpenCrate:
			{
				// The crate's own opening progress also drives the crate's rotation and the camera
				// pull-back below.
				float prog = m_currentCrate.m_crateScript.GetOpeningProgress();
				m_currentCrate.m_normalizedAnimTime = prog;
				done = prog >= 1f;
				
				m_openingCratePanel.SetProgress( prog );
				
				if( done == true )
				{
					m_openingCratePanel.gameObject.SetActive(false);

					// Revealed entries go to the top of the list, so the newest result is listed
					// first.
					m_currentCrate.m_listEntry.transform.SetSiblingIndex(0);
					m_currentCrate.m_listEntry.SetActive( true );

					OpenItem( m_currentCrate );

					// Equips only the item passed to EnterSalvageScreen, matched by reference
					// against the converted item, and only once.
					if (m_equipThisItem != null && m_currentCrate.m_item == m_equipThisItem)
					{
						GameData.GetInstance().GetInventory().EquipItem(m_equipThisItem);
						m_equippedSomething = true;
						m_equipThisItem = null;
					}

					// next crate
					if( m_cratesToOpen.Count>0 )
					{
						m_stateTimer = 0.5f;
						m_state = EState.MoveToNextCrate;
					}
					else
					{
						m_state = EState.Done;
					}
				}
				
				m_currentCrate.m_crateScript.SetSpeedScale( m_speedScale );
			}
			break;

			case EState.MoveToNextCrate:
			{
				m_stateTimer -= RealTime.deltaTime*m_speedScale;
				done = (m_stateTimer <= 0f);
				if( done )
				{
					m_state = EState.SpawnCrate;
				}
			}
			break;
			
			case EState.Done:
			{
				// The continue button is disabled until this block runs, so these steps run
				// exactly once per visit.
				if( m_continueButton.IsInteractable() == false )
				{
					// The knight is refreshed only outside a game, and only if an item was
					// equipped here.
					if (!Global.IsInGame() && m_equippedSomething)
						WargearManager.GetInstance().RefreshKnight();

					PTInterventionSystem.Refresh();
					UICurrencyBar.GetInstance().PopLockedState();
					UIActions.GetInstance().ThrowInventoryCapDialogIfStatusWorsened();

					m_continueButton.SetInteractable( true );
				}
			}
			break;
		}
		
		// The crate turns from its start angle to its end angle, eased by SmoothStep, as its
		// opening progress goes from 0 to 1.
		if( m_cameraTargetCrate != null && m_cameraTargetCrate.m_crateInstance != null )
		{
			float t = Mathf.SmoothStep( 0f, 1f, m_cameraTargetCrate.m_normalizedAnimTime );
			float ang = Mathf.Lerp( m_cameraTargetCrate.m_rot0, m_cameraTargetCrate.m_rot1, t );
			m_cameraTargetCrate.m_crateInstance.transform.localRotation = Quaternion.Euler( 0f, ang, 0f );
		}

		UpdateCamera(RealTime.deltaTime*m_speedScale);
		
		// The scroll value keeps falling at 0.65 per unscaled second times the speed and is shared
		// with shaders as a global.
		m_fScanlineScroll -= Time.unscaledDeltaTime*0.65f * m_speedScale;
		Shader.SetGlobalFloat( "_ScanlineScroll", m_fScanlineScroll );
	}

	/// <summary>
	/// Only works once every crate is open; earlier presses play the denied sound. The pressed
	/// entry is matched against each crate's list entry component, and the last match wins.
	/// </summary>
	public void OnListItemPressed( WargearItemListEntry wgi, RewardItemListEntry rwi )
	{
		if( m_state == EState.Done )
		{
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Select);

			int idx = -1;
			for( int i=0; i<m_cratesToOpen.Count; ++i )
			{
				CrateToOpen target = m_cratesToOpen[i];
				if( ( wgi != null && wgi == target.m_listEntry.GetComponent<WargearItemListEntry>() ) ||
					( rwi != null && rwi == target.m_listEntry.GetComponent<RewardItemListEntry>() ) )
				{
					idx = i;
				}
			}


			if( idx >= 0 )
			{
				CrateToOpen opened = m_cratesToOpen[idx];

				// The camera eases back to that crate, which keeps its fully opened pose because
				// its progress stays at 1.
				SetCameraTarget( opened );
				ShowItemDetails( opened );
				m_lootBoosterPanel.SetActive(false); // Hide booster panel.
			}
		}
		else
		{
			PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
		}
	}

	/// <summary>
	/// Details are shown only for wargear items; rewards hide the panel.
	/// </summary>
	private void ShowItemDetails(CrateToOpen crate)
	{
		if(crate.m_item != null)
		{
			m_selectedItemInfo.gameObject.SetActive(true);
			m_selectedItemInfo.ShowItem(crate.m_item, WargearItemInfoPanel.TitleModes.SlotName );
		}
		else
		{
			m_selectedItemInfo.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Eases the camera toward the current target. The timer counts down from 1 at 1.65 per scaled
	/// second, so a move takes about 0.6 seconds at normal speed and a quarter of that at full
	/// speed.
	/// </summary>
	private void UpdateCamera(float timeStep)
	{
		UpdateCameraTarget();

		m_camLerpTimer = Mathf.Max(0f, m_camLerpTimer - timeStep*1.65f);

		// SmoothStep on the elapsed fraction gives a move that starts and ends slowly.
		float lt = Mathf.SmoothStep(0f, 1.0f, 1f - m_camLerpTimer);
		m_camPos = Vector3.Lerp(m_srcCamPos, m_destCamPos, lt);
		m_camLookAt = Vector3.Lerp(m_srcCamLookAt, m_destCamLookAt, lt);

		// Positions are kept in the spawning parent's local space and converted to world space
		// only here.
		m_crateCamera.transform.position = m_crateSpawningParent.TransformPoint( m_camPos );
		m_crateCamera.transform.LookAt( m_crateSpawningParent.TransformPoint(m_camLookAt) );
	}

	/// <summary>
	/// Recomputes where the camera should be from the target crate's progress. At progress 0 it
	/// sits 22 units behind and 13.75 above the crate, looking 3.75 above it. At progress 1 it sits
	/// 27 behind and 16.25 above, looking 4.25 above it. With the identity orientation set in
	/// InitCratePositions, behind means the negative Z axis.
	/// </summary>
	private void UpdateCameraTarget(bool firstTimeInit=false)
	{
		float t = Mathf.SmoothStep(0f, 1f, m_cameraTargetCrate.m_normalizedAnimTime);

		float camBack = Mathf.Lerp(22f, 27f, t);
		float camUp = Mathf.Lerp(10f, 12f, t);
		float camLookAtOfs = Mathf.Lerp(3.75f, 4.25f, t);

		Vector3 targetPos = m_cameraTargetCrate.m_spawnPos;
		Vector3 targetOnDir = m_cameraTargetCrate.m_spawnOrient * Vector3.forward;
		Vector3 camBackDir = -targetOnDir;

		m_destCamLookAt = targetPos;
		m_destCamLookAt.y += camLookAtOfs;

		m_destCamPos = m_destCamLookAt + camBack*camBackDir;
		m_destCamPos.y += camUp;
	}

	/// <summary>
	/// Does nothing when the target is unchanged unless firstTimeInit is set. A new target starts a
	/// move from wherever the camera is now, and first-time init places the camera directly on the
	/// target.
	/// </summary>
	private void SetCameraTarget(CrateToOpen crate, bool firstTimeInit=false)
	{
		if( m_cameraTargetCrate != crate || firstTimeInit == true )
		{
			m_cameraTargetCrate = crate;
			
			if( firstTimeInit == true)
			{
				UpdateCameraTarget(true);

				m_camPos = m_srcCamPos = m_destCamPos;
				m_camLookAt = m_srcCamLookAt = m_destCamLookAt;
			}
			else
			{
				UpdateCameraTarget();

				m_srcCamPos = m_camPos;
				m_srcCamLookAt = m_camLookAt;
			}

			m_camLerpTimer = 1f;
		}
	}

	/// <summary>
	/// A destination together with a source goes back to that destination. A destination on its own
	/// activates it as a new screen, and with no destination the screen goes back to the previous
	/// one.
	/// </summary>
	public void ContinueButtonPressed()
	{
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);

		m_itemsToOpen = null;
		m_rewardsToOpen = null;

        GameData.GetInstance().RequestSaveGame();
		if (m_destinationScreen != null)
		{
			if (m_sourceScreen != null)
			{
				PTUIScreenManager.GoBackToScreen(m_destinationScreen, PTUIScreenActivate.Normal, false);
			}
			else
			{
				PTUIScreenManager.ActivateScreen(m_destinationScreen, PTUIScreenActivate.Normal, false, false);
			}
			m_destinationScreen = null;
		}
		else
		{
			PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal, false);
		}

		// When server rewards are being handed out, the next pending award is processed only after
		// continue is pressed.
		if( ServerRewardManager.GetInstance().BusyAwardingRewards == true )
		{
			//We made it here which means continue was pressed
			ServerRewardManager.GetInstance().FinishRewardingProcessNextPendingAward( );
		}
	}

	/// <summary>
	/// Runs once per crate when it finishes opening: currency rewards animate the bar's counter by
	/// their amount, and every crate, reward or item, counts toward the crate-opening quest.
	/// </summary>
	private void OpenItem( CrateToOpen crate )
	{
		if( crate.m_reward != null )
		{
			// We Revealed a currency. Tell the currency bar to animate it's counter up.
			RewardInstanceDataCurrency currencyData = crate.m_reward.GetInstanceData( ) as RewardInstanceDataCurrency;
			if( currencyData != null )
			{
				UICurrencyBar.GetInstance().RevealCurrency( currencyData.m_curType, currencyData.m_count );
			}
		}

		// Handles the OpenCrates quest.
		QuestSystem questSystem = GameData.GetInstance().GetQuestSystem();
		questSystem.HandleQuestEvent( EQuestEvent.OpenCrate, null, null );
	}

	/// <summary>
	/// Rewards get a reward view and items get an inventory entry, shown against the item currently
	/// equipped in the same slot.
	/// </summary>
	private void CreateListEntry( CrateToOpen crate )
	{
		if( crate.m_reward != null)
		{
			UIRewardView crateContent = CreateRewardEntryInstance();
			crateContent.ShowReward( crate.m_reward, null );

			crate.m_listEntry = crateContent.gameObject;
		}
		else
		{
			InventoryItemListEntry itemInst = CreateItemEntryInstance();

			InventoryItem otherItem = GameData.GetInstance().GetInventory().GetEquippedItem( crate.m_item.GetSlot() );

			itemInst.ShowItem( crate.m_item, otherItem, InventoryItemListMode.Rewards, false );

			crate.m_listEntry = itemInst.gameObject;
		}
	}

	private InventoryItemListEntry CreateItemEntryInstance( )
	{
		GameObject itemobj = Instantiate( m_itemListEntryTemplate.gameObject ) as GameObject;
		itemobj.transform.SetParent( m_listParent, false );
		itemobj.SetActive( false );
		InventoryItemListEntry itemEntry = itemobj.GetComponent<InventoryItemListEntry>();

		return itemEntry;
	}

	private UIRewardView CreateRewardEntryInstance( )
	{
		GameObject itemobj = Instantiate( m_rewardListEntryTemplate.gameObject ) as GameObject;
		itemobj.transform.SetParent( m_listParent, false );
		itemobj.SetActive( false );
		UIRewardView rewardEntry = itemobj.GetComponent<UIRewardView>();

		return rewardEntry;
	}

	/// <summary>
	/// Destroys every list child except the two templates and the opening progress panel, which
	/// live under the same parent.
	/// </summary>
	private void ClearList()
	{
		for( int i=0; i<m_listParent.transform.childCount; ++i )
		{
			Transform child = m_listParent.transform.GetChild(i);
			if( child != m_itemListEntryTemplate.transform &&
				child != m_rewardListEntryTemplate.transform &&
				child != m_openingCratePanel.transform)
			{
				GameObject listEntry = child.gameObject;
				Destroy( listEntry );
			}
		}
	}

	enum EState
	{
		Init = 0,
		SpawnCrate = 1,
		BringOnCrate = 2,
		OpenCrate = 3,
		MoveToNextCrate = 4,
		Done = 5
	}

	private bool m_stopFastForwardForEpicCrate = false;
	private int m_initFrameCount = 0;
	/// <summary>
	/// Places crate i at (17.5·i, 0, 10.5·i) in the spawning parent's space; the third crate, for
	/// example, sits at (35, 0, 21). Each crate gets a start angle of 30 to 35 degrees and an end
	/// angle between -5 and -15, both mirrored by one random sign.
	/// </summary>
	private void InitCratePositions()
	{
		Vector3 pos = Vector3.zero;

		for(int i=0; i<m_cratesToOpen.Count; ++i)
		{
			CrateToOpen crate = m_cratesToOpen[i];
			crate.m_spawnPos = pos;

			pos.x += 17.5f;
			pos.z += 10.5f;

			float sign = UnityEngine.Random.value > 0.5f ? -1f : 1f;

			float rot0 = UnityEngine.Random.Range( 30f, 35f );
			float rot1 = UnityEngine.Random.Range( -5f, -15f );

			crate.m_spawnOrient = Quaternion.identity;
			crate.m_rot0 = rot0*sign;
			crate.m_rot1 = rot1*sign;
		}
	}

	/// <summary>
	/// Takes a crate from the pool pre-sized in the Init state and resets its transform so no state
	/// is carried over from an earlier use.
	/// </summary>
	private void Spawn3DCrate(CrateToOpen currentCrate)
	{
		currentCrate.m_crateInstance = PTPoolManager.AllocFromPool( m_cratePrefab );
		currentCrate.m_crateInstance.transform.SetParent(m_crateSpawningParent, false);
		currentCrate.m_crateInstance.transform.localPosition = currentCrate.m_spawnPos;
		currentCrate.m_crateInstance.transform.localRotation = currentCrate.m_spawnOrient;
		currentCrate.m_crateInstance.transform.localScale = Vector3.one;
		currentCrate.m_crateInstance.SetActive( true );
		currentCrate.m_crateScript = currentCrate.m_crateInstance.GetComponent<AnimatedCrate>();

		if( currentCrate.m_item != null)
		{
			// Quality picks the crate colour. Masterwork and Artifact also stop fast-forward so
			// the player sees them at normal speed.
			switch( currentCrate.m_item.GetQuality() )
			{
				case ItemQuality.Reinforced:
				{
					currentCrate.m_crateScript.Init(CrateModelType.Green);
				}
				break;

				case ItemQuality.Superior:
				{
					currentCrate.m_crateScript.Init(CrateModelType.Blue);
				}
				break;

				case ItemQuality.Masterwork:
				{
					currentCrate.m_crateScript.Init(CrateModelType.Purple);
					m_stopFastForwardForEpicCrate = true;
				}
				break;

				case ItemQuality.Artifact:
				{
					currentCrate.m_crateScript.Init(CrateModelType.Orange);
					m_stopFastForwardForEpicCrate = true;
				}
				break;

				default:
				{
					currentCrate.m_crateScript.Init(CrateModelType.White);
				}
				break;
			}
		}
		else
		{
			// Rewards that are not items pick a model by data type; hard currency gets the gold
			// model and any other currency gets ore.
			RewardInstanceData reward = currentCrate.m_reward.GetInstanceData();
			if( reward is RewardInstanceDataConsumable )
			{
				currentCrate.m_crateScript.Init(CrateModelType.Consumable);
			}
			else if( reward is RewardInstanceDataCurrency )
			{
				RewardInstanceDataCurrency currencyReward = reward as RewardInstanceDataCurrency;
				if( currencyReward.m_curType == ECurrencyType.Hard )
				{
					currentCrate.m_crateScript.Init(CrateModelType.Gold);
				}
				else
				{
					currentCrate.m_crateScript.Init(CrateModelType.Ore);
				}
			}
			else if( reward is RewardInstanceDataVIPToken )
			{
				currentCrate.m_crateScript.Init(CrateModelType.VIPToken);
			}
			else
			{
				currentCrate.m_crateScript.Init(CrateModelType.White);
			}
		}

		if (currentCrate.m_item != null)
		{
			currentCrate.m_crateScript.SetContentsWargear(currentCrate.m_item);
		}
		else
		{
			currentCrate.m_crateScript.SetContentsReward(currentCrate.m_reward);
		}
	}
}


/// <summary>
/// One entry per thing to open: Enter sets either the reward or the item, never both. The list
/// entry, pooled crate and animation script are filled in as the crate is spawned.
/// </summary>
class CrateToOpen
{
	public RewardInstance m_reward;
	public InventoryItem m_item;
	public GameObject m_listEntry;

	public Vector3 m_spawnPos = Vector3.zero;
	public Quaternion m_spawnOrient = Quaternion.identity;
	public float m_rot0;
	public float m_rot1;

	public GameObject m_crateInstance;
	public AnimatedCrate m_crateScript;
	/// <summary>
	/// Opening progress from 0 to 1; it drives the crate's rotation and the camera distance while
	/// this crate is the camera target.
	/// </summary>
	public float m_normalizedAnimTime;

	public CrateToOpen( RewardInstance reward, InventoryItem item )
	{
		m_reward = reward;
		m_item = item;
	}
}
