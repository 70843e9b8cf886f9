/*
 * Level action that passes m_timeExpectedToStop, default 1, to the player's movement as the time
 * to stand still, completing in the same frame.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_PlayerStopTimer : LevelAction
{
    public float m_timeExpectedToStop = 1;

    protected override bool Process(float fTimeStep)
    {
        PlayerMovement l_movement = Game.GetInstance().GetPlayer().GetMovement();

        l_movement.SetTimeExpectedToStandStill(m_timeExpectedToStop);

        return true;
    }

    public override string GetEditorName()
    {
        return "PlayerStopTimer";
    }
}
