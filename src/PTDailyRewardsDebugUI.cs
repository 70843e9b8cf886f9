/*
 * Holds Inspector-assigned references for a daily-rewards debug panel: buttons for shifting time
 * by hours, resetting and refreshing, forcing VIP, service and connectivity states, and changing a
 * notification delay, plus status texts and a log area. Awake removes the panel's GameObject, so
 * none of these references are read by the shown code.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug panel for the daily rewards; destroys itself on Awake.
/// </summary>
public class PTDailyRewardsDebugUI : MonoBehaviour
{
	private const string WARNING_COL = "<#ff7777>";

	/// <summary>
	/// SerializeField lets Unity serialize these private fields so they can be wired up in the
	/// Inspector.
	/// </summary>
	[SerializeField]
	private GameObject TopLevelContent;

	[SerializeField]
	private Button MinMaxButton;
	[SerializeField]
	private GameObject MinimizableContent;
	[SerializeField]
	private PTTweenerExtended AlphaTweener;
	

	[SerializeField]
	private PTTextMeshPro TimeshiftText;
	[SerializeField]
	private Button TimeShift_Minus1_btn;
	[SerializeField]
	private Button TimeShift_Minus24_btn;
	[SerializeField]
	private Button TimeShift_Plus1_btn;
	[SerializeField]
	private Button TimeShift_Plus24_btn;
	
	[SerializeField]
	private Button ResetAllButton;
	[SerializeField]
	private Button SoftRefreshButton;
	[SerializeField]
	private Button HardRefreshButton;
	

	[SerializeField]
	private Button ToggleForceVIPButton;
	[SerializeField]
	private PTTextMeshPro VIPStatusText;
	

	[SerializeField]
	private Button ToggleForceNoGamesparks;
	[SerializeField]
	private PTTextMeshPro GamesparksStatusText;
	[SerializeField]
	private Button ToggleForceNoInternet;
	[SerializeField]
	private PTTextMeshPro InternetStatusText;


	[SerializeField]
	private Button NotifDelay_Minus1Min_btn;
	[SerializeField]
	private Button NotifDelay_Minus1Hr_btn;
	[SerializeField]
	private Button NotifDelay_Plus1Min_btn;
	[SerializeField]
	private Button NotifDelay_Plus1Hour_btn;
	[SerializeField]
	private PTTextMeshPro NotifDelayText;
	
	
	[SerializeField]
	private PTTweenerExtended[] ArrowTweeners;


	[SerializeField]
	private PTTextMeshPro LogOutput;
	/// <summary>
	/// Defaults to 6, and a value saved in the scene or prefab overrides it.
	/// </summary>
	[SerializeField]
	private int MaxLogMessages = 6;

	
	private void Awake ()
	{
		// Destroys the whole GameObject and its children, not just this component; Unity carries
		// this out at the end of the current frame.
		Destroy (this.gameObject);
	}

	public void ToggleVisible ()
	{
		
	}


	public void ShowOnBoot()
	{
		
	}
}
