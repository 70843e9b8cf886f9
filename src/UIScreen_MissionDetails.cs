/*
 * Shows the details panel for the mission focused on the map, refreshing it on entry and, while
 * the screen is active, servicing its leaderboard each frame.
 */
using UnityEngine;

public class UIScreen_MissionDetails : UIScreenBase_Map
{
	const string MissionDetailsCameraName = "FEScreen_MissionDetails";
	const string CampaignMapScreenName = "CampaignMap";
	
	[SerializeField] private UIMissionDetails 	m_missionDetailsPanel;
	[SerializeField] private GameObject			m_missionDetailsButtonBar;

	[SerializeField] private Vector3			m_missionDetailsCameraOffset;

	private GameObject                          m_missionDetailsCameraPosition;

	public UIScreen_MissionDetails(): base()
	{
	}

	void Awake()
	{ 
	}

	
	public override void BeginEnter()
	{
		base.BeginEnter();
		
		FrontEnd.GetInstance().GetMapElements().SelectFocusMission();
		
		
		string comingFromScreen = PTUIScreenManager.GetInstance().GetOutgoingScreen().GetName();
		// The level and mission title are locked only when arriving from the CampaignMap screen.
		bool lockLevelAndMissionTitle = comingFromScreen == CampaignMapScreenName;

		m_missionDetailsPanel.Refresh(true, lockLevelAndMissionTitle);
	}

	/// <summary>
	/// Leaderboard profile requests and button state are processed only while the screen is active.
	/// </summary>
	public override void Process(float timeStep)
	{
		if (m_eScreenState == PTUIScreenState.Active)
		{
			m_missionDetailsPanel.GetLeaderboardPanel().ProcessKnightProfileRequests();
			m_missionDetailsPanel.UpdateLeaderboardButtonState();
		}
	}

	#region Update
	/// <summary>
	/// Updates state and redraws the map every frame, whatever the screen state.
	/// </summary>
	void Update()
	{
		UpdateState();

		MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
		mapElements.UpdateMapDisplay();
	}
	#endregion

}
