/*
 * Shows one wargear advisor suggestion as a button and carries it out when pressed. Refresh stores
 * the action, then fills the gear-score, top and bottom texts from the three text helpers (hiding
 * any that returns null) and shows either the item's wargear icons or a generic action icon.
 * Pressed either runs the action directly against the crafting screen when it is instanced, or
 * otherwise prepares the advisor and opens the crafting screen in a matching mode, or the salvage
 * screen for a collect action. The helpers, Pressed and DoAction all read m_action, so Refresh
 * must run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Crafting_AdvisorAction : MonoBehaviour
{
	[SerializeField]
	private PTTextMeshPro m_actionTextTop;
	[SerializeField]
	private PTTextMeshPro m_actionTextBottom;
	[SerializeField]
	private PTTextMeshPro m_gearScoreText;
	[SerializeField]
	private Image m_itemIconBG;
	[SerializeField]
	private Image m_itemIcon;
	[SerializeField]
	private Image m_otherIcon;
	/// <summary>
	/// Taken from this GameObject in Awake; HighlightButton needs it.
	/// </summary>
	private UINavButton m_button;
	private WargearAdvisorAction m_action;
	/// <summary>
	/// Read only in Refresh's default branch, indexed by the action type's integer value, so only
	/// action types whose value is 0 to 3 can reach it, and the order of entries must follow those
	/// values.
	/// </summary>
	private static EWargearAdvisorActionIcon[] s_actionToIcon = new EWargearAdvisorActionIcon[]
	{
		EWargearAdvisorActionIcon.CampaignMapMissions,
		EWargearAdvisorActionIcon.CampaignMapPatrols,
		EWargearAdvisorActionIcon.LockedChapter,
		EWargearAdvisorActionIcon.SupplyDrop
	};
	private void Awake()
	{
		m_actionTextTop.text = " ";
		m_actionTextBottom.text = " ";
		// A missing UINavButton leaves this null and HighlightButton would then throw.
		m_button = GetComponent<UINavButton>();
	}
	public void Refresh(WargearAdvisorAction action)
	{
		m_action = action;
		WargearAdvisorActionType actionType = action.GetActionType();
		
		// The gear score text is optional on the prefab; when assigned, it is shown only for
		// action types whose helper returns text.
		if (m_gearScoreText != null)
		{
			string actionGearScoreText = GetActionGearScoreText();
			if (actionGearScoreText == null)
			{
				m_gearScoreText.gameObject.SetActive(false);
			}
			else
			{
				m_gearScoreText.gameObject.SetActive(true);
				m_gearScoreText.text = actionGearScoreText;
			}
		}

		// Each text element is hidden rather than blanked when its helper has no text for this
		// action type.
		string actionTopText = GetActionTopText();
		if (actionTopText == null)
		{
			m_actionTextTop.gameObject.SetActive(false);
		}
		else
		{
			m_actionTextTop.gameObject.SetActive(true);
			m_actionTextTop.text = actionTopText;
		}
		string actionBottomText = GetActionBottomText();
		if (actionBottomText == null)
		{
			m_actionTextBottom.gameObject.SetActive(false);
		}
		else
		{
			m_actionTextBottom.gameObject.SetActive(true);
			m_actionTextBottom.text = actionBottomText;
		}

		// Item actions show the item's own small wargear icons; CraftNewItem has no item yet, so
		// it uses the target subtype; every other type shows a generic action icon instead.
		switch (actionType)
		{
			case WargearAdvisorActionType.UpgradeItem:
			case WargearAdvisorActionType.CollectItem:
			case WargearAdvisorActionType.EquipItem:
			{
                InventoryItem item = action.GetItem();
                SetItemSprites(item.GetSubType());
                m_otherIcon.gameObject.SetActive(false);
				break;
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				SetItemSprites(action.GetTargetSubType());
				m_otherIcon.gameObject.SetActive(false);
				break;
			}
			case WargearAdvisorActionType.HurryPipeline:
			{
                InventoryItem item = action.GetItem();
                SetItemSprites(item.GetSubType());
                m_otherIcon.gameObject.SetActive(false);
				break;
			}
			default:
			{
				// The background is null-checked here, but SetItemSprites uses it unchecked, so
				// prefabs that show item actions must assign it.
				if (m_itemIconBG != null)
				{
					m_itemIconBG.gameObject.SetActive(false);
				}
				m_otherIcon.sprite = UIIcons.GetInstance().GetWargearAdvisorActionIcon(s_actionToIcon[(int)actionType]);
				m_otherIcon.gameObject.SetActive(true);
				break;
			}
		}
	}
	/// <summary>
	/// Both sprites come from the same subtype; the background uses the overload with the extra
	/// true argument, the icon the plain one.
	/// </summary>
	private void SetItemSprites(ItemSubType subType)
	{
		m_itemIconBG.gameObject.SetActive(true);
		m_itemIconBG.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType, true);
		m_itemIcon.sprite = UIIcons.GetInstance().GetWargearIconSmall(subType);
	}
	/// <summary>
	/// Returns null for navigation-only types, which hides the score row in Refresh.
	/// </summary>
	private string GetActionGearScoreText()
	{
		switch (m_action.GetActionType())
		{
			case WargearAdvisorActionType.UpgradeItem:
			{
                InventoryItem item = m_action.GetItem();
                int itemGearScore = item.CalcGearScore();
				int targetGearScore = m_action.GetTargetGearScore();
				// Upgrade shows current and target scores, for example a current score of 40 and a
				// target of 55 fill STR_X_TO_Y with the formatted 40 and the raw 55.
				return string.Format(GameText.Get("STR_X_TO_Y"), GameText.GetGearScoreString(itemGearScore), targetGearScore);
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				int targetGearScore = m_action.GetTargetGearScore();
				return GameText.GetGearScoreString(targetGearScore);
			}
			case WargearAdvisorActionType.HurryPipeline:
			case WargearAdvisorActionType.CollectItem:
			case WargearAdvisorActionType.EquipItem:
			{
                InventoryItem item = m_action.GetItem();
                int itemGearScore = item.CalcGearScore();
                return GameText.GetGearScoreString(itemGearScore);
			}
			default:
			{
				return null;
			}
		}
	}
	/// <summary>
	/// Null for any type not listed, which hides the top text.
	/// </summary>
	private string GetActionTopText()
	{
		switch (m_action.GetActionType())
		{
			case WargearAdvisorActionType.UpgradeItem:
			{
				return GameText.Get("STR_UPGRADE_A_X");
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				return GameText.Get("STR_CRAFT_A_NEW_X");
			}
			case WargearAdvisorActionType.CollectItem:
			{
				return GameText.Get("STR_COLLECT_AND_EQUIP");
			}
			case WargearAdvisorActionType.EquipItem:
			{
				return GameText.Get("STR_EQUIP");
			}
			case WargearAdvisorActionType.HurryPipeline:
			{
				return GameText.Get("STR_ADVISOR_HURRY_PIPELINE");
			}
			case WargearAdvisorActionType.GoToSupplyDrop:
			{
				return GameText.Get("STR_SUPPLY_DROP");
			}
			case WargearAdvisorActionType.GoToChapter:
			{
				return GameText.Get("STR_ADVISOR_GO_TO_CHAPTER");
			}
			case WargearAdvisorActionType.GoToPatrols:
			{
				return GameText.Get("STR_ADVISOR_GO_TO_PATROLS");
			}
			case WargearAdvisorActionType.ViewNextLockedChapter:
			{
				return GameText.Get("STR_ADVISOR_VIEW_NEXT_LOCKED_CHAPTER");
			}
			default:
			{
				return null;
			}
		}
	}
	private string GetActionBottomText()
	{
		switch (m_action.GetActionType())
		{
			case WargearAdvisorActionType.UpgradeItem:
			case WargearAdvisorActionType.CollectItem:
			case WargearAdvisorActionType.EquipItem:
			{
				return m_action.GetItem().GetNameText();
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				ItemSubType targetSubType = m_action.GetTargetSubType();
				WargearItemDef itemDef = WargearDatabase.GetInstance().GetItemDef(targetSubType);
				// No item instance exists yet, so the name comes from the item definition's string
				// ID.
				return GameText.Get(itemDef.GetStringID());
			}
			case WargearAdvisorActionType.HurryPipeline:
			{
				GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
				int pipelineOrMission = m_action.GetPipelineOrMission();
				// Remaining time and hurry cost go on two lines of the one bottom text.
				string daysHoursMinsSecs = GameText.GetDaysHoursMinsSecs(craftingData.GetPipelineTimeRemaining(pipelineOrMission));
				string hurryCostText = craftingData.GetHurryCostText(pipelineOrMission);
				return daysHoursMinsSecs + "\n" + hurryCostText;
			}
			case WargearAdvisorActionType.GoToChapter:
			case WargearAdvisorActionType.GoToPatrols:
			{
				return GameText.Get("STR_ADVISOR_PLAY_TO_ACQUIRE");
			}
			case WargearAdvisorActionType.ViewNextLockedChapter:
			{
				return GameText.Get("STR_ADVISOR_UNLOCK_TO_INCREASE_FORGE");
			}
			case WargearAdvisorActionType.GoToSupplyDrop:
			{
				return GameText.Get("STR_ADVISOR_GET_MORE_WARGEAR");
			}
			default:
			{
				return null;
			}
		}
	}
	/// <summary>
	/// Inside the crafting screen the action runs at once; from anywhere else the crafting screen,
	/// or salvage screen, is set up first.
	/// </summary>
	public void Pressed()
	{
		if (UIScreen_Crafting.IsInstanced())
		{
			DoAction(m_action);
			return;
		}
		SetUpActionAndGoToCraftingScreenIfNeeded();
	}
	private void DoAction(WargearAdvisorAction action)
	{
		switch (action.GetActionType())
		{
			case WargearAdvisorActionType.EquipItem:
			{
				// The screen is refreshed after equipping so it shows the new loadout.
				GameData.GetInstance().GetInventory().EquipItemAndRefreshKnight(action.GetItem());
				UIScreen_Crafting.GetInstance().RefreshAll();
				break;
			}
			case WargearAdvisorActionType.UpgradeItem:
			{
				ItemSubType targetSubType = action.GetTargetSubType();
				int targetGearScore = action.GetTargetGearScore();
				UIScreen_Crafting.GetInstance().GoToUpgrading(targetSubType, targetGearScore);
				break;
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				int pipelineOrMission = action.GetPipelineOrMission();
				ItemSubType targetSubType = action.GetTargetSubType();
				UIScreen_Crafting.GetInstance().GoToPipeline(pipelineOrMission, targetSubType);
				break;
			}
			case WargearAdvisorActionType.CollectItem:
			{
				int pipelineIndex = action.GetPipelineOrMission();
				// Collecting opens the pipeline with no target subtype.
				UIScreen_Crafting.GetInstance().GoToPipeline(pipelineIndex, ItemSubType.None);
				break;
			}
			case WargearAdvisorActionType.HurryPipeline:
			{
				int pipelineIndex = action.GetPipelineOrMission();
				UIScreen_Crafting.GetInstance().SkipCrafting(pipelineIndex);
				break;
			}
			case WargearAdvisorActionType.GoToSupplyDrop:
			{
				UIActions.GetInstance().GoToScreen("SupplyDrops");
				break;
			}
			case WargearAdvisorActionType.GoToChapter:
			case WargearAdvisorActionType.GoToPatrols:
			case WargearAdvisorActionType.ViewNextLockedChapter:
			{
				// For navigation types the pipeline-or-mission value is a mission index; the
				// mission and first challenge are chosen before switching to the campaign map, and
				// Home is set as that map's back screen.
				int missionIndex = action.GetPipelineOrMission();
				UIActions_Missions.GetInstance().SetCurrentMission(missionIndex);
				UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
				FrontEnd.GetInstance().GetWargearAdvisor().Deactivate();
				UIActions.GetInstance().GoToScreen("CampaignMap");
				PTUIScreenManager.GetInstance().SetBackScreen("CampaignMap", "Home");
				break;
			}
		}
	}
	public void TryEnterMissionIntegrityOK()
	{
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		wargearAdvisor.AutoEquip();
		UIActions_Missions.GetInstance().EnterMission();
	}
	/// <summary>
	/// goToCrafting stays true unless the action opens a different screen itself; only then is the
	/// crafting screen skipped.
	/// </summary>
	private void SetUpActionAndGoToCraftingScreenIfNeeded()
	{
		bool goToCrafting = true;
		// Types not in the switch, such as EquipItem or the navigation types, open the crafting
		// screen in Normal mode without doing the action itself.
		CraftingScreenMode craftingMode = CraftingScreenMode.Normal;
		WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
		switch (m_action.GetActionType())
		{
			case WargearAdvisorActionType.UpgradeItem:
			{
				craftingMode = CraftingScreenMode.Upgrading;
				// -1 clears any pipeline preselection left from an earlier action; only
				// HurryPipeline sets a real index.
				wargearAdvisor.SetPreSelectedPipelineIndex(-1);
				break;
			}
			case WargearAdvisorActionType.CraftNewItem:
			{
				craftingMode = CraftingScreenMode.Crafting;
				wargearAdvisor.SetPreSelectedPipelineIndex(-1);
				break;
			}
			case WargearAdvisorActionType.CollectItem:
			{
				int pipelineOrMission = m_action.GetPipelineOrMission();
				GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
				// The crafted item in that pipeline is converted to a crate and opened on the
				// salvage screen.
				InventoryItem item = craftingData.ConvertCraftedItemToCrate(pipelineOrMission);
				UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, item);
				goToCrafting = false;
				break;
			}
			case WargearAdvisorActionType.HurryPipeline:
			{
				craftingMode = CraftingScreenMode.Crafting;
				int pipelineIndex = m_action.GetPipelineOrMission();
				wargearAdvisor.SetPreSelectedPipelineIndex(pipelineIndex);
				break;
			}
		}
		if (goToCrafting)
		{
			UIScreen_Wargear.GetInstance().GoToCrafting(craftingMode);
		}
	}
	public void HighlightButton(bool highlight)
	{
		m_button.SetHighlighted(highlight);
	}
}
