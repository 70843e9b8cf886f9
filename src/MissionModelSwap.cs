/*
 * Inspector entry pairing a swap model and UI connector with an environment ID.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionModelSwap
{
	public GameObject m_model;
	public GameObject m_uiConnector;
	public string m_envID;
}
