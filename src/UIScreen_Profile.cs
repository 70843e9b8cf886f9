/*
 * Fills the profile screen on entry with the player's gear score and, after recalculating stats,
 * toughness, strength, crit chance and crit damage as four lines in one text, before the base
 * screen's Enter runs.
 */
using UnityEngine;
using TMPro;

public class UIScreen_Profile : UIFrontEndScreen
{
    [SerializeField]
    private TextMeshProUGUI m_values1;
    [SerializeField]
    private TextMeshProUGUI m_values2;
    [SerializeField]
    private TextMeshProUGUI m_gearScoreText;

    public override void Enter()
    {
        // Update Gear Score
        GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();
        int gearScoreActual = gameDataPlayer.GetGearScore();
        m_gearScoreText.text = gearScoreActual.ToString();

        // Update Stats
        gameDataPlayer.RecalcStats();
        PlayerStats playerStats = gameDataPlayer.GetStats();

        // The float crit values also use "n0", so they show rounded with no decimals, e.g. 12.6 as
        // 13.
        m_values1.text = playerStats.m_iItemToughness.ToString("n0") + "\n" +
                        playerStats.m_iItemStrength.ToString("n0") + "\n" +
                        playerStats.m_fCritChance.ToString("n0") + "\n" +
                        playerStats.m_fCritDamage.ToString("n0");
        base.Enter();
    }
}
