/*
 * Fills a notification telling the player they beat a friend's score. It shows the friend's social
 * name, a localised line built from a format string, and either the friend's avatar or, when none
 * is loaded, their level clamped to the player level cap. The level overload also picks a
 * challenge icon by matching the suffix after the last underscore of the challenge id against the
 * mapper entries. The periodic overload leaves the icon as it was.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIScoreBeatNotification : UINotification
{
	/// <summary>
	/// Pairs a challenge id suffix with its icon in the inspector; matching upper-cases
	/// ChallengeId, so it may be written in any case.
	/// </summary>
	[Serializable]
	public struct ChallengeIconMapper
	{
		public string ChallengeId;

		public Sprite Icon;
	}

	/// <summary>
	/// Entry 0 is the fallback icon, so the array must not be empty.
	/// </summary>
	public UIScoreBeatNotification.ChallengeIconMapper[] m_ChallengeIcons;

	[SerializeField]
	private Text m_YouBeatNameText;

	[SerializeField]
	private TextMeshProUGUI m_OnLevelText;

	[SerializeField]
	private GameObject m_FriendLevel;

	[SerializeField]
	private TextMeshProUGUI m_FriendLevelNumber;

	[SerializeField]
	private Image m_ChallengeIcon;

	[SerializeField]
	private RawImage m_FriendPic;

	public void SetUp(string strLevelNameId, string strLevelChallengeId, BackEndFriend friend)
	{
		string format = GameText.Get("STR_SCOREBEAT_ONLEVEL0_CHALLENGEID1");
		string levelName = GameText.Get(strLevelNameId);
		string challengeName = GameText.Get(strLevelChallengeId);
		this.m_YouBeatNameText.text = friend.GetSocialName();
		this.m_OnLevelText.text = string.Format(format, levelName, challengeName);
		this.m_ChallengeIcon.gameObject.SetActive(true);
		this.m_ChallengeIcon.sprite = this.GetSpriteForChallenge(strLevelChallengeId);
		this.m_ChallengeIcon.enabled = true;
		if (friend.texAvatar != null)
		{
			this.m_FriendLevel.gameObject.SetActive(false);
			this.m_FriendPic.gameObject.SetActive(true);
			this.m_FriendPic.texture = friend.texAvatar;
		}
		else
		{
			this.m_FriendLevel.gameObject.SetActive(true);
			this.m_FriendPic.gameObject.SetActive(false);
			this.m_FriendPic.texture = null;
			// Clamps the level into the range 1 to the cap, so a reported level of 0 displays as
			// 1.
			this.m_FriendLevelNumber.text = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap()).ToString();
		}
	}

	public void SetUp(string strPeriodicChallengeLocID, BackEndFriend friend)
	{
		string format = GameText.Get("STR_SCOREBEAT_ONPERIODIC_CHALLENGEID0");
		string challengeName = GameText.Get(strPeriodicChallengeLocID);
		this.m_YouBeatNameText.text = friend.GetSocialName();
		this.m_OnLevelText.text = string.Format(format, challengeName);
		if (friend.texAvatar != null)
		{
			this.m_FriendLevel.gameObject.SetActive(false);
			this.m_FriendPic.gameObject.SetActive(true);
			this.m_FriendPic.texture = friend.texAvatar;
		}
		else
		{
			this.m_FriendLevel.gameObject.SetActive(true);
			this.m_FriendPic.gameObject.SetActive(false);
			this.m_FriendPic.texture = null;
			this.m_FriendLevelNumber.text = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap()).ToString();
		}
	}

	private Sprite GetSpriteForChallenge(string strLevelChallengeId)
	{
		// An id such as ABC_XYZ yields the suffix XYZ, which is compared with each upper-cased
		// ChallengeId. The suffix itself is not upper-cased, so a lower-case suffix never matches.
		// An id with no underscore, a trailing underscore or no match keeps entry 0.
		Sprite result = this.m_ChallengeIcons[0].Icon;
		int underscoreIndex = strLevelChallengeId.LastIndexOf('_');
		int suffixStart = underscoreIndex + 1;
		if (underscoreIndex != -1 && strLevelChallengeId.Length > suffixStart)
		{
			string suffix = strLevelChallengeId.Substring(suffixStart);
			for (int i = 0; i < this.m_ChallengeIcons.Length; i++)
			{
				UIScoreBeatNotification.ChallengeIconMapper challengeIconMapper = this.m_ChallengeIcons[i];
				if (suffix == challengeIconMapper.ChallengeId.ToUpper())
				{
					result = challengeIconMapper.Icon;
					break;
				}
			}
		}
		return result;
	}
}
