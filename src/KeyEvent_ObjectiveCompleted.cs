using System;
using UnityEngine;

/// <summary>
///     Key event which will execute when an objective is completed
/// </summary>
[Serializable]
public class KeyEvent_ObjectiveCompleted : KeyEvent
{
    /// <summary>
    /// A missing objective never completes this event.
    /// </summary>
    [SerializeField] private Objective m_Objective;

    public override string GetEditorName()
    {
        return "Obj.Complete";
    }

    public override string GetDebugString()
    {
        return "Objective '" + m_Objective + "'";
    }

    protected override bool InternalProcess()
    {
        // The event stays false until the objective reports success, and never fires while the
        // field is unset.
        return (m_Objective != null) && m_Objective.IsSucceeded();
    }
}
