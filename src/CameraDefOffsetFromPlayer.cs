/*
 * Serializable settings for an offset-from-player camera, stored in a CameraDefOffsetFromPlayer
 * asset, with helpers that blend two settings or copy one into another.
 */
using UnityEngine;

[System.Serializable]
public class CameraConfigOffsetFromPlayer
{
	public Vector3 CamOffset = new Vector3(0,10,0);
	public Vector3 LookAtOffset = new Vector3(0,0,10);
	public float FOV = 55f;							
	public float RollAmount = 0.0f;
	
	/// <summary>
	/// Writes into this object: fLerp 0 gives c0 and 1 gives c1, and Unity's Lerp clamps values
	/// outside that range.
	/// </summary>
	public void Lerp(CameraConfigOffsetFromPlayer c0, CameraConfigOffsetFromPlayer c1, float fLerp)
	{
		CamOffset = Vector3.Lerp(c0.CamOffset,c1.CamOffset,fLerp);
		LookAtOffset = Vector3.Lerp(c0.LookAtOffset,c1.LookAtOffset,fLerp);
		FOV = Mathf.Lerp(c0.FOV,c1.FOV,fLerp);	
		RollAmount = Mathf.Lerp(c0.RollAmount,c1.RollAmount,fLerp);	
	}	
	
	public void CopyFrom(CameraConfigOffsetFromPlayer src)
	{
		CamOffset = src.CamOffset;
		LookAtOffset = src.LookAtOffset;
		FOV = src.FOV;
		RollAmount = src.RollAmount;
	}
}


public class CameraDefOffsetFromPlayer : CameraDef {
	public CameraConfigOffsetFromPlayer Config = new CameraConfigOffsetFromPlayer();	
}
