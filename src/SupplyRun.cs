/*
 * Manages one supply run round kept in the player data: a seed, the reward-collected flags, a
 * salvage spin cost index, the last reset time and a supply run timer. CanReset allows a new round
 * only after SupplyRunInterval hours have passed since the last reset and while the timer is not
 * active. Reset then starts that round. SetNextFreeSalvage restarts the timer, saves, and
 * schedules a device notification. Rewards are addressed by slot index, and GetRandomRewardIndex
 * picks among the uncollected slots in proportion to their weights. The scanner and dropsite
 * objects are scene pieces that this component switches on or off.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SupplyRun : MonoBehaviour
{
	[SerializeField]private SupplyRunScaner 	m_scaner;
	[SerializeField]private GameObject[] 		m_dropsites;

	/// <summary>
	/// Gate for the in-game notification in CheckSalvageTeamAvailable: it is cleared after one
	/// notification is shown and set again by SetNextFreeSalvage.
	/// </summary>
	private bool		s_canDisplayLocalNotification			= true;

	/// <summary>
	/// Incrementing the stored seed changes the seed that GetReward passes for slots 2 and 3 in the
	/// new round. The collected flags are set to false one by one on the array the player data
	/// returns. The reset is stamped with the same anti-cheat UTC clock that CanReset compares
	/// against.
	/// </summary>
	public void	Reset()
	{
		GameData				gameData						= GameData.GetInstance();
		GameDataPlayer			dataPlayer						= gameData.GetPlayerData();

		int						seed							= dataPlayer.GetSupplyRunSeed();
		dataPlayer.SetSupplyRunSeed(++seed);

		dataPlayer.SetSalvageSpinCostIndex( 0 );

		bool[]					rewardCollected					= dataPlayer.GetSupplyRunRewardCollected();
		for(int i = 0;i < rewardCollected.Length;i++)
		{
			rewardCollected[i]	= false;
		}

		dataPlayer.SetLastTimeSupplyRunReseted(PTAntiCheatTime.GetDeviceDateTimeUTC());
	}

	/// <summary>
	/// Example: with an interval of 4 and a last reset at 10:00 UTC, this returns true from 14:00
	/// onward, but only if the supply run timer is not active.
	/// </summary>
	static public bool CanReset()
	{
		GameData				gameData						= GameData.GetInstance();
		GameDataPlayer			dataPlayer						= gameData.GetPlayerData();

		int						supplyRunInterval				= CoreValues.Get().SupplyRunInterval;
		return PTAntiCheatTime.GetDeviceDateTimeUTC() >= dataPlayer.GetLastTimeSupplyRunReseted().AddHours(supplyRunInterval) && !dataPlayer.GetSupplyRunTimer().IsActive();
	}

	public static System.DateTime GetResetTime()
	{
		GameDataPlayer dataPlayer = GameData.GetInstance().GetPlayerData();
		return dataPlayer.GetSupplyRunTimer().GetCompletionTime();
	}

	/// <summary>
	/// Clamped so it never goes negative. With a completion time of 15:00 and a current time of
	/// 14:20 it returns 40 minutes, and from 15:00 onward it returns zero.
	/// </summary>
	public static System.TimeSpan GetLeftTime()
	{
		System.DateTime curTime		= PTAntiCheatTime.GetDeviceDateTimeUTC();
		System.DateTime resetTime		= GetResetTime();
		if (curTime >= resetTime)
		{
			return System.TimeSpan.Zero;
		}

		System.TimeSpan		leftTime						= resetTime - curTime;

		return leftTime;
	}

	public static bool IsFreeSalvageAvailable()
	{
		GameDataPlayer			dataPlayer						= GameData.GetInstance().GetPlayerData();
		return ( !dataPlayer.GetSupplyRunTimer().IsActive() );
	}

	/// <summary>
	/// The timer runs for SupplyRunInterval whole hours. Re-arming the flag afterwards lets
	/// CheckSalvageTeamAvailable show one more in-game notice once the next reset becomes possible.
	/// </summary>
	public void SetNextFreeSalvage()
	{
		GameData				gameData						= GameData.GetInstance();
		GameDataPlayer			dataPlayer						= gameData.GetPlayerData();

		dataPlayer.RestartSupplyRunTimer( new System.TimeSpan( CoreValues.Get().SupplyRunInterval, 0, 0 ) );

		gameData.RequestSaveGame();

		CreateDeviceNotification();

		s_canDisplayLocalNotification							= true;
	}

	public void StartScanning()
	{
		m_scaner.gameObject.SetActive(true);
		m_scaner.StartScanning();
	}

	public void HideDropsites()
	{
		for(int i = 0;i < m_dropsites.Length;i++)
		{
			m_dropsites[i].SetActive(false);
		}
	}

	/// <summary>
	/// With an empty flags array the count is 0 and 0 &gt;= 0, so this returns true.
	/// </summary>
	public static bool IsCollectedAllRewards()
	{
		bool[]			rewardCollected				= GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		return ( GetNumberCollectedRewards() >= rewardCollected.Length );
	}

	public static int GetNumberCollectedRewards()
	{
		bool[]			rewardCollected				= GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();

		int				nNumCollected				= 0;

		for(int i = 0;i < rewardCollected.Length;i ++)
		{
			if(rewardCollected[i])
				nNumCollected = nNumCollected + 1;
		}

		return nNumCollected;
	}

	/// <summary>
	/// A seed of -1 means use the stored round seed. Slots 0, 1, 4 and 5 map to the fixed table
	/// with final arguments 0, 1, 2 and 3. Slots 2 and 3 both use the random table with identical
	/// arguments. Any other index returns null.
	/// </summary>
	public RewardInstance GetReward(int rewardIndex, int seed = -1)
	{
		GameData				gameData			= GameData.GetInstance();
		GameDataPlayer			dataPlayer			= gameData.GetPlayerData();
		RewardSystem			rewardSystem		= gameData.GetRewardSystem();
		int						playerLevelIndex	= gameData.GetPlayerData().GetCurrentLevel();

		if(seed == -1)
			seed									= dataPlayer.GetSupplyRunSeed();

		if(rewardIndex == 0)
			return rewardSystem.GetRewardInstance("SupplyRunFixed", (string)null, playerLevelIndex, 0, 0);
		
		else if(rewardIndex == 1)
			return rewardSystem.GetRewardInstance("SupplyRunFixed", (string)null, playerLevelIndex, 0, 1);
		
		else if(rewardIndex == 2 ||
				rewardIndex == 3)
			return rewardSystem.GetRewardInstance("SupplyRunRandom", (string)null, playerLevelIndex, seed, true);
		
		else if(rewardIndex == 4)
			return rewardSystem.GetRewardInstance("SupplyRunFixed", (string)null, playerLevelIndex, 0, 2);
		
		else if(rewardIndex == 5)
			return rewardSystem.GetRewardInstance("SupplyRunFixed", (string)null, playerLevelIndex, 0, 3);

		return null;
	}

	/// <summary>
	/// Each uncollected slot i is paired with its share of the total weight as a fraction. For
	/// example, uncollected weights of 1 and 3 give 0.25 and 0.75. rewardInstances must be at least
	/// as long as the flags array and in the same slot order. When every slot is collected, the
	/// list passed on is empty.
	/// </summary>
	public int GetRandomRewardIndex(RewardInstance[] rewardInstances)
	{
		bool[]			rewardCollected				= GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		
		List<KeyValuePair<int, float>>		 rewardItemArray	= new List<KeyValuePair<int, float>>();
		float								rewardsTotalWeight	= GetRewardsTotalWeight(rewardInstances);
		
		// Calculate chance of getting the item
		for(int i = 0;i < rewardCollected.Length;i++)
		{
			if(!rewardCollected[i])
			{
				float					currentItemWeight	= rewardInstances[i].GetRewardDef().GetWeight();	
				KeyValuePair<int, float>	pair			= new KeyValuePair<int, float>(i, GetChanceOfGettingItem(currentItemWeight, rewardsTotalWeight) / 100);
				rewardItemArray.Add(pair);
			}
		}
		
		return PTProbability.Random(rewardItemArray);
	}

	/// <summary>
	/// Sums the weights of uncollected slots only, so collected rewards drop out of the odds. For
	/// example, weights 2, 5 and 3 with slot 1 collected give 5.
	/// </summary>
	public float GetRewardsTotalWeight(RewardInstance[] rewardInstances)
	{
		bool[]			rewardCollected		= GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
		
		float			totalWeight			= 0;
		
		for(int i = 0;i < rewardCollected.Length;i++)
		{
			if(!rewardCollected[i])
			{
				totalWeight += rewardInstances[i].GetRewardDef().GetWeight();
			}
		}
		
		return totalWeight;
	}

	/// <summary>
	/// The UI rewards are copied in order into a RewardInstance array, so each UI element's
	/// position must match its reward slot index.
	/// </summary>
	public float GetRewardsTotalWeight(UISupplyRunReward[] UIRewards)
	{
		RewardInstance[]	rewardInstances		= new RewardInstance[UIRewards.Length];

		for(int i = 0;i < UIRewards.Length;i++)
		{
			rewardInstances[i] = UIRewards[i].RewardInstance;
		}

		return GetRewardsTotalWeight(rewardInstances);
	}

	/// <summary>
	/// Returns a percentage. A weight of 3 out of a total of 12 gives 25. Callers divide by 100 to
	/// get a fraction.
	/// </summary>
	public float GetChanceOfGettingItem(float itemWeight, float totalWeight)
	{
		return itemWeight / totalWeight * 100.0f;
	}

	/// <summary>
	/// Shows the in-game notice only when a reset is due, the gate flag is still set, and the
	/// player has run a supply run before. Clearing the flag keeps it to one notice per timer
	/// cycle.
	/// </summary>
	public void CheckSalvageTeamAvailable()
	{
		GameDataPlayer			dataPlayer				= GameData.GetInstance().GetPlayerData();

		if(CanReset() &&
		   s_canDisplayLocalNotification &&
		   dataPlayer.HasUsedSupplyRunBefore())
		{
			CreateLocalNotification();
			s_canDisplayLocalNotification	= false;
		}

	}
	
	static public void CreateDeviceNotification()
	{
		// The device notification is scheduled SupplyRunInterval hours ahead in local time. The same string is
		// also its key.
		DateTime			idleTime					= DateTime.Now.AddHours(CoreValues.Get().SupplyRunInterval);

		string				sIDIdle						= Analytics.GenerateID();
		string				notificationType			= "Supply Run";

		Dictionary<string,string>	infoDict			= new Dictionary<string,string>();
		infoDict["SupplyRun_Notification"]				= idleTime.ToString();

		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(infoDict, notificationType);

		// Any notification registered under this key and value is cancelled first, and then the
		// new one is created for the same time.
		PTNotifications.GetInstance().CancelNotification("SupplyRun_Notification",idleTime.ToString());

		GameData.GetInstance().GetNotifications().CreateNotification(	"supplyrun",
																		GameText.Get("STR_NOTIF_TITLE_SUPPLYRUN"),
																		GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_OS_TITLE"),
																		GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_SUBTEXT"),
																		idleTime,
																		infoDict,
																		GameDataNotifications.SoftNotificationMessage.None	);
		// The analytics event is recorded after the notification is created, using the freshly
		// generated ID.
		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(notificationType,sIDIdle);
	}
	
	/// <summary>
	/// The listed "UISimpleNotification" entry is cast to UINotificationSimple, which throws if it
	/// is some other type. The filled-in notice is then queued rather than shown at once.
	/// </summary>
	public void CreateLocalNotification()
	{
		UINotificationSimple		notification			= (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");
		notification.SetTitle(GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_TITLE"));
		notification.SetMessage(GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_SUBTEXT"));
		
		PTUINotificationData		notif					= new PTUINotificationData(notification);
		PTUINotificationManager.QueueEntry(notif);
	}

	public SupplyRunScaner	GetScaner()
	{
		return m_scaner;
	}

	public GameObject[]	GetDropsites()
	{
		return m_dropsites;
	}
}
