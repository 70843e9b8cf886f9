/*
 * Switches the front end between a map view and its main environment scene, using static flags
 * shared by all map screens so the state carries across screens. Enter resets the flags.
 * UpdateState turns the map on and hides the environment once this screen is Active. BeginExit
 * restores the environment and Exit hides the map, but only when the next screen is neither
 * "CampaignMap" nor "MissionDetails". The flags ensure EnableMap and EnableEnvironment are called
 * only when the state changes.
 */
using UnityEngine;

public class UIScreenBase_Map : UIFrontEndScreen
{
	private static bool s_showingScene = true;
	protected bool m_closeMap;
	private static bool s_showingMap;

	protected virtual void UpdateState()
	{
		PTUIScreenState screenState = this.GetState();
		bool showMap = true;
		bool isActive = screenState == PTUIScreenState.Active;
		// Because showMap is always true, EnableMap is called only after Enter or ClearMapShowing
		// has cleared the flag.
		if (UIScreenBase_Map.s_showingMap != showMap)
		{
			UIScreenBase_Map.s_showingMap = showMap;
			FrontEnd.GetInstance().EnableMap(UIScreenBase_Map.s_showingMap);
		}
		// The environment is hidden once per entry, at the first update in which the screen is
		// Active.
		if (UIScreenBase_Map.s_showingScene && isActive)
		{
			UIScreenBase_Map.s_showingScene = false;
			FrontEnd.GetInstance().EnableEnvironment(UIScreenBase_Map.s_showingScene);
		}
	}

	public override void BeginExit(PTUIScreenActivate eScreenActivate)
	{
		PTUIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen();
		// When moving between two map screens, the environment stays hidden and the map stays
		// shown.
		if (nextScreen != null && nextScreen.GetName() != "CampaignMap" && nextScreen.GetName() != "MissionDetails")
		{
			UIScreenBase_Map.s_showingScene = true;
			FrontEnd.GetInstance().EnableEnvironment(true);
		}
	}

	public override void Exit()
	{
		PTUIScreen nextScreen = PTUIScreenManager.GetInstance().GetNextScreen();
		if (nextScreen != null && nextScreen.GetName() != "CampaignMap" && nextScreen.GetName() != "MissionDetails")
		{
			UIScreenBase_Map.s_showingMap = false;
			FrontEnd.GetInstance().EnableMap(UIScreenBase_Map.s_showingMap);
		}
		base.Exit();
	}

	protected virtual void UpdateDisplay()
	{
	}

	private void SwitchToMap()
	{
		FrontEnd.GetInstance().EnableMap(true);
		FrontEnd.GetInstance().EnableEnvironment(false);
		this.UpdateDisplay();
	}

	private void SwitchToMainScene()
	{
		FrontEnd.GetInstance().EnableMap(false);
		FrontEnd.GetInstance().EnableEnvironment(true);
	}

	public override void Enter()
	{
		base.Enter();
		// CloseMap sets this request flag, so it is cleared on every entry.
		this.m_closeMap = false;
		UIScreenBase_Map.s_showingMap = false;
		UIScreenBase_Map.s_showingScene = true;
	}

	public void CloseMap()
	{
		this.m_closeMap = true;
	}

	public static void ClearMapShowing()
	{
		UIScreenBase_Map.s_showingMap = false;
	}
}
