/*
 * Level action that asks the level manager to end the level, passing Delay, and completes at once;
 * it does no waiting itself.
 */
using System;

[Serializable]
public class LevelAction_EndLevel : LevelAction
{
    public float Delay;

    #region constructor

    protected override bool Process(float fTimeStep)
    {
        Game.GetInstance().GetLevelManager().EndLevel(Delay);
        return true;
    }

    public override string GetEditorName()
    {
        return ("EndLevel");
    }

    #endregion
}
