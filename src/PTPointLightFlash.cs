/*
 * A pooled flash that registers its light data with the light manager while allocated or enabled,
 * fades out over Duration seconds, then returns its object to the pool.
 */
using UnityEngine;

public class PTPointLightFlash : PTPoolable
{
	public float				Duration 	= 0.5f;
	public float				Intensity  	= 2.0f;

	public PTPointLightData 	LightData 	= new PTPointLightData();

	private float 				m_fTimer;
	private float				m_fRate;


	//--------------------------------------------------
	// Pool override

	public override void OnAllocFromPool()
	{
		PTLightManager.AddLight(LightData);
		m_fTimer 	= 1.0f;
		m_fRate 	= 1.0f / Duration;
	}
	
	public override void OnReturnToPool()
	{	
		PTLightManager.RemoveLight(LightData);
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
		// The timer runs from 1 down to 0; with Duration 0.5 the rate is 2, so intensity 2 falls
		// to 1 after 0.25 s.
		m_fTimer -= Time.deltaTime * m_fRate;

		if (m_fTimer<0)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
		else
		{
			LightData.vPos = transform.position;
			LightData.fIntensity = m_fTimer * Intensity;
		}
	}
}
