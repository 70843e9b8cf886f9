using System;
using UnityEngine;

/// <summary>
///     Key event which will trigger if no unit of the specified UnitID exists
/// </summary>
[Serializable]
public class KeyEvent_UnitDestroyed : KeyEvent
{
    [SerializeField] private string m_UnitID = string.Empty;

    public override string GetEditorName()
    {
        return "Unit Killed";
    }

    public override string GetDebugString()
    {
        return "UnitID=" + m_UnitID;
    }

    protected override bool InternalProcess()
    {
        // Fires when no active object carries the ID, including when the unit never spawned or the
        // ID is empty.
        int iCount = AttackableObjectManager.GetActiveObjectCountWithID(m_UnitID);
        // Any count above zero, such as a duplicate ID still alive, keeps the event false.
        return iCount == 0;
    }
}
