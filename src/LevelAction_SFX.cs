/*
 * Level action that either plays sound m_sPTAudioID through PTAudio with the given volume, looping
 * flag and transform, or stops a looping sound with that ID; it completes in the same frame.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_SFX : LevelAction
{
    public enum LevelAction_SFXAction
    {
        Play,
        Stop,
    }

    public LevelAction_SFXAction m_eAction;

    public bool m_bLooping;
    public Transform m_tAudioTransform;
    public string m_sPTAudioID = string.Empty;
    public float m_fvolume = 1.0f;


    protected override bool Process(float fTimeStep)
    {
        switch (m_eAction)
        {
            case LevelAction_SFXAction.Play:
                {
                    PTAudio.GetInstance()
                           .Play(m_sPTAudioID, Vector3.zero, m_fvolume, m_bLooping, m_tAudioTransform);
                }
                break;

            case LevelAction_SFXAction.Stop:
                {
                    // Stopping is keyed by the audio ID alone; the transform and looping flag are
                    // not passed.
                    PTAudio.GetInstance()
                           .StopLoopingSound(m_sPTAudioID);
                }
                break;
        }

        return true;
    }


    public override string GetEditorName()
    {
        return "SFX";
    }
}
