/*
 * Runs a front-end screen where the player browses premium supply crates, buys one or three packs,
 * and collects them. Enter loads the available crates, builds one navigation dot per crate when
 * there are several, and starts on the last crate; if the supply drop still has crates to collect,
 * it awards the next one at once. Buying goes through SpendCurrency with PurchaseSuccessful as the
 * callback, which records the crate count, awards rewards and saves. Update polls the crate state
 * and, once it is Opened, either starts collection or turns input back on.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIScreen_SupplyDrop : UIFrontEndScreen
{
	[SerializeField]
	private PTTextMeshPro m_titleLabel;
	[SerializeField]
	private PTTextMeshPro m_subtitleLabel;
	[SerializeField]
	private PTTextMeshPro m_randomCratesLabel;
	[SerializeField]
	private PTTextMeshPro m_cratesX1Cost;
	[SerializeField]
	private PTUIScreenButton m_cratesX1Button;
	[SerializeField]
	private PTTextMeshPro m_cratesX3Cost;
	[SerializeField]
	private PTUIScreenButton m_cratesX3Button;
	[SerializeField]
	private UnityEngine.UI.RawImage m_crateImage;
	[SerializeField]
	private PTUIScreenButton m_nextButton;
	[SerializeField]
	private PTUIScreenButton m_previousButton;
	[SerializeField]
	private PTUIScreenButton m_backButton;

	[SerializeField]
	private GameObject m_navigationDotTemplate;
	[SerializeField]
	private GameObject m_buttonBar;
	[SerializeField]
	private GameObject m_cratePanel;
	[SerializeField]
	private GameObject m_customisationIcon;
	[SerializeField]
	private RectTransform m_swipeArea;
	private TouchKit 				m_touchKit;	
	private TKArbitrarySwipeRecognizer 	m_swipeRecognizer;
	private PTUIIndexBasedSpriteToggler m_spriteToggler;
	
	/// <summary>
	/// Index into m_availableCrates; the next and previous handlers clamp it to 0..Count-1.
	/// </summary>
	private int 		m_selectedCrateIndex;
	/// <summary>
	/// 0 for the single pack and 1 for the triple pack; it indexes crate.PremiumPacks and picks the
	/// crate count in PurchaseSuccessful.
	/// </summary>
	private int 		m_selectedPackIndex;
	private GameObject[] 	m_navigationDots;
	private SupplyDrop m_supplyDrop;
	private List<PremiumCrate> m_availableCrates = new List<PremiumCrate>();
	/// <summary>
	/// Set by SelectCrate when the first premium crate is free and not yet purchased, so that
	/// BuyPackX1 skips spending currency.
	/// </summary>
	private bool m_freePack;
	/// <summary>
	/// Marks an awarded crate that Update should start collecting once the crate is opened and no
	/// dialog is showing.
	/// </summary>
	private bool m_collectCrate;
	/// <summary>
	/// Set in CollectCrate; while it is true, Exit keeps the crate list, the dots and the supply
	/// drop state, and Enter reuses them instead of rebuilding.
	/// </summary>
	private bool m_collectingCrates;
	
	public override void Enter()
	{
		UIActions.GetInstance().StoreScreenPriorToShop();
		RegisterTouchGestures();

		if ( m_supplyDrop == null )
		{
			m_supplyDrop = FrontEnd.GetInstance().GetSupplyDrops();
		}

		// Crate data is rebuilt only on a fresh visit; a re-entry during collection keeps the
		// previous list, dots and selection.
		if ( !m_collectingCrates )
		{
			m_availableCrates = SupplyDrop.GetAvailableCrates();
			if ( m_availableCrates.Count > 1 )
			{
				m_navigationDots = CreateObjectsFromTemplate(m_availableCrates.Count, m_navigationDotTemplate, "Nav-Dot-");
			}
			else
			{
				// With a single crate no dots are made, so the colouring loop below does nothing.
				m_navigationDots = CreateObjectsFromTemplate(0, m_navigationDotTemplate, "Nav-Dot-");
			}
			m_spriteToggler = base.gameObject.GetComponent<PTUIIndexBasedSpriteToggler>();
			m_spriteToggler.SetTogglesManually( m_navigationDots );

			// Each dot takes the quality colour of the crate at the same index.
			for ( int i = 0; i < m_navigationDots.Length; ++i )
			{
				UnityEngine.UI.Image image = m_navigationDots[ i ].GetComponent<UnityEngine.UI.Image>();
				image.color = InventoryItem.GetQualityColor( m_availableCrates[ i ].ItemQuality );
			}

			m_selectedCrateIndex = m_availableCrates.Count - 1;
		}

		m_supplyDrop.OnEnter();

		// The value from GetPurchasedPremiumCrateID is used directly as an index into
		// m_availableCrates; one crate is awarded, saved, taken off the pending count and flagged
		// for Update to collect.
		if ( m_supplyDrop.GetCratesToCollect() > 0 )
		{
			m_selectedCrateIndex = m_supplyDrop.GetPurchasedPremiumCrateID();
			SelectCrate( m_selectedCrateIndex );
			m_supplyDrop.AwardRewards( m_availableCrates[ m_selectedCrateIndex ], m_selectedPackIndex, false );
			GameData gameData = GameData.GetInstance();
			gameData.RequestSaveGame();
			m_supplyDrop.ReduceCratesToCollect(m_selectedCrateIndex, 1);
			m_collectCrate = true;
		}
		else
		{
			// With nothing pending, this restores the browsing UI that CollectCrate hid and clears
			// both collection flags.
			SelectCrate( m_selectedCrateIndex );
			foreach ( GameObject navDot in m_navigationDots )
			{
				navDot.SetActive( true );
			}
			m_cratePanel.SetActive( true );
			m_buttonBar.SetActive( true );
			m_collectingCrates = false;
			m_collectCrate = false;
		}

		// Input stays off until Update sees the crate state reach Opened.
		InputEnabled(false);
		UICurrencyBar.GetInstance().SetButtonsEnabled(false);
		
	}
	
	public override void Exit()
	{
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);
		// During collection the crates, dots and supply drop are left in place so that the next
		// Enter can resume.
		if ( !m_collectingCrates )
		{
			m_availableCrates.Clear();

			for ( int i = 0; i < m_navigationDots.Length; ++i )
			{
				Destroy( m_navigationDots[ i ] );
				m_navigationDots[ i ] = null;
			}
			m_supplyDrop.OnExit();
		}
		// The recognizer is removed each time because Enter registers a new one.
		TouchKit.removeGestureRecognizer( m_swipeRecognizer );
		m_swipeRecognizer = null;
		m_touchKit = null;
	}

	void Update()
	{
		if( m_supplyDrop.GetCurrentCrateState() == SupplyDropCrate.EState.Opened )
		{
			if( m_collectCrate )
			{
				// Collection waits until no dialog is active, and the flag is then cleared so that
				// it starts only once.
				if ( !PTUIDialogManager.IsDialogActive() )
				{
					CollectCrate();
					m_collectCrate = false;
				}
			}
			else
			{
				// While the crate stays opened, this re-enables input on every frame.
				InputEnabled( true );
			}
		}
	}

	private void CollectCrate()
	{
		m_buttonBar.SetActive( false );
		m_cratePanel.SetActive( false );
		foreach ( GameObject navDot in m_navigationDots )
		{
			navDot.SetActive( false );
		}

		// Set before handing over to the supply drop so that Exit and Enter keep the current crate
		// state.
		m_collectingCrates = true;
		m_supplyDrop.CollectCrate();
	}
	
	public void BuyPackX1()
	{
		// Taps are ignored while any dialog is shown or queued, such as the spend prompt.
		if ( PTUIDialogManager.IsDialogActiveOrQueued() )
		{
			return;
		}

		PremiumCrate crate = m_availableCrates[ m_selectedCrateIndex ];
		m_selectedPackIndex = 0;

		if ( m_freePack )
		{
			// A free pack skips spending and calls the purchase callback directly.
			PurchaseSuccessful();
		}
		else
		{
			UIActions.GetInstance().SpendCurrency(GameText.Get("STR_SUPPLY_DROP"), false, crate.CurrencyType, crate.PremiumPacks[ 0 ].Cost, PurchaseSuccessful);
		}
	}

	public void BuyPackX3()
	{
		if ( PTUIDialogManager.IsDialogActiveOrQueued() )
		{
			return;
		}

		PremiumCrate crate = m_availableCrates[ m_selectedCrateIndex ];
		m_selectedPackIndex = 1;
		// The triple pack has no free path and always charges PremiumPacks[1].Cost.
		UIActions.GetInstance().SpendCurrency(GameText.Get("STR_SUPPLY_DROP"), false, crate.CurrencyType, crate.PremiumPacks[ 1 ].Cost, PurchaseSuccessful);
	}

	public void PurchaseSuccessful()
	{
		GameData gameData = GameData.GetInstance();
		GameDataPlayer player = gameData.GetPlayerData();
		// Pack 0 queues 1 crate and pack 1 queues 3; one is awarded now and then deducted, so a
		// triple purchase leaves 2 pending for later Enter calls.
		switch( m_selectedPackIndex )
		{
			case 0:
				m_supplyDrop.SetCratesToCollect(m_selectedCrateIndex, 1);
				break;
			case 1:
				m_supplyDrop.SetCratesToCollect(m_selectedCrateIndex, 3);
				break;
		}

		// AwardRewards has to read m_freePack before the flag is cleared below.
		m_supplyDrop.AwardRewards( m_availableCrates[ m_selectedCrateIndex ], m_selectedPackIndex, m_freePack );
 		m_collectCrate = true;
		m_freePack = false;

		// Any purchase, free or paid, sets this, so the next SelectCrate no longer offers the free
		// pack.
		player.SetPurchasedFirstPremiumCrate(true);
		gameData.RequestSaveGame();

		m_supplyDrop.ReduceCratesToCollect(m_selectedCrateIndex, 1);
	}

	public void SelectNextCrate()
	{
		// Clamped at the last crate: with 3 crates at index 2, the increment gives 3, which resets
		// to 2 without a refresh. Input goes off either way until Update re-enables it.
		++m_selectedCrateIndex;
		if ( m_selectedCrateIndex > ( m_availableCrates.Count - 1 ) )
		{
			m_selectedCrateIndex = m_availableCrates.Count - 1;
 		}
 		else
		{
			SelectCrate( m_selectedCrateIndex );
		}
		InputEnabled( false );
	}
	
	public void SelectPreviousCrate()
	{
		// Clamped at 0 in the same way; moving below the first crate changes nothing on screen.
		--m_selectedCrateIndex;
		if ( m_selectedCrateIndex < 0 )
		{
			m_selectedCrateIndex = 0;
		}
		else
		{
			SelectCrate( m_selectedCrateIndex );
		}
		InputEnabled( false );
	}

	public void SelectCrate( int index )
	{
	 	SupplyDrop SD = FrontEnd.GetInstance().GetSupplyDrops();
		// Crate IDs 1, 2 and 3 map to Green, Blue and Purple; any other ID leaves the supply
		// drop's selection as it was.
		switch ( m_availableCrates[ index ].ID )
		{
			case 1:
			{
				SD.SelectCrate ( SupplyDrop.ECrate.Green );
				break;
			}
			case 2:
			{
				SD.SelectCrate ( SupplyDrop.ECrate.Blue );
				break;
			}
			case 3:
			{
				SD.SelectCrate ( SupplyDrop.ECrate.Purple );
				break;
			}
		}

		PremiumCrate crate = m_availableCrates[ index ];
		string color = InventoryItem.GetTMProColor( InventoryItem.GetQualityColor( crate.ItemQuality ) );
		m_titleLabel.text = SupplyDrop.GetCrateTitle( crate.ItemQuality );
		m_subtitleLabel.text = SupplyDrop.GetDescription( crate.ItemQuality );
		// Shows NumberRewards minus one as the count of random items; 4 rewards displays 3.
		m_randomCratesLabel.text = string.Format( GameText.Get( "STR_SUPPLY_DROP_RANDOM_ITEMS" ), crate.NumberRewards - 1 );
	
		string cost;
		cost = GameText.GetCurrencyString( crate.CurrencyType, crate.PremiumPacks[ 1 ].Cost );
		m_cratesX3Cost.text = string.Format( GameText.Get( "STR_SUPPLY_DROP_X3" ), cost );

		GameData gameData = GameData.GetInstance();
		GameDataPlayer localPlayer = gameData.GetPlayerData();
		// Sets m_freePack, which BuyPackX1 reads to decide whether to charge.
		if ( m_supplyDrop.IsFristPremiumCrateFree( crate ) && !localPlayer.IsPurchasedFirstPremiumCrate() )
		{
			m_freePack = true;
			m_cratesX1Cost.text = GameText.Get( "STR_SUPPLY_DROP_FREE" );
		}
		else
		{
			m_freePack = false;
			cost = GameText.GetCurrencyString( crate.CurrencyType, crate.PremiumPacks[ 0 ].Cost );
			m_cratesX1Cost.text = string.Format( GameText.Get( "STR_SUPPLY_DROP_X1" ), cost );
		}

		Texture2D crateTexture = Resources.Load<Texture2D>(crate.ImageReference);
		m_crateImage.texture = crateTexture;
		// Moves the highlighted navigation dot to the selected crate.
		m_spriteToggler.TriggerRefresh( index );

		if ( SupplyDrop.IsCosmeticsRewardsAvailable( crate ) )
		{
			m_customisationIcon.SetActive(true);
		}
		else
		{
			m_customisationIcon.SetActive(false);
		}

		// The minimum gear score comes from the player's level and the crate quality, and is
		// appended under the description in the quality colour.
		int gearScore = InventoryItem.CalcGearScore(localPlayer.GetCurrentLevel(), crate.ItemQuality);
		m_subtitleLabel.text += "\n" + string.Format( GameText.Get( "STR_SUPPLY_DROP_MIN_GEARSCORE" ), color, gearScore);
	}

	private GameObject[] CreateObjectsFromTemplate( int numObjects, GameObject template, string rootName )
	{
		GameObject[] navigationDots = new GameObject[ numObjects ];
		// The template is activated so that its clones start active, and it is hidden again
		// afterwards; clones are parented beside it with local scale copied and z zeroed, named
		// rootName plus index.
		template.SetActive( true );
		Transform templateParent = template.transform.parent;
		for ( int i = 0; i < numObjects; ++i )
		{
			GameObject navigationDot = GameObject.Instantiate( template );
			navigationDot.transform.SetParent( templateParent, false );
			navigationDot.transform.localScale = template.transform.localScale;
			Vector3 navigationDotPosition = navigationDot.transform.localPosition;
			navigationDotPosition.z = 0f;
			navigationDot.transform.localPosition = navigationDotPosition;
			navigationDot.name = rootName + i; 
			navigationDots[ i ] = navigationDot;
		}
		template.SetActive( false );

		return navigationDots;
	} 

	private void InputEnabled(bool enabled)
	{
		// While the supply drop tutorial is active, only the single-pack button follows enabled;
		// the triple-pack, back, next and previous buttons stay off.
		bool isTutorialActive = WargearTutorialsChecker.IsSupplyDropTutorialActive;

		m_cratesX1Button.SetInteractable(enabled);
		m_cratesX3Button.SetInteractable(!isTutorialActive ? enabled : false);
		m_backButton.SetInteractable(!isTutorialActive ? enabled : false);
		PremiumCrate crate = m_availableCrates[ m_selectedCrateIndex ];

		if (!enabled)
		{
			m_previousButton.SetInteractable( false );
			m_nextButton.SetInteractable( false );
			// While input is disabled, the triple-pack label is shown with an empty cost.
			m_cratesX3Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X3"), string.Empty);
		}
		else
		{
			if (WargearTutorialsChecker.IsSupplyDropTutorialActive)
			{
				m_nextButton.SetInteractable(false);
				m_previousButton.SetInteractable(false);
			}
			else if (m_availableCrates.Count == 1)
			{
				m_previousButton.SetInteractable(false);
				m_nextButton.SetInteractable(false);
			}
			else if (m_selectedCrateIndex <= 0)
			{
				m_previousButton.SetInteractable(false);
				m_nextButton.SetInteractable(true);
			}
			else if (m_selectedCrateIndex >= m_availableCrates.Count -1)
			{
				m_previousButton.SetInteractable(true);
				m_nextButton.SetInteractable(false);
			}
			else
			{
				m_previousButton.SetInteractable(true);
				m_nextButton.SetInteractable(true);
			}
			string cost;
			cost = GameText.GetCurrencyString( crate.CurrencyType, crate.PremiumPacks[ 1 ].Cost );
			m_cratesX3Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X3"), cost);
		}
		//block any attempt at gestures, enabled be back to true when view loads
		m_touchKit.enabled = enabled;

		GameData gameData = GameData.GetInstance();
		GameDataPlayer localPlayer = gameData.GetPlayerData();
		// The free label is shown whether or not input is enabled; paid costs are shown only when
		// it is enabled.
		if ( m_supplyDrop.IsFristPremiumCrateFree( crate ) && !localPlayer.IsPurchasedFirstPremiumCrate() )
		{
			m_cratesX1Cost.text = GameText.Get( "STR_SUPPLY_DROP_FREE" );
		}
		else
		{
			if(enabled)
			{
				string cost = GameText.GetCurrencyString( crate.CurrencyType, crate.PremiumPacks[ 0 ].Cost );
				m_cratesX1Cost.text = string.Format( GameText.Get( "STR_SUPPLY_DROP_X1" ), cost );
			}
			else
			{
				m_cratesX1Cost.text = string.Format(GameText.Get("STR_SUPPLY_DROP_X1"), string.Empty);
			}
		}
	}

	private void RegisterTouchGestures()
	{
		m_touchKit = TouchKit.instance;
		
		m_touchKit.runtimeDistanceModifier = Screen.height / 1080f; // pixel distance only tested on native resolution. Adjust for runtime resolution.
		// The design height is fixed at 1080 and the width follows the screen aspect; a 2560x1440
		// screen gives 1920x1080.
		m_touchKit.designTimeResolution = new Vector2(1080f * ((float) Screen.width / Screen.height), 1080f);
		m_touchKit.initScalers();  
		
		m_swipeRecognizer = new TKArbitrarySwipeRecognizer( 100 );  //100 pixels distance allows for less drastic movements to trigger swipe action 
		m_swipeRecognizer.gestureRecognizedEvent += SwipeAction;
		
		//Set-up of boundary for swipe detection
		int xPos = (int)m_swipeArea.offsetMin.x;
		int yPos = (int)m_swipeArea.offsetMin.y;
		int width = (int)m_swipeArea.rect.width;
		int height = (int)m_swipeArea.rect.height;
		
		// The swipe boundary uses the swipe area's offsetMin as its origin and its rect size, each
		// truncated to an int.
		m_swipeRecognizer.boundaryFrame = new TKRect (xPos, yPos, width, height);
		TouchKit.addGestureRecognizer( m_swipeRecognizer );		
	}

	private void SwipeAction ( TKArbitrarySwipeRecognizer rec )
	{
		// A left swipe shows the next crate and a right swipe the previous one; up and down swipes
		// are ignored.
		if(rec.closestUDLRDirection == TKSwipeDirection.Left)
		{
			SelectNextCrate();
		}
		else if (rec.closestUDLRDirection == TKSwipeDirection.Right)
		{
			SelectPreviousCrate();
		}
	}
}
