/*
 * Compact reward view that shows items, currency, consumables and customisations as icons with at
 * most a short count. Icons come from UIIcons or from two serialized currency sprites. None of
 * these overrides writes the tooltip or touches the backing art, so after ShowReward the tooltip
 * stays empty and the backing art keeps its previous state. VIP tokens and the key colour still go
 * through the base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRewardViewSimple : UIRewardView
{
	[SerializeField]
	private Sprite m_OreCurrencySprite;

	[SerializeField]
	private Sprite m_GoldCurrencySprite;

	protected override void ShowItem(RewardInstance inst, RewardInstanceDataItem instData, uint? itemGenSeed)
	{
		this.m_itemGroup.SetActive(true);
		this.m_itemIconMain.color = InventoryItem.GetQualityColor(instData.m_quality);
		if (instData.m_itemTypeKnown && instData.m_subType != ItemSubType.None)
		{
			this.m_itemIconMain.sprite = UIIcons.GetInstance().GetWargearIconSmall(instData.m_subType, false);
			this.m_itemIconGlow.sprite = UIIcons.GetInstance().GetWargearIconSmall(instData.m_subType, true);
			this.m_itemIconMain.enabled = true;
			this.m_itemIconGlow.enabled = true;
			this.m_itemIconPlain.enabled = false;
		}
		else
		{
			// Quality is cast straight to the crate icon enum, so the underlying values of the two
			// enums must line up.
			this.m_itemIconPlain.sprite = UIIcons.GetInstance().GetCrateIcon((EUICrateIcon)instData.m_quality);
			this.m_itemIconMain.enabled = false;
			this.m_itemIconGlow.enabled = false;
			this.m_itemIconPlain.enabled = true;
		}
	}

	protected override void ShowCurrency(RewardInstance inst, RewardInstanceDataCurrency instData)
	{
		this.m_currencyGroup.SetActive(true);
		if (this.m_currencyText != null)
		{
			// Shows only the amount, without the currency name line that the base view adds.
			this.m_currencyText.text = GameText.GetCurrencyStringWithoutIcon(instData.m_curType, instData.m_count);
		}
		this.m_currencyIcon.sprite = this.GetCurrencySprite(instData.m_curType);
	}

	protected override void ShowConsumable(RewardInstance inst, RewardInstanceDataConsumable instData)
	{
		this.m_consumableGroup.SetActive(true);
		if (this.m_consumableText != null)
		{
			// For example, a count of 3 gives the gold tag followed by " X3".
			this.m_consumableText.text = "<#ffbe06> X" + instData.m_count;
		}
		this.m_consumableIcon.sprite = UIIcons.GetInstance().GetConsumableIcon(instData.m_consumable);
	}

	protected override void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData)
	{
		// Makes the same thumbnail-or-swatch choice as the base view, but without the text or
		// bonus tooltip.
		this.m_customisationGroup.SetActive(true);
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
	}

	protected override Sprite GetCurrencySprite(ECurrencyType m_curType)
	{
		if (ECurrencyType.Soft == m_curType)
		{
			return this.m_OreCurrencySprite;
		}
		return this.m_GoldCurrencySprite;
	}
}
