/*
 * Dialog for a reward the server holds for the player. SetUp takes the reward currently being
 * collected from ServerRewardManager and builds its reward instances. It then picks one of two
 * sub-panels, for a periodic challenge or a generic reward, and fills its header, detail lines,
 * rank sprite and seed. Accepting asks the back end to remove the pending reward. Only on success
 * are the instances awarded and the salvage screen opened; on failure the dialog closes and the
 * manager moves to the next pending award. SetUp must run first, because the callbacks use the
 * list, data and source it stores.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UIDialog_ServerRewardsPending : PTUIDialogBase 
{
    public void SetUp()
    {
        GSRewardsData rewardsData = ServerRewardManager.GetInstance().GetCurrentlyPendingRewardBeingCollected();
        // Instances are generated from the reward data with its item seed, so the same seed yields
        // the same items.
        m_rewardInstanceList = ServerRewardManager.GetInstance().GetAllRewardInstancesForGSReward(rewardsData, rewardsData.GetItemGenerationSeed());
        m_rewardsData = rewardsData;

        string mainText = string.Empty;
        List<string> subTextList = null;
        ServerRewardSubDialogPanel serverRewardSubDialogPanel = null;
        Sprite generalSprite = null;

        m_rewardSource = rewardsData.RewardSource;
        m_rewardChallengeName = rewardsData.ChallengeName;

        uint? randRewardSeed = null;

        // Only these two source strings take the challenge layout; every other source, including
        // "Support", uses the generic panel.
        if (m_rewardSource.Equals("DailyChallenge") || m_rewardSource.Equals("PeriodicChallenge"))
        {
            // The panel array is indexed by the enum, so its serialized order must be generic at 0
            // and periodic challenge at 1.
            serverRewardSubDialogPanel = m_serverRewardSubDialogPanels[(int)EServerRewardReason.PeriodicChallenge];

            mainText = GameText.Get(m_rewardChallengeName);
            int tempInt = rewardsData.GetItemGenerationSeed();
            // A seed of -1 means there is no seed, and null is passed to the panel.
            randRewardSeed = (tempInt == -1) ? (uint?)null : (uint)tempInt;

            string dateStr = string.Empty;

            string timestampStr = rewardsData.RewardTimeStampRef;
            // With an underscore, the second underscore-separated part is shown after "#";
            // "Week_12" gives "Name #12".
            if (timestampStr.Contains("_"))
            {
                string[] splitStr = timestampStr.Split('_');
                dateStr = "#" + splitStr[1];
                
                mainText += " " + dateStr;
            }
            else
            {
                // Otherwise the stamp is read as eight digits, DDMMYYYY, and shown after ": " in
                // the current culture's short date form.
                string timeStampYear = timestampStr.Substring(4, 4);
                string timeStampMonth = timestampStr.Substring(2, 2);
                string timeStampDay = timestampStr.Substring(0, 2);
                var d = new System.DateTime(int.Parse(timeStampYear), int.Parse(timeStampMonth), int.Parse(timeStampDay));
                dateStr = d.ToShortDateString();

                mainText += ": " + dateStr;
            }
            


            // Detail lines in order: score, rank name, rank out of participants, tier comment,
            // best score and best player's name.
            subTextList = new List<string>();
            subTextList.Add(string.Format("{0:n0}", rewardsData.PlayerScore));
            // Tiers are 1-based, so tier 1 reads index 0 here and in the sprite array.
            subTextList.Add(GameText.Get(m_dailyRankNameStringIDs[rewardsData.PlayerRankTierAchieved - 1]));

            // Get rank out of total no.
            string rankStr = string.Format("{0:n0}", rewardsData.PlayerLBRank);
            if (rewardsData.NumParticipants > 0)
            {
                // The n0 format adds group separators; rank 1234 of 5000 gives "1,234 / 5,000" in
                // an English culture, and with zero participants only the rank is shown.
                rankStr += " / " + string.Format("{0:n0}", rewardsData.NumParticipants);
            }
            subTextList.Add(rankStr);

            string tierCommentText = GetFinalTierCommentText(rewardsData.PlayerRankTierAchieved);
            subTextList.Add(tierCommentText);

            subTextList.Add(string.Format("{0:n0}", rewardsData.BestPlayerScore));
            subTextList.Add(rewardsData.BestPlayerName);

            // Set the ThemesCrown
            generalSprite = m_dailyRankSprites[rewardsData.PlayerRankTierAchieved - 1];

            //Update analytics.
            PTDeltaDNAProducts productList  = AnalyticsHelper.CreateProducts(m_rewardInstanceList);
            // For example, "<challenge name> Reward - Tier 3", recorded as a receive transaction
            // of the reward instances.
            string specificLocation         = string.Format(m_rewardChallengeName + " Reward - Tier {0}", rewardsData.PlayerRankTierAchieved);
            PTDeltaDNATransaction dnatrans  = AnalyticsHelper.CreateReceiveTransaction("Periodic Challenge", specificLocation, productList);
            Analytics.GetCastedInstance().RecordEvent_Transaction(dnatrans);
        }
        else
        {
            serverRewardSubDialogPanel = m_serverRewardSubDialogPanels[(int)EServerRewardReason.Generic];

            mainText = GameText.Get("STR_GENERIC_REWARD_HEADER");

            // Tokens are replaced first, then the instance count fills the {0} placeholder.
            string subText = GameText.ReplaceTokens(GameText.Get("STR_GENERIC_REWARD_BODY"));
            subText = string.Format(subText, m_rewardInstanceList.Count);

            int tempInt = rewardsData.GetItemGenerationSeed();
            randRewardSeed = (tempInt == -1) ? (uint?)null : (uint)tempInt;

            subTextList = new List<string>();
            subTextList.Add(subText);
            
            // DO NOT SET THE ThemesCrown
            generalSprite = null;
        }
        
        // The other panels are hidden before the chosen one is set up.
        TurnOnPanelToUseAndOffOthers(serverRewardSubDialogPanel);
        serverRewardSubDialogPanel.Setup(m_rewardInstanceList, mainText, subTextList, generalSprite, randRewardSeed);
    }

    private void TurnOnPanelToUseAndOffOthers(ServerRewardSubDialogPanel serverRewardSubDialogPanelToUse)
    {
        foreach (ServerRewardSubDialogPanel serverRewardSubDialogPanelIter in m_serverRewardSubDialogPanels)
        {
            serverRewardSubDialogPanelIter.gameObject.SetActive(serverRewardSubDialogPanelIter == serverRewardSubDialogPanelToUse);
        }
    }

    public void OnPressedAcceptReward()
    {
        // The reward is removed on the server before it is awarded here, so nothing is granted
        // unless the removal succeeds.
        BackEnd.GetInstance().TryRemovingPendingRewards(m_rewardsData, OnPendingRewardsSuccessfullyRemovedFromServer, OnPendingRewardsFailedToBeRemovedFromServer);
    }

    private void OnPendingRewardsSuccessfullyRemovedFromServer(string reason)
    {
        foreach (RewardInstance instance in m_rewardInstanceList)
        {
            instance.Award(ItemCrateType.Bonus);
        }

        Close();

        // "Support" rewards open the salvage screen with null as the last argument; all others
        // pass "Home".
        if (m_rewardSource == "Support")
        {
            UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home", null, null);
        }
        else
        {
            UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home", null, "Home");
        }
    }

    private void OnPendingRewardsFailedToBeRemovedFromServer(string reason)
    {
        // Closes without awarding, and lets the manager continue with the next pending award.
        Close();
        ServerRewardManager.GetInstance().FinishRewardingProcessNextPendingAward();
    }

    private string GetFinalTierCommentText(int i)
    {
        string text = string.Empty;
        // Tiers 1 to 6 map to their result messages; any other tier gives an empty string.
        switch (i)
        {
            case 1:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_1");
                break;
            case 2:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_2");
                break;
            case 3:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_3");
                break;
            case 4:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_4");
                break;
            case 5:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_5");
                break;
            case 6:
                text = GameText.Get("STR_DAILY_EVENT_RESULTS_REWARDMSG_RANK_6");
                break;
        }
        return text;
    }

    private enum EServerRewardReason
    {
        Generic = 0,
        PeriodicChallenge
    }

    /// <summary>
    /// Six entries, indexed by tier minus one.
    /// </summary>
    private string[] m_dailyRankNameStringIDs =
    {
        "STR_DAILY_RANK_1_SHORT",
        "STR_DAILY_RANK_2_SHORT",
        "STR_DAILY_RANK_3_SHORT",
        "STR_DAILY_RANK_4_SHORT",
        "STR_DAILY_RANK_5_SHORT",
        "STR_DAILY_RANK_6_SHORT"
    };

    private string m_rewardSource = string.Empty;
    /// <summary>
    /// Placeholder until SetUp copies the challenge name from the reward data.
    /// </summary>
    private string m_rewardChallengeName = "[Unknown Periodic Challenge]";

    private List<RewardInstance> m_rewardInstanceList;
    private GSRewardsData m_rewardsData;
    
    [SerializeField] private ServerRewardSubDialogPanel[] m_serverRewardSubDialogPanels;

    [SerializeField] private Sprite[] m_dailyRankSprites;
}
