/*
 * Large reward view that takes currency icons from two serialized sprites. After the base
 * customisation display, it shows a callout for emblem and livery rewards.
 */
using UnityEngine;

public class UIRewardViewLarge : UIRewardView
{
	[SerializeField]
	private Sprite m_OreCurrencySprite;

	[SerializeField]
	private Sprite m_GoldCurrencySprite;

	[SerializeField]
	private PTTextMeshPro m_customisationUniqueCalloutText;

	protected override Sprite GetCurrencySprite(ECurrencyType m_curType)
	{
		// Soft currency gets the ore sprite; any other type, Hard included, gets the gold sprite.
		if (ECurrencyType.Soft == m_curType)
		{
			return this.m_OreCurrencySprite;
		}
		return this.m_GoldCurrencySprite;
	}

	protected override void ShowCustomisation(RewardInstance inst, RewardInstanceDataCustomisation instData)
	{
		base.ShowCustomisation(inst, instData);
		if (null != this.m_customisationUniqueCalloutText)
		{
			// The callout is shown only for emblems and liveries, and hidden for any other
			// customisation type.
			switch (instData.m_type)
			{
			case RewardDefCustomisation.ECustomisationType.Emblem:
				this.m_customisationUniqueCalloutText.text = GameText.Get("STR_DAILY_EVENT_UNIQUE_EMBLEM");
				this.m_customisationUniqueCalloutText.gameObject.SetActive(true);
				return;
			default:
				this.m_customisationUniqueCalloutText.gameObject.SetActive(false);
				return;
			case RewardDefCustomisation.ECustomisationType.Livery:
				this.m_customisationUniqueCalloutText.text = GameText.Get("STR_DAILY_EVENT_UNIQUE_LIVERY");
				this.m_customisationUniqueCalloutText.gameObject.SetActive(true);
				return;
			}
		}
	}
}
