/*
 * Level action that tells the level manager a checkpoint was reached and completes in the same
 * frame.
 */
using System;

[Serializable]
public class LevelAction_Checkpoint : LevelAction
{
    #region constructor

    protected override bool Process(float fTimeStep)
    {
        Game.GetInstance().GetLevelManager().CheckpointReached();
        return true;
    }

    public override string GetEditorName()
    {
        return ("Chkpoint");
    }

    #endregion
}
