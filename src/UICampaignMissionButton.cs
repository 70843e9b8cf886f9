/*
 * Drives one mission button on the campaign map, switching between a standard campaign layout and
 * a patrol layout and filling each from the level data for its mission ID. Awake and SetID resolve
 * the ID to a level index and call SetUp, which decides whether a full refresh is needed and then
 * calls Refresh. Refresh runs the padlock unlock animation, picks the campaign or patrol setup,
 * sizes the button and shows or hides the "new" badge. Pressing the button goes through
 * SelectThisMission, which opens mission details, a special-mission dialog, the VIP screen or a
 * patrol rescan dialog; Hurry, FreeHurry and PurchaseSuccessful finish a rescan by recharging the
 * patrol.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UICampaignMissionButton : UICampaignMapComponent
{
	/// <summary>
	/// Moves one RectTransform to a nudged position and back, and remembers which state it is in,
	/// so repeated Move or Reset calls do nothing. Both target positions come from m_originalPos
	/// rather than the current position: with an original position of (10, 0) and an offset of (0,
	/// 5), Move places it at (10, 5) and Reset returns it to (10, 0).
	/// </summary>
	[Serializable]
	public class GameObjectPosToggler
	{
		public RectTransform m_transform;

		private bool m_isToggled;

		public Vector2 m_originalPos = Vector2.zero;

		public Vector2 m_nudgeOffset = Vector2.zero;

		public void Move()
		{
			if (!m_isToggled && m_transform != null)
			{
				m_transform.anchoredPosition = m_originalPos + m_nudgeOffset;
				m_isToggled = true;
			}
		}

		public void Reset()
		{
			if (m_isToggled && m_transform != null)
			{
				m_transform.anchoredPosition = m_originalPos;
				m_isToggled = false;
			}
		}
	}

	private const float kWidthWhenLocked = 140f;

	private const float kWidthWhenUnlocked = 360f;

	private const float kunlockAnimTime = 1f;

	private const string kPadlockAudioID = "FrontEnd_Padlock";

	private const string kGlowAudioID = "FrontEnd_Mission_Glow";

	private const float kGlowPlayTime = 0.3f;

	[SerializeField]
	protected GameObject m_standardMissionRoot;

	[SerializeField]
	protected GameObject m_patrolMissionRoot;

	[SerializeField]
	protected GameObject m_patrolLockedGroup;

	[SerializeField]
	protected GameObject m_patrolUnlockedGroup;

	[SerializeField]
	protected PTTextMeshPro m_patrolTitle;

	[SerializeField]
	protected PTTextMeshPro m_patrolSubtitle;

	[SerializeField]
	protected PTTextMeshPro m_patrolLockedMsg;

	[SerializeField]
	protected PTTextMeshPro m_patrolTimer;

	[SerializeField]
	protected PTTextMeshPro m_patrolScanNow;

	[SerializeField]
	protected UINavButton m_button;

	[SerializeField]
	protected string m_missionID;

	[SerializeField]
	protected PTTextMeshPro m_missionTitle;

	[SerializeField]
	protected GameObject m_newIndicatorPatrol;

	[SerializeField]
	protected GameObject m_newIndicatorCampaign;

	/// <summary>
	/// Offset to the label, measured in units of 64 layout pixels; SetupConnectingLine reads it to
	/// choose, mirror and stretch the connecting line.
	/// </summary>
	protected Vector2 m_labelOffset = Vector2.zero;

	[SerializeField]
	protected bool m_isPatrolMission;

	[SerializeField]
	protected GameObjectPosToggler[] m_thingsThatMoveWhenNew;

	[SerializeField]
	protected PTTweenerExtended m_primaryTweener;

	[SerializeField]
	private PTTextMeshPro m_rewardCountLabel;

	[SerializeField]
	private Image m_crateIcon;

	[SerializeField]
	private Image m_starsIcon;

	[SerializeField]
	private Image m_lockedIcon;

	[SerializeField]
	private GameObject m_challengeIconRoot;

	[SerializeField]
	private Color m_notClearedColor;

	[SerializeField]
	private Color m_clearedColor;

	[SerializeField]
	private Color m_3starColor;

	[SerializeField]
	private MissionIcons m_missionIcons;

	[SerializeField]
	private GameObject m_startDot;

	[SerializeField]
	private GameObject[] m_lineRoots;

	[SerializeField]
	private RectTransform[] m_lineScaleables;

	[SerializeField]
	private GameObject[] m_attachPoints;

	[SerializeField]
	private float m_dotSpinSpeed = 25f;

	[SerializeField]
	private PTUIDialogDefinition m_hurryDialog;

	protected int m_missionIndex;

	private bool m_hasNewlyUnlockedChallenge;

	private bool m_unlocked;

	private bool m_allowedToPlayUnlockAnim;

	private bool m_needToPlayUnlockAnim;

	private bool m_unlockingInProgress;

	private float m_unlockingAnimTimer;

	[SerializeField]
	private AnimationCurve m_buttonPanelWidthCurve;

	[SerializeField]
	private Sprite m_unlockedPadlockIcon;

	[SerializeField]
	private AnimationCurve m_unlockingPadlockAnimCurve;

	private bool m_highlight;

	private SpecialMissionType m_specialMissionType = SpecialMissionType.None;

	private GameDataLevel m_level;

	private int m_hardCurrencyHurryCost;

	private Vector3 m_initialPadlockPosition = Vector3.zero;

	/// <summary>
	/// Horizontal drift of the padlock per unit of animation time, so it has moved 0.6 to the right
	/// when the timer reaches 1.
	/// </summary>
	private float m_distanceToPopLockOff = 0.6f;

	[SerializeField]
	private PTUIDialogDefinition m_specialMissionDialogDefinition;

	/// <summary>
	/// Starts empty, so the first SetUp with a non-empty ID always forces a full refresh.
	/// </summary>
	private string m_currentMissionID = string.Empty;

	private bool m_glowAudioPlayed;

	private void Awake()
	{
		m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);
		SetUp();
		// Gives each button's start dot a random starting angle; Update then keeps it spinning.
		m_startDot.transform.Rotate(Vector3.forward, UnityEngine.Random.Range(0f, 360f));
	}

	private void SetupConnectingLine()
	{
		bool isVertical = Mathf.Abs(m_labelOffset.x) < 1f;
		int lineIndex = 0;
		if (isVertical)
		{
			lineIndex = 1;
		}
		for (int i = 0; i < m_lineRoots.Length; i++)
		{
			m_lineRoots[i].SetActive(lineIndex == i);
		}
		Vector3 mirrorScale = Vector3.one;
		if (m_labelOffset.x < 0f)
		{
			mirrorScale.x = -1f;
		}
		if (m_labelOffset.y < 0f)
		{
			mirrorScale.y = -1f;
		}
		m_lineRoots[lineIndex].transform.localScale = mirrorScale;
		m_attachPoints[lineIndex].transform.localScale = mirrorScale;
		float width = Mathf.Abs(m_labelOffset.x);
		float height = Mathf.Abs(m_labelOffset.y);
		// Clamping to 1 keeps a near-zero offset from collapsing the line to zero length.
		if (height < 1f)
		{
			height = 1f;
		}
		if (width < 1f)
		{
			width = 1f;
		}
		Vector2 sizeDelta = m_lineScaleables[lineIndex].sizeDelta;
		sizeDelta.y = height * 64f;
		if (!isVertical)
		{
			sizeDelta.x = width * 64f;
		}
		m_lineScaleables[lineIndex].sizeDelta = sizeDelta;
		// Reparents the button onto the chosen attach point and zeroes its anchored position, so
		// the button always sits at the end of the line.
		m_button.transform.SetParent(m_attachPoints[lineIndex].transform, false);
		m_button.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
	}

	/// <summary>
	/// Reloads the level every call. A changed mission ID or a changed unlock state upgrades the
	/// call to a full refresh, so the layout is rebuilt even if the caller asked only for a partial
	/// one.
	/// </summary>
	public override void SetUp(bool fullRefresh = false)
	{
		m_level = GameData.GetInstance().GetLevel(m_missionIndex);
		if (m_missionID != m_currentMissionID)
		{
			m_currentMissionID = m_missionID;
			fullRefresh = true;
		}
		bool unlocked = m_level.GetUnlocked();
		m_hasNewlyUnlockedChallenge = m_level.HasANewlyUnlockedChallenge();
		bool isPatrol = m_level.GetChallenge(0).IsPatrol();
		m_highlight = (unlocked && !isPatrol && m_level.GetChallenge(0).GetBestStars() == 0);
		if (unlocked != m_unlocked)
		{
			m_unlocked = unlocked;
			fullRefresh = true;
		}
		if (fullRefresh)
		{
			// The level's unlock-animation flag is only read on a full refresh.
			// AllowUnlockAnimToBePlayed later clears it on the level, so this read has to happen
			// first.
			m_needToPlayUnlockAnim = m_level.GetNeedToPlayUnlockAnimOnMap();
			CanvasGroup titleGroup = m_missionTitle.transform.parent.GetComponent<CanvasGroup>();
			if (m_needToPlayUnlockAnim)
			{
				// Hides the title while the unlock animation is pending; Refresh fades it back in
				// through the title's PTTweenAlpha when the animation starts.
				titleGroup.alpha = 0f;
			}
			else
			{
				titleGroup.alpha = 1f;
			}
		}
		Refresh(fullRefresh);
	}

	public void Refresh(bool fullRefresh = false)
	{
		// Starts the unlock animation only once both flags are set, that is, the level asked for
		// it and AllowUnlockAnimToBePlayed permitted it. Both flags are cleared at once so the
		// start runs a single time.
		if (m_allowedToPlayUnlockAnim && m_needToPlayUnlockAnim)
		{
			m_allowedToPlayUnlockAnim = false;
			m_needToPlayUnlockAnim = false;
			m_unlockingInProgress = true;
			m_lockedIcon.GetComponent<Image>().sprite = m_unlockedPadlockIcon;
			m_lockedIcon.CrossFadeAlpha(0f, 0.75f, true);
			m_initialPadlockPosition = m_lockedIcon.transform.position;
			m_unlocked = true;
			PTAudio.GetInstance().Play2D(kPadlockAudioID);
			if (m_isPatrolMission)
			{
				SetUpAsPatrolMission(m_level, fullRefresh);
				m_standardMissionRoot.SetActive(false);
				m_patrolMissionRoot.SetActive(true);
			}
			else
			{
				m_standardMissionRoot.SetActive(true);
				m_patrolMissionRoot.SetActive(false);
				PTTweenAlpha titleFade = m_missionTitle.transform.parent.GetComponent<PTTweenAlpha>();
				titleFade.enabled = true;
				titleFade.RestartWithDelay(true);
				SetUpAsCampaignMission(m_level, fullRefresh);
			}
		}
		if (fullRefresh)
		{
			SetupConnectingLine();
		}
		// A lookup miss leaves the index at -1, and the button then shows a placeholder title with
		// every reward and lock icon hidden.
		if (m_missionIndex == -1)
		{
			m_missionTitle.text = "Mission not found!";
			m_starsIcon.gameObject.SetActive(false);
			m_crateIcon.gameObject.SetActive(false);
			m_rewardCountLabel.gameObject.SetActive(false);
			m_lockedIcon.gameObject.SetActive(false);
		}
		else
		{
			bool isPatrol = m_level.GetChallenge(0).IsPatrol();
			m_specialMissionType = m_level.GetChallenge(0).GetSpecialMissionType();
			if (isPatrol)
			{
				SetUpAsPatrolMission(m_level, fullRefresh);
			}
			else
			{
				SetUpAsCampaignMission(m_level, fullRefresh);
			}
			m_button.SetHighlighted(m_highlight);
			if (fullRefresh)
			{
				m_button.gameObject.name = "MissionButton" + m_missionID;
				RectTransform buttonRect = m_button.gameObject.GetComponent<RectTransform>();
				Vector2 sizeDelta = buttonRect.sizeDelta;
				// Full-refresh width rules: a pending, unstarted unlock animation keeps the locked
				// width of 140. With no pending animation, an unlocked mission or any patrol gets
				// 360, and a locked mission gets 140. While the animation is running, neither
				// branch applies, and the width is set by the animation below instead.
				if (m_needToPlayUnlockAnim && !m_unlockingInProgress)
				{
					sizeDelta.x = kWidthWhenLocked;
				}
				else if (!m_needToPlayUnlockAnim)
				{
					if (m_unlocked || isPatrol)
					{
						sizeDelta.x = kWidthWhenUnlocked;
					}
					else
					{
						sizeDelta.x = kWidthWhenLocked;
					}
				}
				buttonRect.sizeDelta = sizeDelta;
			}
			// Each call made while the animation runs advances the timer by Time.deltaTime, so the
			// animation only moves forward as often as Refresh is called. A curve value of 0.5
			// would give a width of Lerp(140, 360, 0.5) = 250. The content alpha follows the timer
			// directly, and the padlock rises by the padlock curve while drifting right.
			if (m_unlockingInProgress)
			{
				if (!UIScreen_CampaignMap.GetInstance().ScreenIsSettled)
				{
					m_lockedIcon.gameObject.SetActive(false);
				}
				RectTransform buttonRect = m_button.gameObject.GetComponent<RectTransform>();
				Vector2 sizeDelta = buttonRect.sizeDelta;
				m_unlockingAnimTimer += Time.deltaTime;
				float panelWidth = Mathf.Lerp(kWidthWhenLocked, kWidthWhenUnlocked, m_buttonPanelWidthCurve.Evaluate(m_unlockingAnimTimer));
				sizeDelta.x = panelWidth;
				buttonRect.sizeDelta = sizeDelta;
				CanvasRenderer canvasRenderer = null;
				if (!m_isPatrolMission)
				{
					canvasRenderer = m_standardMissionRoot.GetComponent<CanvasRenderer>();
				}
				else
				{
					canvasRenderer = m_patrolMissionRoot.GetComponent<CanvasRenderer>();
				}
				canvasRenderer.SetAlpha(m_unlockingAnimTimer);
				m_lockedIcon.transform.position = m_initialPadlockPosition + (Vector3.up * m_unlockingPadlockAnimCurve.Evaluate(m_unlockingAnimTimer) + Vector3.right * m_distanceToPopLockOff * m_unlockingAnimTimer);
				m_lockedIcon.transform.Rotate(Vector3.forward * 3f);
				// The glow sound plays once, the first time the timer reaches 0.3; the flag is
				// cleared when the animation ends, so the sound can play again on a later unlock.
				if (m_unlockingAnimTimer >= kGlowPlayTime && !m_glowAudioPlayed)
				{
					PTAudio.GetInstance().Play2D(kGlowAudioID);
					m_glowAudioPlayed = true;
				}
				// At a timer of 1 the animation ends, and the padlock is hidden and restored to
				// its starting position and rotation for the next use.
				if (m_unlockingAnimTimer >= 1f)
				{
					m_unlockingInProgress = false;
					m_glowAudioPlayed = false;
					m_lockedIcon.gameObject.SetActive(false);
					m_lockedIcon.transform.position = m_initialPadlockPosition;
					m_lockedIcon.transform.rotation = Quaternion.identity;
				}
			}
		}
		// The badge needs a newly unlocked challenge and either an interactable button or a patrol
		// slot. SetUpAsPatrolMission clears m_hasNewlyUnlockedChallenge for locked or recharging
		// patrols during this same call, before this check runs.
		bool showNewBadge = m_hasNewlyUnlockedChallenge && (m_button.IsInteractable() || m_isPatrolMission);
		if (showNewBadge)
		{
			if (m_isPatrolMission)
			{
				m_newIndicatorPatrol.SetActive(true);
			}
			else
			{
				m_newIndicatorCampaign.SetActive(true);
			}
			for (int i = 0; i < m_thingsThatMoveWhenNew.Length; i++)
			{
				GameObjectPosToggler toggler = m_thingsThatMoveWhenNew[i];
				toggler.Move();
			}
		}
		else
		{
			if (m_isPatrolMission)
			{
				m_newIndicatorPatrol.SetActive(false);
			}
			else
			{
				m_newIndicatorCampaign.SetActive(false);
			}
			for (int i = 0; i < m_thingsThatMoveWhenNew.Length; i++)
			{
				GameObjectPosToggler toggler = m_thingsThatMoveWhenNew[i];
				toggler.Reset();
			}
		}
		// Staggers the entry tween by sibling position: the button at sibling index 2 waits 0.4
		// seconds.
		m_primaryTweener.delay = base.transform.GetSiblingIndex() * 0.2f;
	}

	/// <summary>
	/// Lets the map sequence unlocks: an animation is waiting until Refresh starts it, then playing
	/// until its timer reaches 1.
	/// </summary>
	public bool IsWaitingToPlayUnlockAnim()
	{
		return m_needToPlayUnlockAnim;
	}

	public bool IsPlayingUnlockAnim()
	{
		return m_unlockingInProgress;
	}

	/// <summary>
	/// Must come after SetUp has read the level's flag, because clearing it on the level means a
	/// later full refresh would read false.
	/// </summary>
	public void AllowUnlockAnimToBePlayed()
	{
		m_allowedToPlayUnlockAnim = true;
		m_level.ClearNeedToPlayUnlockAnim(0);
	}

	/// <summary>
	/// Patrol buttons poll their patrol data every frame so it refreshes as soon as NeedsRefresh
	/// reports true. The dot spins at m_dotSpinSpeed degrees per second, about 0.4 degrees in a 16
	/// ms frame at the default of 25.
	/// </summary>
	private void Update()
	{
		if (m_isPatrolMission)
		{
			GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
			GameDataPatrol gameDataPatrol = level.GetChallenge(0) as GameDataPatrol;
			if (gameDataPatrol.NeedsRefresh())
			{
				gameDataPatrol.Refresh();
			}
		}
		m_startDot.transform.Rotate(Vector3.forward, Time.deltaTime * m_dotSpinSpeed);
	}

	private void SetUpAsCampaignMission(GameDataLevel level, bool fullRefresh)
	{
		// On an unlocked mission, roots, title, padlock and reward icons are set up only on a full
		// refresh. The reward count and challenge icons are updated on every call.
		if (m_unlocked)
		{
			if (fullRefresh)
			{
				m_standardMissionRoot.SetActive(true);
				m_patrolMissionRoot.SetActive(false);
				// Overkill missions use a short title looked up from the level name plus "_SHORT";
				// all others use the level's mission title.
				if (level.GetChallenge(0).GetSpecialMissionType() == SpecialMissionType.Overkill)
				{
					m_missionTitle.text = GameText.Get(level.GetName() + "_SHORT");
				}
				else
				{
					m_missionTitle.text = level.GetMissionTitle();
				}
				if (m_needToPlayUnlockAnim && !m_unlockingInProgress)
				{
					m_lockedIcon.gameObject.SetActive(true);
				}
				else
				{
					m_lockedIcon.gameObject.SetActive(false);
				}
				m_rewardCountLabel.gameObject.SetActive(true);
				if (m_specialMissionType == SpecialMissionType.None)
				{
					m_starsIcon.gameObject.SetActive(true);
					m_crateIcon.gameObject.SetActive(false);
				}
				else
				{
					m_crateIcon.gameObject.SetActive(true);
					m_starsIcon.gameObject.SetActive(false);
				}
			}
			List<GameDataChallenge> challenges = level.GetChallenges();
			// Each unlocked challenge adds three available stars and its best stars earned. Two
			// unlocked challenges with 3 and 1 stars give 4 earned of 6 available. The 3-star
			// colour is used only when earned equals available, which also holds at 0 of 0 when no
			// challenge is unlocked.
			if (m_specialMissionType == SpecialMissionType.None)
			{
				int starsAvailable = 0;
				int starsEarned = 0;
				for (int i = 0; i < challenges.Count; i++)
				{
					GameDataChallenge challenge = challenges[i];
					if (challenge.GetUnlocked())
					{
						starsEarned += challenge.GetBestStars();
						starsAvailable += 3;
					}
				}
				m_rewardCountLabel.text = string.Format(GameText.Get("STR_FORMAT_INT_OF_INT"), starsEarned, starsAvailable);
				m_rewardCountLabel.color = ((starsEarned != starsAvailable) ? m_notClearedColor : m_3starColor);
			}
			else
			{
				// Special missions count a single reward, which is earned once the first challenge
				// has looted at least one bonus item.
				int rewardsAvailable = 1;
				int rewardsEarned = 0;
				if (level.GetChallenge(0).GetBonusItemLootedCount() > 0)
				{
					rewardsEarned = 1;
				}
				m_rewardCountLabel.text = string.Format(GameText.Get("STR_FORMAT_INT_OF_INT"), rewardsEarned, rewardsAvailable);
				m_rewardCountLabel.color = ((rewardsEarned != rewardsAvailable) ? m_notClearedColor : m_3starColor);
			}
			if (!GameDataUnlocking.GetLevelEnabled(m_missionIndex))
			{
				m_missionTitle.text = level.GetMissionTitle() + " <#ff0000>(NOT IMPLEMENTED)";
			}
			m_missionTitle.gameObject.SetActive(true);
			m_challengeIconRoot.SetActive(true);
			// Child icons are matched to challenges by index. Sprites are only assigned on a full
			// refresh, SetActive is called only when the state changes, and any children beyond
			// the challenge count are hidden.
			for (int j = 0; j < m_challengeIconRoot.transform.childCount; j++)
			{
				Image challengeIcon = m_challengeIconRoot.transform.GetChild(j).GetComponent<Image>();
				if (j < challenges.Count)
				{
					if (fullRefresh)
					{
						challengeIcon.sprite = m_missionIcons.GetSprite(challenges[j].GetID());
					}
					bool unlocked = challenges[j].GetUnlocked();
					if (challengeIcon.gameObject.activeSelf != unlocked)
					{
						challengeIcon.gameObject.SetActive(unlocked);
					}
					int bestStars = challenges[j].GetBestStars();
					// Zero stars use the not-cleared colour, one or two stars use the cleared
					// colour, and three stars use the 3-star colour.
					Color iconColor = m_notClearedColor;
					if (bestStars >= 1)
					{
						iconColor = m_clearedColor;
					}
					if (bestStars == 3)
					{
						iconColor = m_3starColor;
					}
					challengeIcon.color = iconColor;
				}
				else if (challengeIcon.gameObject.activeSelf)
				{
					challengeIcon.gameObject.SetActive(false);
				}
			}
		}
		else if (fullRefresh)
		{
			m_standardMissionRoot.SetActive(true);
			m_patrolMissionRoot.SetActive(false);
			m_missionTitle.gameObject.SetActive(false);
			m_rewardCountLabel.gameObject.SetActive(false);
			m_starsIcon.gameObject.SetActive(false);
			m_crateIcon.gameObject.SetActive(false);
			m_lockedIcon.gameObject.SetActive(true);
			m_challengeIconRoot.SetActive(false);
		}
	}

	private void SetUpAsPatrolMission(GameDataLevel level, bool fullRefresh)
	{
		// The first challenge of a patrol level is expected to be a GameDataPatrol, and it is
		// given this button's mission ID on every call.
		GameDataPatrol gameDataPatrol = level.GetChallenge(0) as GameDataPatrol;
		gameDataPatrol.SetMissionId(m_missionID);
		if (m_unlocked)
		{
			if (fullRefresh)
			{
				m_standardMissionRoot.SetActive(false);
				m_patrolMissionRoot.SetActive(true);
				m_patrolUnlockedGroup.SetActive(true);
				m_patrolLockedGroup.SetActive(false);
			}
			// A recharged patrol shows its name and threat level and returns early, so the timer
			// and rescan labels are simply hidden and left unchanged.
			if (gameDataPatrol.HasRecharged())
			{
				if (gameDataPatrol.NeedsRefresh())
				{
					gameDataPatrol.Refresh();
				}
				m_patrolTitle.text = gameDataPatrol.GetObfuscatedName();
				m_patrolSubtitle.text = string.Format(GameText.Get("STR_PATROL_THREAT_LEVEL"), GameText.Get(gameDataPatrol.GetThreatString(false)));
				m_patrolSubtitle.gameObject.SetActive(true);
				m_patrolTimer.gameObject.SetActive(false);
				m_patrolScanNow.gameObject.SetActive(false);
				return;
			}
			// While the patrol is recharging, the remaining time is shown from its hours, minutes
			// and seconds fields. The current rescan cost is stored here for Hurry to charge.
			TimeSpan rechargeTimeRemaining = gameDataPatrol.GetRechargeTimeRemaining();
			string hoursMinsSecs = GameText.GetHoursMinsSecs(rechargeTimeRemaining.Hours, rechargeTimeRemaining.Minutes, rechargeTimeRemaining.Seconds);
			m_patrolTitle.text = GameText.Get("STR_FINDING_NEW_SECTOR");
			m_hardCurrencyHurryCost = CoreValues.Get().Patrols.RechargeCost;
			m_patrolTimer.text = hoursMinsSecs;
			m_patrolScanNow.text = string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), string.Empty);
			m_hasNewlyUnlockedChallenge = false;
			m_patrolSubtitle.gameObject.SetActive(false);
			m_patrolTimer.gameObject.SetActive(true);
			m_patrolScanNow.gameObject.SetActive(true);
		}
		else if (fullRefresh)
		{
			m_standardMissionRoot.SetActive(false);
			m_patrolMissionRoot.SetActive(true);
			m_patrolUnlockedGroup.SetActive(false);
			m_patrolLockedGroup.SetActive(true);
			m_hasNewlyUnlockedChallenge = false;
			// The locked message is chosen by lock reason; any reason not listed here leaves the
			// previous text in place.
			if (gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel2)
			{
				m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_VIP_UNLOCK_MSG_R2");
			}
			else if (gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel3)
			{
				m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_VIP_UNLOCK_MSG");
			}
			else if (gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.CampaignProgression_1)
			{
				m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_PROGRESSION_1_UNLOCK_MSG");
			}
			else if (gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.CampaignProgression_2)
			{
				m_patrolLockedMsg.text = GameText.Get("STR_PATROLSLOT_PROGRESSION_2_UNLOCK_MSG");
			}
		}
	}

	public void SelectThisMission()
	{
		if (m_missionIndex != -1)
		{
			// canEnter stays true unless the pressed item is a patrol that cannot be entered yet. A
			// locked VIP patrol opens the VIP screen instead, and one still recharging offers a
			// paid or ad-watched rescan.
			bool canEnter = true;
			GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
			if (level.GetChallenge(0).IsPatrol())
			{
				GameDataPatrol gameDataPatrol = (GameDataPatrol)level.GetChallenge(0);
				// An unlocked, recharged patrol gets its enemy level set and then continues
				// through the same entry path as a normal unlocked mission.
				if (m_unlocked && gameDataPatrol.HasRecharged())
				{
					gameDataPatrol.SetAppropriateEnemyLevel();
				}
				else
				{
					canEnter = false;
					if (!m_unlocked)
					{
						if (gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel2 || gameDataPatrol.GetLockedReason() == GameDataPatrol.EPatrolLockedReason.VIPLevel3)
						{
							UIActions.GetInstance().GoToScreen("VIP");
						}
					}
					else if (!gameDataPatrol.HasRecharged())
					{
						m_hardCurrencyHurryCost = CoreValues.Get().Patrols.RechargeCost;
						UIDialog_PatrolRescan rescanDialog = (UIDialog_PatrolRescan)PTUIDialogManager.GetListedDialog("UIDialog_PatrolRescan");
						rescanDialog.SetCurrency(ECurrencyType.Hard, m_hardCurrencyHurryCost);
						rescanDialog.SetOnPurchasePressed(Hurry);
						rescanDialog.SetOnVideoAdWatched(FreeHurry);
						PTUIDialogManager.QueueDialog(rescanDialog);
					}
				}
			}
			if (canEnter)
			{
				if (m_unlocked)
				{
					// Ordinary missions focus the map camera on the mission model before opening
					// the details screen. Special missions select challenge 0 and go to the
					// special-mission dialog, and only when PerformanceManager allows them;
					// otherwise pressing the button does nothing.
					if (m_specialMissionType == SpecialMissionType.None)
					{
						UIActions_Missions.GetInstance().SetCurrentMission(m_missionIndex);
						FrontEnd.GetInstance().GetMapElements().AssignFocusMission(m_missionIndex);
						FrontEnd.GetInstance().GetMapElements().ModifyNextCameraPositionToPointAtMissionModel("FEScreen_MissionDetails");
						UIActions.GetInstance().GoToScreen("MissionDetails");
						PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
					}
					else if (PerformanceManager.AllowHighSpecSpecialMissions())
					{
						UIActions_Missions.GetInstance().SetCurrentMission(m_missionIndex);
						FrontEnd.GetInstance().GetMapElements().AssignFocusMission(m_missionIndex);
						UIActions_Missions.GetInstance().SetSelectedChallengeIndex(0);
						PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
						BeginSpecialMission();
					}
				}
				else
				{
					// Reached only for locked non-patrol missions, since patrols that cannot be
					// entered already set canEnter to false.
					PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Denied);
				}
			}
		}
	}

	/// <summary>
	/// Runs the player-data integrity check first; the dialog is only built in its callback,
	/// BeginSpecialMissionIntegrityOK.
	/// </summary>
	private void BeginSpecialMission()
	{
		GameData.GetInstance().GetPlayerData().DoIntegrityCheckForMissionStart(BeginSpecialMissionIntegrityOK);
	}

	/// <summary>
	/// Fills the special-mission dialog with the level's first challenge and attaches a new
	/// UnityEvent to button B, so accepting the dialog enters the mission through
	/// ActuallyEnterSpecialMission.
	/// </summary>
	public void BeginSpecialMissionIntegrityOK()
	{
		PTUIDialogBase listedDialog = PTUIDialogManager.GetListedDialog("UIDialog_SpecialMission");
		UIDialog_SpecialMission specialMissionDialog = listedDialog as UIDialog_SpecialMission;
		m_specialMissionDialogDefinition.SetDialog(specialMissionDialog);
		specialMissionDialog.SetUp(m_level.GetChallenge(0));
		UnityEvent enterEvent = new UnityEvent();
		enterEvent.AddListener(ActuallyEnterSpecialMission);
		m_specialMissionDialogDefinition.SetOnButtonBEvent(enterEvent);
		PTUIDialogManager.QueueDialog(m_specialMissionDialogDefinition);
	}

	private void ActuallyEnterSpecialMission()
	{
		UIActions_Missions.GetInstance().EnterMission();
	}

	/// <summary>
	/// SetUp sees the new ID differ from m_currentMissionID and forces a full refresh.
	/// </summary>
	public void SetID(string id)
	{
		m_missionID = id;
		m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);
		SetUp();
	}

	/// <summary>
	/// The offset is only stored; it takes effect at the next full refresh, when
	/// SetupConnectingLine runs.
	/// </summary>
	public void SetLabelOffset(Vector2 labelOffset)
	{
		m_labelOffset = labelOffset;
	}

	public string GetID()
	{
		return m_missionID;
	}

	/// <summary>
	/// Charges the cost stored by the last patrol setup or press, and recharges the patrol only
	/// through the PurchaseSuccessful callback.
	/// </summary>
	public void Hurry()
	{
		UIActions.GetInstance().SpendCurrency("STR_RESCAN_NOW_BTN", true, ECurrencyType.Hard, m_hardCurrencyHurryCost, PurchaseSuccessful);
	}

	/// <summary>
	/// The ad-watched rescan recharges the patrol directly, with no currency spent and no
	/// transaction recorded.
	/// </summary>
	public void FreeHurry()
	{
		RechargePatrol();
	}

	/// <summary>
	/// Records the hard-currency spend as a transaction tagged with the level ID before recharging.
	/// </summary>
	public void PurchaseSuccessful()
	{
		GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
		PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction("Patrol Mission Scan", "Hurry Patrol" + level.GetID(), ECurrencyType.Hard, m_hardCurrencyHurryCost);
		Analytics.GetCastedInstance().RecordEvent_Transaction(transaction);
		RechargePatrol();
	}

	private void RechargePatrol()
	{
		GameDataLevel level = GameData.GetInstance().GetLevel(m_missionIndex);
		GameDataPatrol gameDataPatrol = level.GetChallenge(0) as GameDataPatrol;
		gameDataPatrol.RechargeInstantly();
	}

	public PTUIScreenButton PTUIButton
	{
		get
		{
			return m_button;
		}
	}

	public SpecialMissionType GetSpecialMissionType()
	{
		return m_specialMissionType;
	}
}
