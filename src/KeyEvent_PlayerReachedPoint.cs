/*
 * Key event that is true when the player's furthest passed spline point sits just before the
 * configured point.
 */
using System;
using UnityEngine;

/// <summary>
///     Key event which triggers when the player has reached a certain point on the spline
/// </summary>
[Serializable]
public class KeyEvent_PlayerReachedPoint : KeyEvent
{
    [SerializeField] private int m_playerSplinePoint;
    private AttackableObjectReference m_playerRef;

    public override string GetEditorName()
    {
        return "PlayerReachedPoint.Complete";
    }

    public override string GetDebugString()
    {
        return "PlayerReachedPoint '" + m_playerSplinePoint + "'";
    }

    protected override bool InternalProcess()
    {
        // The player reference is fetched once and reused on later checks.
        if (m_playerRef == null)
        {
            m_playerRef = Game.GetInstance().GetPlayer().Ref;
        }

        int iSplinePoint = -1;
        if (m_playerRef.IsValid())
        {
            iSplinePoint =
                ((Player) m_playerRef.Attackable).GetFurthestSplinePointPassed();
        }

        // With m_playerSplinePoint 5 this is true only while the furthest point passed is exactly
        // 4; an invalid player gives -1, which matches only a target of 0.
        return iSplinePoint == m_playerSplinePoint - 1;
    }
}
