/*
 * Builds the knight profile stats list at runtime. PopulateStatsPanel clears the rows spawned
 * earlier and falls back to local player data when either argument is null. It then appends a
 * wargear section, a campaign section and a personal section, each a header followed by rows. Each
 * Add call clones a template under the content rect, places it at a running Y offset and moves
 * that offset down by the clone's height. The final offset then sets the content height for
 * scrolling. Rows added from outside PopulateStatsPanel stack below the last one until the next
 * clear.
 */
using System.Collections.Generic;
using UnityEngine;

public class KnightProfileStatsPanel : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_statsContent;

    [SerializeField]
    private KnightProfileStatsRow m_statsHeaderTemplate;

    [SerializeField]
    private KnightProfileStatsRow m_statsRowTemplate;

    [SerializeField]
    private PTUIToolTip m_statsInfoTooltip;

    /// <summary>
    /// Top edge for the next row. It is zero or negative because rows stack downwards, and
    /// ClearStatsRows resets it.
    /// </summary>
    private float m_currentStatY = 0.0f;
    /// <summary>
    /// Every spawned header and row, kept so that a repopulate can destroy them. The templates are
    /// not in this list.
    /// </summary>
    private List<KnightProfileStatsRow> m_statsRows = new List<KnightProfileStatsRow>();

    public void PopulateStatsPanel(PlayerStats ps, KnightProfileStats stats)
    {
        // Without this clear, repeated calls would add duplicate rows, and the offset would keep
        // growing past the content.
        ClearStatsRows();

        if (ps == null)
        {
            // Stats are recalculated before they are read, so the fallback reflects the currently
            // equipped gear.
            GameData.GetInstance().GetPlayerData().RecalcStats();
            ps = GameData.GetInstance().GetPlayerData().GetStats();
        }

        if (stats == null)
        {
            stats = new KnightProfileStats();
            stats.PopulateForLocalPlayer();
        }

        AddStatsHeader("STR_WARGEAR");
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_STRENGTH_CAPS", ps.m_iItemStrength.ToString());
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_TOUGHNESS_CAPS", ps.m_iItemToughness.ToString());
        // The chance is stored as a fraction: 0.125 becomes "12.5%".
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_CRITCHANCE_CAPS", string.Format("{0:0.0}%", ps.m_fCritChance * 100.0f));
        // Crit damage is also a fraction shown as a bonus: 0.5 becomes "+50.0%".
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_CRITDAMAGE_CAPS", string.Format("+{0:0.0}%", ps.m_fCritDamage * 100.0f));

        AddStatsHeader("STR_CAMPAIGN");
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_MISSIONS_COMPLETED", stats.m_NumMissionsCompleted.ToString() + " / " + stats.m_TotalMissions.ToString());
        // The n0 format adds group separators and drops decimals, so 12345 shows as "12,345" in an
        // English culture.
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_CAMPAIGN_MEDALS", string.Format("{0:n0}", stats.m_NumCampaignMedals));
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_PATROL_MEDALS", string.Format("{0:n0}", stats.m_NumPatrolMedals));
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_TOTAL_SCORE", string.Format("{0:n0}", stats.m_TotalScore));

        AddStatsHeader("STR_KNIGHT_PROFILE_STAT_YOUR_STATS_NO_COLON");
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_ORKS_SLAIN", string.Format("{0:n0}", stats.m_NumOrksKilled));
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_CHAOS_SLAIN", string.Format("{0:n0}", stats.m_NumChaosKilled));
        AddStatsRow("STR_KNIGHT_PROFILE_STAT_DAILY_EVENTS", string.Format("{0:n0}", stats.m_NumDailyEventsEntered));

        Vector2 newPos = m_statsContent.anchoredPosition;
        Vector2 newSize = m_statsContent.sizeDelta;
        // Resetting Y scrolls the content back to the top.
        newPos.y = 0.0f;
        // The offset is negative. For example, a 40-high header plus three 30-high rows leaves
        // -130, which gives a content height of 130.
        newSize.y = -m_currentStatY;
        m_statsContent.anchoredPosition = newPos;
        m_statsContent.sizeDelta = newSize;

        // The tooltip field is optional. It is shown only while GameData still reports this
        // one-time tip key as due.
        if (m_statsInfoTooltip != null && GameData.GetInstance().ShouldShowOneTimeToolTip("KnightProfile.StatsInfo"))
        {
            m_statsInfoTooltip.Show(false);
        }
    }

    private void ClearStatsRows()
    {
        foreach (KnightProfileStatsRow row in m_statsRows)
        {
            Destroy(row.gameObject);
        }

        m_statsRows.Clear();

        m_currentStatY = 0.0f;
    }

    public void AddStatsRow(string nameStringId, string value)
    {
        KnightProfileStatsRow newRow = (Instantiate(m_statsRowTemplate.gameObject) as GameObject).GetComponent<KnightProfileStatsRow>();
        // Passing false keeps the template's local layout values instead of preserving the world
        // position.
        newRow.transform.SetParent(m_statsContent.transform, false);
        m_statsRows.Add(newRow);

        // The name is a string ID that is localized through GameText. The value is shown exactly
        // as passed in.
        newRow.Init(GameText.Get(nameStringId), value);
        newRow.gameObject.SetActive(true);

        RectTransform rt = newRow.GetComponent<RectTransform>();
        // Rows are placed by hand at x 0 and the running y, not by a layout group.
        rt.anchoredPosition = new Vector2(0.0f, m_currentStatY);
        m_currentStatY -= rt.sizeDelta.y;
    }

    public void AddStatsHeader(string nameStringId)
    {
        KnightProfileStatsRow newRow = (Instantiate(m_statsHeaderTemplate.gameObject) as GameObject).GetComponent<KnightProfileStatsRow>();
        newRow.transform.SetParent(m_statsContent.transform, false);
        m_statsRows.Add(newRow);

        // Headers pass only a title, so their second text keeps whatever the template holds.
        newRow.Init(GameText.Get(nameStringId));
        newRow.gameObject.SetActive(true);

        RectTransform rt = newRow.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(0.0f, m_currentStatY);
        m_currentStatY -= rt.sizeDelta.y;
    }
}
