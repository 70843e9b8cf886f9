/*
 * Lazily created singleton that queues reward records fetched from the backend and handles them
 * one at a time. RefreshServerRewards requests pending rewards, and the callback merges any new
 * ones into the queue. StartRewardingProcessNextPendingAward takes the head record, marks the
 * manager busy and queues the pending-rewards dialog. FinishRewardingProcessNextPendingAward then
 * removes that record and clears the busy flag. Records become RewardInstances by treating each
 * reward ID as a reward set ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerRewardManager
{
    /// <summary>
    /// Created by the first GetInstance call.
    /// </summary>
    private static ServerRewardManager m_instance;
    /// <summary>
    /// Stays null until the first push, and every reader treats null as empty.
    /// </summary>
    private List<GSRewardsData> m_pendingRewardList;
    private bool m_busyAwardingRewards;
    /// <summary>
    /// Set by Start and read back by Finish, which removes this record from the queue; it is not
    /// cleared afterwards.
    /// </summary>
    private GSRewardsData m_currentPendingRewardBeingCollected;

    public bool BusyAwardingRewards
    {
        get { return this.m_busyAwardingRewards; }
        set { this.m_busyAwardingRewards = value; }
    }

    public static ServerRewardManager GetInstance()
    {
        if (m_instance == null)
            m_instance = new ServerRewardManager();
        return m_instance;
    }

    public void RefreshServerRewards()
    {
        BackEnd.GetInstance().RequestPendingRewards(new Action<List<GSRewardsData>>(OnGSRewardsPendingAvailable));
    }

    private void OnGSRewardsPendingAvailable(List<GSRewardsData> rewardDataList)
    {
        // Null or empty responses leave the queue untouched.
        if (rewardDataList == null || rewardDataList.Count <= 0)
            return;
        PushPendingRewards(rewardDataList);
    }

    public void PushPendingRewards(List<GSRewardsData> pendingRewardListToAdd)
    {
        if (m_pendingRewardList == null)
            m_pendingRewardList = new List<GSRewardsData>();
        List<GSRewardsData> newRewardList = new List<GSRewardsData>();
        foreach (GSRewardsData rewardsData in pendingRewardListToAdd)
        {
            // Records already queued are skipped by GSRewardsData's equality, so repeated
            // refreshes do not add them twice.
            if (!m_pendingRewardList.Contains(rewardsData))
            {
                m_pendingRewardList.Add(rewardsData);
                newRewardList.Add(rewardsData);
            }
        }
        // Only the first newly queued periodic-challenge reward in a batch fires the quest and
        // analytics events.
        foreach (GSRewardsData rewardsData in newRewardList)
        {
            if (rewardsData.isFromPeriodicChallenge)
            {
                GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PeriodicChallengeTop, rewardsData.PlayerRankTierAchieved);
                Analytics.GetCastedInstance().RecordEvent_ChallengeEnded(rewardsData.RewardSource, rewardsData.RewardTimeStampRef, rewardsData.PlayerRankTierAchieved, rewardsData.PlayerID, rewardsData.PlayerLBRank);
                break;
            }
        }
    }

    public bool RemovePendingRewardData(GSRewardsData pendingReward)
    {
        if (m_pendingRewardList == null || !m_pendingRewardList.Contains(pendingReward))
            return false;
        return m_pendingRewardList.Remove(pendingReward);
    }

    public bool PeekNextPendingRewardData(out GSRewardsData nextPendingRewardData)
    {
        if (m_pendingRewardList == null || m_pendingRewardList.Count == 0)
        {
            nextPendingRewardData = default(GSRewardsData);
            return false;
        }
        // Peeks without removing, so the record stays at the head until Finish removes it.
        nextPendingRewardData = m_pendingRewardList[0];
        return true;
    }

    public int GetPendingRewardDataCount()
    {
        if (m_pendingRewardList == null || m_pendingRewardList.Count == 0)
            return 0;
        return m_pendingRewardList.Count;
    }

    public void StartRewardingProcessNextPendingAward()
    {
        GSRewardsData nextPendingRewardData;
        if (!GetInstance().PeekNextPendingRewardData(out nextPendingRewardData))
            return;
        // Calling Start again before Finish picks the same head record, because nothing is removed
        // until Finish runs.
        m_currentPendingRewardBeingCollected = nextPendingRewardData;
        BusyAwardingRewards = true;
        // The dialog is fetched by its listed name and cast directly, so it must be registered
        // under that name with that type.
        UIDialog_ServerRewardsPending listedDialog = (UIDialog_ServerRewardsPending)PTUIDialogManager.GetListedDialog("UIDialog_ServerRewardsPending");
        listedDialog.SetUp();
        PTUIDialogManager.QueueDialog(listedDialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
    }

    public GSRewardsData GetCurrentlyPendingRewardBeingCollected()
    {
        return m_currentPendingRewardBeingCollected;
    }

    public void FinishRewardingProcessNextPendingAward()
    {
        // The removal result is ignored, and the busy flag is cleared even when the record was no
        // longer queued.
        bool removed = GetInstance().RemovePendingRewardData(m_currentPendingRewardBeingCollected);
        BusyAwardingRewards = false;
    }

    public List<RewardInstance> GetAllRewardInstancesForGSReward(GSRewardsData gsRewardsData, int seed)
    {
        List<RewardInstance> rewardInstances = new List<RewardInstance>();
        // Instances from all reward IDs are joined in ID order, and all of them use the same seed.
        for (int index = 0; index < gsRewardsData.RewardIDs.Count; ++index)
        {
            string rewardId = gsRewardsData.RewardIDs[index];
            List<RewardInstance> rewardInstanceForRewardId = GetRewardInstanceForRewardID(rewardId, seed);
            rewardInstances.AddRange(rewardInstanceForRewardId);
        }
        return rewardInstances;
    }

    public List<RewardInstance> GetRewardInstanceForRewardID(string rewardID, int seed)
    {
        RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
        // A seed of -1 asks for a random seed in [-100000, 100000), since Unity's integer Range
        // excludes the max.
        if (seed == -1)
            seed = UnityEngine.Random.Range(-100000, 100000);
        return rewardSystem.CreateAllRewardInstances(rewardID, seed);
    }
}
