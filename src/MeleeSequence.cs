/*
 * Asset holding a melee sequence's tracks, prefabs, timing settings and per-camera field of view
 * and confined-space flags, looked up by track type or camera index 0 to 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class MeleeSequence : ScriptableObject
{
	public List<MeleeAnimTrack> Tracks;
	public GameObject PlayerPrefab;
	public GameObject EnemyPrefab;
	public GameObject CameraPrefab;
	
	//This flag is for error checking and runtime state
	public bool HasErrors = false;
	
	public bool ConfinedSpacesCameraA = false;
	public bool ConfinedSpacesCameraB = false;
	public bool ConfinedSpacesCameraC = true;
	
	public float PlayerChargeDistance = 30.0f;
	public float EnemyChargeDistance = 30.0f;
	public float ActionTime = 1.5f;
	public float MaxAnimStartTime = 0.5f;
	
	public float IdleSeparation = 10.0f;
	public AnimationCurve SeparationDistanceToStartTime = new AnimationCurve();
		
	public float CameraFoVA = 45.0f;
	public float CameraFoVB = 45.0f;
	public float CameraFoVC = 45.0f;

	/// <summary>
	/// Returns the first track of that type, or null if none matches.
	/// </summary>
	public MeleeAnimTrack GetTrack(EMeleeTrack eTrack)
	{
		for(int i=0; i<Tracks.Count; i++)
		{
			if(eTrack == Tracks[i].TrackType)
			{
				return Tracks[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Any index other than 1 or 2, including out-of-range values, falls back to camera A.
	/// </summary>
	public float GetFoV(int cam)
	{
		if(cam == 2) return CameraFoVC;
		if(cam == 1) return CameraFoVB;
		return CameraFoVA;
	}

	/// <summary>
	/// A camera is valid only if every track has a clip at that index and, when a confined space is
	/// requested, its confined flag is set; with no tracks it is valid.
	/// </summary>
	public bool IsCameraValid(int cam, bool confinedSpace)
	{
		for(int i=0; i<Tracks.Count; i++)
		{
			if(Tracks[i].GetCameraAnimByIndex(cam) == null) return false;
			
			bool bIsConfinedCamera = (cam == 0 && ConfinedSpacesCameraA) ||
									(cam == 1 && ConfinedSpacesCameraB) ||
									(cam == 2 && ConfinedSpacesCameraC);
			
			if(confinedSpace && !bIsConfinedCamera) return false;
		}
		
		return true;
	}
}
