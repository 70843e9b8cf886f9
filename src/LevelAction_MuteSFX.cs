/*
 * Level action that mutes or unmutes sound effects through PTAudio, chosen by m_eAction, and
 * completes in the same frame.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_MuteSFX : LevelAction
{
    public enum LevelAction_MuteSFXAction
    {
        Mute,
        Unmute
    }

    public LevelAction_MuteSFXAction m_eAction;

    public string m_strTag = string.Empty;

    protected override bool Process(float fTimeStep)
    {
        // Only these two values have cases; any other value changes nothing.
        switch (m_eAction)
        {
            case LevelAction_MuteSFXAction.Mute:
                PTAudio.MuteSoundEffects(true);
                break;
            case LevelAction_MuteSFXAction.Unmute:
                PTAudio.MuteSoundEffects(false);
                break;
        }
        return true;
    }


    public override string GetEditorName()
    {
        return "MuteSFX";
    }
}
