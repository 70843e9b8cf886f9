/*
 * Shows one level as a list row that displays one of its challenges at a time. CycleChallenges
 * steps through the challenges, and Refresh redraws the labels, best score and stars. Pressed
 * selects the level and the challenge on show, equips recommended gear when auto loadout is on,
 * and leaves the front end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class LevelListEntry : MonoBehaviour
{
    public TextMeshProUGUI m_IDLabel;
    public TextMeshProUGUI m_NameLabel;
    public TextMeshProUGUI m_ChalIDLabel;
    public TextMeshProUGUI m_ChalNameLabel;
    public TextMeshProUGUI m_ChalDescLabel;
    public TextMeshProUGUI m_ChalButtonLabel;
    public TextMeshProUGUI m_EnemyLevelLabel;

    public TextMeshProUGUI m_totalScoreLabel;
    public Image[] m_stars;

    int m_iChallenge = 0;
    GameDataLevel m_Level = null;
    GameDataChallenge m_Challenge = null;

    public void Init(GameDataLevel level)
    {
        m_Level = level;
        
        m_iChallenge = 0;
        // Every row starts on the first challenge. Init must run before Refresh, Pressed or
        // CycleChallenges, since all three read m_Level.
        m_Challenge = level.GetChallenges()[ m_iChallenge ];
        
        Refresh();
    }

    private void Refresh()
    {
        m_IDLabel.text = m_Level.GetID();
        m_NameLabel.text = m_Level.GetMissionTitle();
        
        m_ChalIDLabel.text = m_Challenge.GetID();
        m_ChalNameLabel.text = GameText.Get( m_Challenge.GetName() );
        m_ChalDescLabel.text = GameText.Get( m_Challenge.GetShortDesc() );

        m_EnemyLevelLabel.text = "Lvl " + m_Challenge.GetEnemyLevel().ToString();

        int numChallenges = m_Level.GetChallenges().Count;
        // Shows a 1-based counter: the second of three challenges reads "2 / 3".
        m_ChalButtonLabel.text = (m_iChallenge+1).ToString() + " / " + numChallenges.ToString();

        m_totalScoreLabel.text = string.Format("{0:n0}", m_Challenge.GetBestScore() );
        // The number of lit stars equals the best star count, so best 2 lights stars 0 and 1.
        // m_stars needs at least three entries.
        for(int i=0; i<3; i++) 
        {
            m_stars[i].enabled = m_Challenge.GetBestStars() > i;
        }
    }

    public void Pressed()
    {
        GameData.GetInstance().SetSelectedLevel( m_Level );
        GameData.GetInstance().SetSelectedChallenge( m_Level.GetChallenges()[m_iChallenge] );

        if( GameData.GetInstance().AutoLoadoutEnabled )
            GameData.GetInstance().ForceEquipRecommendedItemsForCurrentChallenge(false);

        FrontEnd.GetInstance().ExitFE();
    }

    public void CycleChallenges()
    {
        int numChallenges = m_Level.GetChallenges().Count;
        m_iChallenge++;
        // Wraps around, so with three challenges the index goes 0, 1, 2, 0.
        if (m_iChallenge >= numChallenges)
            m_iChallenge = 0;
        m_Challenge = m_Level.GetChallenges()[ m_iChallenge ];
        Refresh();
    }
}
