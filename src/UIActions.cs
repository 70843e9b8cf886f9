using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// What the front end's buttons do: moving between screens, spending currency (with confirmation,
/// or the insufficient currency offer when the player is short), shop purchases, scrapping, the
/// inventory cap warning, the sound settings and links out. Set by the first instance to wake.
/// </summary>
public class UIActions : MonoBehaviour
{
	/// <summary>
	/// How a spend goes. dontAppendCost: the description is shown as it is (a "{0}" in it still
	/// takes the cost). forceConfirmation: the player confirms even where the call doesn't ask to.
	/// dontDeductCurrency: affordability is checked and confirmed, but the caller takes the
	/// currency itself. purchaseAcknowledgedFunc runs after the completed function.
	/// dontShowInsufficientCurrencyDialog: a player who is short gets only the denied sound.
	/// descIsText: the description is text already, not a string ID.
	/// </summary>
	public class SpendCurrencyOptions
	{
		public bool dontAppendCost;
		public bool forceConfirmation;
		public bool dontDeductCurrency;
		public bool dontShowInsufficientCurrencyDialog;
		public bool descIsText;
		public UIPurchaseHelper.PurchaseFlowAcknowledgedFunc purchaseAcknowledgedFunc;
	}

	public delegate void ScrapWorstItemsCallback();

	private const string k_insufficientCurrencyDialogName = "UIDialog_InsufficientCurrency";
	private const string k_customiseScreenID = "Customise";
	private const string k_missionDetailsScreenID = "MissionDetails";
	private const string k_settingsURL = "app-settings:";
	private const float k_defaultMusicVolume = 0.4f;

	/// <summary>
	/// The screens of the shop: going between them keeps the screen the shop was entered from.
	/// </summary>
	private static readonly string[] k_shopScreenIDs = { "Shop", "ShopPackDetails", PTUIScreenManager.SUPPLY_DROPS_SCREEN_ID, PTUIScreenManager.VIP_SCREEN_ID };

	private static UIActions s_instance;
	private static ScrapWorstItemsCallback s_scrapWorstItemsCallback;

	[SerializeField] private PTUIDialogDefinition m_spendCurrencyDialogDef;
	[SerializeField] private PTUIDialogDefinition m_inventoryCapDialogDef;
	[SerializeField] private string m_faqURL = string.Empty;

	private WargearScreenMode m_wargearScreenMode = WargearScreenMode.Normal;
	private CustomiseScreenMode m_customiseScreenMode = CustomiseScreenMode.Normal;
	private string m_delayedGoToScreenID = string.Empty;
	private string m_nextScreenID = string.Empty;
	private string m_screenPriorToShop = string.Empty;
	private string m_screenPriorToVIP = string.Empty;
	private Inventory.LimitStatus m_lastInventoryCapStatus = Inventory.LimitStatus.Below;

	public void Awake()
	{
		if ( s_instance == null )
		{
			s_instance = this;
		}
	}

	public static UIActions GetInstance()
	{
		return s_instance;
	}

	/// <summary>
	/// The callback runs after the worst items are scrapped from the inventory cap dialog; null
	/// removes it.
	/// </summary>
	public static void SetScrapWorstItemsCallback( ScrapWorstItemsCallback callback )
	{
		s_scrapWorstItemsCallback = callback;
	}

	// =========================================================================
	// Screens

	/// <summary>
	/// Goes to the screen on the next frame, after what the caller does next (an intervention's jump
	/// clears itself first, so that the screen's activation completes it). Wargear is in deploy mode
	/// when gone to from a mission's details (their deployment button), else normal, with the
	/// wargear advisor off (as the knight's screen leaves it), no longer judging the mission a
	/// deployment chose. Outside the front end the screen is kept, and gone to when the front end
	/// next starts.
	/// </summary>
	public void GoToScreen( string screenID )
	{
		if ( FrontEnd.GetInstance() == null )
		{
			m_delayedGoToScreenID = screenID;
			return;
		}
		if ( screenID == PTUIScreenManager.WARGEAR_SCREEN_ID )
		{
			m_wargearScreenMode = ( PTUIScreenManager.GetInstance().GetCurrentScreen().GetName() == k_missionDetailsScreenID ) ? WargearScreenMode.Deploy : WargearScreenMode.Normal;
			if ( m_wargearScreenMode == WargearScreenMode.Normal )
			{
				FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();
			}
		}
		m_nextScreenID = screenID;
	}

	private void Update()
	{
		if ( !string.IsNullOrEmpty( m_nextScreenID ) )
		{
			string screenID = m_nextScreenID;
			m_nextScreenID = string.Empty;
			PTUIScreenManager.ActivateScreen( screenID, PTUIScreenActivate.Normal );
		}
	}

	public void GoBackToScreen( string screenID )
	{
		PTUIScreenManager.GoBackToScreen( screenID, PTUIScreenActivate.Normal );
	}

	public void GoToPreviousScreen()
	{
		PTUIScreenManager.GoBackToPreviousScreen( PTUIScreenActivate.Normal );
	}

	/// <summary>
	/// Enters the current screen again.
	/// </summary>
	public void ReEnterScreen()
	{
		PTUIScreen current = PTUIScreenManager.GetInstance().GetCurrentScreen();
		if ( current != null )
		{
			PTUIScreenManager.ActivateScreen( current.GetName(), PTUIScreenActivate.Normal, true );
		}
	}

	/// <summary>
	/// With the inventory full the cap warning shows instead.
	/// </summary>
	public void GoToScreenWithInventoryLimitCheck( string screenID )
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		if ( inventory.UpdateAndCheckLimitStatus( Inventory.LimitStatus.UltraHard ) )
		{
			GoToScreen( screenID );
		}
		else
		{
			ThrowInventoryCapDialog( inventory.GetLimitStatus() );
		}
	}

	public string GetDelayedGoToScreenID()
	{
		return m_delayedGoToScreenID;
	}

	public void ClearDelayedGoToScreenID()
	{
		m_delayedGoToScreenID = string.Empty;
	}

	/// <summary>
	/// Called as a shop screen enters: back from it goes to the screen the shop was entered from (not
	/// the salvage screen that a supply drop bought there opened, which comes back to it).
	/// </summary>
	public void StoreScreenPriorToShop()
	{
		string previous = PTUIScreenManager.GetInstance().GetPreviousScreenName();
		if ( !string.IsNullOrEmpty( previous ) && !IsShopScreen( previous ) && previous != PTUIScreenManager.OPEN_SALVAGE_SCREEN_ID )
		{
			m_screenPriorToShop = previous;
		}
		SetBackScreenOfCurrent( m_screenPriorToShop );
	}

	/// <summary>
	/// Called as the VIP screen enters: back from it goes to the screen it was entered from.
	/// </summary>
	public void StoreScreenPriorToVIP()
	{
		string previous = PTUIScreenManager.GetInstance().GetPreviousScreenName();
		if ( !string.IsNullOrEmpty( previous ) && previous != PTUIScreenManager.VIP_SCREEN_ID )
		{
			m_screenPriorToVIP = previous;
		}
		SetBackScreenOfCurrent( m_screenPriorToVIP );
	}

	/// <summary>
	/// True while the customise screen is left for the shop, which comes back to it.
	/// </summary>
	public bool IsExitingCustomisationTemporarily()
	{
		PTUIScreenManager manager = PTUIScreenManager.GetInstance();
		PTUIScreen current = manager.GetCurrentScreen();
		PTUIScreen next = manager.GetNextScreen();
		return current != null && current.GetName() == k_customiseScreenID && next != null && IsShopScreen( next.GetName() );
	}

	public WargearScreenMode GetWargearScreenMode()
	{
		return m_wargearScreenMode;
	}

	public void SetWargearScreenMode( WargearScreenMode mode )
	{
		m_wargearScreenMode = mode;
	}

	public CustomiseScreenMode GetCustomiseScreenMode()
	{
		return m_customiseScreenMode;
	}

	public void SetCustomiseScreenMode( CustomiseScreenMode mode )
	{
		m_customiseScreenMode = mode;
	}

	private static bool IsShopScreen( string screenID )
	{
		return System.Array.IndexOf( k_shopScreenIDs, screenID ) >= 0;
	}

	private static void SetBackScreenOfCurrent( string backScreen )
	{
		PTUIScreen current = PTUIScreenManager.GetInstance().GetCurrentScreen();
		if ( current != null && !string.IsNullOrEmpty( backScreen ) && current.GetName() != backScreen )
		{
			PTUIScreenManager.GetInstance().SetBackScreen( current, backScreen );
		}
	}

	// =========================================================================
	// Dialogs

	/// <summary>
	/// Queues the dialog behind any already waiting.
	/// </summary>
	public void RequestDialog( PTUIDialogDefinition dialogDef )
	{
		PTUIDialogManager.QueueDialog( dialogDef, PTUIDialogManager.BackgroundMode.Blur );
	}

	public void RequestDialog( PTUIDialogBase dialog )
	{
		PTUIDialogManager.QueueDialog( dialog, PTUIDialogManager.BackgroundMode.Blur );
	}

	// =========================================================================
	// Spending

	/// <summary>
	/// Spends cost of the currency, then runs completedFunc (and acknowledgedFunc). desc is a string
	/// ID (or text with descIsText) telling what is bought; with showspendscreen the player confirms
	/// first. A player who is short is offered currency instead, and nothing is spent.
	/// </summary>
	public void SpendCurrency( string desc, bool showspendscreen, ECurrencyType type, int cost, UIPurchaseHelper.PurchaseFlowCompletedFunc completedFunc,
		UIPurchaseHelper.PurchaseFlowAcknowledgedFunc acknowledgedFunc = null, bool dontAppendCost = false, bool forceConfirmation = false,
		bool dontDeductCurrency = false, bool dontShowInsufficientCurrencyDialog = false, bool descIsText = false )
	{
		SpendCurrencyOptions options = new SpendCurrencyOptions();
		options.purchaseAcknowledgedFunc = acknowledgedFunc;
		options.dontAppendCost = dontAppendCost;
		options.forceConfirmation = forceConfirmation;
		options.dontDeductCurrency = dontDeductCurrency;
		options.dontShowInsufficientCurrencyDialog = dontShowInsufficientCurrencyDialog;
		options.descIsText = descIsText;

		int hardCost = ( type == ECurrencyType.Hard ) ? cost : 0;
		int softCost = ( type == ECurrencyType.Soft ) ? cost : 0;
		SpendCurrency( desc, showspendscreen, hardCost, softCost, completedFunc, options );
	}

	/// <summary>
	/// As above, for a price in both currencies (either may be 0).
	/// </summary>
	public void SpendCurrency( string desc, bool showspendscreen, int hardCost, int softCost, UIPurchaseHelper.PurchaseFlowCompletedFunc completedFunc, SpendCurrencyOptions options = null )
	{
		if ( options == null )
		{
			options = new SpendCurrencyOptions();
		}

		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		ECurrencyType shortType;
		int shortCost;
		if ( hardCost > player.GetCurrency( ECurrencyType.Hard ) )
		{
			shortType = ECurrencyType.Hard;
			shortCost = hardCost;
		}
		else if ( softCost > player.GetCurrency( ECurrencyType.Soft ) )
		{
			shortType = ECurrencyType.Soft;
			shortCost = softCost;
		}
		else
		{
			if ( showspendscreen || options.forceConfirmation )
			{
				ConfirmSpend( desc, hardCost, softCost, completedFunc, options );
			}
			else
			{
				DoSpend( hardCost, softCost, completedFunc, options );
			}
			return;
		}

		OfferCurrency( shortType, shortCost, () => SpendCurrency( desc, showspendscreen, hardCost, softCost, completedFunc, options ), options );
	}

	/// <summary>
	/// The spend as the confirmation shows it: the description with the cost in its "{0}", or the
	/// cost after it unless dontAppendCost.
	/// </summary>
	public static string GetSpendMessage( string desc, int hardCost, int softCost, SpendCurrencyOptions options )
	{
		string costText;
		if ( hardCost > 0 && softCost > 0 )
		{
			costText = GameText.GetDualCurrencyString( hardCost, softCost );
		}
		else if ( hardCost > 0 )
		{
			costText = GameText.GetCurrencyString( ECurrencyType.Hard, hardCost );
		}
		else
		{
			costText = GameText.GetCurrencyString( ECurrencyType.Soft, softCost );
		}

		string text = string.Empty;
		if ( !string.IsNullOrEmpty( desc ) )
		{
			text = options.descIsText ? desc : GameText.Get( desc );
			if ( !options.descIsText && text == PTText.k_missingText )
			{
				text = desc;
			}
		}

		if ( text.Contains( "{0}" ) )
		{
			return string.Format( text, costText );
		}
		if ( options.dontAppendCost )
		{
			return text;
		}
		return ( text.Length > 0 ) ? text + " " + costText : costText;
	}

	private void ConfirmSpend( string desc, int hardCost, int softCost, UIPurchaseHelper.PurchaseFlowCompletedFunc completedFunc, SpendCurrencyOptions options )
	{
		UnityEvent onConfirm = new UnityEvent();
		onConfirm.AddListener( () => DoSpend( hardCost, softCost, completedFunc, options ) );
		m_spendCurrencyDialogDef.SetMessageStringID( null );
		m_spendCurrencyDialogDef.SetExtendedMessage( GetSpendMessage( desc, hardCost, softCost, options ) );
		m_spendCurrencyDialogDef.SetOnButtonAEvent( onConfirm );
		RequestDialog( m_spendCurrencyDialogDef );
	}

	private void DoSpend( int hardCost, int softCost, UIPurchaseHelper.PurchaseFlowCompletedFunc completedFunc, SpendCurrencyOptions options )
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();

		// Checked again: the currency may have gone while the confirmation was up.
		if ( hardCost > player.GetCurrency( ECurrencyType.Hard ) || softCost > player.GetCurrency( ECurrencyType.Soft ) )
		{
			PlayButtonSound( PTAudio.EUIButtonAudio.Denied );
			return;
		}

		if ( !options.dontDeductCurrency )
		{
			if ( hardCost > 0 )
			{
				player.SubtractCurrency( hardCost, ECurrencyType.Hard );
			}
			if ( softCost > 0 )
			{
				player.SubtractCurrency( softCost, ECurrencyType.Soft );
			}
			GameData.GetInstance().RequestSaveGame();
		}

		PlayButtonSound( ( hardCost > 0 ) ? PTAudio.EUIButtonAudio.HardCurrencySpent : PTAudio.EUIButtonAudio.SoftCurrencySpent );

		if ( completedFunc != null )
		{
			completedFunc();
		}
		if ( options.purchaseAcknowledgedFunc != null )
		{
			options.purchaseAcknowledgedFunc();
		}
	}

	/// <summary>
	/// Offers the currency the player is short of; once bought, the spend is tried again.
	/// </summary>
	private void OfferCurrency( ECurrencyType type, int cost, UIPurchaseHelper.PurchaseFlowCompletedFunc retry, SpendCurrencyOptions options )
	{
		if ( options.dontShowInsufficientCurrencyDialog )
		{
			PlayButtonSound( PTAudio.EUIButtonAudio.Denied );
			return;
		}

		UIDialog_InsufficientCurrency dialog = (UIDialog_InsufficientCurrency)PTUIDialogManager.GetListedDialog( k_insufficientCurrencyDialogName );
		dialog.PopulatePanels( type, cost, retry, null, null );
		RequestDialog( dialog );
	}

	private static void PlayButtonSound( PTAudio.EUIButtonAudio sound )
	{
		PTAudio.GetInstance().PlayUIButtonSound( sound );
	}

	// =========================================================================
	// Shop

	/// <summary>
	/// Starts the purchase; a pack bought with the game's own currency is paid for by the caller
	/// first, as the consumables dialog does.
	/// </summary>
	public void ShopPurchase( FB_IAPItem item )
	{
		UIPurchaseHelper.GetInstance().StartPurchase( item );
	}

	public bool IsRestorePurchasesInProgress()
	{
		return UIPurchaseHelper.GetInstance().IsRestorePurchasesInProgress();
	}

	// =========================================================================
	// Inventory

	/// <summary>
	/// Scraps the item for currency, tells the player what it gave, and records the sale.
	/// </summary>
	public void ScrapItem( InventoryItem item )
	{
		PTDeltaDNAProducts productsSpent = AnalyticsHelper.CreateProducts( new InventoryItem[] { item } );

		ECurrencyType type = ECurrencyType.Soft;
		int amount = GameData.GetInstance().ScrapItemForCurrency( item, ref type );
		GameData.GetInstance().GetInventory().UpdateLimitStatus();

		ShowScrapNotification( type, amount );
		Analytics.GetCastedInstance().RecordEvent_Transaction( AnalyticsHelper.CreateSaleTransaction( "Scrap", item.GetItemId(), productsSpent, type, amount ) );
	}

	/// <summary>
	/// Warns that the inventory is at the cap; its button scraps the worst items.
	/// </summary>
	public void ThrowInventoryCapDialog( Inventory.LimitStatus status )
	{
		m_lastInventoryCapStatus = status;

		UnityEvent onScrap = new UnityEvent();
		onScrap.AddListener( ScrapWorstItems );
		m_inventoryCapDialogDef.SetOnButtonAEvent( onScrap );
		RequestDialog( m_inventoryCapDialogDef );
	}

	/// <summary>
	/// Warns only when the inventory got to a harder limit than when last warned (Hard or worse).
	/// </summary>
	public void ThrowInventoryCapDialogIfStatusWorsened()
	{
		Inventory inventory = GameData.GetInstance().GetInventory();
		inventory.UpdateLimitStatus();
		Inventory.LimitStatus status = inventory.GetLimitStatus();

		if ( status > m_lastInventoryCapStatus && status >= Inventory.LimitStatus.Hard )
		{
			ThrowInventoryCapDialog( status );
		}
		else if ( status < m_lastInventoryCapStatus )
		{
			m_lastInventoryCapStatus = status;
		}
	}

	/// <summary>
	/// Scraps the worst unequipped items (as many as the inventory limits say), then runs the
	/// scrap callback.
	/// </summary>
	private void ScrapWorstItems()
	{
		List<InventoryItem> worst = GameData.GetInstance().GetInventory().GetWorstItems( CoreValues.Get().InventoryLimits.NumToScrap );

		int soft = 0;
		int hard = 0;
		for ( int i = 0; i < worst.Count; ++i )
		{
			ECurrencyType type = ECurrencyType.Soft;
			int amount = GameData.GetInstance().ScrapItemForCurrency( worst[i], ref type );
			if ( type == ECurrencyType.Hard )
			{
				hard += amount;
			}
			else
			{
				soft += amount;
			}
		}

		Inventory inventory = GameData.GetInstance().GetInventory();
		inventory.UpdateLimitStatus();
		m_lastInventoryCapStatus = inventory.GetLimitStatus();

		if ( soft > 0 )
		{
			ShowScrapNotification( ECurrencyType.Soft, soft );
		}
		if ( hard > 0 )
		{
			ShowScrapNotification( ECurrencyType.Hard, hard );
		}
		GameData.GetInstance().RequestSaveGame();

		if ( s_scrapWorstItemsCallback != null )
		{
			s_scrapWorstItemsCallback();
		}
	}

	private static void ShowScrapNotification( ECurrencyType type, int amount )
	{
		PTUINotification notification = PTUINotificationManager.GetListedNotification( "UIScrapCompleteNotification" );
		PTUINotificationManager.QueueEntry( new UIScrapCompleteNotificationData( notification, type, amount ) );
	}

	// =========================================================================
	// Settings

	public void ToggleMusic()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.MusicVolume = ( settings.MusicVolume > 0.0f ) ? 0.0f : k_defaultMusicVolume;
		PTMusic.SetMasterVolume( settings.MusicVolume );
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleSFX()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.SfxVolume = ( settings.SfxVolume > 0.0f ) ? 0.0f : 1.0f;
		PTAudio.SetMasterVolume( settings.SfxVolume );
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleVO()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.VOVolume = ( settings.VOVolume > 0.0f ) ? 0.0f : 1.0f;
		PTAudio.GetInstance().ToggleMuteTaggedAudioSources( "VO", settings.VOVolume == 0.0f );
		GameData.GetInstance().RequestSaveGame();
	}

	public void ToggleCombatDamageText()
	{
		GameDataSettings settings = GameData.GetInstance().GetSettings();
		settings.CombatDamageTextEnabled = !settings.CombatDamageTextEnabled;
		GameData.GetInstance().RequestSaveGame();
	}

	// =========================================================================
	// Out of the game

	public void LinkOutToWebpage( string url )
	{
		Application.OpenURL( url );
	}

	public void LinkOutToFAQ()
	{
		LinkOutToWebpage( m_faqURL );
	}

	public void JumpToiOSSettings()
	{
		Application.OpenURL( k_settingsURL );
	}

	/// <summary>
	/// The player agreed to notifications: asks the device for them.
	/// </summary>
	public void AcceptNotifications()
	{
		GameData.GetInstance().GetNotifications().SetHasAttemptedToRegisterForNotifications( true );
		GameData.GetInstance().RequestSaveGame();

		PTNotifications.GetInstance().RegisterForRemoteNotifications( null, null, true );
	}
}
