/*
 * Shows a fixed tooltip string chosen in the inspector: one of several preset text IDs, or any ID
 * entered for FromID. The ID is looked up through GameText after the base setup.
 */
using UnityEngine;

public class PTUIToolTipNew_Simple : PTUIToolTipNew
{
	public enum StandardStrings
	{
		FromID,
		OreDescription,
		GoldDescription,
		CampaignStarDesc,
		PatrolMedalDesc,
		XPDescription
	}

	private const string ORE_DESC_ID = "STR_TOOLTIP_ORE";
	private const string GOLD_DESC_ID = "STR_TOOLTIP_GOLD";
	private const string CAMP_STAR_DESC_ID = "STR_TOOLTIP_STARS";
	private const string PAT_MEDAL_DESC_ID = "STR_TOOLTIP_PATROLS";
	private const string XP_DESC_ID = "STR_TOOLTIP_XP";

	[SerializeField] private StandardStrings m_stringToShow;
	[SerializeField] private string m_otherStringID;

	protected override void Start()
	{
		base.Start();
	}
	
	protected override void SetupVisuals()
	{
		base.SetupVisuals();

		string message = string.Empty;
		switch(m_stringToShow)
		{
			case StandardStrings.FromID:
				// FromID uses the inspector string; every other choice maps to its constant ID.
				message = m_otherStringID;
				break;
			case StandardStrings.OreDescription:
				message = ORE_DESC_ID;
				break;
			case StandardStrings.GoldDescription:
				message = GOLD_DESC_ID;
				break;
			case StandardStrings.CampaignStarDesc:
				message = CAMP_STAR_DESC_ID;
				break;
			case StandardStrings.PatrolMedalDesc:
				message = PAT_MEDAL_DESC_ID;
				break;
			case StandardStrings.XPDescription:
				message = XP_DESC_ID;
				break;
		}

		// This runs after base.SetupVisuals, so the tooltip is already initialised.
		// PTUIToolTipLayout.Show refuses to open while the text is empty.
		m_createdTooltip.SetText(GameText.Get(message));
	}
}
