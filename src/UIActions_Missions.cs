/*
 * Holds the mission and challenge the player has picked on the front end, and launches them. The
 * selection lives in static fields, so it is shared by every instance. Both setters must run
 * before EnterMission, which reads both indices. EnterMission has two outcomes. In one, it stores
 * the chosen level and challenge in GameData and leaves the front end. In the other, taken for a
 * locked level or in fake-mission mode, it applies simulated results, gives crates, and opens the
 * salvage screen or falls back to the campaign map.
 */
using UnityEngine;

public class UIActions_Missions : MonoBehaviour
{
	private static UIActions_Missions s_instance = null;

	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// PUBLIC PROPERTIES
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////

	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// PUBLIC METHODS
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	private static int m_selectedMissionIndex = -1;
	/// <summary>
	/// Both indices start at -1, meaning nothing is chosen. EnterMission uses the challenge index
	/// to index the level's challenges on an unlocked level, so it must hold a valid index by then.
	/// </summary>
	private static int m_selectedChallengeIndex = -1;

	/////////////////////////////////////////////////////////////////////////////////////////
	public int GetSelectedMissionIndex() { return m_selectedMissionIndex; }
	public void SetCurrentMission( int missionIndex ) { m_selectedMissionIndex = missionIndex; }

	/////////////////////////////////////////////////////////////////////////////////////////
	public int GetSelectedChallengeIndex()
	{
		return m_selectedChallengeIndex;
	}
	public void SetSelectedChallengeIndex( int chall )
	{
		m_selectedChallengeIndex = chall;
	}
		
	/////////////////////////////////////////////////////////////////////////////////////////
	public void Awake()
	{
		// The first instance to wake wins, and GetInstance returns null before any has woken.
		if( s_instance == null )
		{
			s_instance = this;
		}
	}

	public static UIActions_Missions GetInstance()
	{
		return s_instance;
	}

	/////////////////////////////////////////////////////////////////////////////////////////
	public void EnterMission()
	{
		bool bLoadingMission = false;
		// A locked level skips every selection step and goes straight to the fake-results path
		// below.
		if(GameDataUnlocking.GetLevelEnabled(m_selectedMissionIndex))
		{
			GameDataLevel level = GameData.GetInstance().GetLevel(m_selectedMissionIndex);
			GameData.GetInstance().SetSelectedLevel(level);
			
			GameDataChallenge challenge = level.GetChallenges()[m_selectedChallengeIndex];
			// A patrol challenge is also flagged as just played before being stored as the
			// selected challenge.
			if( challenge.IsPatrol() )
			{
				GameData.GetInstance().SetJustPlayedPatrol();
			}

			GameData.GetInstance().SetSelectedChallenge(challenge);

			challenge.ClearNewlyUnlocked();
			
			// equip soldiers - if enabled in game settings
			if( GameData.GetInstance().AutoLoadoutEnabled )
			{
				GameData.GetInstance().ForceEquipRecommendedItemsForCurrentChallenge( true );
			}
			
			// In fake-mission mode the front end is not exited; the results path below runs
			// instead.
			if( GameData.GetInstance().FakeMissionsEnabled )
			{
				bLoadingMission = true;
			}
			else
			{
				FrontEnd.GetInstance().ExitFE();
			}
		}
		else
		{
			bLoadingMission = true;
		}
		
		if( bLoadingMission )
		{
			// have to clear the newly unlocked here because no salvage phase in fakemission mode
			GameDataUnlocking.ApplyFakeMissionResults( m_selectedMissionIndex, m_selectedChallengeIndex );

			// give player crates based on odds
			// gives input for UIScreen_OpenSalvage
            GameData.GetInstance().GetInventory().GivePlayerRandomCrates();

			// A false return means no salvage screen was entered, so the player is sent to the
			// campaign map.
			if( !UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen( null, null, null ) )
			{
				// just go to the CampaignMapScreen
				UIActions.GetInstance().GoToScreen("CampaignMap");
			}
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// PRIVATE PROPERTIES
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////

	//////////////////////////////////////////////////////////////////////////////////////////////////////////
	//
	// PRIVATE METHODS
	//
	//////////////////////////////////////////////////////////////////////////////////////////////////////////
}
