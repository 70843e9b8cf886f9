/*
 * Level action that begins or ends the Objective assigned in the inspector, chosen by m_Action,
 * and completes in the same frame. With no objective assigned it does nothing but still completes.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_Objective : LevelAction
{
    [SerializeField]
    private Objective m_Objective;

    [SerializeField]
    private EObjectiveLevelAction m_Action;

    /// <summary>
    /// Saved by Unity as its underlying integer, so reordering Begin and End would swap the meaning
    /// of existing saved values.
    /// </summary>
    private enum EObjectiveLevelAction
    {
        Begin,
        End
    }

    protected override bool Process(float fTimeStep)
    {
        switch (m_Action)
        {
            case EObjectiveLevelAction.Begin:
                {
                    if (m_Objective != null)
                    {
                        m_Objective.BeginObjective();
                    }

                    break;
                }
            case EObjectiveLevelAction.End:
                {
                    if (m_Objective != null)
                    {
                        m_Objective.EndObjective();
                    }

                    break;
                }
                
        }

        return true;
    }

    protected override void Reset()
    {
    }


    public override string GetEditorName()
    {
        return "Objective";
    }
}
