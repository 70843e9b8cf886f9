/*
 * Holds the clips for one melee track and its timed events; SortEventList orders EventList by
 * ascending Time using MeleeAnimTrackEventComparer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class MeleeAnimTrack
{
	public EMeleeTrack TrackType = EMeleeTrack.Undetermined;
	public AnimationClip PlayerAnim;
	public AnimationClip EnemyAnim;
	public AnimationClip PowerFistAnim;
	[UnityEngine.Serialization.FormerlySerializedAs("CameraAnim")]
	public AnimationClip CameraAnimA;
	[UnityEngine.Serialization.FormerlySerializedAs("CameraAnimAlt")]
	public AnimationClip CameraAnimB;
	[UnityEngine.Serialization.FormerlySerializedAs("CameraAnimClose")]
	public AnimationClip CameraAnimC;
	
	public List<MeleeAnimTrackEvent> EventList = new List<MeleeAnimTrackEvent>();

	public void SortEventList()
	{
		EventList.Sort(new MeleeAnimTrackEventComparer());
	}
	
	/// <summary>
	/// Index 0, 1 and 2 give cameras A, B and C; any other index returns null.
	/// </summary>
	public AnimationClip GetCameraAnimByIndex(int idx)
	{
		if(idx == 0) return CameraAnimA;
		if(idx == 1) return CameraAnimB;
		if(idx == 2) return CameraAnimC;

		return null;
	}

}
