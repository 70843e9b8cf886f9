using UnityEngine;

public class PTKeyframeAnimSet : ScriptableObject
{
	[HideInInspector]
	public string[]				ClipIDs				= null; // easier to use the one array instead of array of Clip classes
	
	[HideInInspector]
	public string[]				TrackedBoneIDs		= null; // eg 'head', 'l_knuckle'

	[HideInInspector]
	public PTKeyframeAnimClip[]	Clips				= null;
}
