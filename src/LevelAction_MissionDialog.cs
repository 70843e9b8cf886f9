/*
 * Level action that shows one mission dialog on the HUD when its show condition holds at the
 * moment it runs. The condition is checked once; whether or not the dialog appears, the action
 * completes in the same frame, so a failed condition never holds up later actions.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_MissionDialog : LevelAction
{
    private const float fConfigBtnWidth = 300.0f;
    private const float fConfigBtnHeight = 40.0f;

    public EMissionDialogPosition m_eTargetMissionDialogPos;
    public EMissionDialogPositionTimeToLive m_eDialogTTL;
    public EMissionDialogShowCondition m_eShowCondition;

    public Sprite m_sDialogSprite;
    public string m_sDialogTextID = string.Empty;
    public string m_sConditionStringParam = string.Empty;


    protected override bool Process(float fTimeStep)
    {
        const bool TRUE = true;
        bool bShouldShowDialog = TRUE;

        // None, and any value without a case, keep the default of showing the dialog.
        switch (m_eShowCondition)
        {
            case EMissionDialogShowCondition.None:
                break;
            case EMissionDialogShowCondition.UnitIDStillAlive:
                // Shows only while at least one active object with the ID in
                // m_sConditionStringParam exists.
                bShouldShowDialog =
                    AttackableObjectManager.GetActiveObjectCountWithID(
                        m_sConditionStringParam) > 0;
                break;
            case EMissionDialogShowCondition.ForceTouchAvailable:
                bShouldShowDialog = ForceTouchProcessor.ForceTouchActive == TRUE;
                break;
            case EMissionDialogShowCondition.ForceTouchNotAvailable:
                bShouldShowDialog = ForceTouchProcessor.ForceTouchActive != TRUE;
                break;
        }

        if (bShouldShowDialog)
        {
            // Position, sprite, text ID and time-to-live setting are passed through unchanged.
            HUDMissionDialog.GetInstance().ShowDialog(
                m_eTargetMissionDialogPos,
                m_sDialogSprite,
                m_sDialogTextID,
                m_eDialogTTL);
        }

        return TRUE;
    }

    protected override void Reset()
    {
    }


    public override string GetEditorName()
    {
        return "MissionDlg";
    }
}
