/*
 * Drives one chapter card on the campaign map, either a numbered chapter or the patrol card. SetUp
 * stores the chapter index and patrol flag, fills the localized name, title and description, then
 * calls Refresh. Refresh uses RefreshState to classify the chapter as Unavailable, Locked or
 * Unlocked, then shows the matching overlay, deficit text, fade and progress meters. SetupImagery
 * loads or drops the key art and banner according to that state. The unlock animation starts only
 * after SetupImagery has flagged it and SetAllowChapterUnlockAnim(true) has been called, and its
 * timer advances only as Refresh is called. A hard-currency purchase ends in PurchaseSuccessful,
 * which unlocks the chapter and refreshes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UICampaignChapterPanel : MonoBehaviour
{    
	/// <summary>
	/// Each format is filled with GetChapterIDString's result, so chapter 3 gives STR_CHAPTER_3 and
	/// the patrol card gives STR_CHAPTER_PATROL; the description key has no underscore before the
	/// id, so chapter 3 gives STR_CHAPTER3_SUMMARY.
	/// </summary>
	private const string CHAPTER_NAME_FORMAT = "STR_CHAPTER_{0}";
	private const string CHAPTER_TITLE_FORMAT = "STR_CHAPTER_TITLE_{0}";
	private const string CHAPTER_DESC_FORMAT = "STR_CHAPTER{0}_SUMMARY";
	/// <summary>
	/// Refresh swaps this in for the {0} of the localized deficit message, so only the number takes
	/// the colour, and the text after it switches back to white.
	/// </summary>
	private const string YELLOW_COLOURED_NUMBER = "<#ffd820>{0}<#ffffff>";
    
	private const string UNLOCK_NOW_STRID = "STR_UNLOCK_NOW_FOR_X";
	
	/// <summary>
	/// Together with CHAPTERS_TO_FULL_FADE this sets the overlay alpha: four or more chapters past
	/// the unlocked count give 1 - 0.77 = 0.23, and two past give 1 - 0.5 * 0.77 = 0.615.
	/// </summary>
	private const float MAX_CHAPTER_FADE = 0.77f;
	private const int CHAPTERS_TO_FULL_FADE = 4;
	
	[SerializeField]
	private GameObject m_lockedDisplay;

	[SerializeField]
	private PTTextMeshPro m_stars;
	[SerializeField]
	private PTTextMeshPro m_patrols;
	
	[SerializeField]
	private RectTransform m_titlesContainer;

	[SerializeField]
	private PTTextMeshPro m_chapterNameText;

	[SerializeField]
	private PTTextMeshPro m_chapterTitleText;

	[SerializeField]
	private PTTextMeshPro m_unlockInstructionsText;

	[SerializeField]
	private PTTextMeshPro m_chapterDescriptionText;
	
	[SerializeField]
	private PTTextMeshPro m_unlockNowButtonText;

	[SerializeField]
	private PTAutocroppedImage m_chapterLockedKeyArt;
	
	[SerializeField]
	private PTAutocroppedImage m_chapterUnlockedBanner;
	
	[SerializeField]
	private GameObject m_lockedStuff;
	
	[SerializeField]
	private GameObject m_almostUnlockedStuff;
	
	[SerializeField]
	private GameObject m_campaignStarsElements;

	[SerializeField]
	private GameObject m_patrolMedalElements;

	[SerializeField]
	private GameObject m_andObject;
	
	[SerializeField]
	private Material m_scanlineShader;
	
	[SerializeField]
	private Image m_campaignStarMeter;
	
	[SerializeField]
	private Image m_patrolStarMeter;
	
	[SerializeField]
	private Transform[] m_campaignMedalMeterObjects;

	[SerializeField]
	private Transform[] m_patrolMedalMeterObjects;
	
	[SerializeField]
	private PTTextMeshPro m_campaignMedalCounterText;
	
	[SerializeField]
	private PTTextMeshPro m_patrolMedalCounterText;
	
	[SerializeField]
	private PTTweenRotation m_campaignMedalCogRotTweener;
	
	[SerializeField]
	private PTTweenRotation m_patrolMedalCogRotTweener;

	[SerializeField]
	private GameObject m_campaignMedalCompletedSheen;

	[SerializeField]
	private GameObject m_patrolMedalCompletedSheen;
	
	/// <summary>
	/// These fields are set by SetUp, and every string key, requirement lookup and GameData chapter
	/// access below reads them, so SetUp must run before Refresh or SetupImagery.
	/// </summary>
	private int m_chapterIndex = 0;
	private bool m_patrol = false;
	private bool m_unlocked = false;
	/// <summary>
	/// Starts at zero, so the first panel to wake captures it; being static, the
	/// first value is shared by every panel.
	/// </summary>
	private static Vector2 s_titlesOrigAnchoredPos = Vector2.zero;

	/// <summary>
	/// RefreshState recomputes this at the start of each Refresh. Locked means every level of the
	/// previous chapter is completed but this chapter is not yet unlocked. Unavailable means that
	/// previous chapter is unfinished, or, for the patrol card, that patrols are not unlocked.
	/// </summary>
	private State m_state = State.Unavailable;
	public bool IsUnlocked()
	{
		return m_state == State.Unlocked;
	}
	
	enum State
	{
		Unavailable,
		Locked,
		Unlocked,
	};
	/// <summary>
	/// Taken from m_lockedDisplay in SetUp. Refresh dims it for distant Unavailable chapters and
	/// resets its alpha to 1 for Locked ones.
	/// </summary>
	private CanvasGroup m_lockedCanvasGroup;

	//animation vars
	private bool m_UnlockAnimAllowed = false;
	/// <summary>
	/// SetupImagery sets the need flag when GameData reports a pending unlock animation, and
	/// Refresh clears it when playback starts. The playing flag then stays true until the timer
	/// reaches m_unlockAnimTime.
	/// </summary>
	private bool m_needToPlayUnlockAnim = false;
	private bool m_playingUnlockAnim = false;
	private float m_unlockAnimTimer=0;
	/// <summary>
	/// Once this many seconds have been counted, Refresh clears the playing flag and rebuilds the
	/// imagery.
	/// </summary>
	private const float m_unlockAnimTime = 3.5f;
	private const string kUnlockAnimName = "ChapterUnlock";
	private const string kGateUnlockAudioID = "FrontEnd_ChapterGate_Unlock";
	private const float kGateUnlockAudioTime = 0.1f;
	private bool m_gateUnlockAudioPlayed = false;

	private string GetChapterNameStringID()
	{
		return string.Format(CHAPTER_NAME_FORMAT, GetChapterIDString(m_chapterIndex));
	}
	
	private string GetChapterTitleStringID()
	{
		return string.Format(CHAPTER_TITLE_FORMAT, GetChapterIDString(m_chapterIndex));
	}
	
	private string GetChapteDescStringID()
	{
		return string.Format(CHAPTER_DESC_FORMAT, GetChapterIDString(m_chapterIndex));
	}
	
	/// <summary>
	/// The patrol card ignores the index and uses PATROL, so all three key builders produce one
	/// shared set of patrol keys.
	/// </summary>
	private string GetChapterIDString(int id)
	{
		return m_patrol ? "PATROL" : id.ToString();
	}
	
	/////////////////// UI Options Display Accessors
	private int PatrolMedalsOwned
	{
		// Counts are read fresh on each access, so the deficits below follow the player's current
		// totals.
		get { return GameData.GetInstance().GetPlayerData().GetNumPatrolMedals(); }
	}

	private int TotalMedalsNeeded
	{
		get { return GameDataUnlocking.GetPatrolMedalsRequiredForChapter(m_chapterIndex); }
	}
	
	private int PatrolMedalDeficit
	{
		// A positive result means medals are still missing: needing 10 with 7 owned gives 3, while
		// owning 12 gives -2, which Refresh treats as met.
		get { return (TotalMedalsNeeded - PatrolMedalsOwned); }
	}

	private int CampaignStarsOwned
	{
		get { return GameDataUnlocking.GetCurrentTotalStars(); }
	}
	
	private int TotalStarsNeeded
	{
		get { return GameDataUnlocking.GetStarsRequiredForChapter(m_chapterIndex); }
	}
	
	private int CampaignStarDeficit
	{
		// This follows the same sign rule as the medal deficit, and Refresh shows the stars group
		// only when the result is above zero.
		get { return (TotalStarsNeeded - CampaignStarsOwned); }
	}
	
	private int GoldToUnlockChapter
	{
		// This hard-currency price is used both for the skip purchase and for the unlock-now
		// button label.
		get { return GameDataUnlocking.GetCurrencyRequiredForChapter(m_chapterIndex); }
	}

	public void OnPressedSkipButton ()
	{
		// Supplying "{0}" as a format argument puts a literal {0} back into the text, so a
		// placeholder for the price remains after the chapter name is inserted.
		string currencyToSpendMsgFormat = string.Format(GameText.Get("STR_UNLOCKITEMFORCURRENCY"), GameText.Get("STR_CHAPTER_" + m_chapterIndex), "{0}");
		// PurchaseSuccessful is passed as the completion callback; it performs the unlock and the
		// refresh.
		UIActions.GetInstance().SpendCurrency(currencyToSpendMsgFormat, true, ECurrencyType.Hard, GoldToUnlockChapter, new UIPurchaseHelper.PurchaseFlowCompletedFunc(PurchaseSuccessful), null, false, false, false, false, true);
	}
	
	public void OnPressedPatrols()
	{
		UIScreen_CampaignMap.GetInstance().TogglePatrols();
	}
	
	public void OnPressedCampaign()
	{
		GameData gameData = GameData.GetInstance();
		
		int missionIndex = -1;
		// The code tries an unplayed objective first and then falls back to SuggestMission; -1
		// from both means there is no mission to open.
		missionIndex = gameData.SuggestUnplayedObjective();
		if( missionIndex == -1 ) {
			missionIndex = gameData.SuggestMission( false, true );
		}
		if( missionIndex != -1 ) {
			UIScreen_CampaignMap.GoToMissionDetails( missionIndex );
		}else{
			// Chapter doesn't have any missions - go to previous chapter
			UIScreen_CampaignMap.GetInstance( ).GoToPrevChapter( );
		}
	}
	
	private void Awake()
	{
		if( s_titlesOrigAnchoredPos == Vector2.zero )
			s_titlesOrigAnchoredPos = m_titlesContainer.anchoredPosition;
	}
	
	public void SetUp(int chapterIndex, bool patrol)
	{
		m_chapterIndex = chapterIndex;
		m_patrol = patrol;

        // If the chapter length is 0, this is an unreleased chapter
        int numLevels = GameData.GetInstance().GetChapter(m_chapterIndex).GetNumLevels();
        bool unreleased = (numLevels == 0);

		m_chapterNameText.text = GameText.Get(GetChapterNameStringID());
		// Unreleased chapters show the coming-soon text in place of their title, and the patrol
		// card gets no description.
		m_chapterTitleText.text = unreleased ? GameText.Get("STR_COMING_SOON") : GameText.Get(GetChapterTitleStringID());
		m_chapterDescriptionText.text = m_patrol ? string.Empty : GameText.Get(GetChapteDescStringID());
		
		// Cached here because Refresh sets its alpha, so a Refresh run before SetUp would find it
		// null.
		m_lockedCanvasGroup = m_lockedDisplay.GetComponent< CanvasGroup >();
		
		Refresh();
	}

	public void UnloadImagery()
	{
		// Both textures are released here; SetupImagery reloads each one only when its texture is
		// null.
		m_chapterUnlockedBanner.RemoveTexture(true);
		m_chapterLockedKeyArt.RemoveTexture(true);
	}
		
	public void SetupImagery(ChapterArtResource chapterArtSettings)
	{
		GameDataChapter chapterData = GameData.GetInstance().GetChapter(m_chapterIndex);

		// The first branch covers any chapter that is not unlocked, is unlocked with a pending
		// animation, or is mid-animation. Only a settled unlocked chapter goes straight to the
		// banner and hides the locked overlay.
		if(!IsUnlocked() || (IsUnlocked() && chapterData.GetNeedToPlayUnlockAnim()) || m_playingUnlockAnim)
		{
			if(IsUnlocked())
			{
				if(m_almostUnlockedStuff.gameObject.activeSelf)
					m_almostUnlockedStuff.SetActive(false);

				// The art is loaded only when it is absent, so repeated calls keep the existing
				// texture.
				if(m_chapterLockedKeyArt.texture == null)
					m_chapterLockedKeyArt.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapFull);

                // This only flags the animation; Refresh starts it once
                // SetAllowChapterUnlockAnim(true) has also been called.
                if(!m_playingUnlockAnim && IsUnlocked() && chapterData.GetNeedToPlayUnlockAnim())
                {
                    m_needToPlayUnlockAnim = true;
                }
				
				SetupChapterUnlockedBanner(true, chapterArtSettings);
			}
			else
			{
				if(m_chapterLockedKeyArt.texture == null)
					m_chapterLockedKeyArt.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapFull);
				
				// For a chapter that is not unlocked, the banner texture is dropped as well as
				// hidden.
				SetupChapterUnlockedBanner(false, chapterArtSettings);
			}
		}
		else
		{
			SetupChapterUnlockedBanner(true, chapterArtSettings);
			
			if(m_lockedDisplay.gameObject.activeSelf)
				m_lockedDisplay.SetActive(false);
		}
	}	
	
	private void SetupChapterUnlockedBanner(bool enabled, ChapterArtResource chapterArtSettings)
	{
		if(enabled)
		{
			if(m_chapterUnlockedBanner.texture == null)
				m_chapterUnlockedBanner.LoadAndAssignResource(chapterArtSettings.ResourceName, chapterArtSettings.AtlasMode, chapterArtSettings.ImageAlignV_CampaignMapBanner);
			
			// The fade-in tween plays only when the banner goes from hidden to shown, so repeated
			// calls do not restart it.
			if(!m_chapterUnlockedBanner.gameObject.activeSelf)
			{
				m_chapterUnlockedBanner.gameObject.SetActive(true);

				m_chapterUnlockedBanner.GetComponent<PTTweenAlpha>().Play(true);
			}
		}
		else
		{
			m_chapterUnlockedBanner.RemoveTexture(true);
			
			if(m_chapterUnlockedBanner.gameObject.activeSelf)
				m_chapterUnlockedBanner.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Because this also advances the unlock animation timer by Time.deltaTime, it must be called
	/// each frame while that animation plays.
	/// </summary>
	public void Refresh()
	{
		RefreshState();
		
		bool notUnlocked = m_state == State.Unavailable || m_state == State.Locked;
		if(notUnlocked)
		{
			m_titlesContainer.anchoredPosition = s_titlesOrigAnchoredPos + new Vector2(0, -64f); // where the locked chapter card banner resides
			
			// If the chapter length is 0, this is an unreleased chapter
			int numLevels = GameData.GetInstance().GetChapter(m_chapterIndex).GetNumLevels();
			bool unreleased = (numLevels == 0);

			if(m_state == State.Unavailable)
			{
				m_lockedDisplay.gameObject.SetActive(true);
				
				m_lockedStuff.SetActive(true);
				
				m_almostUnlockedStuff.SetActive(false);
				
				// Unreleased chapters hide the locked contents but keep the overlay itself.
				if(unreleased)
				{
					m_lockedStuff.SetActive(false);
				}

				// The integer difference is divided as a float: with 2 chapters unlocked, chapter
				// 3 gives 0.25 and alpha 0.8075. Chapter 2 or lower clamps to 0, which gives full
				// alpha and no scanline material.
				float percent = Mathf.Clamp01((m_chapterIndex - UIScreen_CampaignMap.GetInstance().NumberOfUnlockedChapters) / (float)CHAPTERS_TO_FULL_FADE);
				m_lockedCanvasGroup.alpha = 1-percent*MAX_CHAPTER_FADE;
				m_chapterLockedKeyArt.material = percent > 0f ? m_scanlineShader : null;
				
				m_stars.gameObject.SetActive(false);
				
				// If this is a patrol show the level to unlock
				if(m_patrol)
				{
					// Names the mission at the level index where the Patrols feature unlocks.
					int levelToGetTo = GameData.GetInstance().GetFeatureUnlockAt(GameData.FeatureAccess.Patrols);
					string levelName = GameData.GetInstance().GetLevel(levelToGetTo).GetMissionTitle();
					m_unlockInstructionsText.text = string.Format(GameText.Get("STR_UNLOCK_MISSION_X"), levelName);
				}
				// Not a patrol display the play all missions
				else
				{
					// Shows the previous chapter's number, the one whose levels must all be
					// completed before this chapter becomes Locked.
					m_unlockInstructionsText.text = string.Format(GameText.Get("STR_COMPLETE_CHAPTER_X"), m_chapterIndex - 1);
				}
			}
			else if(m_state == State.Locked)
			{
                if(unreleased)
                {
                    m_lockedDisplay.gameObject.SetActive(true);
					m_lockedStuff.SetActive(false);
					m_almostUnlockedStuff.SetActive(false);
                }
				else
				{
	                m_lockedDisplay.gameObject.SetActive(true);
					m_lockedStuff.SetActive(false);
				
					m_almostUnlockedStuff.SetActive(true);
					
					// Each requirement group is shown only while something is still missing, and
					// SetActive is called only when visibility changes.
					bool showCampaignStars = CampaignStarDeficit > 0;
					if(m_campaignStarsElements.activeSelf != showCampaignStars)
					{
						m_campaignStarsElements.SetActive(showCampaignStars);	
					}
					
					bool showPatrolMedals = PatrolMedalDeficit > 0;
					if(m_patrolMedalElements.activeSelf != showPatrolMedals)
					{
						m_patrolMedalElements.SetActive(showPatrolMedals);	
					}
					
					// The joining object appears only when both stars and medals are still
					// outstanding.
					bool showBothAndObject = showCampaignStars && showPatrolMedals;
					if(m_andObject.activeSelf != showBothAndObject)
					{
						m_andObject.SetActive(showBothAndObject);	
					}
					
					m_unlockNowButtonText.text = string.Format(GameText.Get(UNLOCK_NOW_STRID), GoldToUnlockChapter);

					m_lockedCanvasGroup.alpha = 1f;
	                
					string message = GameText.Get("STR_X_MORE_MEDALS");
					string formattedMessage = message.Replace("{0}", YELLOW_COLOURED_NUMBER);
	                m_stars.text = string.Format(formattedMessage, CampaignStarDeficit);
	                m_patrols.text = string.Format(formattedMessage, PatrolMedalDeficit);
				}
			}
		}
		else
		{
			m_titlesContainer.anchoredPosition = s_titlesOrigAnchoredPos;
		}
		
		// This is one past the furthest unlocked chapter, clamped to valid indices: with chapter 4
		// furthest and 10 chapters it is 5, and meters show only on chapters up to that index.
		int highestUnlockedChapter = Mathf.Clamp(GameDataUnlocking.GetChapterIndexFurthestUnlocked() + 1, 0, GameData.GetInstance().GetNumChapters() - 1);
		bool visible = m_chapterIndex <= highestUnlockedChapter;
		
		SetCampaignStarMeterProgression(visible);
		SetPatrolStarMeterProgression(visible);
						
	    // Both flags are cleared when playback starts, so another playback needs a fresh flag from
	    // SetupImagery and a fresh allowance.
	    if (m_needToPlayUnlockAnim && m_UnlockAnimAllowed)
	    {
			m_UnlockAnimAllowed = false;
			m_playingUnlockAnim = true;
			m_unlockAnimTimer = 0;
			m_needToPlayUnlockAnim = false;
			Animation chapterAnimation = GetComponent<Animation>();
			
			chapterAnimation[kUnlockAnimName].wrapMode = WrapMode.Once;
			chapterAnimation.Play(kUnlockAnimName);

			GameDataChapter chapter = GameData.GetInstance().GetChapter(m_chapterIndex);
			// Clearing the stored flag stops later SetupImagery calls from flagging this animation
			// again.
			chapter.SetNeedToPlayUnlockAnim(false);
        }
			
		if(m_playingUnlockAnim)
		{
			m_unlockAnimTimer+=Time.deltaTime;

			// The gate audio plays once per animation, on the first Refresh after 0.35 seconds.
			if(m_unlockAnimTimer >= 0.35f)
			{
				if(!m_gateUnlockAudioPlayed)
				{
					PTAudio.GetInstance().Play2D(kGateUnlockAudioID, 1.0f);
					m_gateUnlockAudioPlayed = true;
				}
			}

			// The timer is reset when playback starts, so each animation on this
			// panel runs for its full length.
			if(m_unlockAnimTimer >= m_unlockAnimTime)
			{
				m_playingUnlockAnim = false;

				m_gateUnlockAudioPlayed = false; //reset for next time

				GameDataChapter chapter = GameData.GetInstance().GetChapter(m_chapterIndex);
				chapter.SetNeedToPlayUnlockAnim(false);

				// With the flags cleared, SetupImagery can take its settled-unlocked branch and
				// hide the locked overlay.
				SetupImagery(UIChapterArt.GetInstance().GetChapterArtResource_ForCampaign(m_chapterIndex+1));
			}
		}
	}
	
	private void RefreshState()
	{
		// The patrol card is never Locked; it is either Unlocked or Unavailable, depending on the
		// feature flag.
		if(m_patrol)
		{
			if(GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Patrols))
				m_state = State.Unlocked;
			else
				m_state = State.Unavailable;
		}
		else
		{
			bool ignored = false;
			if(GameDataUnlocking.GetChapterUnlocked(m_chapterIndex, ref ignored))
				m_state = State.Unlocked;
			else if(GameDataUnlocking.GetAllChapterLevelsCompleted(m_chapterIndex - 1, 0))
				m_state = State.Locked;
			else
				m_state = State.Unavailable;
		}
	}
	
    public void PurchaseSuccessful()
    {
		// The unlock happens first so that the following Refresh sees the new state. The analytics
		// amount is read from the same price lookup that the purchase used.
		GameDataUnlocking.UnlockChapter(m_chapterIndex);
		Refresh();
		UIScreen_CampaignMap.ForceUpdateDisplay();
		
		string purchaseName = "Chapter " + m_chapterIndex;
		int numTokens = GameDataUnlocking.GetCurrencyRequiredForChapter(m_chapterIndex);
		PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Unlock Chapter Gate", purchaseName, ECurrencyType.Hard, numTokens, null);
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
	}
	
    private void SetCampaignStarMeterProgression(bool visible)
    {
		ToggleVisibilityOfCampaignMeterObjects(visible);
		
		if(visible)
		{
			// The ratio exceeds 1 when more stars are owned than needed, and the image fill clamps
			// it. The text clamps explicitly, so 45 owned of 40 needed reads 40 / 40.
			m_campaignStarMeter.fillAmount = ((float)CampaignStarsOwned / (float)TotalStarsNeeded);
	        m_campaignMedalCounterText.text = Mathf.Clamp(CampaignStarsOwned, 0, TotalStarsNeeded) + " / " + TotalStarsNeeded;
	        // Meeting the full requirement shows the sheen and stops the cog rotation.
	        if (CampaignStarsOwned >= TotalStarsNeeded)
	        {
	            m_campaignMedalCompletedSheen.SetActive(true);
	            m_campaignMedalCogRotTweener.enabled = false;
	        }
	        else
	        {
	            m_campaignMedalCompletedSheen.SetActive(false);
	            m_campaignMedalCogRotTweener.enabled = true;
	        }
		}
    }

    private void SetPatrolStarMeterProgression(bool visible)
    {
		if(visible)
		{
	        // Chapters that need no patrol medals hide the patrol meter even when meters are
	        // visible.
	        ToggleVisibilityOfPatrolMeterObjects(TotalMedalsNeeded > 0);
			m_patrolStarMeter.fillAmount = ((float)PatrolMedalsOwned / (float)TotalMedalsNeeded);
	        m_patrolMedalCounterText.text = Mathf.Clamp(PatrolMedalsOwned, 0, TotalMedalsNeeded) + " / " + TotalMedalsNeeded;
	        if (PatrolMedalsOwned >= TotalMedalsNeeded)
	        {
	            m_patrolMedalCompletedSheen.SetActive(true);
	            m_patrolMedalCogRotTweener.enabled = false;
	        }
	        else
	        {
	            m_patrolMedalCompletedSheen.SetActive(false);
	            m_patrolMedalCogRotTweener.enabled = true;
	        }
		}
		else
		{
			ToggleVisibilityOfPatrolMeterObjects(false);
		}
    }
	
    private void ToggleVisibilityOfCampaignMeterObjects(bool val)
    {
		foreach(Transform t in m_campaignMedalMeterObjects) 
		{
			t.gameObject.SetActive(val);
		}
	}

    private void ToggleVisibilityOfPatrolMeterObjects(bool val)
    {
		foreach(Transform t in m_patrolMedalMeterObjects) 
		{
			t.gameObject.SetActive(val);
		}
	}

	public bool IsWaitingToPlayOrPlayingChapterUnlockAnim()
	{
		// Lets callers tell whether an unlock animation is pending or running on this panel.
		return m_needToPlayUnlockAnim || m_playingUnlockAnim;
	}

	public void SetAllowChapterUnlockAnim(bool val)
	{
		// Refresh reads this and clears it when playback starts, so each playback needs a new
		// grant.
		m_UnlockAnimAllowed = val;
	}
}
