/*
 * A front-end screen that switches between the player's own knight profile and a friends list.
 * Enter refreshes button visibility and the chosen view, clears the current mission, resets the
 * wargear mode and deactivates the wargear advisor. Process re-checks button visibility every
 * frame, runs friend profile requests while the screen is active, and reloads the friends list
 * once per period while that view shows. The chosen view lives in a static flag, so it survives
 * leaving and re-entering the screen.
 */
using UnityEngine;
public class UIScreen_ViewKnight : UIFrontEndScreen
{
	private const float k_refreshFriendsListPeriod = 1.0f;
	
	[SerializeField] private GameObject m_yourKnightRoot;
	[SerializeField] private GameObject m_yourFriendsRoot;
	
	[SerializeField] private KnightProfileBasicInfo m_socialInfo;
	[SerializeField] private KnightProfileBasicInfo m_antisocialInfo;
	[SerializeField] private KnightProfileStatsPanel m_statsPanel;
	[SerializeField] private FriendsListPanel m_friendsListPanel;

	[SerializeField] private UINavButton m_inviteButton;
	[SerializeField] private UINavButton m_friendsButton;
	[SerializeField] private UINavButton m_wargearButton;
	[SerializeField] private UINavButton m_craftingButton;
	[SerializeField] private UINavButton m_shareSnapshotButton;
	
	[SerializeField] private Crafting_ItemsToCollectNotification m_craftingNotification;
	[SerializeField] private Customise_NewItemsUnlocked m_customisingNotification;
	[SerializeField] private UINavButton m_fbButtonLoginBtn;
	/// <summary>
	/// Static, so the last chosen tab is shared by all instances and restored by Enter.
	/// </summary>
	private static bool s_bViewingFriends = false;
	/// <summary>
	/// Counts down only while friends are shown and is not reset on tab switches, so the first
	/// timed refresh after switching may come early.
	/// </summary>
	private float m_refreshFriendsListTimer = k_refreshFriendsListPeriod;
	
	public override void Enter()
	{
		RefreshButtonStates();
		RefreshView(s_bViewingFriends);
        WargearTutorialsChecker.UpdateTutorialFlags();
        UIActions_Missions.GetInstance().SetCurrentMission(-1);

        UIActions.GetInstance().SetWargearScreenMode(WargearScreenMode.Normal);

		FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();

        // Both tutorials must be complete; if either is not, both buttons are disabled together.
        bool enableWargearAndCrafting = WargearTutorialsChecker.IsWargearDetailEquipTutorialComplete() && WargearTutorialsChecker.IsCraftingTutorialComplete();
		m_wargearButton.SetInteractable(enableWargearAndCrafting);
		m_craftingButton.SetInteractable(enableWargearAndCrafting);
		
		m_craftingNotification.Refresh();
		m_customisingNotification.Refresh();

		base.Enter();
	}
	
	public override void Process(float fTimeStep)
	{
		base.Process(fTimeStep);
		// Runs every frame, so a login change or a server setting change shows up without
		// re-entering the screen.
		RefreshButtonStates();
		
		if(m_eScreenState == PTUIScreenState.Active)
		{
			m_friendsListPanel.ProcessKnightProfileRequests();
		}
		
		if(s_bViewingFriends)
		{
			m_refreshFriendsListTimer -= fTimeStep;
			// With a step of 0.4, the timer reaches -0.2 on the third frame, refreshes and resets
			// to 1.0; the overshoot is dropped rather than carried over.
			if(m_refreshFriendsListTimer <= 0)
			{
				m_refreshFriendsListTimer = k_refreshFriendsListPeriod;
				RefreshYourFriendsView();
			}
		}
	}
	
	private void RefreshButtonStates()
	{
        bool isFBLoggedIn = PTFacebookInterface.GetInstance().IsLoggedIn();
		m_inviteButton.gameObject.SetActive(isFBLoggedIn);
		m_fbButtonLoginBtn.gameObject.SetActive(!isFBLoggedIn);

        bool photoSharingOn = ServerSettingsInterface.GetInstance().GetBool("Sharing.PhotoSharing", false);
		m_shareSnapshotButton.gameObject.SetActive(photoSharingOn);

	}
	
	public void ShowYourKnightPressed()
	{	
		s_bViewingFriends = false;
		RefreshView(s_bViewingFriends);
	}
	
	public void ShowYourFriendsPressed()
	{
		s_bViewingFriends = true;
		RefreshView(s_bViewingFriends);
	}
	
	private void RefreshView(bool friends)
	{
		// Content is refreshed before the roots are toggled, so the root that becomes visible
		// already holds current data.
		if(friends)
		{
			RefreshYourFriendsView();
		}
		else
		{
			RefreshYourKnightView();	
		}
		
		m_yourKnightRoot.SetActive(!friends);
		m_yourFriendsRoot.SetActive(friends);
	}

	public void RefreshYourKnightView()
	{
		// Retrieve player knight name and social name
        bool checkForSocialName = false;
        string knightName = GameData.GetInstance().GetPlayerData().GetKnightName();
        string socialName = knightName; // initialising so that it can never be null
        // Without a GameSparks login the social name stays equal to the knight name, which selects
        // the antisocial panel.
        if (BackEnd.GetInstance().IsGameSparksLoggedIn)
        {
            socialName = BackEnd.GetInstance().GetPlayerSocialName(true);
            // A social name identical to the knight name counts as no distinct social name.
            checkForSocialName = (socialName != knightName);
        }

        if (checkForSocialName)
        {
            m_antisocialInfo.gameObject.SetActive(false);
            m_socialInfo.gameObject.SetActive(true);

            // Display text on UI
            m_socialInfo.ShowPlayer(knightName, socialName);
        }
        else
        {
            m_socialInfo.gameObject.SetActive(false);
            m_antisocialInfo.gameObject.SetActive(true);

            // Display text on UI
            m_antisocialInfo.ShowPlayer(knightName, socialName);
        }

		m_statsPanel.PopulateStatsPanel(null, null);
	}
	
	private void RefreshYourFriendsView()
	{
		m_friendsListPanel.Refresh();
	}

	public override void Exit()
	{
		base.Exit();
	}

	public void GoToCrafting()
	{
		// Initialise variables for entering crafting
		WargearAdvisor l_advisor = FrontEnd.GetInstance().GetWargearAdvisor();
		// Both settings are made before GoToScreen, so they are in place when the crafting screen
		// is entered.
		l_advisor.ChangeCurrentRequirement(ItemSlot.None);
		UIScreen_Crafting.SetEntryMode(CraftingScreenMode.Normal);

		UIActions.GetInstance().GoToScreen("Crafting");
	}

	public void RenameKnight()
	{
		// The renaming flag is set before navigation, so it is in place when the name screen is
		// entered.
		UIScreen_EnterName.SetIsRenaming();
		UIActions.GetInstance().GoToScreen("EnterName");
	}
}
