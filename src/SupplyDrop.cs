/*
 * Runs a crate-selection scene and the premium crate rewards behind it. SelectCrate opens the
 * chosen crate's doors, may close a neighbour, and either animates or snaps the camera. Update
 * then settles the camera once the move ends. After CollectCrate, Update instead waits for the
 * select clip and opens the salvage screen. m_currentCrate, m_currentCamera and two flags carry
 * that state between calls, and OnEnter and OnExit clear it. AwardRewards reweights and rolls
 * rewards and records a transaction, and the pending-collection record is an "id,count" string
 * kept in player data.
 */
using UnityEngine;
using System.Collections.Generic;

public class SupplyDrop : MonoBehaviour 
{
	#region classes, enums & structs

	/// <summary>
	/// None has no case in SelectCrate, so passing it only clears m_collectingCrate; the other
	/// values match m_crates indices 0 to 3.
	/// </summary>
	public enum ECrate
	{
		None,
		Green,
		Blue,
		Purple,
		VIP
	}
	#endregion

	[SerializeField]
	private GameObject	m_cameraGreenCrate;

		[SerializeField]
		private GameObject	m_cameraBlueCrate;

	[SerializeField]
	private GameObject	m_cameraPurpleCrate;

	[SerializeField]
	private GameObject	m_cameraVIPCrate;

	/// <summary>
	/// SelectCrate treats adjacent indices as neighbours and reaches a higher index with
	/// Camera_Move_Right, so the order Green, Blue, Purple, VIP matters and four entries are
	/// required.
	/// </summary>
	[SerializeField]
	private SupplyDropCrate[] m_crates;

	/// <summary>
	/// Its parent, not the animated object itself, is what gets moved onto a crate's camera marker.
	/// </summary>
	[SerializeField]
	private GameObject	m_cameraAnimObj;

	[SerializeField]
	private GameObject	m_cameraFollow;


	/// <summary>
	/// Null before the first selection, which makes SelectCrate snap the camera instead of
	/// animating it; SelectCrate also reads it to pick the move direction.
	/// </summary>
	private SupplyDropCrate	m_currentCrate;
		
	private GameObject	m_currentCamera;


	/// <summary>
	/// m_selectingCrate is true from a camera move started in SelectCrate until Update sees no clip
	/// playing; m_collectingCrate is true from CollectCrate until Camera_Select stops.
	/// </summary>
	private bool m_selectingCrate	= false;
	private bool m_collectingCrate	= false;
	#region unity methods

	// Update is called once per frame
	void Update () 
	{
			if(m_cameraFollow!=null)
			{
				m_cameraFollow.transform.position = m_cameraAnimObj.transform.position;
			}
		if(m_selectingCrate==false && m_collectingCrate==false)
		{
			return;
		}

		// Cleared before entering the salvage screen so the screen opens once per collect.
		if(m_collectingCrate==true && m_cameraAnimObj.animation.IsPlaying("Camera_Select")==false)
		{
			m_collectingCrate = false;
			UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, null);
		}

		if(m_selectingCrate==true && m_cameraAnimObj.animation.isPlaying==false)
		{
			{
				// After the move clip ends, the child is reset with Camera_Origin and the parent
				// is moved onto the target marker's x and z, keeping its own height, so the view
				// ends over the chosen crate.
				m_cameraAnimObj.animation.Play("Camera_Origin");
				
				if(m_currentCamera!=null)
				{
					Vector3 pos = m_currentCamera.transform.position;
					Vector3 p = m_cameraAnimObj.transform.parent.position;

					m_cameraAnimObj.transform.parent.position = new Vector3(pos.x, p.y, pos.z);
					m_currentCamera = null;
				}
			}

			m_selectingCrate = false;
		}
	}
	#endregion
	#region public methods

	public void OnEnter()
	{
		if(m_currentCrate!=null)
		{
			m_currentCrate.ExitCrate();
		}

		Reset();
	}

	public void OnExit()
	{
		if(m_currentCrate!=null)
		{
			m_currentCrate.ExitCrate();
		}

		Reset();
	}

	private void Reset()
	{
		m_currentCamera  = null;
		m_currentCrate  = null;
		m_selectingCrate = false;
		m_collectingCrate = false;
	}
	/// <summary>
	/// Call only after SelectCrate has set a crate. Clearing m_selectingCrate keeps Update from
	/// replaying Camera_Origin over the select clip.
	/// </summary>
	public void CollectCrate()
	{
		m_currentCrate.SelectCrate();
		m_cameraAnimObj.animation.Play("Camera_Select");
		m_collectingCrate = true;
		m_selectingCrate = false;
	}
	/// <summary>
	/// Order inside each case matters: m_currentCamera is set before SetUpCamera reads it, and
	/// m_currentCrate is replaced last because the checks read the previous crate. With no previous
	/// crate the camera is placed at once; otherwise a move clip plays and m_selectingCrate lets
	/// Update finish it.
	/// </summary>
	public void SelectCrate(ECrate crate)
	{
		m_collectingCrate = false;

		switch (crate)
		{
		case ECrate.Green :
		{
			m_currentCamera = m_cameraGreenCrate;

			if(m_currentCrate!=null)
			{
				m_cameraAnimObj.animation.Play ("Camera_Move_Left");
				m_selectingCrate = true;
			}
				else
				{
					SetUpCamera(m_cameraGreenCrate);
				}

			// Green's only neighbour is Blue, so only crate 1 is closed, and only if it is not
			// already Closed.
			m_crates[0].OpenDoorLeft();

			if(m_crates[1].GetState() != SupplyDropCrate.EState.Closed)
			{
				m_crates[1].CloseDoorRight();
			}

			m_currentCrate = m_crates[0];
		}
		break;

		case ECrate.Blue :
		{
			m_currentCamera = m_cameraBlueCrate;

			// From Green the camera moves right and Blue opens its right door; from Purple it
			// moves left and Blue opens its left door. Example: coming from m_crates[2], Blue
			// plays Camera_Move_Left and closes crate 2's right door.
			if(m_currentCrate!=null)
			{
				if(m_currentCrate == m_crates[0])
				{
					m_crates[1].OpenDoorRight();

					if(m_crates[0].GetState() != SupplyDropCrate.EState.Closed)
					{
						m_crates[0].CloseDoorLeft();
					}

					m_cameraAnimObj.animation.Play ("Camera_Move_Right");	
				}
				else if(m_currentCrate == m_crates[2])
				{
					m_crates[1].OpenDoorLeft();

					if(m_crates[2].GetState() != SupplyDropCrate.EState.Closed)
					{
						m_crates[2].CloseDoorRight();
					}

					m_cameraAnimObj.animation.Play ("Camera_Move_Left");
				}

				m_selectingCrate = true;
			}
				else
				{
					m_crates[1].OpenDoorLeft();
					SetUpCamera(m_cameraBlueCrate);
				}

			m_currentCrate = m_crates[1];
		}
		break;

		case ECrate.Purple :
		{
			m_currentCamera = m_cameraPurpleCrate;

			if(m_currentCrate!=null)
			{
				// Same pattern one step further: from Blue the camera moves right, from VIP it
				// moves left.
				if(m_currentCrate == m_crates[1])
				{
					m_crates[2].OpenDoorRight();

					if(m_crates[1].GetState() != SupplyDropCrate.EState.Closed)
					{
						m_crates[1].CloseDoorLeft();
					}

					if(m_currentCrate!=null)
					{
						m_cameraAnimObj.animation.Play ("Camera_Move_Right");
					}
				}
				else if(m_currentCrate == m_crates[3])
				{
					m_crates[2].OpenDoorLeft();

					if(m_crates[3].GetState() != SupplyDropCrate.EState.Closed)
					{
						m_crates[3].CloseDoorRight();
					}

					if(m_currentCrate!=null)
					{
						m_cameraAnimObj.animation.Play ("Camera_Move_Left");
					}
				}
				m_selectingCrate = true;
			}
				else
				{
					m_crates[2].OpenDoorLeft();
					SetUpCamera(m_cameraPurpleCrate);
				}

			m_currentCrate = m_crates[2];

		
			break;
		}

		

		case ECrate.VIP :
		{
			// VIP is the last index, so Purple is its only neighbour and any move to it plays
			// Camera_Move_Right.
			m_crates[3].OpenDoorRight();

			if(m_crates[2].GetState() != SupplyDropCrate.EState.Closed)
			{
				m_crates[2].CloseDoorLeft();
			}

			m_currentCamera = m_cameraVIPCrate;

			if(m_currentCrate!=null)
			{
				m_cameraAnimObj.animation.Play("Camera_Move_Right");
				m_selectingCrate = true;
			}
				else
				{
					SetUpCamera(m_cameraVIPCrate);
				}

			m_currentCrate = m_crates[3];
		}
		break;
		}
	}

	public static List<PremiumCrate> GetAvailableCrates()
	{
		List<PremiumCrate> allCrates = SupplyDropsData.Get().PremiumCrates;
		List<PremiumCrate> availableCrates = new List<PremiumCrate>();

		for (int i = 0; i < allCrates.Count; ++i)
		{
			if((GameDataUnlocking.GetLevelUnlocked(allCrates[i].UnlockAt) == true) && (allCrates[i].IsFree == false))
			{
				availableCrates.Add(allCrates[i]);
			}
		}

		return availableCrates;
	}

	/// <summary>
	/// Unlike GetAvailableCrates there is no IsFree check, so an unlocked free crate alone returns
	/// true; an empty list gives false.
	/// </summary>
	public static bool IsAnyCrateAvailable()
	{
		List<PremiumCrate> allCrates = SupplyDropsData.Get().PremiumCrates;

		for (int i = 0; i < allCrates.Count; ++i)
		{
			if(GameDataUnlocking.GetLevelUnlocked(allCrates[i].UnlockAt) == true)
			{
				return true;
			}
		}

		return false;
	}
	public static bool IsSupplyDropAvailable()
	{
		// Compares enum order, so UltraHard or any later LimitStatus hides supply drops before
		// unlocks are checked.
		if(GameData.GetInstance().GetInventory().GetLimitStatus() >= Inventory.LimitStatus.UltraHard)
		{
			return false;
		}

		return IsAnyCrateAvailable();
	}


	/// <summary>
	/// Slot 0 is the guaranteed item. Each later slot i is rolled at the tier in ItemTiers[i-1] of
	/// one template, picked at random by Unity's integer Random.Range, which excludes Count.
	/// Example: NumberRewards 4 uses tiers 0 to 2, so NumberRewards must be at least 1 and each
	/// template needs NumberRewards-1 tiers.
	/// </summary>
	public void AwardRewards(PremiumCrate premiumCrate, int packIndex, bool isFreeCrate = false)
	{
		// A free crate is swapped for the free entry with the same ID when one exists.
		if(isFreeCrate == true)
		{
			PremiumCrate freeCrate = GetFreePremiumCrate(premiumCrate);

			if(freeCrate != null)
			{
				premiumCrate = freeCrate;
			}
		}

		GameData gameData		= GameData.GetInstance();
		GameDataPlayer player	= gameData.GetPlayerData();
		RewardSystem rewardSystem = gameData.GetRewardSystem();
			
		int level 		= player.GetCurrentLevel();
		int numRewards 	= premiumCrate.NumberRewards;

		RewardInstance[] instances = new RewardInstance[numRewards];
		
		instances[0] = GetGuaranteedItem(premiumCrate);

		UpdateCosmeticRewardsWeightings(premiumCrate.RandomItemsRewardSetID);

		PremiumCrateRewardTemplate rewardtemplate = premiumCrate.RewardTemplates[Random.Range(0, premiumCrate.RewardTemplates.Count)];

		for (int i = 1; i < instances.Length; ++i)
		{
			string itemTier = rewardtemplate.ItemTiers[i-1];
			instances[i] = rewardSystem.GetRewardInstance(premiumCrate.RandomItemsRewardSetID, itemTier, level);
		}

		for (int i = 0; i < instances.Length; ++i)
		{
			instances[i].Award(ItemCrateType.Bonus);
		}

		string itemName = premiumCrate.ItemQuality.ToString().ToUpper() + " SUPPLY DROP";
		PTDeltaDNAProducts products = AnalyticsHelper.CreateProducts(instances);

		PTDeltaDNATransaction transaction = null;

		// Free crates log a cost of 0 and never read packIndex; paid crates take the cost from
		// PremiumPacks[packIndex].
		if(isFreeCrate == true)
		{
			transaction = AnalyticsHelper.CreatePurchaseTransaction("Supply Drops", itemName, premiumCrate.CurrencyType, 0, products);
		}
		else
		{
			transaction = AnalyticsHelper.CreatePurchaseTransaction("Supply Drops", itemName, premiumCrate.CurrencyType, premiumCrate.PremiumPacks[packIndex].Cost, products);
		}

		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
	}

	/// <summary>
	/// Example: a quality with integer value 2 gives STR_SUPPLY_DROP_CRATE_TITLE_Q2.
	/// </summary>
	public static string GetCrateTitleStringID(ItemQuality quality)
	{
		return string.Format("STR_SUPPLY_DROP_CRATE_TITLE_Q{0}", (int)quality);
	}

	public static string GetCrateTitle(ItemQuality quality)
	{
		return GameText.Get(GetCrateTitleStringID(quality));
	}

	public static string GetDescription(ItemQuality quality)
	{
		string rarityColor = InventoryItem.GetTMProColor(InventoryItem.GetQualityColor(quality));
		string locKey = string.Format("STR_SUPPLY_DROP_DESC_Q{0}", (int)quality);
		return string.Format(GameText.Get(locKey), rarityColor);
	}

	/// <summary>
	/// For each customisation entry in the set, every unlocked reward in its subset gets weight 0,
	/// and once the unlocked count reaches the subset size the entry itself gets weight 0. Example:
	/// a subset of 3 with 3 unlocked zeroes all three rewards and the parent entry. Weights of
	/// locked rewards are left as they were.
	/// </summary>
	private void UpdateCosmeticRewardsWeightings(string rewardSetID)
	{
		GameData gameData = GameData.GetInstance();
		RewardSystem rewardSystem = gameData.GetRewardSystem();
		UnlockDefs unlockDefs = gameData.GetUnlockDefs();

		RewardSet rewardSet = rewardSystem.GetRewardSet(rewardSetID);

		for (int i = 0; i < rewardSet.GetNumRewardDefs(); ++i)
		{
			RewardDefCustomisation rewardDefCustomisation = rewardSet.GetRewardDef(i) as RewardDefCustomisation;

			if(rewardDefCustomisation != null)
			{
				RewardSet rewards = rewardSystem.GetRewardSet(rewardDefCustomisation.GetSubset());
				
				int activeCount = 0;
				
				for (int j = 0; j < rewards.GetNumRewardDefs(); ++j)
				{
					RewardDefCustomisation reward = rewards.GetRewardDef(j) as RewardDefCustomisation;
					
					if(unlockDefs.GetUnlockDef(reward.GetUnlockId()).m_isUnlocked == true)
					{		
						reward.SetWeight(0.0f);
						activeCount++;
					}
				}
				
				if(activeCount >= rewards.GetNumRewardDefs())
				{
					rewardDefCustomisation.SetWeight(0.0f);
				}
			}
		}
	}

	/// <summary>
	/// True as soon as one reward is still locked; a null or empty set gives false.
	/// </summary>
	public static bool IsCosmeticRewardsAvailable(RewardSet customisationSet)
	{
		if(customisationSet == null)
		{
			return false;
		}
		
		UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
		
		for (int i = 0; i < customisationSet.GetNumRewardDefs(); ++i)
		{
			RewardDefCustomisation reward = customisationSet.GetRewardDef(i) as RewardDefCustomisation;
			
			if(unlockDefs.GetUnlockDef(reward.GetUnlockId()).m_isUnlocked == false)
			{
				return true;
			}
		}
		
		return false;
	}

	public static bool IsCosmeticsRewardsAvailable(PremiumCrate premiumCrate)
	{
		RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
		RewardSet rewardSet = rewardSystem.GetRewardSet(premiumCrate.RandomItemsRewardSetID);
		
		for (int i = 0; i < rewardSet.GetNumRewardDefs(); ++i)
		{
			RewardDefCustomisation rewardDefCustomisation = rewardSet.GetRewardDef(i) as RewardDefCustomisation;
			
			if(rewardDefCustomisation != null)
			{					
				RewardSet rewards = rewardSystem.GetRewardSet(rewardDefCustomisation.GetSubset());
				
				if(IsCosmeticRewardsAvailable(rewards))
				{
					return true;
				}
			}
		}
		
		return false;
	}


	/// <summary>
	/// Favours item subtypes that hold a smaller share of the player's gear score, then rolls one
	/// reward from the guaranteed set at the player's level.
	/// </summary>
	private RewardInstance GetGuaranteedItem(PremiumCrate premiumCrate)
	{
		GameData gameData		= GameData.GetInstance();
		Inventory inventory		= gameData.GetInventory();
		GameDataPlayer player	= gameData.GetPlayerData();
		
		int playerLevel 		= player.GetCurrentLevel();
		
		List<InventoryItem> items = new List<InventoryItem>();
		
		// Holds the sum, not the largest, of the scores of the best item for each slot and subtype
		// pair.
		int MaxGearScore = 0;

		
			foreach (ItemSlot itemSlot in System.Enum.GetValues(typeof(ItemSlot)))
			{
			if(itemSlot == ItemSlot.None)
			{
				continue;
			}

				foreach (ItemSubType itemSubType in System.Enum.GetValues(typeof(ItemSubType)))
				{
				if(itemSubType == ItemSubType.None)
				{
					continue;
				}

					InventoryItem inventoryItem = inventory.FindCurrentBestItem(itemSlot, itemSubType);

					if(inventoryItem != null)
					{
						items.Add(inventoryItem);
						MaxGearScore += InventoryItem.CalcGearScore(inventoryItem.GetLevel(), inventoryItem.GetQuality()); 
					}
				}
			}
		
		RewardSystem rewardSystem = gameData.GetRewardSystem();

		RewardSet rewardSet = rewardSystem.GetRewardSet(premiumCrate.GuaranteedItemsRewardSetID);
		
		for (int i = 0; i < rewardSet.GetNumRewardDefs(); ++i)
		{
			RewardDefItem rewardDefItem = rewardSet.GetRewardDef(i) as RewardDefItem;
			
			if(rewardDefItem != null)
			{
				// An entry is zeroed when its subtype is locked and, for crates whose ID is
				// neither 3 nor 4, when it is a PowerFist or LightningCannon.
				bool remove = !gameData.IsItemSubTypeUnlocked(rewardDefItem.GetItemSubType());

				if(premiumCrate.ID != 3 && premiumCrate.ID != 4)
				{
					if(rewardDefItem.GetItemSubType() == ItemSubType.PowerFist || rewardDefItem.GetItemSubType() == ItemSubType.LightningCannon)
					{
						remove = true;
					}
				}

				
				if(remove)
				{
					rewardDefItem.SetWeight(0.0f);
				}
				else
				{					
					rewardDefItem.SetWeight(1.0f);
					rewardDefItem.SetQuality(premiumCrate.ItemQuality);
					
					// The first owned item of that subtype sets the weight to 1 minus its share of
					// the total, and unowned subtypes keep weight 1. Example: a total of 400 and a
					// best item scoring 100 gives |0.25 - 1| = 0.75.
					for (int j = 0; j < items.Count; ++j)
					{
						if(rewardDefItem.GetItemSubType() == items[j].GetSubType())
						{
							float currentGearScore = InventoryItem.CalcGearScore(items[j].GetLevel(), items[j].GetQuality()); 
							float percentage = currentGearScore / (float)MaxGearScore;
							percentage--;
							percentage = Mathf.Abs(percentage);
							
							rewardDefItem.SetWeight(percentage);
							break;
						}			  
					}
				}
			}
		}
		
		return rewardSystem.CreateRewardInstance(premiumCrate.GuaranteedItemsRewardSetID, null, playerLevel);
	}

	/// <summary>
	/// True if the player has never bought a premium crate, has never made any purchase, or the
	/// device UTC time is 7 or more days past the last purchase.
	/// </summary>
	private bool IsUsePreferentialRates()
	{
		GameData gameData     = GameData.GetInstance();
		GameDataPlayer player = gameData.GetPlayerData();
		PTIAPs IAPs           = PTIAPs.GetInstance();

		//Check last purchase date
		System.DateTime lastPurchaseDate = IAPs.GetLastPurchaseDate();
		lastPurchaseDate = lastPurchaseDate.AddDays(7);

		//Has not purchased a premium crate before
		if(player.IsPurchasedFirstPremiumCrate() == false)
		{
			return true;
		}

		//Not made any purchases
		if(IAPs.APurchaseHasBeenMade() == false)
		{
			return true;
		}

		//Not purchased since
		if(PTAntiCheatTime.GetDeviceDateTimeUTC() >= lastPurchaseDate)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Places the camera without animation and syncs m_cameraFollow at once. It reads
	/// m_currentCamera, which each SelectCrate case assigns before calling it.
	/// </summary>
	private void SetUpCamera(GameObject camera)
	{
		m_cameraAnimObj.animation.Play("Camera_Origin");
		
		Vector3 pos = m_currentCamera.transform.position;
		Vector3 p = m_cameraAnimObj.transform.parent.position;
		
		m_cameraAnimObj.transform.parent.position = new Vector3(pos.x, p.y, pos.z);
		m_cameraFollow.transform.position = m_cameraAnimObj.transform.position;
	}

	public SupplyDropCrate.EState GetCurrentCrateState()
	{
		if(m_currentCrate != null)
		{
			return m_currentCrate.GetState();
		}

		return SupplyDropCrate.EState.Closed;
	}

	/// <summary>
	/// The record is read by character position: index 0 holds the crate ID and index 2 the count,
	/// so "2,3" gives 3. Any string containing "-1" counts as nothing to collect.
	/// </summary>
	public int GetCratesToCollect()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();

		string currentVal = player.GetSupplyDropCratesToCollect();

		if(currentVal.Contains("-1")) //NOT A NUMBER
		{
			return 0; 
		}

		string result = currentVal[2].ToString();
		
		return int.Parse(result);
	}

	public bool IsCratesToCollect()
	{
		return GetCratesToCollect() > 0;
	}

	/// <summary>
	/// Clamps at zero and rewrites the whole record with the given ID. Example: with "2,3" stored,
	/// ReduceCratesToCollect(2, 5) stores "2,0".
	/// </summary>
	public void ReduceCratesToCollect(int premiumCrateID, int amount = 1)
	{
		int val = GetCratesToCollect();
		val -= amount;

		if(val < 0)
		{
			val = 0;
		}

		string premiumCrateVal = string.Empty + premiumCrateID + "," + val;

		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.SetSupplyDropCratesToCollect(premiumCrateVal);
	}

	public void SetCratesToCollect(int premiumCrateID, int amount)
	{
		string premiumCrateVal = string.Empty + premiumCrateID + "," + amount;
		
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		player.SetSupplyDropCratesToCollect(premiumCrateVal);
	}


	public int GetPurchasedPremiumCrateID()
	{
		GameDataPlayer player = GameData.GetInstance().GetPlayerData();
		
		string currentVal = player.GetSupplyDropCratesToCollect();
		
		if(currentVal.Contains("-1")) //NOT A NUMBER
		{
			return -1; 
		}
		
		return int.Parse(currentVal[0].ToString());
	}

	/// <summary>
	/// Looks only at free entries, matching by ID. GetFreePremiumCrate does the same search but
	/// returns the entry, or null.
	/// </summary>
	public bool IsFristPremiumCrateFree(PremiumCrate crate)
	{
		List<PremiumCrate> allCrates = SupplyDropsData.Get().PremiumCrates;

		for (int i = 0; i < allCrates.Count; ++i)
		{
			if(allCrates[i].IsFree && (allCrates[i].ID == crate.ID))
			{
				return true;
			}
		}

		return false;
	}

	public PremiumCrate GetFreePremiumCrate(PremiumCrate crate)
	{
		List<PremiumCrate> allCrates = SupplyDropsData.Get().PremiumCrates;
		
		for (int i = 0; i < allCrates.Count; ++i)
		{
			if(allCrates[i].IsFree && (allCrates[i].ID == crate.ID))
			{
				return allCrates[i];
			}
		}

		return null;
	}
	#endregion
}
