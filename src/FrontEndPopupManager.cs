/*
 * Drives front-end redirects and reward popups. InitOrRefresh resets the idle timer, then either
 * redirects to supply drops or to a stored delayed screen, or refreshes server rewards and fires
 * the daily-reward and patrol-notification hooks. If the back end is not logged in, the reward
 * refresh is deferred through a flag that Update_ later acts on. Update_ adds Time.deltaTime to
 * the idle timer, so it expects to be called once per frame. While no cloud-save resolve is
 * pending or running, it hands out pending server rewards and offerwall gold.
 */
using UnityEngine;

public class FrontEndPopupManager : MonoBehaviour
{
    [SerializeField]
    private PTUIDialogDefinition m_newVersionAvailableDialogDef;
    /// <summary>
    /// Set when InitOrRefresh could not refresh rewards because the back end was logged out;
    /// Update_ retries once logged in and idle, then clears it.
    /// </summary>
    private bool m_needToRequestPendingRewards;
    /// <summary>
    /// Seconds spent idle on an active screen with no dialog showing; it gates the new-version
    /// dialog after 0.5 s.
    /// </summary>
    private float m_fTimeIdleOnThisScreen = 0f;

    public void InitOrRefresh()
    {
        m_fTimeIdleOnThisScreen = 0f;

        // Crates take priority, and the early return skips the delayed redirect and the reward
        // refresh for this call.
        if (FrontEnd.GetInstance().GetSupplyDrops().IsCratesToCollect())
        {
            UIActions.GetInstance().GoToScreen("SupplyDrops");
            return;
        }
        if (!string.IsNullOrEmpty(UIActions.GetInstance().GetDelayedGoToScreenID()))
        {
            string screenID = UIActions.GetInstance().GetDelayedGoToScreenID();
            // Cleared before navigating, so a later InitOrRefresh does not repeat the same
            // redirect.
            UIActions.GetInstance().ClearDelayedGoToScreenID();
            UIActions.GetInstance().GoToScreen(screenID);
            return;
        }
        else
        {
            if (BackEnd.GetInstance().IsGameSparksLoggedIn)
            {
                ServerRewardManager.GetInstance().RefreshServerRewards();
                this.m_needToRequestPendingRewards = false;
            }
            else
            {
                this.m_needToRequestPendingRewards = true;
            }
            DailyRewards.GetInstance().OnHitTriggerPoint();
            GameData.GetInstance().DoPatrolSoftNotificationIfNeeded();
        }
    }

    public void Update_(PTUIScreenState currentScreenState, bool idleOnCurrentScreen)
    {
        if (currentScreenState != PTUIScreenState.Active || PTUIDialogManager.GetActiveDialog() != null)
        {
            this.m_fTimeIdleOnThisScreen = 0f;
        }
        if (currentScreenState == PTUIScreenState.Active && !Global.IsScreenFadedOut())
        {
            if (PTCloudSaveManager.NeedsResolve())
            {
                PTCloudSaveManager.CheckConflicts();
            }
            ServerSettingsInterface.GetInstance().DownloadIfDue();
        }
        // Rewards wait while a cloud-save conflict is unresolved, so they are not granted against
        // state that the resolve may replace.
        if (!PTCloudSaveManager.NeedsResolveOrResolveInProgress())
        {
            if (idleOnCurrentScreen)
            {
                ServerRewardManager serverRewardManager = ServerRewardManager.GetInstance();
                if (this.m_needToRequestPendingRewards && BackEnd.GetInstance().IsGameSparksLoggedIn)
                {
                    serverRewardManager.RefreshServerRewards();
                    this.m_needToRequestPendingRewards = false;
                }
                // Only starts an award when none is in progress, so pending awards are granted one
                // at a time across frames.
                if (serverRewardManager.GetPendingRewardDataCount() > 0 && !serverRewardManager.BusyAwardingRewards)
                {
                    serverRewardManager.StartRewardingProcessNextPendingAward();
                }
            }
        }
        if (!PTCloudSaveManager.NeedsResolveOrResolveInProgress())
        {
            if (idleOnCurrentScreen && !PTUIDialogManager.IsDialogActiveOrQueued())
            {
                if (OfferwallProvider.GetInstance().AnyPendingAwards)
                {
                    OfferwallProvider.GetInstance().RewardPendingGold();
                }
            }
        }
        if (idleOnCurrentScreen)
        {
            if (this.m_fTimeIdleOnThisScreen > 0.5f && GameData.GetInstance().NewVersionNotificationRequired())
            {
                // Marked done before requesting, so the dialog is requested only once.
                GameData.GetInstance().NewVersionNotificationDone();
                UIActions.GetInstance().RequestDialog(this.m_newVersionAvailableDialogDef);
            }
            this.m_fTimeIdleOnThisScreen += Time.deltaTime;
        }

        // This runs whatever the screen state or idle flag: any crate in the inventory opens
        // salvage from "Home" as soon as no dialog is active.
        if (PTUIDialogManager.GetActiveDialog() == null && GameData.GetInstance().GetInventory().GetNumCrates() > 0)
        {
            UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home", null, null);
        }
    }
}
