/*
 * Base for campaign map parts; SetUp is an overridable no-op.
 */
using UnityEngine;

public class UICampaignMapComponent : MonoBehaviour 
{
	public virtual void SetUp(bool fullRefresh = false)
	{}
}
