/*
 * Renders a given name, level and XP-within-level as level text, XP bar and name, reading player
 * data only for each level's XP requirement.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UISaveConflictLevelDisplay : MonoBehaviour
{
    #region public members

    public TextMeshProUGUI m_levelText;
    public TextMeshProUGUI m_nameText;
    public Image m_xpBar;

    #endregion

    #region private members

    private const float k_fBarFillZero = 0.013f;
    private const float k_fBarFillOne = 0.992f;

    #endregion

    public void Setup( string name, int level, int xpWithinLevel )
    {
        // Out-of-range levels are clamped first, so 0 becomes 1; the ratio is clamped too, so 150
        // of 100 XP fills the bar to k_fBarFillOne.
        level = Mathf.Clamp( level, 1, GameDataLevelling.GetPlayerLevelCap() );
        GameDataPlayer pd = GameData.GetInstance().GetPlayerData();

        //--- Calculate XP percentage
        int xpInLevel = pd.GetXPInLevel( level );
        float xpProportion = Mathf.Clamp01( (float)xpWithinLevel / (float)xpInLevel );

        if ( level == GameDataLevelling.GetPlayerLevelCap() )
            xpProportion = 1.0f;

        //--- Set the UI to visualise all this info
        m_levelText.text = string.Format( GameText.Get( "STR_FORMAT_INT" ), level );
        m_xpBar.fillAmount = Mathf.Lerp( k_fBarFillZero, k_fBarFillOne, xpProportion );

        if ( m_nameText != null )
            m_nameText.text = name;
    }
}
