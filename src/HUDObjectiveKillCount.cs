/*
 * An objective entry with a localized label and a counter that shows the given kill count string
 * unchanged.
 */
using UnityEngine;
using TMPro;

public class HUDObjectiveKillCount : HUDObjective
{
    public TextMeshProUGUI InfoLabel;
    public TextMeshProUGUI CounterLabel;

    public void Init( string strInfoID )
    {
        InfoLabel.text = GameText.Get( strInfoID );
    }

    public void Refresh( string strKillCount )
    {
        CounterLabel.text = strKillCount;
    }
}
