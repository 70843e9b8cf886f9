/*
 * Builds one panel per periodic challenge from the challenge collection. The panels are ordered by
 * list sort order, and events whose maximum level the player has passed are dropped, unless
 * recently entered, in which case they move to the end. Panels are rebuilt whenever the collection
 * reports a refresh (subscribed from Enter to Exit) or when the earliest active challenge runs out
 * of time, measured in realtime. Process goes back when no challenges exist, and resuming the app
 * returns to Home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;

public class UIScreen_EventsOverview : UIFrontEndScreen
{
    [Serializable]
    public class EventDetails
    {
        public string ID;
        public string Title;
        public int SortID;
    }

    [SerializeField] EventOverviewPanel m_eventPanelPrefab;
    [SerializeField] Transform          m_panelContainer;
    [SerializeField] Sprite             m_defaultEventSprite;

    List<EventOverviewPanel> m_eventPanels = new List<EventOverviewPanel>();
    List<GameDataPeriodicChallengeBase> m_challengeList;

    /// <summary>
    /// Realtime of the soonest expiry among active challenges; MaxValue means none is pending, so
    /// Process never triggers a refresh.
    /// </summary>
    private float m_nextExpiryAtRealtime = float.MaxValue;

    public override void Enter()
    {
        // The panels are built before subscribing, so the screen starts filled even if no refresh
        // event arrives.
        RefreshEvents();
        GameData.GetInstance().GetPeriodicChallengeCollection().SubscribeToPCRefreshed(RefreshEvents);
        base.Enter();
    }

    public override void Process(float fTimeStep)
    {
        // With no challenges loaded, the screen leaves straight away and skips the rest of the
        // frame.
        if (m_challengeList == null || m_challengeList.Count == 0)
        {
            PTUIScreenManager.GoBackToPreviousScreen(PTUIScreenActivate.Normal, false);
            return;
        }

        if (Time.realtimeSinceStartup >= m_nextExpiryAtRealtime)
        {
            RefreshEvents();
        }

		base.Process( fTimeStep );
    }

    private void RecheckExpiryTimes()
    {
        m_nextExpiryAtRealtime = float.MaxValue;

        foreach (var c in m_challengeList)
        {
            // Inactive or already expired challenges are skipped, so they cannot schedule an
            // immediate refresh loop.
            if (!c.GetChallengeData().m_ChallengeState.Active || c.TimeRemaining.TotalSeconds <= 0.0)
            {
                continue;
            }
            // Example: 90 seconds remaining at realtime 1000 gives an expiry of 1090.
            float expiryTime = Time.realtimeSinceStartup + (float) c.TimeRemaining.TotalSeconds;
            if (expiryTime < m_nextExpiryAtRealtime)
            {
                m_nextExpiryAtRealtime = expiryTime;
            }
        }
    }

    public override void Exit()
    {
        DestroyAllPanels();
        GameData.GetInstance().GetPeriodicChallengeCollection().UnSubscribeFromPCRefreshed(RefreshEvents);
        base.Exit();
    }

    /// <summary>
    /// Called when the app goes into background mode or restored.
    /// Backgrounding causes a problem because animations on active event icons are removed
    /// so we need to rebuild the event panels
    /// </summary>
    /// <param name="paused">if set to <c>true</c> [paused].</param>
    private void OnApplicationPause(bool paused)
    {
        // On resume the screen goes to Home instead of rebuilding its panels.
        if (!paused)
        {
            PTUIScreenManager.GoBackToScreen("Home", PTUIScreenActivate.Normal, false);
        }
    }

    /// <summary>
    /// Expiry times are taken from the unfiltered list, so an event that is then dropped still
    /// triggers a refresh when it expires.
    /// </summary>
    private void RefreshEvents()
    {
        m_challengeList = GameData.GetInstance().GetPeriodicChallengeCollection().GetChallengeList();
        RecheckExpiryTimes();
        DestroyAllPanels();
        SortAndFilterEvents();
        CreateNewPanels();
    }

    void DestroyAllPanels()
    {
        for (int i = 0; i < m_eventPanels.Count; i++)
        {
            Destroy(m_eventPanels[i].gameObject);
        }
        m_eventPanels.Clear();
    }

    void SortAndFilterEvents()
    {

        // List.Sort is not stable, so challenges with equal sort orders may appear in any order.
        m_challengeList.Sort((a, b) => a.GetChallengeData().m_ChallengeDef.ChallengeListSortOrder.CompareTo(b.GetChallengeData().m_ChallengeDef.ChallengeListSortOrder));

        var removeList = new List <GameDataPeriodicChallengeBase>();
        var reAddList  = new List <GameDataPeriodicChallengeBase>();

        foreach (var c in m_challengeList)
        {
            if (IsPlayerKnightLevelTooHigh(c) && !c.WasRecentlyEntered(3))
            {
                removeList.Add(c);
            }
            else if (IsPlayerKnightLevelTooHigh(c) && c.WasRecentlyEntered(3))
            {
                reAddList.Add(c);
            }
        }

        foreach (var c in removeList)
        {
            m_challengeList.Remove(c);
        }

        // Removing then adding moves each recently entered over-level event to the end, keeping
        // their sorted order among themselves.
        foreach (var c in reAddList)
        {
            m_challengeList.Remove(c);
            m_challengeList.Add(c);
        }
    }

    void CreateNewPanels()
    {
        if (m_challengeList.Count == 0) return;

        for (int i = 0; i < m_challengeList.Count; i++)
        {
            var gdpcb = m_challengeList[i];
            CreateEventPanel(gdpcb, GetUIStateForEvent(gdpcb));
        }

        // Fewer than three panels are centred; three or more are anchored from the left edge.
        if (m_challengeList.Count < 3)
        {
            m_panelContainer.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        }
        else
        {
            m_panelContainer.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);

        }        
    }

    void CreateEventPanel(GameDataPeriodicChallengeBase challenge, EventOverviewPanel.State initialState)
    {
        var panelInstance = Instantiate(m_eventPanelPrefab) as EventOverviewPanel;

        panelInstance.name = "EventOverViewPanel_" + challenge.GetChallengeID();
        panelInstance.transform.SetParent(m_panelContainer, false);

        panelInstance.Setup(challenge, initialState);
        m_eventPanels.Add(panelInstance);
    }

    /// <summary>
    /// Checks run in priority order: inactive, then processing rewards or time used up, then failed
    /// requirements, then available. The two last groups are split by whether any attempt was made.
    /// </summary>
    EventOverviewPanel.State GetUIStateForEvent(GameDataPeriodicChallengeBase challenge)
    {
        if (!challenge.GetChallengeData().m_ChallengeState.Active)
            return EventOverviewPanel.State.Inactive;

        if (challenge.isProcessingRewards() || challenge.TimeRemaining.TotalSeconds <= 0.0f)
            return EventOverviewPanel.State.ProcessingRewards;

        if (!challenge.DoesPlayerMeetRequirements())
            return challenge.AttemptCount <= 0 ? EventOverviewPanel.State.LockedByRequirements : EventOverviewPanel.State.Locked_AndEntered;

        return challenge.AttemptCount <= 0 ? EventOverviewPanel.State.Available_New : EventOverviewPanel.State.Available_Entered;
    }

    bool IsPlayerKnightLevelTooHigh(GameDataPeriodicChallengeBase challenge)
    {
        var playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
        var periodicdef = challenge.GetChallengeData().m_ChallengeDef;

        // Strictly greater, so a player exactly at MaxLevel still sees the event.
        return (playerLevel > periodicdef.MaxLevel);
    }
}
