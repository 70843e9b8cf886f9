/*
 * Key event sub that only adds a serialized spline ID.
 */
using System;
using UnityEngine;

[Serializable]
public class KeyEventSub_Split : KeyEventSub
{
    [SerializeField] private string m_SplineID = string.Empty;
}
