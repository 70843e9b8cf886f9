using System;
using UnityEngine;

/// <summary>
///     Key event which will trigger if the unit of a UnitID has health percentage under a certain value.
/// </summary>
[Serializable]
public class KeyEvent_UnitHealthUnder : KeyEvent
{
    [SerializeField] private string m_UnitID = string.Empty;
    [SerializeField] private float m_healthPercentage = 1.0f;

    public override string GetEditorName()
    {
        return "Unit Health Under";
    }

    public override string GetDebugString()
    {
        return
            "UnitID=" +
            m_UnitID +
            "HealthPercentageUnder=" +
            m_healthPercentage;
    }

    protected override bool InternalProcess()
    {
        // Only the first active object with the ID is checked, and any others are ignored.
        AttackableObjectReference targetRef =
            AttackableObjectManager.GetFirstActiveObjectRefWithID(m_UnitID);

        // If no live unit is found, the event counts as met.
        if ((targetRef != null) && targetRef.IsValid())
        {
            AttackableObject targetObj = targetRef.Attackable;
            // This compares the HP ratio with the threshold. 25 of 100 HP gives 0.25, which is
            // under 0.3. The default of 1.0 fires as soon as any damage is taken.
            return (targetObj.GetHP() / targetObj.GetInitialHP()) <
                   m_healthPercentage;
        }

        return true;
    }
}
