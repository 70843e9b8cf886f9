/*
 * Level action that passes the PlayerToggle flag to the player's Toggle method and completes in
 * the same frame.
 */
using System;

[Serializable]
public class LevelAction_PlayerToggle : LevelAction
{
    public bool PlayerToggle;

    protected override bool Process(float fTimeStep)
    {
        Game.GetInstance().GetPlayer().Toggle(PlayerToggle);

        return true;
    }

    public override string GetEditorName()
    {
        return "PlayerToggle";
    }
}
