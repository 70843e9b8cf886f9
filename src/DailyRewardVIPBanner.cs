/*
 * Sets up the daily-reward VIP bonus banner in one of two configurations. ShowAsNotVIP shows a
 * padlock, enables a tooltip, builds a two-part message around the first loyalty icon, darkens the
 * bar and pushes the sheen far into the future. ShowAsVIP reverses each of those settings and
 * shows the player's own loyalty icon instead. Each method sets every element the other one
 * changes, except m_text_1's text, which ShowAsVIP only hides.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardVIPBanner : MonoBehaviour
{
    private const string STR_NOT_VIP_PART_1   = "STR_DAILYREWARD_VIP_NONSPENDER_PT_1";
    private const string STR_NOT_VIP_PART_2   = "STR_DAILYREWARD_VIP_NONSPENDER_PT_2";
    private const string STR_VIP_BONUS        = "STR_DAILYREWARD_VIP_SPENDER";
    
    [SerializeField]
    private PTTextMeshPro        m_text_1;
    [SerializeField]
    private PTTextMeshPro        m_text_2;
    [SerializeField]
    private UIRewardView         m_rewardViewer;
    [SerializeField]
    private ParticleSystem       m_rewardParticles;
    [SerializeField]
    private PTUIToolTipNew       m_vipTooltip;
    [SerializeField]
    private PTImageSheen         m_sheener;
    [SerializeField]
    private Image                m_loyaltyIcon;
    [SerializeField]
    private GameObject           m_padlock;
    [SerializeField]
    private Image                m_blackBar;

    /// <summary>
    /// This is the delay that ShowAsVIP restores after ShowAsNotVIP has overwritten it.
    /// </summary>
    private float m_normalSheenDelay = 3f;


    public void ShowAsNotVIP(RewardInstance reward)
    {
        m_padlock.SetActive(true);
        m_rewardViewer.ShowReward(reward);
        m_rewardParticles.gameObject.SetActive(false);

        m_vipTooltip.Enable();

        m_text_1.text = GameText.Get(STR_NOT_VIP_PART_1);
        m_text_1.gameObject.SetActive(true);

        m_loyaltyIcon.sprite = UIIcons.GetInstance().GetLoyaltyIcon(ELoyaltyLevels.Loyalty_1);
        m_loyaltyIcon.gameObject.SetActive(true);

        m_text_2.text = GameText.Get(STR_NOT_VIP_PART_2);
        m_text_2.gameObject.SetActive(true);

        m_blackBar.color = new Color(0f, 0f, 0f, 0.7f);

        // A delay of 999999 seconds, about 11.5 days, keeps the sheen from playing until ShowAsVIP
        // puts m_normalSheenDelay back.
        m_sheener.m_delay = 999999f; //Stupidly long time.
    }

    public void ShowAsVIP(RewardInstance reward, int loyaltyLevel)
    {
        m_padlock.SetActive(false);
        m_rewardViewer.ShowReward(reward);
        m_rewardParticles.gameObject.SetActive(true);

        m_vipTooltip.Disable();

        m_text_1.gameObject.SetActive(false);

        // loyaltyLevel is cast straight to ELoyaltyLevels, so the caller must pass the enum
        // member's numeric value.
        m_loyaltyIcon.sprite = UIIcons.GetInstance().GetLoyaltyIcon((ELoyaltyLevels)loyaltyLevel);
        m_loyaltyIcon.gameObject.SetActive(true);

        m_text_2.text = GameText.Get(STR_VIP_BONUS);
        m_text_2.gameObject.SetActive(true);

        // This bar alpha is lighter than the 0.7 used for non-VIP players.
        m_blackBar.color = new Color(0f, 0f, 0f, 0.42f);
        m_sheener.m_delay = m_normalSheenDelay;
    }
}
