/*
 * Shows a knight profile chosen beforehand through the static SetKnightProfile. Enter must run
 * after that call, because it immediately reads s_profile to choose the friend or stranger panel,
 * the title, the cycling info strings, the stats and the equipped-item slots. A loadout panel can
 * be toggled, and tapping a slot selects it and shows its item details. Whether the loadout is
 * open is kept in a static flag, so it survives leaving and re-entering the screen, while Exit
 * clears the profile and instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_KnightProfile : UIFrontEndScreen
{
	/// <summary>
	/// Set by SetKnightProfile and cleared in Exit, so each visit needs a fresh call.
	/// </summary>
	private static KnightProfile	s_profile;
	
	[SerializeField] private KnightProfileBasicInfo m_friendInfo;
	[SerializeField] private KnightProfileBasicInfo m_strangerInfo;
	[SerializeField] private PTTextMeshPro			m_titleText;
	[SerializeField] private PTTextCycler			m_cyclingInfoString;
	
	[SerializeField] private KnightProfileStatsPanel	m_statsPanel;
	
	[SerializeField] private GameObject				m_loadoutRoot;
	[SerializeField] private PTTweener				m_loadoutTweener;
	[SerializeField] private KnightProfileItemSlotButton[] m_itemSlots;
	[SerializeField] private WargearItemInfoPanel 	m_selectedItemDetails;

	[SerializeField] private RectTransform			m_leftSideSlots;
	[SerializeField] private RectTransform			m_rightSideSlots;

	[SerializeField] private PTTextMeshPro			m_toggleLoadoutsButtonText;

	
	private static UIScreen_KnightProfile			s_instance;
	
	/// <summary>
	/// Static, so the loadout view state carries over to the next visit.
	/// </summary>
	private static bool								s_viewingLoadouts 	= false;
	private ItemSlot 								m_selectedSlot		= ItemSlot.None;
	

	public								UIScreen_KnightProfile() {}
	/// <summary>
	/// Horizontal offsets of the slot columns, blended by FrontEnd.GetAspectModifier: 400 at 0 and
	/// 335 at 1.
	/// </summary>
	const float k_slotsXOfs169 = 400.0f;
	const float k_slotsXOfs43 = 335.0f;

	public static void					SetKnightProfile(KnightProfile profile) { s_profile = profile; }
	public static UIScreen_KnightProfile	GetInstance() 	{ return(s_instance); }
	
	public override void Enter()
	{
		s_instance = this;

		base.Enter();
		
		// The local player also gets the friend panel.
		if(s_profile.IsLocalPlayer() || s_profile.GetFriend()!=null)
		{
			m_strangerInfo.gameObject.SetActive(false);
			m_friendInfo.gameObject.SetActive(true);
			m_friendInfo.Show(s_profile);
		}
		else
		{
			m_friendInfo.gameObject.SetActive(false);
			m_strangerInfo.gameObject.SetActive(true);
			m_strangerInfo.Show(s_profile);		
		}
		
		FrontEnd.GetInstance().SetupKnight(FEKnightLocation.OtherKnightProfile, s_profile.GetKnightState());

		if( s_profile.IsLocalPlayer() )
		{
			m_titleText.text = GameText.Get("STR_KNIGHT_PROFILE_YOUR_FREEBLADE");

		}
		else
		{
			m_titleText.text = GameText.Get("STR_KNIGHT_PROFILE");
		}
		
		
		m_cyclingInfoString.ClearStrings();
		
		// Null strings are skipped, so the cycler can hold zero, one or two strings.
		string lastOnlineString = s_profile.GetLastOnlineString();
		if( lastOnlineString != null )
		{
			m_cyclingInfoString.AddString(lastOnlineString);
		}
		
		string profileViewString = s_profile.GetViewCountString();
		if( profileViewString != null )
		{
			m_cyclingInfoString.AddString(profileViewString);
		}
		

		PopulateStatsPanel();

		m_selectedSlot = ItemSlot.None;
		RefreshSlots(m_selectedSlot);


		var leftSidePos = m_leftSideSlots.anchoredPosition;
		var rightSidePos = m_rightSideSlots.anchoredPosition;
		// The left column is mirrored to negative x. At modifier 0.5 the columns sit at -367.5 and
		// 367.5.
		leftSidePos.x = -Mathf.Lerp(k_slotsXOfs169, k_slotsXOfs43, FrontEnd.GetAspectModifier());
		rightSidePos.x = Mathf.Lerp(k_slotsXOfs169, k_slotsXOfs43, FrontEnd.GetAspectModifier());
		m_leftSideSlots.anchoredPosition = leftSidePos;
		m_rightSideSlots.anchoredPosition = rightSidePos;
		
		
		
		// Restores the remembered loadout visibility. When hidden, the tweener is reset rather
		// than animated.
		m_loadoutRoot.SetActive(s_viewingLoadouts);

		if (!s_viewingLoadouts)
		{
			m_loadoutTweener.Reset();
		}

		UpdateToggleLoadoutsButton();
	}
	
	/// <summary>
	/// On opening it refreshes the slots, resets the selection, activates the root and plays the
	/// tween with true. On closing it only calls Play(false), leaving the root active.
	/// </summary>
	public void ToggleLoadoutDisplay()
	{
		s_viewingLoadouts = !s_viewingLoadouts;
		
		if( s_viewingLoadouts )
		{
			RefreshSlots(m_selectedSlot);
			m_selectedSlot = ItemSlot.None;

			m_loadoutRoot.SetActive(true);
			m_loadoutTweener.Play(true);
		}
		else
		{
			//hide the loadout
			m_loadoutTweener.Play(false);
		}

		UpdateToggleLoadoutsButton();
	}

	private void UpdateToggleLoadoutsButton()
	{
		if (s_viewingLoadouts)
		{
			m_toggleLoadoutsButtonText.text = GameText.Get("STR_VIEW_KNIGHT");
		}
		else
		{
			m_toggleLoadoutsButtonText.text = GameText.Get("STR_KNIGHT_PROFILE_VIEW_LOADOUT");
		}
	}
	
	/// <summary>
	/// Refreshes each slot button with its equipped item and the current selection. The details
	/// panel is hidden when selected is None, and otherwise shows that slot's item.
	/// </summary>
	private void RefreshSlots(ItemSlot selected)
	{
		KnightState knightState = s_profile.GetKnightState();
		
		foreach(KnightProfileItemSlotButton itemSlot in m_itemSlots)
		{
			InventoryItem item = knightState.GetEquippedItem(itemSlot.GetSlotType());
			itemSlot.Refresh(item, selected);
		}
		
		
		if( selected == ItemSlot.None )
		{
			m_selectedItemDetails.gameObject.SetActive(false);
		}
		else
		{
			InventoryItem selectedItem = knightState.GetEquippedItem(selected);
			m_selectedItemDetails.gameObject.SetActive(true);
			m_selectedItemDetails.ShowItem(selectedItem, WargearItemInfoPanel.TitleModes.SlotName);
		}
	}
	
	/// <summary>
	/// Tapping the selected slot again deselects it; any other slot becomes the selection.
	/// </summary>
	public void OnSlotTapped(ItemSlot selected)
	{
		if( selected == m_selectedSlot )
		//toggle this off
		{
			m_selectedSlot = ItemSlot.None;
		}
		else
		{
			m_selectedSlot = selected;
		}
		
		RefreshSlots(m_selectedSlot);
	}
	
	private void PopulateStatsPanel()
	{	
		PlayerStats playerStats 		= s_profile.GetPlayerStats();
		KnightProfileStats profileStats = s_profile.GetProfileStats();
		m_statsPanel.PopulateStatsPanel(playerStats, profileStats);
	}

	#region Exit
	/// <summary>
	/// Clears the profile and instance before base.Exit. The knight returns to the default setup
	/// unless the next screen is DailyChallenge. The currency bar buttons are re-enabled either
	/// way.
	/// </summary>
	public override void Exit()
	{
		s_profile 	= null;
		s_instance 	= null;
		
		base.Exit();

		string nextScreenName = PTUIScreenManager.GetInstance().GetNextScreen().GetName();
		if( nextScreenName != "DailyChallenge" )
		{
			FrontEnd.GetInstance().SetupKnight(FEKnightLocation.Default, null);
		}
		UICurrencyBar.GetInstance().SetButtonsEnabled(true);		
	}
	#endregion

	#region Update
	private void Update()
	{
	}
	#endregion
}
