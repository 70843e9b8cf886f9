/*
 * Level action that starts track sMusicID through PTMusic with its looping, volume and fade-out
 * settings, completing in the same frame.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_PlayMusic : LevelAction
{
    public string sMusicID = string.Empty;
    public bool bLooping = false;
    public float fVolume = 1.0f;
    public float fFadeOutTime = 1.0f;

    protected override bool Process(float fTimeStep)
    {
        PTMusic.GetInstance().PlayMusic(sMusicID, bLooping, fVolume, fFadeOutTime);

        return true;
    }

    protected override void Reset()
    {
    }


    public override string GetEditorName()
    {
        return "PlayMusic";
    }
}
