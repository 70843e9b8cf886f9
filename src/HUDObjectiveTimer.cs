/*
 * An objective entry with a localized label and a counter that Refresh fills from ScoreData's time
 * formatting of the given seconds.
 */
using UnityEngine;
using TMPro;

public class HUDObjectiveTimer : HUDObjective
{
    public TextMeshProUGUI InfoLabel;
    public TextMeshProUGUI CounterLabel;

    public void Init( string strInfoID )
    {
        InfoLabel.text = GameText.Get( strInfoID );
    }

    public void Refresh( float fTimer )
    {
        CounterLabel.text = ScoreData.FormatTimeString( fTimer, true, 19 );
    }
}
