/*
 * Shows one leaderboard row. Init copies the score, name, rank, avatar, level, gear rating and
 * colours onto the serialized UI widgets and keeps the player id. A tap sends that id back to the
 * owning LeaderboardPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntry : MonoBehaviour
{
	[SerializeField]
	private LeaderboardPanel m_leaderboard;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_rank;

	[SerializeField]
	private Text m_playerName;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_level;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_gearRating;

	[SerializeField]
	private TMPro.TextMeshProUGUI m_score;

	[SerializeField]
	private GameObject m_levelFrame;

	[SerializeField]
	private RawImage m_image;

	[SerializeField]
	private Image m_background;

	[SerializeField]
	private Image m_highlight;

	[SerializeField]
	private Color m_bgCol0;

	[SerializeField]
	private Color m_bgCol1;

	[SerializeField]
	private Color m_whiteCol;

	[SerializeField]
	private Color m_invertedTextCol;

	[SerializeField]
	private Color m_standardTexCol;

	[SerializeField]
	private Color m_standardNameCol;

	[SerializeField]
	private Color m_yellowTexCol;

	[SerializeField]
	private PTUIScreenButton m_button;

	/// <summary>
	/// Set by Init and passed to the panel when the row is tapped. It stays empty if no id was
	/// given.
	/// </summary>
	private string m_gameSparksUID = string.Empty;

	public void Init(long score, string strName, long rank, Texture2D avatar, bool isLocalPlayer, int level = 0, int gearRating = 0, string gameSparksUID = "", bool allowViewKnightProfile = false)
	{
		int playerLevelCap = GameDataLevelling.GetPlayerLevelCap();
		// With a cap of 50, level 70 (over 60) drops to 50 and level 55 stays 55. The clamp below
		// then lifts negative levels to 0.
		if (level > playerLevelCap + 10)
		{
			level = playerLevelCap;
		}
		level = Mathf.Clamp(level, 0, GameDataLevelling.GetPlayerLevelCap() + 10);
		// The "n0" format adds group separators and no decimals, so 1234567 shows as "1,234,567"
		// in cultures that group with commas.
		m_score.text = string.Format("{0:n0}", score);
		m_playerName.text = strName;
		m_rank.text = string.Format("#{0:n0}", rank);
		m_gameSparksUID = gameSparksUID;
		m_button.SetInteractable(allowViewKnightProfile);
		if (m_image != null)
		{
			m_image.gameObject.SetActive(avatar != null);
			m_image.texture = avatar;
		}
		// A level of zero or below hides the level badge entirely, rather than showing "0".
		if (level <= 0)
		{
			m_levelFrame.SetActive(false);
		}
		else
		{
			m_levelFrame.SetActive(true);
			m_level.text = level.ToString();
		}
		if (gearRating <= 0)
		{
			m_gearRating.gameObject.SetActive(false);
		}
		else
		{
			m_gearRating.gameObject.SetActive(true);
			m_gearRating.text = GameText.GetGearScoreString(gearRating);
		}
		// Panels reuse row objects, so both branches set every colour and the highlight state.
		// Otherwise a reused row would keep its previous styling.
		m_background.enabled = true;
		if (isLocalPlayer)
		{
			m_background.color = m_whiteCol;
			m_score.color = m_invertedTextCol;
			m_playerName.color = m_invertedTextCol;
			m_rank.color = m_invertedTextCol;
			m_highlight.enabled = true;
		}
		else
		{
			// Rows are striped by rank parity: rank 4 gets m_bgCol1 and rank 5 gets m_bgCol0.
			m_background.color = ((rank & 1) == 0) ? m_bgCol1 : m_bgCol0;
			m_score.color = m_standardTexCol;
			m_playerName.color = m_standardNameCol;
			m_rank.color = m_yellowTexCol;
			m_highlight.enabled = false;
		}
	}

	public void OnRowTapped()
	{
		m_leaderboard.OnEntryTapped(m_gameSparksUID);
	}
}
