/*
 * Fills a special-mission dialog from a challenge: level title and description, a fixed image
 * loaded from Resources, and the bonus reward, which is shown only while it has never been looted.
 * UpdateMessage is overridden to do nothing, so the text set here is not replaced.
 */
using UnityEngine;
using TMPro;


public class UIDialog_SpecialMission : PTUIDefaultDialog
{
	[SerializeField] private TextMeshProUGUI m_missionTitle;
	[SerializeField] private TextMeshProUGUI m_missionDescription;
	[SerializeField] private UnityEngine.UI.RawImage m_missionPic;
	[SerializeField] private UIRewardView m_rewardView;
	[SerializeField] private GameObject m_rewardAvailableGroup;
	[SerializeField] private GameObject m_rewardUnavailableGroup;


	public void SetUp(GameDataChallenge chal)
	{
		// Clears the base dialog's message so only these explicit fields carry text.
		m_message = null;
		m_missionPic.texture = UnityEngine.Resources.Load("SpecialMission_Overkill") as UnityEngine.Texture2D;
		m_missionTitle.text = GameText.Get( chal.GetLevel().GetName() );
		m_missionDescription.text = GameText.ReplaceTokens( GameText.Get(chal.GetLevel().GetDescription()) );
		// The reward counts as available only while its looted count is zero; any earlier loot
		// switches to the unavailable group.
		bool rewardAvailable = (chal.GetBonusItemLootedCount() == 0);
		if( rewardAvailable == true )
		{
			m_rewardView.gameObject.SetActive(true);
			m_rewardView.ShowReward(chal.GetBonusItem());
			m_rewardAvailableGroup.SetActive(true);
			m_rewardUnavailableGroup.SetActive(false);
		}
		else
		{
			m_rewardView.gameObject.SetActive(false);
			m_rewardAvailableGroup.SetActive(false);
			m_rewardUnavailableGroup.SetActive(true);
		}
		// Button B is highlighted only while the reward is still available.
		m_buttonB.GetComponent<UINavButton>().SetHighlighted(rewardAvailable);
	}


	public override void UpdateMessage()
	{
		// do nothing, message should be set explicitly
	}
}
