/*
 * One launch point and optional muzzle flash that NPCWeapon uses in turn.
 */
using UnityEngine;

[System.Serializable]
public class ShotLaunchData
{
	public Transform LaunchTransform;
	public MuzzleFlash MuzzleFlash;
}
