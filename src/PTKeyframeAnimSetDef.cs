using UnityEngine;
using System;
using System.Collections.Generic;

public class PTKeyframeAnimSetDef : ScriptableObject
{
	// Output AnimSet object, unique for each mesh, so needs to be saved in the project rather than 
	// fully proceduraly created at runtime
	public PTKeyframeAnimSet 		OutputAnimSet;
	// One prefab that will be baked with all these anims and the listed bones tracked...
	// Each anim will also be renamed using the anim key, with _00 to _99 added behind for individual frames
	public GameObject 				MeshPrefab;
	// The different anims we are baking
	public List<PTKeyframeAnimDef> 	AnimDefs = new List<PTKeyframeAnimDef>();
	// The bones we are tracking...
	public List<PTKeyframeAnimTrackedBoneDef>	BonesToTrack = new List<PTKeyframeAnimTrackedBoneDef>();
}

[Serializable]
public class PTKeyframeAnimDef
{
	public string 				ID;
	// UnityAnimation - this class doesnt support variable speed or variable framerate - 
	// We save one mesh per frame, only do it when the character is locked off, plenty can be done
	// with upsampling framerate at runtiem
	public AnimationClip		Clip;
	/// <summary>
	/// The source clip is sampled evenly into this many meshes.
	/// </summary>
	public int 					NumFrames;
}

// NOTE: We are tracking a bone's position over time, it is tough to predict if you will want
// also to track rotations and scaling etc for your linked exen(s) - let's just hope this 
// system is all that is needed..

[Serializable]
public class PTKeyframeAnimTrackedBoneDef
{
	public string 				ID = String.Empty;					
	/// <summary>
	/// Used to look up the transform in the prefab rig; ID is the name used at runtime.
	/// </summary>
	public string 				NameInRig = String.Empty;
}
