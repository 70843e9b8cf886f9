/*
 * Displays one reward in a slot that has a child group for each reward kind. ShowReward hides
 * every group, checks which instance-data type the reward carries, and calls the matching virtual
 * Show method, which turns its group on and fills text, icons, tooltip and backing art.
 * ShowMystery shows the optional mystery group instead. Each call also records a tooltip string
 * and a key colour, which callers read back through the two getters afterwards. Subclasses
 * override the Show methods and GetCurrencySprite to change the layout.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRewardView : MonoBehaviour
{
	/// <summary>
	/// Decides in SetSprite whether consumable icons use the small sprite or the loaded large
	/// sprite.
	/// </summary>
	public enum Mode
	{
		SmallSprite,
		LargeSprite
	}

	public Mode m_mode;

	public GameObject m_currencyGroup;

	public GameObject m_consumableGroup;

	public GameObject m_itemGroup;

	public GameObject m_customisationGroup;

	public GameObject m_vipTokenGroup;

	public GameObject m_mysteryGroup;

	/// <summary>
	/// Optional; SetBackingArt and HideBackingArt do nothing when it is null.
	/// </summary>
	public Image m_backingArt;

	public PTTextMeshPro m_currencyText;

	public Image m_currencyIcon;

	public PTTextMeshPro m_consumableText;

	public Image m_consumableIcon;

	public PTTextMeshPro m_itemText;

	public Image m_itemIconPlain;

	public Image m_itemIconMain;

	public Image m_itemIconGlow;

	public PTTextMeshPro m_custText;

	public RawImage m_custThumbnail;

	public Image m_custColor;

	public PTTextMeshPro m_vipTokenText;

	/// <summary>
	/// Reset at the start of ShowReward, and stays empty when no Show method sets it, for example
	/// for a VIP token or a customisation with no bonus stat.
	/// </summary>
	private string m_tooltipForLastDisplayedItem = string.Empty;

	/// <summary>
	/// Starts black and is replaced by the instance data's key colour in ShowReward or by grey in
	/// ShowMystery. A reward with no instance data leaves the previous colour in place.
	/// </summary>
	private Color m_keyColourForReward = Color.black;

	public string GetToolTipString()
	{
		return this.m_tooltipForLastDisplayedItem;
	}

	public Color GetRewardColour()
	{
		return this.m_keyColourForReward;
	}

	/// <summary>
	/// When itemGenSeed has a value, it seeds the generator that ShowItem uses to build the item
	/// described in the tooltip; when it is null, no generator is passed.
	/// </summary>
	public void ShowReward(RewardInstance reward, uint? itemGenSeed = null)
	{
		this.m_tooltipForLastDisplayedItem = string.Empty;
		this.m_itemGroup.SetActive(false);
		this.m_currencyGroup.SetActive(false);
		this.m_consumableGroup.SetActive(false);
		this.m_customisationGroup.SetActive(false);
		this.m_vipTokenGroup.SetActive(false);
		// The mystery group is optional and is the only group checked for null here.
		if (this.m_mysteryGroup != null)
		{
			this.m_mysteryGroup.SetActive(false);
		}
		RewardInstanceData instanceData = reward.GetInstanceData();
		if (instanceData != null)
		{
			// The as-casts choose the Show method by runtime type. Instance data of none of these
			// types leaves every group hidden and the tooltip empty.
			RewardInstanceDataItem rewardInstanceDataItem = instanceData as RewardInstanceDataItem;
			RewardInstanceDataCurrency rewardInstanceDataCurrency = instanceData as RewardInstanceDataCurrency;
			RewardInstanceDataConsumable rewardInstanceDataConsumable = instanceData as RewardInstanceDataConsumable;
			RewardInstanceDataCustomisation rewardInstanceDataCustomisation = instanceData as RewardInstanceDataCustomisation;
			RewardInstanceDataVIPToken rewardInstanceDataVIPToken = instanceData as RewardInstanceDataVIPToken;
			if (rewardInstanceDataItem != null)
			{
				this.ShowItem(reward, rewardInstanceDataItem, itemGenSeed);
			}
			if (rewardInstanceDataCurrency != null)
			{
				this.ShowCurrency(reward, rewardInstanceDataCurrency);
			}
			if (rewardInstanceDataConsumable != null)
			{
				this.ShowConsumable(reward, rewardInstanceDataConsumable);
			}
			if (rewardInstanceDataCustomisation != null)
			{
				this.ShowCustomisation(reward, rewardInstanceDataCustomisation);
			}
			if (rewardInstanceDataVIPToken != null)
			{
				this.ShowVIPToken(reward, rewardInstanceDataVIPToken);
			}
		}
		if (instanceData != null)
		{
			this.m_keyColourForReward = instanceData.GetKeyColor();
		}
	}

	public void ShowMystery(string tooltip = "")
	{
		// Without a mystery group the other groups are left as they were, and only the tooltip,
		// the grey colour and the hidden backing art change.
		if (this.m_mysteryGroup != null)
		{
			this.m_itemGroup.SetActive(false);
			this.m_currencyGroup.SetActive(false);
			this.m_consumableGroup.SetActive(false);
			this.m_customisationGroup.SetActive(false);
			this.m_vipTokenGroup.SetActive(false);
			this.m_mysteryGroup.SetActive(true);
		}
		this.m_tooltipForLastDisplayedItem = tooltip;
		this.m_keyColourForReward = Color.grey;
		this.HideBackingArt();
	}

	protected virtual void ShowItem(RewardInstance inst, RewardInstanceDataItem instData, uint? itemGenSeed = null)
	{
		this.m_itemGroup.SetActive(true);
		if (this.m_itemText != null)
		{
			// Puts the name on the first line and the gear score in white on the second. The
			// quality colour tints the whole text, and the white tag overrides it for the second
			// line.
			this.m_itemText.text = GameText.Get(instData.m_nameStringID) + "\n<#ffffff>" + GameText.GetGearScoreString(instData.m_gearScore);
			this.m_itemText.color = InventoryItem.GetQualityColor(instData.m_quality);
		}
		this.m_itemIconMain.color = InventoryItem.GetQualityColor(instData.m_quality);
		// A known item type with a subtype gets the weapon's main and glow sprites and a tooltip
		// taken from a generated item. Otherwise the crate sprite is shown, with a tooltip chosen
		// by quality.
		if (instData.m_itemTypeKnown && instData.m_subType != ItemSubType.None)
		{
			this.m_itemIconMain.sprite = instData.GetWeaponSprite_Main();
			this.m_itemIconGlow.sprite = instData.GetWeaponSprite_Glow();
			this.m_itemIconMain.enabled = true;
			this.m_itemIconGlow.enabled = true;
			this.m_itemIconPlain.enabled = false;
			RewardDefItem rewardDefItem = inst.GetRewardDef() as RewardDefItem;
			if (rewardDefItem != null)
			{
				PTRandom rng = (!itemGenSeed.HasValue) ? null : new PTRandom(itemGenSeed.Value, false);
				InventoryItem inventoryItem = rewardDefItem.GenerateItemFromRewardInst(instData, rng);
				if (inventoryItem != null)
				{
					this.m_tooltipForLastDisplayedItem = inventoryItem.GetInfoPanelText();
				}
			}
		}
		else
		{
			this.m_itemIconPlain.sprite = instData.GetCrateSprite();
			this.m_itemIconMain.enabled = false;
			this.m_itemIconGlow.enabled = false;
			this.m_itemIconPlain.enabled = true;
			string tooltip = string.Empty;
			// Only these four qualities have a crate tooltip key; any other quality keeps
			// string.Empty as the key passed to GameText.Get.
			switch (instData.m_quality)
			{
			case ItemQuality.Reinforced:
				tooltip = "STR_TOOLTIP_REWARD_GREEN_LOOT_CRATE";
				break;
			case ItemQuality.Superior:
				tooltip = "STR_TOOLTIP_REWARD_BLUE_LOOT_CRATE";
				break;
			case ItemQuality.Masterwork:
				tooltip = "STR_TOOLTIP_REWARD_PURPLE_LOOT_CRATE";
				break;
			case ItemQuality.Artifact:
				tooltip = "STR_TOOLTIP_REWARD_ORANGE_LOOT_CRATE";
				break;
			}
			this.m_tooltipForLastDisplayedItem = GameText.Get(tooltip);
		}
		// Only item rewards tint the backing art with the key colour; currency and consumables use
		// white.
		this.SetBackingArt(instData, true);
	}

	protected virtual void ShowCurrency(RewardInstance inst, RewardInstanceDataCurrency instData)
	{
		this.m_currencyGroup.SetActive(true);
		if (this.m_currencyText != null)
		{
			// Shows the currency name on one line and the amount, without an icon, on the next.
			this.m_currencyText.text = GameText.GetCurrencyName(instData.m_curType) + "\n" + GameText.GetCurrencyStringWithoutIcon(instData.m_curType, instData.m_count);
		}
		// Currency types other than Hard and Soft keep the tooltip empty, as reset in ShowReward.
		switch (instData.m_curType)
		{
		case ECurrencyType.Hard:
			this.m_tooltipForLastDisplayedItem = GameText.Get("STR_TOOLTIP_REWARD_HARD_CURRENCY");
			break;
		case ECurrencyType.Soft:
			this.m_tooltipForLastDisplayedItem = GameText.Get("STR_TOOLTIP_REWARD_SOFT_CURRENCY");
			break;
		}
		this.m_currencyIcon.sprite = this.GetCurrencySprite(instData.m_curType);
		this.SetBackingArt(instData, false);
	}

	protected virtual void ShowConsumable(RewardInstance inst, RewardInstanceDataConsumable instData)
	{
		this.m_consumableGroup.SetActive(true);
		// The consumable definition is looked up only to get its localised name.
		GameDataConsumable gameDataConsumable = GameData.GetInstance().GetConsumables().Get(instData.m_consumable);
		if (this.m_consumableText != null)
		{
			// For example, a count of 3 gives the name inside the gold-coloured tag, a line break,
			// the off-white colour code, and then x3.
			this.m_consumableText.text = string.Concat(new object[]
			{
				"<#ffbe06>",
				GameText.Get(gameDataConsumable.GetNameStringId()),
				"\n",
				GameText.GetOffWhiteColor(),
				"x",
				instData.m_count
			});
		}
		string text = string.Empty;
		switch (instData.m_consumable)
		{
		case EConsumable.BoostXP:
			text = "STR_TOOLTIP_REWARD_BOOST_XP";
			break;
		case EConsumable.BoostKnight:
			text = "STR_TOOLTIP_REWARD_BOOST_KNIGHT";
			break;
		case EConsumable.BoostLoot:
			text = "STR_TOOLTIP_REWARD_BOOST_LOOT";
			break;
		case EConsumable.BoostCurrency:
			text = "STR_TOOLTIP_REWARD_BOOST_CURRENCY";
			break;
		case EConsumable.Revive:
			text = "STR_TOOLTIP_REWARD_BOOST_REVIVE";
			break;
		case EConsumable.Random:
			text = "STR_TOOLTIP_REWARD_BOOST_RANDOM";
			break;
		}
		this.m_tooltipForLastDisplayedItem = GameText.Get(text);
		this.SetSprite(this.m_consumableIcon, instData);
		this.SetBackingArt(instData, false);
	}

	protected virtual void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData)
	{
		this.m_customisationGroup.SetActive(true);
		if (this.m_custText != null)
		{
			this.m_custText.text = GameText.Get(instData.m_nameStringID) + "\n" + GameText.GetOffWhiteColor() + GameText.Get(instData.m_typeStringID);
		}
		// Uses the thumbnail when one is present, otherwise a flat swatch in the data's UI colour;
		// exactly one of the two objects stays active.
		if (instData.m_thumbnail != null)
		{
			this.m_custThumbnail.texture = instData.m_thumbnail;
			this.m_custColor.gameObject.SetActive(false);
			this.m_custThumbnail.gameObject.SetActive(true);
		}
		else
		{
			this.m_custThumbnail.texture = null;
			this.m_custColor.color = instData.m_uiColor;
			this.m_custColor.gameObject.SetActive(true);
			this.m_custThumbnail.gameObject.SetActive(false);
		}
		switch (instData.m_type)
		{
		case RewardDefCustomisation.ECustomisationType.Emblem:
		{
			WargearTextureListEntry emblem = WargearDatabase.GetInstance().GetEmblem(instData.m_id);
			// The tooltip is set only when the emblem has a bonus stat. The fraction is scaled to
			// a whole percent, so 0.25 becomes 25, with the int cast truncating any remainder.
			if (emblem != null && emblem.m_bonusStatType != EItemEffectType.None)
			{
				this.m_tooltipForLastDisplayedItem = string.Concat(new string[]
				{
					GameText.Get("STR_EMBLEMBONUS"),
					":\n<#ffff00>",
					ItemEffects.GetInstance().GetFormattedEffectString(emblem.m_bonusStatType, (int)(emblem.m_bonusStatPercentage * 100f))
				});
			}
			break;
		}
		case RewardDefCustomisation.ECustomisationType.Livery:
		{
			WargearLiveryData wargearLiveryData = WargearDatabase.GetInstance().GetLivery(instData.m_id);
			// Applies the same rule as for emblems, this time to liveries.
			if (wargearLiveryData != null && wargearLiveryData.m_bonusStatType != EItemEffectType.None)
			{
				this.m_tooltipForLastDisplayedItem = string.Concat(new string[]
				{
					GameText.Get("STR_LIVERYBONUS"),
					":\n<#ffff00>",
					ItemEffects.GetInstance().GetFormattedEffectString(wargearLiveryData.m_bonusStatType, (int)(wargearLiveryData.m_bonusStatPercentage * 100f))
				});
			}
			break;
		}
		}
		// Customisations and VIP tokens hide the backing art.
		this.HideBackingArt();
	}

	protected virtual void ShowVIPToken(RewardInstance inst, RewardInstanceDataVIPToken instData)
	{
		this.m_vipTokenGroup.SetActive(true);
		if (this.m_vipTokenText != null)
		{
			this.m_vipTokenText.text = string.Concat(new object[]
			{
				GameText.Get("STR_VIP"),
				"\n",
				GameText.GetOffWhiteColor(),
				instData.m_count
			});
		}
		this.HideBackingArt();
	}

	protected virtual Sprite GetCurrencySprite(ECurrencyType m_curType)
	{
		return UIIcons.GetInstance().GetCurrencyIcon(m_curType);
	}

	protected void SetSprite(Image target, RewardInstanceData reward)
	{
		if (this.m_mode == Mode.SmallSprite)
		{
			target.sprite = reward.GetSmallSprite();
		}
		else
		{
			target.sprite = reward.LoadLargeSprite();
		}
	}

	private void SetBackingArt(RewardInstanceData reward, bool tintWithKeyColor = false)
	{
		if (this.m_backingArt != null)
		{
			this.m_backingArt.sprite = reward.GetBackingArt();
			// Keeps the existing alpha so that only RGB changes; for example, a backing drawn at
			// alpha 0.5 stays at half opacity whatever the key colour is.
			float a = this.m_backingArt.color.a;
			Color color = (!tintWithKeyColor) ? Color.white : reward.GetKeyColor();
			color.a = a;
			this.m_backingArt.color = color;
			this.m_backingArt.enabled = true;
		}
	}

	private void HideBackingArt()
	{
		if (this.m_backingArt != null)
		{
			this.m_backingArt.enabled = false;
		}
	}
}
