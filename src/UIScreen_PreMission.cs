/*
 * Runs the pre-mission loading screen where blessings (consumables) are shown, can be topped up by
 * a rewarded video ad and are consumed before play resumes. Enter chooses the loading content to
 * drive, decides whether consumables and the ad offer are allowed, and builds the list of
 * blessings an ad may grant. Process plays the panels' activate effects once dialogs have cleared
 * and watches for the continue button. Continuing commits consumables through OnMissionStart, then
 * either resumes at once or waits out a short countdown while consume animations play. The ad
 * callbacks grant one random missing blessing per reward, refresh the panels and hide the ad
 * button when nothing is left or the per-mission cap is reached.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using System;

public class UIScreen_PreMission : UIScreen
{
    /// <summary>
    /// Set by the constructor, so GetInstance returns whichever instance was constructed last.
    /// </summary>
    public static UIScreen_PreMission s_instance = null;
    public GameObject                       m_ConsumablesRoot = null;
    public TextMeshProUGUI                  m_InfoLabel = null;
    public UIConsumablePanel[]				m_ConsumablePanels = null;
    public LoadingScreenContent             m_LoadingScreenContent = null;
    public PTTextCycler                     m_InfoTextCycler = null;
    public GameObject                       m_buttonBlocker;

    /// <summary>
    /// Seconds to wait after the consume animations start before ContinueButtonPressed runs.
    /// </summary>
    private const float k_consumeBlessingsTimerDuration = 0.8f;
    private const string k_blessingUpAudioID            = "InGameUI_Blessing_Up";
    private const string k_blessingConsumedAudioID      = "InGameUI_Blessing_Consumed";

    /// <summary>
    /// Set by Enter and cleared by Process the first time the screen is Active with a non-zero SFX
    /// volume, so sound effects are unmuted once per entry.
    /// </summary>
    protected bool                          m_needToUnmuteSounds;
    protected LoadingScreenContent          m_ActiveLoadingScreenContent = null;

    /// <summary>
    /// Rewards granted by ads since Enter; compared with AdvertisingData's
    /// RandomBlessingsPerMission to hide the ad button.
    /// </summary>
    private int m_adBlessingsReceived = 0;
    /// <summary>
    /// Zero means no pending continue; a positive value counts down in real time, and while it is
    /// non-zero Process neither plays activate effects nor reacts to the continue button.
    /// </summary>
    private float m_consumeBlessingsTimer;
    /// <summary>
    /// Blessings an ad may grant: each consumable type the player holds none of, except None, and
    /// except BoostXP at the level cap; a granted type is removed.
    /// </summary>
    private List<EConsumable> m_adRandomBlessings = new List<EConsumable>();

    public UIScreen_PreMission()
    {
        s_instance = this;
    }

    public static UIScreen_PreMission GetInstance()
    {
        return s_instance;
    }

    //------------------------------

    public override void Enter()
    {
        PrepareLoadingScreenContent();

        m_needToUnmuteSounds = true;

        GameData gameData = GameData.GetInstance();
        GameDataConsumables consumables = gameData.GetConsumables();
        GameDataPlayer gameDataPlayer = gameData.GetPlayerData();

        bool allowConsumables = gameData.IsFeatureUnlocked(GameData.FeatureAccess.Consumables);

        // Periodic challenges run without consumables, which also turns off the ad offer below.
        if (gameData.IsPeriodicChallengeActive())
            allowConsumables = false;

        if (allowConsumables)
        {
            consumables.ToggleOnAllConsumables();
        }
        else
            consumables.ToggleOffAllConsumables();

        foreach (UIConsumablePanel panel in m_ConsumablePanels)
        {
            panel.SetPreviouslyActive(false);
            panel.Refresh();
            panel.SetInteractible(true);
        }

        m_consumeBlessingsTimer = 0.0f;
        m_buttonBlocker.SetActive(false);

        bool canWatchAdvertForBlessings = allowConsumables;

        m_adRandomBlessings.Clear();
        if (canWatchAdvertForBlessings)
        {
            // Walks every enum value below MAX, so each consumable type is checked, including
            // None, which is then excluded.
            for (int consumableIdx = 0; consumableIdx < (int)EConsumable.MAX; consumableIdx++)
            {
                EConsumable consumableType = (EConsumable)consumableIdx;

                bool addBlessingToList = true;
                if (consumables.Get(consumableType).GetCount() > 0)
                    addBlessingToList = false;
                if (consumableType == EConsumable.None)
                    addBlessingToList = false;
                if (consumableType == EConsumable.BoostXP && gameDataPlayer.GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap())
                {
                    addBlessingToList = false;
                }

                if (addBlessingToList)
                    m_adRandomBlessings.Add(consumableType);
            }

            // Reset only on this path; when consumables are not allowed, the count keeps its old
            // value, but the ad button stays hidden anyway.
            m_adBlessingsReceived = 0;

            // If no video is available or no missing blessing can be granted, the button stays
            // hidden, which also keeps FinishedWatchingAd from picking from an empty list.
            if(!PTAdvertisingRewardedVideo.IsVideoAdvertAvailable() || m_adRandomBlessings.Count == 0)
                canWatchAdvertForBlessings = false;
        }

        m_ConsumablesRoot.SetActive(allowConsumables);

        m_InfoTextCycler.ClearStrings();
        {
            GameDataConsumables gameDataConsumables = GameData.GetInstance().GetConsumables();
            foreach (UIConsumablePanel panel in m_ConsumablePanels)
            {
                GameDataConsumable gameDataConsumable = gameDataConsumables.Get(panel.m_consumableType);
                // Adds one cycling info line per panel with a real consumable, formatted as "name:
                // description".
                if (gameDataConsumable != null && panel.m_consumableType != EConsumable.None)
                {
                    m_InfoTextCycler.AddString(string.Format("{0}: {1}",
                        GameText.Get(gameDataConsumable.GetNameStringId()),
                        GameText.Get(gameDataConsumable.GetDescStringId())));
                }
            }
        }

        m_ActiveLoadingScreenContent.ShowVideoAdButton(canWatchAdvertForBlessings);
        m_ActiveLoadingScreenContent.SetVideoAdButtonCallback(DisplayAdvertDialog);
    }

    // ------------------------------
    private void PrepareLoadingScreenContent()
    {
        LoadingScreen loadingScreen = LoadingScreen.GetInstance();

        // The fallback is hidden first; it is shown again at the end only when no LoadingScreen
        // exists and it becomes the active content.
        m_LoadingScreenContent.gameObject.SetActive(false); // hide the fallback loading screen

        // A LoadingScreen instance's content is reused when one exists; otherwise the local
        // fallback is set up for the level.
        if (loadingScreen != null)
        {
            m_ActiveLoadingScreenContent = loadingScreen.GetContent();
            m_ActiveLoadingScreenContent.SwitchToMainUILayer();
            loadingScreen.SwitchToMainUILayer();
        }
        else
        {
            m_ActiveLoadingScreenContent = m_LoadingScreenContent;
            m_ActiveLoadingScreenContent.SetUpForLevel();
            m_ActiveLoadingScreenContent.SwitchToMainUILayer();
        }

        m_ActiveLoadingScreenContent.gameObject.SetActive(true);
    }

    // ------------------------------
    public override void Process(float fTimeStep)
    {
        if(m_eScreenState == PTUIScreenState.Active)
        {
            // Activate effects are only polled while m_LoadingScreenContent is not animating, no
            // consume countdown is running and no dialog is shown or queued.
            if (!m_LoadingScreenContent.IsAnimActive() && m_consumeBlessingsTimer == 0.0f && !PTUIDialogManager.IsDialogActive() && !PTUIDialogManager.IsDialogQueued())
            {
                bool triggeredFX = false;
                foreach (UIConsumablePanel panel in m_ConsumablePanels)
                {
                    panel.RefreshIfNeeded();
                    triggeredFX |= panel.TriggerActivateFXIfNeeded();
                }

                // Plays one sound per frame, however many panels triggered.
                if (triggeredFX)
                {
                    PTAudio.GetInstance().Play2D(k_blessingUpAudioID, 1.0f);
                }
            }
        }

        if (GetState() == PTUIScreenState.Active && m_needToUnmuteSounds && GameData.GetInstance().GetSettings().SfxVolume != 0.0f)
        {
            m_needToUnmuteSounds = false;
            PTAudio.MuteSoundEffects(false);
        }

        base.Process(fTimeStep);

        if (m_consumeBlessingsTimer > 0.0f)
        {
            // Counts down with RealTime.deltaTime rather than fTimeStep; e.g. from 0.8 at 0.02 per
            // frame, continue fires after about forty frames.
            m_consumeBlessingsTimer -= RealTime.deltaTime;

            if (m_consumeBlessingsTimer <= 0.0f)
            {
                ContinueButtonPressed();
            }
        }
        else if (GetState() == PTUIScreenState.Active && m_ActiveLoadingScreenContent.WasContinueButtonPressed() )
        {
            // Reached only while no countdown runs, so a second press during the consume
            // animations is ignored.
            bool triggeredFX = false;

            // Consumables are committed to the mission before the panels' consume animations are
            // checked.
            GameData.GetInstance().GetConsumables().OnMissionStart();

            foreach (UIConsumablePanel panel in m_ConsumablePanels)
            {
                panel.SetInteractible(false);
                triggeredFX |= panel.TriggerConsumeBlessingAnimIfNeeded();
            }

            // With no consume animation, the game resumes at once; otherwise the screen waits
            // k_consumeBlessingsTimerDuration with the buttons blocked.
            if (!triggeredFX)
            {
                ContinueButtonPressed();
            }
            else
            {
                m_consumeBlessingsTimer = k_consumeBlessingsTimerDuration;
                m_buttonBlocker.SetActive(true);

                PTAudio.GetInstance().Play2D(k_blessingConsumedAudioID, 1.0f);
            }
        }
    }

    public void ContinueButtonPressed()
    {
        m_ActiveLoadingScreenContent.Continue();

        Game.GetInstance().ExitUI(EExitUIType.Resume);
        Analytics.GetCastedInstance().RecordEvent_BlessingUsed();
    }

    /// <summary>
    /// Passed to the insufficient-consumables dialog as its purchase callback.
    /// </summary>
    public void PurchaseSuccessful()
    {
        foreach (UIConsumablePanel panel in m_ConsumablePanels)
        {
            panel.Refresh();
        }

        // Hide "Free Booster" if player has all boosters (only loading screen)
        if (HasAllConsumables())
        {
            m_ActiveLoadingScreenContent.ShowVideoAdButton(false);
        }
    }

    public void GoToShop(EConsumable type)
    {
        UIDialog_InsufficientConsumables dialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetListedDialog("UIDialog_InsufficientConsumables");
        PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
        // PurchaseSuccessful is handed over as the callback, so the panels refresh and the ad
        // button is rechecked after a purchase.
        dialog.PopulatePanels(type, PurchaseSuccessful, null);
    }

    public void DisplayAdvertDialog()
    {
        WatchAdForFreeBlessing();
    }

    //------------------------------
    // Rewarded-Ad
    private void WatchAdForFreeBlessing()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("PreMission_FreeBlessing", Analytics.GetCurrentMissionName());

        // The delegates are set before the video is displayed, so the finished and closed
        // callbacks come back to this screen.
        PTAdvertisingRewardedVideo.SetVideoAdvertFinishedDelegate(FinishedWatchingAd);
        PTAdvertisingRewardedVideo.SetVideoAdvertClosedDelegate(ClosedVideoAd);
        PTAdvertisingRewardedVideo.DisplayVideoAdvert();
    }

    private void FinishedWatchingAd(bool isAllowReward)
    {
        if (isAllowReward)
        {
            // Random.Range with int arguments excludes the upper bound, so with three candidates
            // the index is 0, 1 or 2; the list is non-empty because the button is hidden whenever
            // it empties.
            EConsumable consumableType = m_adRandomBlessings[UnityEngine.Random.Range(0, m_adRandomBlessings.Count)];

            //inc the blessing
            GameDataConsumables gameDataConsumables = GameData.GetInstance().GetConsumables();
            // The name is read before the count changes and is only used in the reward message.
            string BlessingName = GameText.Get(GameData.GetInstance().GetConsumables().Get(consumableType).GetNameStringId());
            gameDataConsumables.AddConsumables(consumableType, 1);

            //we have just found the uses for this blessing, so remove it
            m_adRandomBlessings.Remove(consumableType);
            // The type removed above can't be granted again until Enter rebuilds the list; the
            // counter feeds the cap check below, e.g. with RandomBlessingsPerMission at 1 the
            // button hides after the first reward even if candidates remain.
            m_adBlessingsReceived++;

            //refresh the UI
            foreach (UIConsumablePanel panel in m_ConsumablePanels)
            {
                panel.Refresh();
            }

            //if no more blessings remain, then turn off the vid ad button
            if (m_adRandomBlessings.Count == 0)
                m_ActiveLoadingScreenContent.ShowVideoAdButton(false);

            //display the advert reward screen
            //rewards
            UIDialog_AdReward dialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);

            if (BlessingName != null)
                dialog.SetMessage(string.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_BLESSING"), BlessingName));

            //cap the vid button after all have been used
            if (m_adBlessingsReceived >= AdvertisingData.Get().RandomBlessingsPerMission)
                m_ActiveLoadingScreenContent.ShowVideoAdButton(false);

            // The ad reward is logged as a purchase transaction of one consumable priced at 0 hard
            // currency.
            PTDeltaDNAProducts products = new PTDeltaDNAProducts();
            PTDeltaDNAItem consumableItem = AnalyticsHelper.CreateConsumableItem(consumableType, 1);
            products.AddItem(consumableItem);

            PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Supersonic Ad", "supersonic_free_revive", ECurrencyType.Hard, 0, products);

            Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
        }

        // Logged whether or not the reward was allowed.
        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("PreMission_FreeBlessing", isAllowReward, Analytics.GetCurrentMissionName());
    }

    private void ClosedVideoAd()
    {
        // A close without a finish still records a finished event with the reward flag false, so
        // the start logged earlier gets a matching finish.
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("PreMission_FreeBlessing", false, Analytics.GetCurrentMissionName());
        }
    }

    /// <summary>
    /// True only when each consumable type except None has a count above zero; it returns false at
    /// the first missing one.
    /// </summary>
    private bool HasAllConsumables()
    {
        GameData gameData = GameData.GetInstance();
        GameDataConsumables consumables = gameData.GetConsumables();

        for (int consumableIdx = 0;consumableIdx < (int)EConsumable.MAX; consumableIdx++)
        {
            EConsumable consumableType = (EConsumable)consumableIdx;

            if(consumableType == EConsumable.None)
                continue;

            if (consumables.Get(consumableType).GetCount() <= 0)
                return false;
        }

        return true;
    }
}
