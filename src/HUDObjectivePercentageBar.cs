/*
 * An objective entry with a label, a percentage text and a fill bar; Refresh takes a fraction, so
 * 0.25 fills a quarter and passes 25 to the localized format.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDObjectivePercentageBar : HUDObjective
{
    public TextMeshProUGUI InfoLabel;
    public TextMeshProUGUI CounterLabel;

    public Image BarFill;

    public void Init( string strInfoID )
    {
        InfoLabel.text = GameText.Get( strInfoID );
    }

    public void Refresh( float fPercentage )
    {
        CounterLabel.text = String.Format( GameText.Get( "STR_VALUE_PERCENTAGE" ), 100.0f * fPercentage );
        BarFill.fillAmount = fPercentage;
    }
}
