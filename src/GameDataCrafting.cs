/*
 * Tracks a fixed set of crafting pipelines. Each one turns a chosen item into a timed craft, and
 * the finished result is later handed to the inventory as a crate. GameDataCrafting owns the
 * GameDataCraftingPipeline array and forwards most calls to it by index. Each pipeline owns
 * GameDataCraftingSlot objects that record the quality and subtype of the items placed in them. A
 * pipeline goes from idle to in progress through StartPipeline, then to completed through
 * EndCrafting, which is reached when UpdatePipelines sees the timer run out or when EndPipelineNow
 * is called. It returns to idle through Clear, usually when ConvertCraftedItemsToCrates or
 * ConvertCraftedItemToCrate hands its item to the inventory. State persists through the save
 * handlers registered in the constructor, which write keys prefixed "Crafting.Pipeline" plus the
 * index, with the crafted item stored as an XML string.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GameData component for crafting upgrades
/// </summary>
public class GameDataCrafting
{
	/// <summary>
	/// The pipeline array, every save/load loop and the range check in GetTargetSubType all use
	/// this count.
	/// </summary>
	public const int NumPipelines = 4;

	/// <summary>
	/// The array index is also the index each pipeline uses to build its save key prefix, so a
	/// pipeline's saved data belongs to its position in this array.
	/// </summary>
	private GameDataCraftingPipeline[] m_pipelines;		// handles 4 quarks unlocking and generating at simultanious intervals
	/// <summary>
	/// This is not saved and starts at 0, so pipeline 0 counts as selected until
	/// SetCurrentlySelectedPipeline is called. GetCurrentlySelectedPipeline treats a negative value
	/// as no selection.
	/// </summary>
	private int m_currentlySelectedPipeline;			//Only needed when viewing a pipeline in the craft panel - so they know what pipeline to unlock when they hard unlock or dismisss the finished pipeline
	/// <summary>
	/// This is not saved. It stays 0 until SetUpCraftingLevel runs, and pipelines compare it
	/// against non-VIP FL values in CrSlots to decide slot locking.
	/// </summary>
	private int m_craftingLevel;

	/// <summary>
	/// Every pipeline starts locked and empty, as set by its own constructor. Saved state is
	/// applied only when GameData invokes the registered Load handler.
	/// </summary>
	public GameDataCrafting()
	{
		GameData.GetInstance().RegisterSaveGameHandlers( Load, Save );

		m_pipelines = new GameDataCraftingPipeline[NumPipelines];
		for (int i=0; i< NumPipelines; i++)
		{
			m_pipelines[i] = new GameDataCraftingPipeline();
		}
	}

	/// <summary>
	/// Each pipeline receives its index so it reads from its own key prefix. A pipeline whose saved
	/// item is missing or unparsable keeps its constructed state apart from the unlocked flag and
	/// analytics ID.
	/// </summary>
	public void Load(PTKeyValueStore kvs)
	{
		for (int i=0; i< NumPipelines; i++)
		{
			m_pipelines[i].Load(kvs, i);
		}
	}

	public void Save(PTKeyValueStore kvs)
	{
		for (int i=0; i< NumPipelines; i++)
		{
			m_pipelines[i].Save(kvs, i);
		}
	}

	/// <summary>
	/// Returns true if any non-VIP entry in CrSlots has FL equal to the given level. VIP entries
	/// never match, whatever their FL.
	/// </summary>
	public bool DoesSlotUnlockAtLevel(int level)
	{
		for( int i = 0, iEnd = CoreValues.Get().CrSlots.Count; i < iEnd; ++i )
		{
			var CS = CoreValues.Get().CrSlots[i];

			if( !CS.VIP && CS.FL == level )
			{
				return true;
			}
		}

		return false;
	}

	public int GetCraftingLevel()
	{
		return m_craftingLevel;
	}

	/// <summary>
	/// The crafting level is the number of unlocked chapters minus two, clamped to the valid
	/// indices of FacilityGL. For example, 5 chapters give 3, which becomes 2 if FacilityGL has
	/// three entries, while 1 chapter gives -1, which is clamped to 0.
	/// </summary>
	public void SetUpCraftingLevel()
	{
		int newCraftingLevel = GameDataUnlocking.GetNumChaptersUnlocked() - 2;
		m_craftingLevel = Mathf.Clamp(newCraftingLevel, 0, CoreValues.Get().FacilityGL.Length - 1);
	}

	/// <summary>
	/// No check is made here that the pipeline is unlocked or idle; callers choose the index, for
	/// example with GetFirstFreePipeline.
	/// </summary>
	public void StartPipeline(int pipelineIndex, InventoryItem item, int hardCost, int timeToCompletion)
	{
		m_pipelines[pipelineIndex].StartPipeline(item, hardCost, timeToCompletion, pipelineIndex);
		GameData.GetInstance().RequestSaveGame();
	}


	public InventoryItem GetPipelineItem(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetCraftedItem();
	}
	public bool GetPipelineCompleted(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].Completed();
	}


	/// <summary>
	/// This applies the same rule as the pipeline's own IsInProgress: an item is assigned and the
	/// craft is not yet completed.
	/// </summary>
	public bool GetPipelineIsInProgress(int pipelineIndex)
	{
		InventoryItem craftedItem = GetPipelineItem(pipelineIndex);
		return craftedItem != null && GetPipelineCompleted(pipelineIndex) == false;
	}

	/// <summary>
	/// This counts completed pipelines whether or not they are unlocked, unlike
	/// GetFirstCompletedPipeline.
	/// </summary>
	public int GetCompletedPipelinesTotal()
	{
		int totalCompleted = 0;
		for (int i=0; i < NumPipelines; i++)
		{
			if (GetPipelineCompleted(i))
				totalCompleted++;
		}
		return totalCompleted;
	}
	
	/// <summary>
	/// Passing true also skips the pipeline's timer. The unlocked flag and the stored duration are
	/// kept.
	/// </summary>
	public void ClearPipeline(int pipelineIndex)
	{

		m_pipelines[pipelineIndex].Clear (true);
	
	}

	/// <summary>
	/// Meant to be polled. Any in-progress pipeline whose remaining time has reached zero or less
	/// is ended, and one save is requested if anything changed. Completed pipelines no longer count
	/// as in progress, so EndCrafting runs only once per craft here.
	/// </summary>
	public void UpdatePipelines()
	{
		bool bChanged = false;
		for (int i=0; i< NumPipelines; i++)
		{
			if(m_pipelines[i].IsInProgress ())
			{
				if (m_pipelines[i].GetTimeRemaining().Ticks <= 0)
				{
					m_pipelines[i].EndCrafting(i);
					bChanged = true;
				}
			}
		}
		if (bChanged)
			GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// This ends the craft without checking the remaining time; EndCrafting marks the pipeline
	/// completed and skips its timer.
	/// </summary>
	public void EndPipelineNow(int pipelineIndex)
	{
		m_pipelines[pipelineIndex].EndCrafting(pipelineIndex);
		GameData.GetInstance().RequestSaveGame();
	}
	
	public bool IsPipelineUnlocked(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].IsUnlocked();
	}

	public int GetCurrentlySelectedPipelineIndex()
	{
		return m_currentlySelectedPipeline;
	}

	/// <summary>
	/// Returns null only for a negative selection. An index of NumPipelines or more is not checked
	/// and would fail on the array access.
	/// </summary>
	public GameDataCraftingPipeline GetCurrentlySelectedPipeline()
	{
		if (m_currentlySelectedPipeline >= 0)
		{
			return m_pipelines[ m_currentlySelectedPipeline ];	
		}
		return null;
		
	}

	public void SetCurrentlySelectedPipeline(int pipeline)
	{
		m_currentlySelectedPipeline = pipeline;
	}

	/// <summary>
	/// Returns the lowest index that is unlocked and neither in progress nor completed, or -1 if
	/// there is none.
	/// </summary>
	public int GetFirstFreePipeline()
	{
		for( int slot = 0; slot < m_pipelines.Length; ++slot )
		{
			if( m_pipelines[slot].IsUnlocked() &&
			    m_pipelines[slot].IsInProgress() == false &&
				m_pipelines[slot].Completed() == false)
			{
				return slot;
			}
		}
		return -1;
	}

	/// <summary>
	/// Only unlocked pipelines qualify here, so a completed but locked pipeline is never returned.
	/// </summary>
	public int GetFirstCompletedPipeline()
	{
		for( int slot = 0; slot < m_pipelines.Length; ++slot )
		{
			if( m_pipelines[slot].IsUnlocked() &&
				m_pipelines[slot].Completed() == true )
			{
				return slot;
			}
		}
		return -1;
	}

	public int GetFirstLockedPipeline()
	{
		for( int slot = 0; slot < m_pipelines.Length; ++slot )
		{
			if( m_pipelines[slot].IsUnlocked() == false )
			{
				return slot;
			}
		}
		return -1;
	}

	/// <summary>
	/// This is the only accessor that range-checks the index. Out-of-range values yield None
	/// instead of throwing.
	/// </summary>
	public ItemSubType GetTargetSubType(int pipelineIndex)
	{
		bool bValidPipeline = pipelineIndex >= 0 && pipelineIndex < NumPipelines;
		return bValidPipeline ? m_pipelines[pipelineIndex].GetTargetSubType() : ItemSubType.None;
	}

	public void SetTargetSubType(int pipelineIndex, ItemSubType subType)
	{
		m_pipelines[pipelineIndex].SetTargetSubType(subType);
	}

	public InventoryItem GetSlotItem(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotItem(slot);
	}
	public void SetSlotItem(int pipelineIndex, int slot, InventoryItem item)
	{
		m_pipelines[pipelineIndex].SetSlotItem(slot, item);
	}
	/// <summary>
	/// Builds a fresh array of length NumSlots, with null for empty slots; writing to it does not
	/// change the pipeline.
	/// </summary>
	public InventoryItem[] GetSlotItems(int pipelineIndex)
	{
		InventoryItem[] items = new InventoryItem[GameDataCraftingPipeline.NumSlots];
		for(int slot = 0; slot < GameDataCraftingPipeline.NumSlots; ++slot )
		{
			items[slot] = m_pipelines[pipelineIndex].GetSlotItem(slot);
		}
		return items;
	}

	/// <summary>
	/// Flattens the non-null slot items of every pipeline, in pipeline order and then slot order.
	/// </summary>
	public List<InventoryItem> GetAllSlotItems()
	{
		List<InventoryItem> slotItems = new List<InventoryItem>();
		for (int pipeline = 0; pipeline < NumPipelines; ++pipeline)
		{
			for (int slot = 0; slot < GameDataCraftingPipeline.NumSlots; ++slot)
			{
				if (m_pipelines[pipeline].GetSlotItem(slot) != null)
				{
					slotItems.Add(m_pipelines[pipeline].GetSlotItem(slot));
				}
			}
		}

		return slotItems;
	}

	public ItemQuality GetSlotQuality(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotQuality(slot);
	}

	public ItemSubType GetSlotSubType(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].GetSlotSubType(slot);
	}

	/// <summary>
	/// A slot counts as available when it is not locked by the core slot table and holds no item
	/// reference.
	/// </summary>
	public int GetNumAvailableCraftingSlots(int pipelineIndex)
	{
		int numAvailable = 0;
		for( int slot = 0; slot < GameDataCraftingPipeline.NumSlots; ++slot )
		{
			if( IsSlotAvailable( pipelineIndex, slot ) )
			{
				++numAvailable;
			}
		}
		return numAvailable;
	}

	/// <summary>
	/// This counts item references, not subtypes. After a load, where slots get only their quality
	/// and subtype back, it can return 0 while slot subtypes are still set.
	/// </summary>
	public int GetNumFilledCraftingSlots(int pipelineIndex)
	{
		int numFilled = 0;
		for (int i = 0; i < GameDataCraftingPipeline.NumSlots; ++i)
		{
			if (m_pipelines[pipelineIndex].GetSlotItem(i) != null)
				++numFilled;
		}
		return numFilled;
	}

	public bool IsSlotAvailable(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].IsSlotAvailable(slot);
	}

	public bool IsSlotLocked(int pipelineIndex, int slot)
	{
		return m_pipelines[pipelineIndex].IsSlotLocked(slot);
	}

	public TimeSpan GetPipelineTimeRemaining(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetTimeRemaining();
	}
	public TimeSpan GetContinuousPipelineTimeRemaining(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetContinuousTimeRemaining();
	}

	public int GetPipelineTimeRemainingInSeconds(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetTimeRemainingInSeconds();
	}
	
	public GameDataCraftingSlot GetSlot(int pipelineIndex,int slot)
	{
		return m_pipelines[pipelineIndex].GetSlot(slot);

	}

	/// <summary>
	/// Uses the slot subtype rather than the item reference, so it also reports slots restored by
	/// Load.
	/// </summary>
	public bool IsSlotInProgress(int pipelineIndex, int slotIndex)
	{
		return m_pipelines[pipelineIndex].IsInProgress() && m_pipelines[pipelineIndex].GetSlotSubType(slotIndex) != ItemSubType.None;
	}


	/// <summary>
	/// Collects the items from every completed pipeline and clears each completed pipeline even if
	/// its item was null. It then adds all collected items as crafted crates in a single call.
	/// Returns true only when at least one item was added.
	/// </summary>
	public bool ConvertCraftedItemsToCrates()
	{
		List<InventoryItem> items = new List<InventoryItem>();
		for(int i = 0; i < NumPipelines; ++i)
		{
			if (m_pipelines[i].Completed())
			{
				InventoryItem item = m_pipelines[i].GetCraftedItem();
				if (item != null)
					items.Add(item);
				ClearPipeline(i);
			}
		}

		if(items.Count > 0)
		{
			GameData.GetInstance().GetInventory().AddGeneratedItemsAsCrates( items, ItemCrateType.Crafted );
			return true;
		}
		return false;
	}

	/// <summary>
	/// The single-pipeline variant clears the pipeline only when it is completed and holds an item.
	/// It returns that item, or null if nothing was converted.
	/// </summary>
	public InventoryItem ConvertCraftedItemToCrate( int pipelineIndex )
	{
		InventoryItem item = null;
		if (m_pipelines[pipelineIndex].Completed())
		{
			item = m_pipelines[pipelineIndex].GetCraftedItem();
			if (item != null)
			{
				GameData.GetInstance().GetInventory().AddGeneratedItemAsCrate(item, ItemCrateType.Crafted);
				ClearPipeline(pipelineIndex);
				return item;
			}
		}
		return item;
	}
	
	public bool IsCraftingTimeMoreThanHurryThreshold( int pipelineIndex )
	{
		return m_pipelines[pipelineIndex].IsCraftingTimeMoreThanHurryThreshold();
	}
	
	public void UnlockCurrentlySelectedPipeline()
	{
		m_pipelines[m_currentlySelectedPipeline].Unlock();
	}
	public void UnlockPipeline(int pipelineIndex)
	{
		m_pipelines[pipelineIndex].Unlock ();
	}

	public float GetHardCostPerSecond(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetHardCostPerSecond();
	}
	
	/// <summary>
	/// The cost is 0 when the pipeline's hurry flag is false. Otherwise it is the per-second rate
	/// times HCI, times the whole number of HCI-second blocks remaining, with a minimum of 1. For
	/// example, a rate of 0.5, HCI 60 and 150 s remaining give 30 × 2 = 60, and 50 s remaining
	/// gives 0 blocks, so the cost is 1.
	/// </summary>
	public int GetHurryCost( int pipelineIndex )
	{
		if( IsCraftingTimeMoreThanHurryThreshold( pipelineIndex ) )
		{
            float hardCostPs = GetHardCostPerSecond( pipelineIndex );
			float actualHCI = hardCostPs * CoreValues.Get().CrBase.HCI;
			int timeRemaining = GetPipelineTimeRemainingInSeconds(pipelineIndex);
			// Integer division rounds down to whole blocks, so any part of a block left over is
			// free.
			int timeDivisor = timeRemaining / CoreValues.Get().CrBase.HCI;
			int blk = (int)(timeDivisor * actualHCI);
            return Mathf.Max( 1, blk );
        }
        return 0;
    }
	
	/// <summary>
	/// A zero cost shows the STR_NO_COST text instead of a currency amount.
	/// </summary>
	public string GetHurryCostText( int pipelineIndex )
	{
		int ecosts = GetHurryCost(pipelineIndex);
		if (ecosts == 0)
			return GameText.Get("STR_NO_COST");
		else
			return GameText.GetCurrencyString(ECurrencyType.Hard, ecosts);
	}

	/// <summary>
	/// Clears pipelines that are neither completed nor in progress, dropping slot assignments and
	/// target subtypes left on idle pipelines. Unlock state is kept.
	/// </summary>
	public void ClearInactivePipelines()
	{
		for( int i = 0; i < m_pipelines.Length; ++ i )
		{
			if( m_pipelines[i].Completed() == false && m_pipelines[i].IsInProgress() == false )
			{
				ClearPipeline(i);
			}
		}
	}

	public int GetNumCompletedPipelines()
	{
		int numCompleted = 0;
		for( int p = 0; p < m_pipelines.Length; ++p )
		{
			if( m_pipelines[p].Completed() )
			{
				++ numCompleted;
			}
		}

		return numCompleted;
	}

	/// <summary>
	/// Among completed pipelines whose item matches the subtype, where None matches any, this picks
	/// the highest gear score that is at least the minimum. Ties keep the lower index. Because the
	/// running best starts at 0 and the test is strictly greater, an item scoring 0 is never
	/// chosen.
	/// </summary>
	public int FindPipelineWithCompletedItem(ItemSubType subType, int minimumGearScore)
	{
		int result = -1;
		int gearScore = 0;
		for( int p = 0; p < m_pipelines.Length; ++p )
		{
			if( m_pipelines[p].Completed() )
			{
				InventoryItem item = m_pipelines[p].GetCraftedItem();
				if( item.GetSubType() == subType || subType == ItemSubType.None )
				{
					int itemGearScore = item.CalcGearScore();
					if( itemGearScore >= minimumGearScore && 
					    itemGearScore > gearScore )
					{
						result = p;
						gearScore = itemGearScore;
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Among in-progress pipelines matching the subtype and the minimum gear score, this picks the
	/// one with the lowest hurry cost. gearScore holds the best cost seen so far, and ties keep the
	/// earlier index.
	/// </summary>
	public int FindInProgressPipelineWithItem(ItemSubType subType, int minimumGearScore)
	{
		int result = -1;
		int gearScore = int.MaxValue;
		for( int p = 0; p < m_pipelines.Length; ++p )
		{
			if( m_pipelines[p].IsInProgress() )
			{
				InventoryItem item = m_pipelines[p].GetCraftedItem();
				if( item.GetSubType() == subType || subType == ItemSubType.None )
				{
					int itemGearScore = item.CalcGearScore();
					if( itemGearScore >= minimumGearScore )
					{
						int itemHurryCost = GetHurryCost(p);
						if( itemHurryCost < gearScore )
						{
							result = p;
							gearScore = itemHurryCost;
						}
					}
				}
			}
		}
		
		return result;
	}

	/// <summary>
	/// Forwards to the pipeline, which divides the remaining time by the duration minus
	/// durationOffset.
	/// </summary>
	public float GetPipelineProgressFraction(int pipelineIndex, float durationOffset=0)
	{
		return m_pipelines[pipelineIndex].GetProgressFraction(durationOffset);
	}

	public float GetPipelineDuration(int pipelineIndex)
	{
		return m_pipelines[pipelineIndex].GetDuration();
	}
}




/// <summary>
/// Game data for crafting slot
/// </summary>
public class GameDataCraftingSlot
{
	/// <summary>
	/// Quality and subtype are saved; the item reference is not.
	/// </summary>
	private ItemQuality m_quality;
	private ItemSubType m_subType;
	private InventoryItem m_item = null;

	public GameDataCraftingSlot()
	{
	}
	
	/// <summary>
	/// The item must be non-null, because its quality and subtype are read immediately; use
	/// UnassignItem to empty a slot.
	/// </summary>
	public void AssignItem(InventoryItem item)
	{
		m_item = item;
		m_quality = item.GetQuality();
		m_subType = item.GetSubType();
	}
	
	/// <summary>
	/// Common and None are also the defaults Load uses when a slot has no saved keys.
	/// </summary>
	public void UnassignItem()
	{
		m_item = null;
		m_quality = ItemQuality.Common;
		m_subType = ItemSubType.None;
	}
	
	public ItemQuality GetQuality()
	{
		return m_quality;
	}
	public ItemSubType GetSubType()
	{
		return m_subType;
	}
	
	public InventoryItem GetItem()
	{
		return m_item;
	}
	
	/// <summary>
	/// Restores only quality and subtype, under keys such as prefix + ".Quality" + slot index.
	/// m_item is left untouched, so after a load the slot reports a subtype but no item.
	/// </summary>
	public void Load(PTKeyValueStore kvs, string piplineStr, int s)
	{
		m_quality = kvs.GetEnum<ItemQuality>(piplineStr + ".Quality" + s, ItemQuality.Common);
		m_subType = kvs.GetEnum<ItemSubType>(piplineStr + ".SubType" + s, ItemSubType.None);
	}
	
	public void Save(PTKeyValueStore kvs, string piplineStr, int s)
	{
		kvs.SetEnum<ItemQuality>(piplineStr + ".Quality" + s, m_quality);
		kvs.SetEnum<ItemSubType>(piplineStr + ".SubType" + s, m_subType);
	}
}




/// <summary>
/// Game data for crafting pipelines which handle single crafts that have a certain number of slots.
/// </summary>
public class GameDataCraftingPipeline
{
	/// <summary>
	/// IsSlotLocked indexes CrSlots with the same slot index, so the core table needs an entry for
	/// each slot that is queried.
	/// </summary>
	public const int NumSlots = 6;
	
	/// <summary>
	/// Set when a craft starts. EndCrafting also treats a value above zero as the sign of a timed
	/// craft that needs its notifications handled.
	/// </summary>
	private float m_hardCostPerSecond;
	private GameDataTimer m_timer;

	private InventoryItem m_craftedItem;

	// do we have a new pipeline available?  New pipelines always begin unavailable
	private bool m_unlocked;
	/// <summary>
	/// Set at start when the craft time exceeds HT. GetHurryCost returns 0 while this is false.
	/// </summary>
	private bool m_craftingTimeMoreThanHurryThreshold;
	private bool m_completed;					// after 0 time left have we "completed", also affected by hurry up and save state
	private bool m_qualityHigherThanExpected;
	/// <summary>
	/// Whole seconds. It is set by StartPipeline, saved, and used by GetProgressFraction. Clear
	/// does not reset it.
	/// </summary>
	private int m_duration;
	private ItemSubType m_targetSubType;		// this is important to know since we would have multiple items in the slots.
	private GameDataCraftingSlot[] m_slots;

	/// <summary>
	/// A new ID is generated only for timed starts, and Clear resets it to empty.
	/// </summary>
	private string m_analyticsInstanceID = string.Empty;

	/// <summary>
	/// The slots and the timer must exist before Clear runs, because Clear unassigns every slot.
	/// Passing false leaves the new timer untouched.
	/// </summary>
	public GameDataCraftingPipeline()
	{
		m_slots = new GameDataCraftingSlot[NumSlots];
		m_timer = new GameDataTimer();

		for (int i = 0; i < NumSlots; i++)
		{
			m_slots[i] = new GameDataCraftingSlot();
		}

		m_unlocked = false;
		Clear(false);
	}
	
	/// <summary>
	/// Resets all craft state except m_unlocked and m_duration. When clearTimer is true, the timer
	/// is skipped as well.
	/// </summary>
	public void Clear(bool clearTimer)
	{
		m_craftedItem = null;
		m_hardCostPerSecond = 0;
		if (clearTimer) { m_timer.Skip(); }
		m_craftingTimeMoreThanHurryThreshold = false;
		m_targetSubType = ItemSubType.None;
		for (int i = 0; i < NumSlots; i++)
		{
			m_slots[i].UnassignItem();
		}
		m_completed = false;
		m_qualityHigherThanExpected = false;
		m_analyticsInstanceID = string.Empty;
	}
	
	/// <summary>
	/// Wraps the saved XML in a Root element and looks for an Item child. The remaining craft
	/// fields are read only when that item parses, so an empty Item key leaves the pipeline idle.
	/// </summary>
	public void Load(PTKeyValueStore kvs, int pipelineIndex)
	{
		// Save the piplineString - and shorten Save and Load for subsequent calls
		string piplineStr = "Crafting.Pipeline" + pipelineIndex;
		
		m_unlocked = kvs.GetBool(piplineStr + ".Unlocked", false);
		m_analyticsInstanceID = kvs.GetString(piplineStr + ".AnalyticsInstanceID", m_analyticsInstanceID);
		string itemCraftingXML = kvs.GetString(piplineStr + ".Item", string.Empty);
		
		XmlDocument itemSaveContainer = new XmlDocument();
		XmlElement saveContainerRoot = itemSaveContainer.CreateElement("Root");
		itemSaveContainer.AppendChild(saveContainerRoot);
		XmlDocumentFragment docFrag = itemSaveContainer.CreateDocumentFragment();
		// Setting InnerXml parses the saved string; an empty string adds no nodes, so the later
		// lookup returns null.
		docFrag.InnerXml = itemCraftingXML;
		saveContainerRoot.RemoveAll();
		saveContainerRoot.AppendChild(docFrag);
		
		// try to get the item from the xml string
		XmlElement itemSaveElement = saveContainerRoot.SelectSingleNode("Item") as XmlElement;
		if(itemSaveElement != null)
		{
			InventoryItem item = new InventoryItem();
			if (item.LoadFromXml(itemSaveElement))
			{
				m_craftedItem = item;
				m_targetSubType = item.GetSubType();
				m_hardCostPerSecond = kvs.GetFloat(piplineStr + ".HardCostPS", 0);
				m_timer.Load(kvs, piplineStr);
				m_craftingTimeMoreThanHurryThreshold = kvs.GetBool(piplineStr + ".Hurry", false);
				m_qualityHigherThanExpected = kvs.GetBool(piplineStr + ".QualityHigherThanExpected", false);
				m_duration = kvs.GetInt(piplineStr + ".Duration", 0);

				for (int ii = 0; ii < NumSlots; ++ii)
				{
					m_slots[ii].Load(kvs, piplineStr, ii);
				}
				
				// Completion is not saved but derived. A craft whose timer ran out while the game
				// was closed loads as completed, so UpdatePipelines never calls EndCrafting for it
				// and no completion notification is queued.
				m_completed = GetTimeRemaining() == TimeSpan.Zero;
			}
		}
	}
	
	/// <summary>
	/// Always writes the unlocked flag and the analytics ID. Item-related keys are written only
	/// while an item exists; otherwise the Item key is set empty, and Load then ignores the older
	/// keys that are left behind.
	/// </summary>
	public void Save(PTKeyValueStore kvs, int pipelineIndex)
	{
		// Save the piplineString - and shorten Save and Load for subsequent calls
		string piplineStr = "Crafting.Pipeline" + pipelineIndex;
		
		XmlDocument itemSaveContainer = new XmlDocument();
		XmlElement itemSaveElement = itemSaveContainer.CreateElement("Item");
		
		using (StringWriter sw = new StringWriter())
		{
			using (XmlTextWriter xw = new XmlTextWriter(sw))
			{
				kvs.SetBool(piplineStr + ".Unlocked", m_unlocked);
				kvs.SetString(piplineStr + ".AnalyticsInstanceID", m_analyticsInstanceID);
				if (m_craftedItem != null)
				{
					itemSaveElement.RemoveAll();
					m_craftedItem.SaveToXml(itemSaveContainer, itemSaveElement);
					// Empties the writer's buffer so the saved string holds only the Item element
					// written next, which Load expects at top level.
					sw.GetStringBuilder().Length = 0;
					itemSaveElement.WriteTo(xw);
					string itemCraftingXML = sw.ToString();
					kvs.SetString(piplineStr + ".Item", itemCraftingXML);
					kvs.SetFloat(piplineStr + ".HardCostPS", m_hardCostPerSecond);
					m_timer.Save( kvs, piplineStr );
					kvs.SetBool(piplineStr + ".Hurry", m_craftingTimeMoreThanHurryThreshold);
					kvs.SetBool(piplineStr + ".QualityHigherThanExpected", m_qualityHigherThanExpected);
					kvs.SetInt(piplineStr + ".Duration", m_duration);

					for (int ii = 0; ii < NumSlots; ++ii)
					{
						m_slots[ii].Save(kvs, piplineStr, ii);
					}
				}
				else
				{
					kvs.SetString(piplineStr + ".Item", string.Empty);
				}
			}
		}
	}

	public bool IsSlotAvailable(int slot)
	{
		return !IsSlotLocked(slot) && m_slots[slot].GetItem() == null;
	}
	/// <summary>
	/// VIP slots compare the player's VIP level against FL; other slots compare the crafting level
	/// held by GameData's crafting instance. A slot is locked while that level is below FL; for
	/// example, FL 3 against level 2 is locked.
	/// </summary>
	public bool IsSlotLocked(int slot)
	{
		// locking is determined by the core value table
		var CS = CoreValues.Get().CrSlots[slot];
		GameDataPlayer dataPlayer;
		if( CS.VIP )
		{
			dataPlayer = GameData.GetInstance().GetPlayerData();
			return dataPlayer.GetVIPLevel() < CS.FL;
		}

		GameDataCrafting gameDataCrafting = GameData.GetInstance().GetCraftingData();
		return gameDataCrafting.GetCraftingLevel() < CS.FL;
	}

	public InventoryItem GetSlotItem(int slot)
	{
		return m_slots[slot].GetItem();
	}
	public void SetSlotItem(int slot, InventoryItem item)
	{
		m_slots[slot].AssignItem(item);
	}
	public ItemQuality GetSlotQuality(int slot)
	{
		return m_slots[slot].GetQuality();
	}
	public ItemSubType GetSlotSubType(int slot)
	{
		return m_slots[slot].GetSubType();
	}

	public InventoryItem GetCraftedItem()
	{
		return m_craftedItem;
	}

	//	These check if they are done, and they do nothing with them no.
	public bool Completed()
	{
		return m_completed;
	}

	public bool IsQualityHigherThanExpected()
	{
		return m_qualityHigherThanExpected;
	}
	public void SetQualityHigherThanExpected(bool isHigher)
	{
		m_qualityHigherThanExpected = isHigher;
	}
	
	public ItemSubType GetTargetSubType()
	{
		return m_targetSubType;
	}
	public void SetTargetSubType(ItemSubType subType)
	{
		m_targetSubType = subType;
	}
	public bool IsUnlocked()
	{
		return m_unlocked;
	}
	
	public void Unlock()
	{
		m_unlocked = true;
	}
	
	public bool IsCraftingTimeMoreThanHurryThreshold()
	{
		return m_craftingTimeMoreThanHurryThreshold;
	}
	
	
	//These are mostly for the UI setup
	public TimeSpan GetTimeRemaining()
	{
		return m_timer.GetTimeRemaining();
	}
	public TimeSpan GetContinuousTimeRemaining()
	{
		return m_timer.GetContinuousTimeRemaining();
	}

	
	/// <summary>
	/// Truncates toward zero, so 2.9 s remaining reports 2.
	/// </summary>
	public int GetTimeRemainingInSeconds()
	{
		var timeSpan = GetTimeRemaining();
		int timeRemaining = (int)( timeSpan.Ticks / TimeSpan.TicksPerSecond );
		return timeRemaining;
	}

	/// <summary>
	/// The timer always starts. A positive time records the duration, cost rate and hurry flag,
	/// schedules a local notification and generates an analytics ID, while zero or less zeroes the
	/// rate, so EndCrafting skips notifications. For example, hardCost 120 over 60 s with HCF 1
	/// gives a rate of 2 per second. m_completed is not reset here, so the pipeline must have been
	/// cleared beforehand for the new craft to count as in progress.
	/// </summary>
	public void StartPipeline(InventoryItem item, int hardCost, int timeToCompletion, int pipelineIndex)
	{
		m_craftedItem = item;
		// The int seconds value is multiplied by a long tick constant, so the product is computed
		// as a long.
		m_timer.Begin(new TimeSpan(timeToCompletion * TimeSpan.TicksPerSecond));
		if( timeToCompletion > 0 )
		{
			m_duration = timeToCompletion;
			m_hardCostPerSecond = CoreValues.Get().CrBase.HCF * ((float)hardCost / (float)timeToCompletion);
			m_craftingTimeMoreThanHurryThreshold = timeToCompletion > CoreValues.Get().CrBase.HT;

			CreateLocalNotification(item, pipelineIndex, m_timer.GetCompletionTime());
			m_analyticsInstanceID = Analytics.GenerateID();
		}
		else
		{
			m_duration = 0;
			m_hardCostPerSecond = 0.0f;
			m_craftingTimeMoreThanHurryThreshold = false;
		}
		GameData.GetInstance().RequestSaveGame();
	}

	/// <summary>
	/// Range(0, 3) on ints returns 0, 1 or 2, which selects one of three weapon or armour text
	/// keys, and the item's name is formatted into the chosen text. additionalData carries
	/// ForgingDone mapped to the pipeline index, the same key and value EndCrafting uses to cancel
	/// the notification.
	/// </summary>
	private void CreateLocalNotification(InventoryItem item, int pipelineIndex, DateTime fireDate)
	{
		string notificationText = string.Empty;
		int textID = UnityEngine.Random.Range(0, 3);

		if (item.IsWeapon())
		{
			string textKey = string.Format("STRNOT_CRAFTING_WEAPON_{0}", textID.ToString());
			notificationText = GameText.Get(textKey);
		}
		else
		{
			string textKey = string.Format("STRNOT_CRAFTING_ARMOR_{0}", textID.ToString());
			notificationText = GameText.Get(textKey);
		}

		string itemName = item.GetNameText_NoColour();
		string notificationID = Analytics.GenerateID();
		string eventString = "Forging Done";
		string eventText = string.Format(notificationText, itemName);

		Dictionary<string, string> additionalData = new Dictionary<string, string>();
		additionalData["ForgingDone"] = pipelineIndex.ToString();
		PTAnalytics.GetInstance().AddAnalyticsToInfoDict(additionalData, eventString);

		GameData.GetInstance().GetNotifications().CreateNotification("forging", PTText.Get("TextBlock_Main", "STR_NOTIF_TITLE_FORGING"),
																	 eventText, PTText.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO_CRAFT"),
		                                                             fireDate, additionalData,
		                                                             GameDataNotifications.SoftNotificationMessage.Crafting);

		PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(eventString, notificationID);
	}

	/// <summary>
	/// Marks the pipeline completed and skips the timer. For timed crafts only, it queues the
	/// in-game completion notice unless the current screen is named "Crafting", and cancels the
	/// scheduled local notification for this pipeline index.
	/// </summary>
	public void EndCrafting(int pipelineIndex)
	{
		InventoryItem item = GetCraftedItem();
		m_completed = true;
		m_timer.Skip();
		if( m_hardCostPerSecond > 0.0f )
		{
			PTUIScreen screen = PTUIScreenManager.GetInstance().GetCurrentScreen();
			bool bShow = true;
			if( screen != null )
			{
				bShow = (screen.GetName() != "Crafting");
			}

			if( bShow )
			{
				PTUINotification listedNotification = PTUINotificationManager.GetListedNotification("UICraftingCompleteNotification");
				UICraftingCompleteNotificationData cnd = new UICraftingCompleteNotificationData(listedNotification, item);
				PTUINotificationManager.QueueEntry(cnd);
			}
			PTNotifications.GetInstance().CancelNotification("ForgingDone", pipelineIndex.ToString());
		}
	}

	public GameDataCraftingSlot GetSlot(int slotIndex)
	{
		return m_slots[slotIndex];
	}

	public bool IsInProgress()
	{
		return m_craftedItem != null && m_completed == false;
	}

	/// <summary>
	/// Remaining ticks are divided by the duration in ticks, so the fraction falls from 1 toward 0
	/// as the craft runs. For example, a duration of 100 s with 25 s left gives 0.25.
	/// </summary>
	public float GetProgressFraction(float durationOffset)
	{
		float tr = m_timer.GetTimeRemaining().Ticks;
		return tr / ((m_duration - durationOffset) * (float)TimeSpan.TicksPerSecond);
	}

	public float GetDuration()
	{
		return m_duration;
	}

	/// <summary>
	/// Tests the subtype rather than the item, so slots restored by Load count as containing an
	/// item.
	/// </summary>
	public bool DoesSlotContainItem( int slotIndex )
	{
		return (m_slots[slotIndex].GetSubType() != ItemSubType.None);
	}

	public float GetHardCostPerSecond()
	{
		return m_hardCostPerSecond;
	}
	
	/// <summary>
	/// Entries come from the slots' item references, which can be null for slots whose subtype was
	/// restored by Load.
	/// </summary>
	public List<InventoryItem> GetSlotItems()
	{
		List<InventoryItem> items = new List<InventoryItem>();

		for( int i = 0; i < NumSlots; ++i )
		{
			if( DoesSlotContainItem(i) )
			{
				items.Add( m_slots[i].GetItem() );
			}
		}

		return items;
	}

	public string GetAnalyticsInstanceID()
	{
		return m_analyticsInstanceID;
	}
}
