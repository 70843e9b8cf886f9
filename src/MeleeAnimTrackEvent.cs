/*
 * One timed sound or effect cue on a melee track, with a comparer that orders cues by Time alone.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class MeleeAnimTrackEvent
{
	public float Time = 0;
	public EMeleeTrackEvent EventType = EMeleeTrackEvent.Undetermined;
	public string SoundID = string.Empty;
	public float Volume = 1.0f;
	public EMeleeTrackSoundPos SoundPos = EMeleeTrackSoundPos.Player;
	public int CustomSoundPosBoneIndex = 0;
	public bool Looping = false;
	public string EffectID = string.Empty;
}

public class MeleeAnimTrackEventComparer : IComparer<MeleeAnimTrackEvent>
{
	public int Compare(MeleeAnimTrackEvent e1, MeleeAnimTrackEvent e2)
	{
		// Equal times compare as 0, so List.Sort, which is unstable, may reorder cues sharing a
		// time.
		if(e1.Time < e2.Time) return -1;
		
		if(e1.Time > e2.Time) return 1;
		
		return 0;
	}
}
