/*
 * Subscription adding a serialized GameFeaturesData field to the base data.
 */
using UnityEngine;

[System.Serializable]
public class KeyEventSub_GameFeatures : KeyEventSub
{
    [SerializeField] private GameFeaturesData m_gameFeaturesData;
}
