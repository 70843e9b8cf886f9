/*
 * Subscription that adds no fields to the base data.
 */
using UnityEngine;

[System.Serializable]
public class KeyEventSub_Cue : KeyEventSub
{

}
