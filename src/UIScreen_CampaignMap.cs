/*
 * Runs a horizontally scrolling campaign map in which each chapter is a panel and the last panel
 * shows patrols. Static fields set before the screen opens (SelectMissionBeforeEnter,
 * SelectChapterBeforeEnter, GoToFurthestChapter, GoToMissionDetails) are read in Enter to choose
 * the starting chapter, pinning and mission restriction. Each Process frame turns drag input from
 * MapInputState into the float m_chapterScrollPos, applies momentum and a snap ease to a whole
 * chapter, clamps it and passes it to the map elements. LateUpdate then places a fixed pool of
 * mission buttons over the 3D mission models of the centred and adjacent chapters. MapSettled
 * detects when scrolling stops on a new chapter and gates chapter unlock animations and
 * intervention refreshes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIScreen_CampaignMap : UIScreenBase_Map
{
    /// <summary>
    /// Seconds UpdateDisplay must count, with no chapter unlock animation pending and no dialog
    /// active or queued, before it grants one mission unlock animation.
    /// </summary>
    private const float kTimeBeforeTriggeringLevelUnlockAnim = 1f;

    /// <summary>
    /// Set in Awake and used by the static helpers; it stays null until the screen has woken, so
    /// those helpers check it or only store state for the next Enter.
    /// </summary>
    static UIScreen_CampaignMap s_instance = null;

    /// <summary>
    /// Drag distance, as a fraction of screen height, that passes unchanged while the map is
    /// pinned. Beyond it UpdateInput adds resistance; with 0.03, a 0.1 drag moves the map 0.051,
    /// and larger drags approach 0.06.
    /// </summary>
    [SerializeField] float m_pinnedDragLimit = 0.03f;

    [SerializeField] GameObject m_campaignPanel;
    [SerializeField] GameObject m_campaignButtonBar;

    [SerializeField] PTUIScreenGroup m_screenGroup;

    [SerializeField] PTUIScreenButton m_prevChapterButton;
    [SerializeField] PTUIScreenButton m_nextChapterButton;
    [SerializeField] PTUIScreenButton m_togglePatrolsButton;

    [SerializeField] UICampaignMissionButton m_missionButtonTemplate;
    [SerializeField] GameObject m_chapterPanelTemplate;
    [SerializeField] GameObject m_navigationDotTemplate;

    [SerializeField] Sprite m_patrolSpriteOn;
    [SerializeField] Sprite m_patrolSpriteOff;

    /// <summary>
    /// Each toggler gets TriggerRefresh with the displayed chapter index on every Process frame.
    /// </summary>
    [SerializeField] PTUIIndexBasedSpriteToggler[] m_chapterSpriteTogglers;

    [SerializeField] PTTextMeshPro m_togglePatrolsText;

    [SerializeField] UINavButtonNotifier m_patrolsNotifier;
    [SerializeField] UINavButtonTimer m_patrolsTimer;

    [SerializeField] PTAutocroppedImage m_titleBanner;

    /// <summary>
    /// Starts at -1 so the first MapSettled always counts as a chapter change and enables that
    /// panel's chapter unlock animation.
    /// </summary>
    int m_chapterPreviouslySettledOn = -1;
    MapInputState m_inputState = new MapInputState();

    /// <summary>
    /// Set by the UpdateDisplay timer and cleared by the first waiting mission button that uses it,
    /// so at most one mission unlock animation starts per grant.
    /// </summary>
    bool m_allowedToPlayUnlockingAnimations = false;
    float m_triggerUnlockAnimTimer = 0f;
    
    UICampaignChapterPanel[] m_chapterPanels;
    UICampaignMissionButton[] m_missionButtons;
    GameObject[] m_navigationDots;
    /// <summary>
    /// Chapter position as a float: a whole number centres that panel and a fraction sits between
    /// two. Process clamps it to 0..m_numChapters-1.
    /// </summary>
    float m_chapterScrollPos;
    int m_numChapters;
    /// <summary>
    /// The patrols panel is always the last one, one less than the number of available chapters.
    /// </summary>
    int m_patrolChapterIdx;
    /// <summary>
    /// The snap and button scroll eases from Src to Dst while m_chapterScrollLerpTimer falls from 1
    /// to 0 in Process.
    /// </summary>
    float m_chapterScrollLerpSrc;
    float m_chapterScrollLerpDst;
    float m_chapterScrollLerpTimer;
    /// <summary>
    /// Last unlocked non-patrol panel that UpdateButtonStates saw centred; TogglePatrols returns to
    /// it when leaving patrols.
    /// </summary>
    int m_lastNonPatrolChapterLookedAt;
    bool m_viewingPatrols;

    public bool ScreenIsSettled { get; private set; }
    /// <summary>
    /// Rounds the scroll position, so 2.4 shows panel 2 and 2.6 shows panel 3; Mathf.RoundToInt
    /// sends an exact 2.5 to the even value, 2.
    /// </summary>
    public int DisplayedChapter
    {
        get
        {
            return Mathf.RoundToInt(this.m_chapterScrollPos);
        }
    }
    public bool DisplayedChapterIsPatrols
    {
        get
        {
            return (this.DisplayedChapter == this.m_patrolChapterIdx);
        }
    }

    /// <summary>
    /// Set on Enter and on each chapter change; Process clears it and calls
    /// PTInterventionSystem.Refresh once no active mission button is waiting for or playing an
    /// unlock animation.
    /// </summary>
    bool m_needToRefreshInterventions;
    /// <summary>
    /// Size of the mission button pool. UpdateDisplay takes one button per mission across the
    /// centred and adjacent chapter and indexes the pool without a bound check, so their missions
    /// together must fit in this count.
    /// </summary>
    const int MaxRequiredMissionButtons = 11;

    /// <summary>
    /// These statics outlive the screen's active time, so calls made while another screen is shown
    /// take effect on the next Enter.
    /// </summary>
    static bool s_scrollFromPrevChapter = false;
    static bool s_goToFurthestChapter = true;
    static int s_chapterToSelectOnEntry = -1;

    static bool s_pinMapOnSelectedScreen = false;

    /// <summary>
    /// Level index that is the only selectable mission, or -1 for no restriction; Exit resets it.
    /// </summary>
    static int s_restrictToMission = -1;

    // Data to set up mission details screen
    static bool s_isGoToMissionDetails = false;
    /// <summary>
    /// Level index that the instance GoToMissionDetails opens; Enter resets it to -1 after using
    /// it.
    /// </summary>
    static int s_missionIndex = -1;
    /// <summary>
    /// Refreshed from GameDataUnlocking on every Process frame, so it reads -1 until the first
    /// frame has run.
    /// </summary>
    static int s_unlockedChapters = -1;

    public int NumberOfUnlockedChapters
    {
        get { return s_unlockedChapters; }
    }

    // --------------------
    // PUBLIC STATIC METHODS
    // --------------------

    public static UIScreen_CampaignMap GetInstance()
    {
        return s_instance;
    }

    /// <summary>
    /// Does nothing when the screen has not woken yet.
    /// </summary>
    public static void ForceUpdateDisplay()
    {
        if (s_instance != null)
            s_instance.UpdateDisplay();
    }

    /// <summary>
    /// Resolves the ID to a level index, makes it the current mission and queues its chapter for
    /// the next Enter. Without disableOtherMissions any earlier restriction is left in place until
    /// Exit clears it.
    /// </summary>
    public static void SelectMissionBeforeEnter(string missionID, bool pinMapOnThisChapter = false, bool disableOtherMissions = false)
    {
        int missionIndex = GameData.GetInstance().GetLevelIndexByID(missionID);
        UIActions_Missions.GetInstance().SetCurrentMission(missionIndex);

        int chapter = GameData.GetInstance().GetChapterFromLevel(missionIndex);
        UIScreen_CampaignMap.SelectChapterBeforeEnter(chapter, pinMapOnThisChapter);     

        if (disableOtherMissions) 
            s_restrictToMission = missionIndex;
    }

    /// <summary>
    /// An out-of-range index keeps the earlier chapter choice, but the pin request is still stored.
    /// </summary>
    public static void SelectChapterBeforeEnter(int chapterIndex, bool pinMapOnThisChapter = false)
    {
        if (chapterIndex >= 0 && chapterIndex < GameData.GetInstance().GetNumAvailableCampaignMapChapters())
        {
            s_goToFurthestChapter = false;
            s_chapterToSelectOnEntry = chapterIndex;
        }

        s_pinMapOnSelectedScreen = pinMapOnThisChapter;
    }

    /// <summary>
    /// Enter then searches for the furthest chapter; with scrollFromPrevChapter it starts one
    /// chapter back so Process can animate the last step.
    /// </summary>
    public static void GoToFurthestChapter(bool scrollFromPrevChapter = true)
    {
        s_goToFurthestChapter = true;
        s_scrollFromPrevChapter = scrollFromPrevChapter;
    }

    // --------------------
    // MONOBEHAVIOUR METHODS
    // --------------------

    void Awake()
    {
        // Builds the button, panel and navigation dot pools once; Enter only sets them up again.
        s_instance = this;

        // The template is kept as element 0 of the pool, so all MaxRequiredMissionButtons entries
        // are live buttons.
        GameObject[] buttonBars = CreateObjectsFromTemplate(MaxRequiredMissionButtons, m_missionButtonTemplate.gameObject, "Mission-Locator-", false);
        m_missionButtons = new UICampaignMissionButton[MaxRequiredMissionButtons];
        for (int i = 0; i < MaxRequiredMissionButtons; ++i)
        {
            m_missionButtons[i] = buttonBars[i].GetComponent<UICampaignMissionButton>();
        }

        // Unlike the button and dot pools, the panels are copies only, so the hidden template
        // never appears in m_chapterPanels.
        m_chapterPanelTemplate.SetActive(false);

        m_numChapters = GameData.GetInstance().GetNumAvailableCampaignMapChapters();
        m_patrolChapterIdx = m_numChapters - 1;
        m_chapterPanels = new UICampaignChapterPanel[m_numChapters];
        for (int i = 0; i < m_numChapters; ++i)
        {
            m_chapterPanels[i] = (Instantiate(m_chapterPanelTemplate) as GameObject).GetComponent<UICampaignChapterPanel>();
            m_chapterPanels[i].transform.SetParent(m_chapterPanelTemplate.transform.parent, false);
        }

        // Dots are added at the end of the hierarchy, so their sibling order matches chapter order
        // for the index-based toggler.
        m_navigationDots = CreateObjectsFromTemplate(m_numChapters, m_navigationDotTemplate, "Nav-Dot-", true);
        m_navigationDots[m_patrolChapterIdx].GetComponent<PTSpriteToggle>().SetSprites(m_patrolSpriteOn, m_patrolSpriteOff);
        this.gameObject.GetComponent<PTUIIndexBasedSpriteToggler>().SetTogglesManually(m_navigationDots);

        // Panel i shows game chapter i+1 because chapter 0 is given to the patrols panel; with 5
        // panels, panels 0..3 show chapters 1..4 and panel 4 shows chapter 0 as patrols.
        for (int chapterPanelIdx = 0; chapterPanelIdx < m_numChapters - 1; ++chapterPanelIdx)
        {
            int chapterIdx = chapterPanelIdx + 1;
            m_chapterPanels[chapterPanelIdx].SetUp(chapterIdx, false);
        }
        m_chapterPanels[m_patrolChapterIdx].SetUp(0, true);
    }

    /// <summary>
    /// Returns numObjects items with the template at index 0, so numObjects must be at least 1.
    /// Copies keep the template's scale with local z reset to 0. When newItemsAtEnd is false each
    /// copy is inserted straight after the template, giving the hierarchy order template, copy N-1,
    /// ..., copy 1.
    /// </summary>
    GameObject[] CreateObjectsFromTemplate(int numObjects, GameObject template, string rootName, bool newItemsAtEnd)
    {
        GameObject[] objArr = new GameObject[numObjects];
        objArr[0] = template;

        Transform parent = template.transform.parent;

        for (int i = 1; i < numObjects; ++i)
        {
            GameObject newObj = (GameObject)Instantiate(template);
            newObj.transform.SetParent(parent, false);
            newObj.transform.localScale = template.transform.localScale;

            Vector3 pos = newObj.transform.localPosition;
            pos.z = 0;
            newObj.transform.localPosition = pos;

            newObj.name = rootName + i;

            if (!newItemsAtEnd)
                newObj.transform.SetSiblingIndex(template.transform.GetSiblingIndex() + 1);

            objArr[i] = newObj;
        }

        return objArr;
    }

    /// <summary>
    /// Stores the rounded position so a later Enter without another selection reopens on this
    /// chapter, then drops the pin and the mission restriction.
    /// </summary>
    override public void Exit()
    {
        s_chapterToSelectOnEntry = Mathf.RoundToInt(m_chapterScrollPos);
        UnPinMap();
        s_restrictToMission = -1;
        base.Exit();
    }

    /// <summary>
    /// Stats and patrol unlocking are recalculated before base.Enter and panel setup so every
    /// unlock check below sees current data.
    /// </summary>
    override public void Enter()
    {
        GameData.GetInstance().GetPlayerData().RecalcStats();
        GameDataUnlocking.UpdatePatrolUnlocking();

        base.Enter();

        SetUpCampaignView();

        PTAudio.GetInstance().Play("FrontEnd_Campaign", Vector3.zero);

        UICampaignMapComponent[] mapComponents = this.GetComponentsInChildren<UICampaignMapComponent>();
        foreach(UICampaignMapComponent mc in mapComponents)
        {
            mc.SetUp();
        }

        int chapterIndex = 0;

        // When coming from Home, a stored patrols chapter or a chapter that is no longer unlocked
        // is replaced by the furthest-chapter search; the +1 turns the panel index into its game
        // chapter.
        PTUIScreen prevScreen = PTUIScreenManager.GetInstance().GetOutgoingScreen();
        if (prevScreen != null && prevScreen.GetName() == "Home")
        {
            if (UIScreen_CampaignMap.s_chapterToSelectOnEntry == this.m_patrolChapterIdx)
            {
                // When going from the home screen, don't allow the camera to automatically go to the patrols when you tap missions&ops
                UIScreen_CampaignMap.s_goToFurthestChapter = true;
            }
            else if (UIScreen_CampaignMap.s_chapterToSelectOnEntry >= 0)
            {
                // If the chapter you just left isn't unlocked, go to the furthest chapter
                bool canThisMissionBePlayed = false;
                int chapIndex = UIScreen_CampaignMap.s_chapterToSelectOnEntry + 1;
                if (!GameDataUnlocking.GetChapterUnlocked(chapIndex, ref canThisMissionBePlayed))
                {
                    UIScreen_CampaignMap.s_goToFurthestChapter = true;
                }
            }
        }

        // The search keeps the last unlocked panel and also moves to any later panel whose
        // previous chapter passes AreAllStoryMissionsCleared. For example, if chapters 1..3 of 4
        // are unlocked it lands on panel 2.
        if (UIScreen_CampaignMap.s_chapterToSelectOnEntry == -1 || UIScreen_CampaignMap.s_goToFurthestChapter)
        {
            UIScreen_CampaignMap.s_goToFurthestChapter = false;
            
            // Set up all the panels
            for (int chapterPanelIdx = 0; chapterPanelIdx < m_numChapters - 1; ++chapterPanelIdx)
            {
                int chapterIdx = chapterPanelIdx + 1;
                this.m_chapterPanels[chapterPanelIdx].GetComponent<UICampaignChapterPanel>().SetUp(chapterIdx, false);

                bool isChapterNew = false;
                if(GameDataUnlocking.GetChapterUnlocked(chapterIdx, ref isChapterNew))
                {
                    // This chapter is unlocked
                    chapterIndex = chapterPanelIdx;
                }
                if (chapterPanelIdx > 0 && GameDataUnlocking.AreAllStoryMissionsCleared(chapterIdx - 1))
                {
                    // You just finished the story missions in the last chapter so show the last chapter that you've finished so that you can watch
                    // any unlocking animations that take place
                    chapterIndex = chapterPanelIdx;
                }
            }

            // Starting one panel back lets Process call GoToNextChapter and scroll into the
            // target; at panel 0 there is nowhere to scroll from, so the flag is cleared.
            if(UIScreen_CampaignMap.s_scrollFromPrevChapter)
            {
                if (chapterIndex > 0)
                    chapterIndex--;
                else
                    UIScreen_CampaignMap.s_scrollFromPrevChapter = false;

            }
        }
        else
        {
            // An explicit chapter is shown directly with no scroll-in.
            chapterIndex = UIScreen_CampaignMap.s_chapterToSelectOnEntry;
            UIScreen_CampaignMap.s_scrollFromPrevChapter = false;
        }

        // A pin request applies to this entry only and is cleared once used.
        if(UIScreen_CampaignMap.s_pinMapOnSelectedScreen)
        {
            PinMap();
            UIScreen_CampaignMap.s_pinMapOnSelectedScreen = false;
        }

        // The patrols panel is set up again after the loop above, which covers only story panels.
        int patrolChapterIdx = m_chapterPanels.Length - 1;
        m_chapterPanels[patrolChapterIdx].GetComponent<UICampaignChapterPanel>().SetUp(0, true);

        PTUIScreen prevScreen2 = PTUIScreenManager.GetInstance().GetOutgoingScreen();
        // The available chapters are rebuilt except when returning from MissionDetails.
        if (prevScreen2 == null || prevScreen2.GetName() != "MissionDetails")
        {
            FrontEnd.GetInstance().GetMapElements().SetUpAvailableChapters();
        }

        // An instant jump runs MapSettled, so the chapter-change bookkeeping happens before the
        // first frame.
        this.ForceScrollPosition(chapterIndex, true);
        UpdateButtonStates();

        // Clears leftover drag and momentum; Reset does not touch isPinned, so a pin set above
        // survives.
        m_inputState.Reset();

        // Open the mission details screen?
        if(s_isGoToMissionDetails)
        {
            GoToMissionDetails();

            s_isGoToMissionDetails = false;
            s_missionIndex = -1;
        }

        UpdateDisplay();

        // The unlock animation timer restarts so a one-second quiet period is needed after every
        // entry.
        m_triggerUnlockAnimTimer = 0;
        m_allowedToPlayUnlockingAnimations = false;
        m_needToRefreshInterventions = true;
    }

    public void SetUpCampaignView()
    {
        m_campaignPanel.SetActive(true);
        m_campaignButtonBar.SetActive(true);

        FrontEnd.GetInstance().GetMapElements().DeselectFocusMission();
        UIActions_Missions.GetInstance().SetSelectedChallengeIndex(-1);
    }

    public void UnlockAll()
    {
        GameDataUnlocking.UnlockAllMissions();
        UIActions.GetInstance().ReEnterScreen();
    }

    /// <summary>
    /// Handles one press-drag-release cycle per frame: a press starts a drag unless blocking UI is
    /// hit, moving the pointer scrolls one chapter per screen height, release turns velocity into
    /// momentum, and slow momentum snaps to the nearest chapter.
    /// </summary>
    void UpdateInput()
    {
        Vector3 inputPosNotVector2 = Input.mousePosition;
        Vector2 inputPos = new Vector2(inputPosNotVector2.x, inputPosNotVector2.y);

        if (Input.GetMouseButtonDown(0))
        {
            EventSystem eventSystem = EventSystem.current;
            PointerEventData ped = new PointerEventData(eventSystem);
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            ped.position = inputPos;
            EventSystem.current.RaycastAll(ped, raycastResults);
            // A hit tagged neither CanDragCameraThrough nor MapButton blocks the drag. A MapButton
            // hit allows the drag but skips the 3D tap test, as does blocking UI.
            int numUIItems = 0;

            bool isTapOverMapScroll = false;
            for (int i = 0; i < raycastResults.Count; i++)
            {
                if (raycastResults[i].gameObject.tag != "CanDragCameraThrough"
                    && raycastResults[i].gameObject.tag != "MapButton")
                {
                    numUIItems++;
                    isTapOverMapScroll = true;
                }
                if (raycastResults[i].gameObject.tag == "MapButton")
                {
                    isTapOverMapScroll = true;
                }
            }

            if (numUIItems == 0)
            {
                m_inputState.isDragging = true;
                m_inputState.prevPos = inputPos;
                m_inputState.startPos = inputPos;
                m_inputState.startChapterScroll = m_chapterScrollPos;
                m_inputState.scrollVel = Vector2.zero;
                m_chapterScrollLerpTimer = 0;
            }

            if (!isTapOverMapScroll)
            {
                m_inputState.CheckForTapOnMapCollider();
            }
        }

        // Clearing ScreenIsSettled here marks the map as moving for this frame.
        if (m_inputState.isDragging)
        {
            this.ScreenIsSettled = false;

            if (!Input.GetMouseButton(0))
            {
                m_inputState.isDragging = false;

                // Check for map screen tap elsewhere
                if (m_inputState.missionModelTapped != null)
                {
                    // A release counts as a tap only within 7.5% of screen height of the press
                    // point; on a 1080-pixel screen that is under 81 pixels.
                    if (((m_inputState.startPos - inputPos).magnitude / Screen.height) < 0.075f)
                    {
                        if (this.m_eScreenState == PTUIScreenState.Active)
                        {
                            int missionIndex = m_inputState.missionModelTapped.GetMissionIndex();
                            // The tapped model selects its matching pool button only while the
                            // screen is Active and when no restriction is set or the model is the
                            // permitted mission.
                            if (UIScreen_CampaignMap.s_restrictToMission == -1 || UIScreen_CampaignMap.s_restrictToMission == missionIndex)
                            {
                                for (int i = 0; i < MaxRequiredMissionButtons; ++i)
                                {
                                    if (m_missionButtons[i] != null
                                        && m_missionButtons[i].GetID() == m_inputState.missionModelTapped.GetMissionID())
                                    {
                                        m_missionButtons[i].SelectThisMission();
                                        break;
                                    }
                                }
                            }
                        }

                        m_inputState.missionModelTapped = null;
                    }
                }
            }
            else
            {
                // Dividing by screen height makes a full screen-height drag scroll exactly one
                // chapter, whatever the resolution.
                Vector2 delta = inputPos - m_inputState.startPos;
                delta /= Screen.height;

                // If we've pinned the map scrolling at an edge...
                if(m_inputState.isPinned && delta.x != 0)
                {
                    // Apply an increasing amount of resistance to the player's movement as they try to scroll outside of the map end
                    float xLimit = m_pinnedDragLimit * Mathf.Sign(delta.x);
                    float lerpVal = Mathf.Clamp01(xLimit / delta.x);
                    float applyVal = Mathf.Lerp(xLimit, delta.x, lerpVal);

                    delta = new Vector2(applyVal, delta.y);
                }

                // This 1 will just be 1 because the scroll is such that a chapter gets to 
                // cover the whole screen height.
                m_chapterScrollPos = m_inputState.startChapterScroll - (delta.x * 1f);

                // Velocity comes from this frame's movement and is smoothed toward it by
                // deltaTime*8; pinned drags leave it at the zero set on press, so pinned maps get
                // no momentum.
                if(!m_inputState.isPinned)
                {
                    // Scroll acceleration = dir*force
                    Vector2 desiredScrollVel = -((inputPos - m_inputState.prevPos) / Screen.height) / Time.deltaTime;
                    m_inputState.scrollVel = Vector2.Lerp(m_inputState.scrollVel, desiredScrollVel, (Time.deltaTime * 8f));
                }

                m_inputState.prevPos = inputPos;
            }
        }

        // Momentum runs only with no snap ease active and no drag. Velocity falls by deltaTime*6
        // per frame, about 10% at 60 fps.
        if (m_chapterScrollLerpTimer <= 0 && !m_inputState.isDragging)
        {
            m_chapterScrollPos += (m_inputState.scrollVel.x * 1f) * Time.deltaTime;
            m_inputState.scrollVel.x -= m_inputState.scrollVel.x * (Time.deltaTime * 6f);

            float modVel = Mathf.Abs(m_inputState.scrollVel.x);
            // Below 0.15 chapters per second the map snaps: within 0.01 of a whole chapter it is
            // set exactly; otherwise an ease to the rounded chapter starts and MapSettled runs at
            // once, since the rounded chapter already equals the target.
            if (modVel < 0.15f)
            {
                float modScrollDist = Mathf.Abs(Mathf.Round(m_chapterScrollPos) - m_chapterScrollPos);
                if (modScrollDist <= 0.01f)
                {
                    m_chapterScrollPos = Mathf.Round(m_chapterScrollPos);
                }
                else
                {
                    m_chapterScrollLerpSrc = m_chapterScrollPos;
                    m_chapterScrollLerpDst = Mathf.Round(m_chapterScrollPos);
                    m_chapterScrollLerpTimer = 1;

                    this.MapSettled();
                }
            }
        }
    }

    /// <summary>
    /// Order matters: pending scroll-in, input, easing, clamping and button states all update
    /// m_chapterScrollPos before it is passed to the map elements and togglers for this frame.
    /// </summary>
    override public void Process(float fTimeStep)
    {
        base.Process(fTimeStep);

        s_unlockedChapters = GameDataUnlocking.GetNumChaptersUnlocked();

        // Waits until the screen is Active, so a scroll-in requested by Enter starts after the
        // fade-in.
        if (s_scrollFromPrevChapter && this.m_eScreenState == PTUIScreenState.Active)
        {
            s_scrollFromPrevChapter = false;
            GoToNextChapter();
        }

        UpdateInput();

        if (PTCloudSaveManager.NeedsResolve())
        {
            PTCloudSaveManager.CheckConflicts();
        }

        // The timer falls from 1 to 0 in 0.4 seconds. Lerping from Dst to Src by SmoothStep of the
        // timer starts at Src and ends at Dst; for Src 1.3, Dst 1 and a timer of 0.5 the position
        // is 1.15.
        if (m_chapterScrollLerpTimer > 0)
        {
            m_chapterScrollLerpTimer = Mathf.Max(0, m_chapterScrollLerpTimer - Time.deltaTime * 2.5f);

            float lerpVal = Mathf.SmoothStep(0f, 1f, m_chapterScrollLerpTimer);

            m_chapterScrollPos = Mathf.Lerp(this.m_chapterScrollLerpDst, this.m_chapterScrollLerpSrc, lerpVal);
        }else if(!this.ScreenIsSettled)
        {
            MapSettled();
        }

        // Drag and momentum can carry the position past either end; clamping keeps
        // DisplayedChapter a valid panel index.
        m_chapterScrollPos = Mathf.Clamp(m_chapterScrollPos, 0, m_numChapters - 1);

        this.UpdateState();
        UpdateButtonStates();

        MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
        mapElements.SetChapterPosition(m_chapterScrollPos);
        mapElements.UpdateMapDisplay();

        int chapterIdx = this.DisplayedChapter;
        for (int i = 0; i < this.m_chapterSpriteTogglers.Length; ++i)
        {
            this.m_chapterSpriteTogglers[i].TriggerRefresh(chapterIdx);
        }

        // Have to check for patrols timer, since the timer just unlocked this frame
        UpdatePatrolsTimer();

        // We wait until all the mission unlock animations are completed to then  
        // check for story interventions.
        if (this.m_needToRefreshInterventions)
        {
            // Inactive buttons are skipped, so hidden buttons never hold back the intervention
            // refresh.
            bool stillPlayingUnlockAnims = false;
            for (int i = 0; i < m_missionButtons.Length; i++)
            {
                stillPlayingUnlockAnims = m_missionButtons[i].gameObject.activeInHierarchy && (m_missionButtons[i].IsWaitingToPlayUnlockAnim() || m_missionButtons[i].IsPlayingUnlockAnim());
                if (stillPlayingUnlockAnims)
                    break;
            }

            if (!stillPlayingUnlockAnims)
            {
                this.m_needToRefreshInterventions = false;
                PTInterventionSystem.Refresh();
            }
        }
    }

    /// <summary>
    /// Runs after all Update calls so the buttons follow the 3D camera position of this frame.
    /// </summary>
    void LateUpdate()
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Scans unlocked patrol levels whose first challenge is a GameDataPatrol, counting those with
    /// no time left as ready and keeping the smallest positive time remaining.
    /// </summary>
    void UpdatePatrolsTimer()
    {
        GameDataChapter patrolChapter = GameData.GetInstance().GetPatrols();

        int numLevels = patrolChapter.GetNumLevels();
        int numReadyToRecharge = 0;
        TimeSpan earliestRespawnTime = TimeSpan.Zero;
        for(int level = 0; level < numLevels; ++level)
        {
            int levelIndex = patrolChapter.GetLevelIndex(level);

            GameDataLevel lvl = GameData.GetInstance().GetLevel(levelIndex);
            GameDataPatrol patrolChallenege = lvl.GetChallenge(0) as GameDataPatrol;

            if(patrolChallenege != null && patrolChallenege.GetUnlocked())
            {
                TimeSpan respawnTime = patrolChallenege.GetRechargeTimeRemaining();
                if (respawnTime > TimeSpan.Zero)
                {
                    if (earliestRespawnTime == TimeSpan.Zero || respawnTime < earliestRespawnTime)
                    {
                        earliestRespawnTime = respawnTime;
                    }
                }
                else
                {
                    ++numReadyToRecharge;
                }
            }
        }

        int chapterIndex = Mathf.RoundToInt(m_chapterScrollPos);
        // The ready count wins over the timer, and both are hidden while patrols are centred.
        // Remaining times {0, 5m, 2m} show a count of 1; {5m, 2m} show a 2-minute timer.
        if (numReadyToRecharge > 0 && chapterIndex != m_patrolChapterIdx)
        {
            m_patrolsNotifier.SetState(true, numReadyToRecharge);
            m_patrolsTimer.SetState(false);
        }
        else if(earliestRespawnTime != TimeSpan.Zero && chapterIndex != m_patrolChapterIdx)
        {
            m_patrolsTimer.SetState(true, earliestRespawnTime, false);
            m_patrolsNotifier.SetState(false);
        }
        else
        {
            m_patrolsNotifier.SetState(false);
            m_patrolsTimer.SetState(false);
        }
    }

    /// <summary>
    /// Refreshes every panel, then lays out only the centred panel and the neighbour on the side of
    /// the fractional part: 2.3 shows panels 2 and 3, 1.8 shows 2 and 1, and exactly 2.0 shows only
    /// 2.
    /// </summary>
    protected override void UpdateDisplay()
    {
        int i;
        for (i = 0; i < m_chapterPanels.Length; ++i)
        {
            m_chapterPanels[i].Refresh();
        }

        MapElements mapElements = FrontEnd.GetInstance().GetMapElements();
        
        int mIdx = 0;

        int ch = Mathf.RoundToInt(m_chapterScrollPos);
        int adjacentCh = -1;
        if (m_chapterScrollPos > ch)
        {
            adjacentCh = ch + 1;
        }
        if (m_chapterScrollPos < ch)
        {
            adjacentCh = ch - 1;
        }

        bool isWaitingForUnlockAnim = false;

        if (ch != -1)
        {
            for (i = 0; i < m_numChapters; ++i)
            {
                bool isChapterPatrols = (i == this.m_numChapters - 1);

                if (i == ch || i == adjacentCh)
                {
                    // Chapter Panel
                    int numMissionsInChapter = mapElements.GetNumMissions(i);

                    if (!m_chapterPanels[i].gameObject.activeSelf)
                        m_chapterPanels[i].gameObject.SetActive(true);

                    // Uses the same mapping as panel setup: patrols take art 0 and panel i takes
                    // chapter i+1.
                    m_chapterPanels[i].SetupImagery(UIChapterArt.GetInstance().GetChapterArtResource_ForCampaign((isChapterPatrols) ? 0 : i + 1));

                    // Chapter panels
                    bool isUnlocked = m_chapterPanels[i].IsUnlocked();
                    // Buttons go only to unlocked panels. mIdx runs on across both visible panels,
                    // and the loop below hides every button left over.
                    if (isUnlocked)
                    {
                        // Mission Buttons
                        for (int j = 0; j < numMissionsInChapter; ++j)
                        {
                            bool displayText = true;
                            string missionID = mapElements.GetMissionID(i, j, ref displayText);
                            Vector3 missionButtonPos3D = mapElements.GetMissionPosition(i, j);
                            Vector2 missionLblOffset = mapElements.GetLabelOffset(i, j);

                            // Each mission's 3D position is projected to screen space and then
                            // into canvas space so the button sits over its model.
                            Vector3 missionPosOnScreen = FrontEnd.GetInstance().m_FE3DCamera.WorldToScreenPoint(missionButtonPos3D);
                            Vector2 canvasPos = m_screenGroup.ScreenCoordsToCanvasCoords(new Vector2(missionPosOnScreen.x, missionPosOnScreen.y));

                            m_missionButtons[mIdx].SetLabelOffset(missionLblOffset);

                            bool buttonInteractable = true;
                            // The restriction applies only to buttons that show text; others stay
                            // interactable.
                            if (displayText && UIScreen_CampaignMap.s_restrictToMission != -1)
                            {
                                int missionIndex = GameData.GetInstance().GetLevelIndexByID(missionID);
                                buttonInteractable = (UIScreen_CampaignMap.s_restrictToMission == missionIndex);
                            }
                            m_missionButtons[mIdx].PTUIButton.SetInteractable(buttonInteractable);

                            RectTransform rt = m_missionButtons[mIdx].GetComponent<RectTransform>();
                            rt.localPosition = new Vector3(canvasPos.x, canvasPos.y, 0);

                            m_missionButtons[mIdx].SetID(missionID);

                            // Hide high-spec special missions on devices that don't allow them
                            if (m_missionButtons[mIdx].GetSpecialMissionType() == SpecialMissionType.Overkill
                                    && !PerformanceManager.AllowHighSpecSpecialMissions())
                                displayText = false;

                            if(m_missionButtons[mIdx].gameObject.activeSelf != displayText)
                                m_missionButtons[mIdx].gameObject.SetActive(displayText);

                            // Waiting to unlock?
                            if (m_missionButtons[mIdx].IsWaitingToPlayUnlockAnim() && m_allowedToPlayUnlockingAnimations)
                            {
                                m_allowedToPlayUnlockingAnimations = false;
                                m_missionButtons[mIdx].AllowUnlockAnimToBePlayed();
                                mapElements.GetMissionModel(i, j).TriggerUnlockingAnim();
                            }

                            ++mIdx;
                        }

                        // Each unlocked visible panel overwrites this, so the higher-indexed one
                        // decides when two are shown.
                        isWaitingForUnlockAnim = m_chapterPanels[i].IsWaitingToPlayOrPlayingChapterUnlockAnim();
                    }

                    // Slide the panel horizontally according to the current scroll position
                    float posMod = m_chapterScrollPos - i;

                    Vector3 chapterPos = m_chapterPanels[i].transform.localPosition;
                    chapterPos.x = -posMod * 1850f;
                    m_chapterPanels[i].transform.localPosition = chapterPos;
                }
                else
                {
                    // Panels out of view are disabled and their imagery unloaded, so at most two
                    // panels hold chapter art at a time.
                    if (m_chapterPanels[i].gameObject.activeSelf)
                        m_chapterPanels[i].gameObject.SetActive(false);

                    m_chapterPanels[i].UnloadImagery();
                }
            }
        }

        for (i = mIdx; i < m_missionButtons.Length; ++i)
        {
            m_missionButtons[i].gameObject.SetActive(false);
        }

        // The timer advances only while no chapter unlock animation is pending and no dialog is
        // active or queued; a dialog resets it and withdraws any grant, and a pending chapter
        // animation holds it.
        if(isWaitingForUnlockAnim == false)
        {
            if(PTUIDialogManager.IsDialogActive() == false && PTUIDialogManager.IsDialogQueued() == false)
            {
                this.m_triggerUnlockAnimTimer += Time.deltaTime;
                if(this.m_triggerUnlockAnimTimer >= kTimeBeforeTriggeringLevelUnlockAnim)
                {
                    this.m_triggerUnlockAnimTimer = 0;
                    this.m_allowedToPlayUnlockingAnimations = true;
                }
            }
            else
            {
                this.m_triggerUnlockAnimTimer = 0;
                this.m_allowedToPlayUnlockingAnimations = false;
            }
        }
    }

    /// <summary>
    /// Jumps instantly between patrols and the last non-patrol chapter looked at; entering patrols
    /// also checks the patrol interventions.
    /// </summary>
    public void TogglePatrols()
    {
        if (m_viewingPatrols)
        {
            this.ForceScrollPosition(m_lastNonPatrolChapterLookedAt, true);
        }
        else
        {
            this.ForceScrollPosition((m_numChapters - 1), true);
            CheckForPatrolsInterventionRefresh();
        }
    }

    /// <summary>
    /// Pinning disables all three navigation buttons. The patrols button stays enabled while
    /// patrols are shown even if the feature is locked, so the player can always get back.
    /// </summary>
    public void UpdateButtonStates()
    {
        int index = Mathf.Clamp(Mathf.RoundToInt(m_chapterScrollPos), 0, m_numChapters - 1);

        if (index != m_patrolChapterIdx)
        {
            if (m_chapterPanels[index].IsUnlocked())
            {
                m_lastNonPatrolChapterLookedAt = index;
            }

            m_viewingPatrols = false;
        }
        else
        {
            m_viewingPatrols = true;
        }

        bool patrolButtonActive = !m_inputState.isPinned && (m_viewingPatrols || GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Patrols));
        m_togglePatrolsButton.SetInteractable(patrolButtonActive);
        // The label names the destination: Patrols from the campaign, Campaign from patrols.
        m_togglePatrolsText.text = (!m_viewingPatrols) ? GameText.Get("STR_PATROLS") : GameText.Get("STR_CAMPAIGN");

        bool prevChapterActive = index > 0 && !m_inputState.isPinned;
        bool nextChapterActive = index < (m_numChapters - 1) && !m_inputState.isPinned;

        // SetInteractable is called only when the state changes.
        if (m_prevChapterButton.interactable != prevChapterActive)
            m_prevChapterButton.SetInteractable(prevChapterActive);

        if (m_nextChapterButton.interactable != nextChapterActive)
            m_nextChapterButton.SetInteractable(nextChapterActive);
    }

    /// <summary>
    /// During an ease it steps from the target, not the current point; easing from 2 to 3 at 2.4, a
    /// tap goes to 2 instead of back to 1 from round(2.4).
    /// </summary>
    public void GoToPrevChapter()
    {
        float fromPos = (m_chapterScrollLerpTimer > 0 ? m_chapterScrollLerpDst : m_chapterScrollPos);
        int currentIndex = Mathf.RoundToInt(fromPos);
        if (currentIndex > 0)
        {
            this.ForceScrollPosition(currentIndex - 1, false);
        }
    }

    public void GoToNextChapter()
    {
        float fromPos = (m_chapterScrollLerpTimer > 0 ? m_chapterScrollLerpDst : m_chapterScrollPos);
        int currentIndex = Mathf.RoundToInt(fromPos);
        if (currentIndex < (m_numChapters - 1))
        {
            this.ForceScrollPosition(currentIndex + 1, false);
            // Leaving panel m_numChapters-2 means arriving on the patrols panel.
            if (currentIndex == this.m_numChapters - 2)
            {
                // We've gone to the chapter to the left of patrols
                this.CheckForPatrolsInterventionRefresh();
            }
        }
    }

    /// <summary>
    /// The instant path settles at once; the eased path leaves ScreenIsSettled false, and Process
    /// calls MapSettled once the timer reaches 0.
    /// </summary>
    void ForceScrollPosition(int currentIndex, bool instantly)
    {
        float dstPos = currentIndex;

        if (instantly)
        {
            m_chapterScrollPos = dstPos;
            MapSettled();
        }
        else
        {
            m_chapterScrollLerpSrc = m_chapterScrollPos;
            m_chapterScrollLerpDst = dstPos;
            m_chapterScrollLerpTimer = 1;

            this.ScreenIsSettled = false;
        }
    }

    /// <summary>
    /// The second patrols intervention is refreshed only after the first has been shown this
    /// session and while the second is not done.
    /// </summary>
    void CheckForPatrolsInterventionRefresh()
    {
        Intervention patrolsInterventionA = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ06Patrols_01");
        if (patrolsInterventionA.PreviouslyShownThisSession)
        {
            Intervention patrolsInterventionB = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention("UJ06Patrols_02");
            if (!patrolsInterventionB.Done)
                PTInterventionSystem.Refresh();
        }
    }

    // --------------------
    // PUBLIC STATIC METHODS
    // --------------------
    public static void GoToMissionDetails(int missionIndex)
    {
        bool campaignMapActive = false;
        if (s_instance == null)
        {
            campaignMapActive = false;
        }
        else
        {
            PTUIScreenState screenState = s_instance.GetState();
            if (screenState == PTUIScreenState.Active || screenState == PTUIScreenState.FadingIn)
            {
                campaignMapActive = true;
            }
        }

        GameDataLevel mission = GameData.GetInstance().GetLevel(missionIndex);
        // Opening the details clears the mission's pending unlock animation on the map.
        if (mission.GetNeedToPlayUnlockAnimOnMap())
        {
            mission.ClearNeedToPlayUnlockAnim(0);
        }

        if (campaignMapActive == true)
        {
            s_missionIndex = missionIndex;
            s_instance.GoToMissionDetails();
        }
        else
        {
            s_isGoToMissionDetails = true;
            s_missionIndex = missionIndex;
            PTUIScreenManager.ActivateScreen("CampaignMap", PTUIScreenActivate.Normal);
        }
    }

    /// <summary>
    /// Needs s_missionIndex set: it makes the mission current, focuses the map camera on its model,
    /// jumps straight to its chapter and then changes screen.
    /// </summary>
    void GoToMissionDetails()
    {
        UIActions_Missions.GetInstance().SetCurrentMission(s_missionIndex);

        FrontEnd frontEnd = FrontEnd.GetInstance();
        frontEnd.GetMapElements().AssignFocusMission(s_missionIndex);
        frontEnd.GetMapElements().ModifyNextCameraPositionToPointAtMissionModel("FEScreen_MissionDetails");

        int chapterIndex = GameData.GetInstance().GetChapterFromLevel(s_missionIndex);
        this.ForceScrollPosition(chapterIndex, true);

        UIActions.GetInstance().GoToScreen("MissionDetails");
    }

    /// <summary>
    /// Pinning adds drag resistance, stops momentum and disables the navigation buttons; only
    /// UnPinMap, called from Exit, clears it.
    /// </summary>
    void PinMap()
    {
        m_inputState.isPinned = true;
    }

    void UnPinMap()
    {
        m_inputState.isPinned = false;
    }

    /// <summary>
    /// On a new chapter it marks interventions for refresh, withdraws chapter unlock permission
    /// from the previous panel and gives it to the new one; the bounds checks cover the initial -1.
    /// </summary>
    void MapSettled()
    {
        this.ScreenIsSettled = true;

        if(this.DisplayedChapter != m_chapterPreviouslySettledOn)
        {
            OnChapterChanged();

            // Just stopped looking at a page...
            if (m_chapterPreviouslySettledOn >= 0 && m_chapterPreviouslySettledOn < m_chapterPanels.Length)
                m_chapterPanels[m_chapterPreviouslySettledOn].SetAllowChapterUnlockAnim(false);

            // Looking at a new page
            if (this.DisplayedChapter >= 0 && this.DisplayedChapter < m_chapterPanels.Length)
                m_chapterPanels[(int)this.DisplayedChapter].SetAllowChapterUnlockAnim(true);
        }

        m_chapterPreviouslySettledOn = this.DisplayedChapter;
    }

    void OnChapterChanged()
    {
        this.m_needToRefreshInterventions = true;
    }
}

/// <summary>
/// Per-drag data shared by UpdateInput and CheckForTapOnMapCollider.
/// </summary>
class MapInputState
{
    public bool isDragging = false;

    public bool isPinned = false;

    public Vector2 startPos = Vector2.zero;
    public Vector2 prevPos = Vector2.zero;
    public Vector2 scrollVel = Vector2.zero;
    public float startChapterScroll = 0;

    public MissionModel missionModelTapped = null;

    /// <summary>
    /// Leaves isPinned and prevPos alone; prevPos is set again on every press.
    /// </summary>
    public void Reset()
    {
        this.isDragging = false;

        this.startPos = Vector2.zero;
        this.scrollVel = Vector2.zero;
        this.startChapterScroll = 0;

        this.missionModelTapped = null;
    }

    /// <summary>
    /// Casts from the 3D camera up to 500 units against layer mask 1 and keeps the last hit with a
    /// MissionModel; RaycastAll gives no order, so with several models any one may be kept.
    /// </summary>
    public void CheckForTapOnMapCollider()
    {
        this.missionModelTapped = null;

        Camera cam = FrontEnd.GetInstance().Get3DCamera();
        Ray ray = cam.ScreenPointToRay(Input.mousePosition);

        RaycastHit[] hits = Physics.RaycastAll(ray, 500, 1);
        for (int i = 0; i < hits.Length; ++i)
        {
            MissionModel missionModel = hits[i].transform.GetComponent<MissionModel>();
            if (missionModel != null)
            {
                this.missionModelTapped = missionModel;
            }
        }
    }
}
