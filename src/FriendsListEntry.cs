using UnityEngine;

using UnityEngine.UI;

/// <summary>
/// One friends-list row; a tap passes the friend's GameSparks UID to the panel.
/// </summary>
public class FriendsListEntry : MonoBehaviour
{
	// Inspector Fields.
	[SerializeField] FriendsListPanel	m_friendsList = null;
	[SerializeField] Text			m_playerName = null;
	[SerializeField] Text			m_knightName = null;
	[SerializeField] TMPro.TextMeshProUGUI			m_level = null;
	[SerializeField] TMPro.TextMeshProUGUI			m_gearRating = null;
	[SerializeField] RawImage		m_image = null;
	[SerializeField] Image			m_background = null;
	[SerializeField] Color			m_bgColHighlight;
	[SerializeField] Color			m_bgCol0;
	[SerializeField] Color			m_bgCol1;
	[SerializeField] Color			m_invertedTextCol;
	[SerializeField] Color			m_standardKnightNameCol;
	[SerializeField] Color			m_standardSocialNameCol;
	[SerializeField] PTUIScreenButton	m_button = null;

	// Vars.
	string m_gameSparksUID = string.Empty;

	/// <summary>
	/// Init the specified friend.
	/// </summary>
	/// <param name="friend">Friend.</param>
	/// <param name="isLocalPlayer">If set to <c>true</c> is local player.</param>
	/// <param name="rank">Rank.</param>
	public void Init(BackEndFriend friend, bool isLocalPlayer = false, int rank = 0)
	{
		// Rows may be reused, so every field is reset on each Init.
		m_button.SetInteractable(true);

		// Set the values.
		m_knightName.text = friend.strDisplayName;
		m_playerName.text = friend.GetSocialName();
		// Shown level is clamped to 1 through the level cap, so a missing level of 0 shows as 1.
		int friendLevel = Mathf.Clamp(friend.iLevel, 1, GameDataLevelling.GetPlayerLevelCap());
		m_level.text = friendLevel.ToString();

		// Set the GameSparks UID.
		m_gameSparksUID = friend.strUID;

		// Set the image.
		if(m_image != null)
		{
			Texture2D avatarTex = friend.GetAvatar();
			// The image is hidden when neither an avatar nor the default texture loaded.
			m_image.gameObject.SetActive(avatarTex != null);
			m_image.texture = avatarTex;
		}

		// A gear rating of zero or less, the default when the server omits it, is hidden.
		if (friend.iGearRating <= 0)
		{
			// Do not display zero or negative gear ratings.
			m_gearRating.gameObject.SetActive(false);
		}
		else
		{
			m_gearRating.gameObject.SetActive(true);
			m_gearRating.text = GameText.GetGearScoreString(friend.iGearRating);
		}

		// Set the highlighted color if this is the local player.
		m_background.enabled = true;

		if(isLocalPlayer)
		{
			m_background.color = m_bgColHighlight;
			m_knightName.color = m_invertedTextCol;
			m_playerName.color = m_invertedTextCol;
		}
		else
		{
			// Rows alternate colours by rank: even ranks get m_bgCol1, odd ranks m_bgCol0.
			m_background.color = ((rank&1) == 0) ? m_bgCol1 : m_bgCol0;
			m_knightName.color = m_standardKnightNameCol;
			m_playerName.color = m_standardSocialNameCol;
		}
	}

	/// <summary>
	/// Raises the row tapped event.
	/// </summary>
	public void OnRowTapped()
	{
		m_friendsList.OnEntryTapped(m_gameSparksUID);
	}
}
