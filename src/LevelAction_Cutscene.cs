/*
 * Level action that starts an assigned cutscene once and stays in progress every frame until the
 * cutscene reports it is finished.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_Cutscene : LevelAction
{
    #region member data

    [SerializeField]
    public CutsceneSequencer m_Cutscene;

    /// <summary>
    /// Keeps Begin from being called again on later frames; Reset clears it so a replay starts the
    /// cutscene anew.
    /// </summary>
    private bool m_bStartedCutscene;

    #endregion

    #region constructor

    public override string GetEditorName()
    {
        return "Cutscene";
    }

    protected override void Reset()
    {
        m_bStartedCutscene = false;
    }

    protected override bool Process(float fTimeStep)
    {
        if (m_Cutscene)
        {
            if (!m_bStartedCutscene)
            {
                m_bStartedCutscene = true;
                m_Cutscene.Begin();
            }

            return m_Cutscene.IsFinished;
        }
        // With no cutscene assigned the action completes at once.
        return true;
    }

    #endregion
}
