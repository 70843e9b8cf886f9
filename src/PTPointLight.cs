using System;
using UnityEngine;

[Serializable]
public class PTPointLightData
{
	public Vector3 		vPos;
	public Color   		color;
	public float 		fIntensity;
	public float		fAtten;

	[HideInInspector]
	public Vector3		vCol;


	public PTPointLightData()
	{
		vPos       = Vector3.zero; 
		color      = Color.white;
		fAtten     = 1.0f;
		fIntensity = 1.0f;
	}
}

// A long standing lifetime light object that needs to insert itself AND move with
// the object moving, so the basic class needs an extra layer of inheritance from Unity's
// ability to track this for us...
public class PTPointLight : MonoBehaviour 
{
	public PTPointLightData LightData = new PTPointLightData();

	void Start()
	{
		// Runs before the manager exists if this Start comes first, in which case OnEnable's
		// earlier add was also lost.
		PTLightManager.AddLight(LightData);
	}

	public void OnEnable()
	{
		PTLightManager.AddLight(LightData);
	}
	
	public void OnDisable()
	{
		PTLightManager.RemoveLight(LightData);
	}

	void Update()
	{
		// The manager keeps the same object, so updating the position here moves the light without
		// re-adding it.
		LightData.vPos = transform.position;
	}
}
