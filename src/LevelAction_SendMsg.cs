/*
 * Holds a target object and method name; the inherited Process completes at once.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelAction_SendMsg : LevelAction
{
    public GameObject TargetObj;
    public string Method = string.Empty;

    public override string GetEditorName()
    {
        return "SendMsg";
    }
}
