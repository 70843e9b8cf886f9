using UnityEngine;
using System.Collections.Generic;

// I have been using this to test new shader values *in the editor*, which needs a bit of
// trickery
[ExecuteInEditMode]
public class PTLightManager : MonoBehaviour
{
	/// <summary>
	/// Feeds up to four point lights to shaders as global vectors, packing positions per axis so
	/// the shader can do all four at once.
	/// </summary>
	private static PTLightManager s_Instance = null;

	private Vector4				m_vLightPosX;
	private Vector4				m_vLightPosY;
	private Vector4				m_vLightPosZ;
	private Vector4				m_vLightAttenSq;
	
	// Make it always totally black when unused (set alpha a bit higher than 0 if you want a hint
	// of some base color lighting)
	// Also make it high on the Y axis so that if its ever '(0,0,0)' its still guaranteed to be 
	// totally far away from the geo
	private Vector3				m_vSafePositionForUnusedLight 	= new Vector3(0,1000,0);	

	private PTPointLightData[] 	m_aActiveLights 				= new PTPointLightData[4];
	private List<PTPointLightData>  m_AllLights 				= new List<PTPointLightData>();
	
	//-------------------------------------------
	// Insert this point light data into the pile
	
	static public void AddLight(PTPointLightData l)
	{
		// Lights added before Awake, or while no manager exists, are dropped and not queued.
		if (s_Instance)
			s_Instance.AddLightInternal(l);
	}

	static public void RemoveLight(PTPointLightData l)
	{
		if (s_Instance)
			s_Instance.RemoveLightInternal(l);
	}

	
	private void AddLightInternal(PTPointLightData l)
	{
		// Keeps one entry per light, since both Start and OnEnable add it.
		if (!m_AllLights.Contains(l)) {
			m_AllLights.Add(l);
		}
	}

	
	private void RemoveLightInternal(PTPointLightData l)
	{
		m_AllLights.Remove(l);
	}
	
	//-------------------------------------------
	// Setup

	void Awake()
	{
		s_Instance = this;
	}
	

	void OnDestroy()
	{
		s_Instance = null;
	}
	
	void Start()
	{
		// Create 4 blank lights
		for (int i=0; i<4; i++)
		{
			m_aActiveLights[i] 	= new PTPointLightData();
		}
	}

	void Update()
	{
		// Copy the first N items
		int iNumLights = Mathf.Min(4, m_AllLights.Count);
		for (int i=0; i<4; i++)
		{
			if (i<iNumLights)
			{
				// Calc colour for this light
				PTPointLightData pl = m_AllLights[i];
				pl.vCol.x = pl.fIntensity * pl.color.r;
				pl.vCol.y = pl.fIntensity * pl.color.g;
				pl.vCol.z = pl.fIntensity * pl.color.b;

				// Copy the data straight in there
				m_aActiveLights[i].vPos 	= pl.vPos;
				m_aActiveLights[i].vCol		= pl.vCol;
				m_aActiveLights[i].fAtten		= pl.fAtten;
			}
			else
			{
				// Black it out - keep the attenuation really low, its probably clamped to some min
				// value and I dont want to figure out if its '0' or '0.00001f' safe
				m_aActiveLights[i].vCol = Vector3.zero;
				m_aActiveLights[i].vPos = m_vSafePositionForUnusedLight;
				// With an attenuation of 1 the stored factor below is 4, which together with the
				// black colour and far position leaves the slot with no light.
				m_aActiveLights[i].fAtten   = 1;
			}
		}

		// XYZ position
		m_vLightPosX.x = m_aActiveLights[0].vPos.x;
		m_vLightPosX.y = m_aActiveLights[1].vPos.x;
		m_vLightPosX.z = m_aActiveLights[2].vPos.x;
		m_vLightPosX.w = m_aActiveLights[3].vPos.x;
		
		m_vLightPosY.x = m_aActiveLights[0].vPos.y;
		m_vLightPosY.y = m_aActiveLights[1].vPos.y;
		m_vLightPosY.z = m_aActiveLights[2].vPos.y;
		m_vLightPosY.w = m_aActiveLights[3].vPos.y;
		
		m_vLightPosZ.x = m_aActiveLights[0].vPos.z;
		m_vLightPosZ.y = m_aActiveLights[1].vPos.z;
		m_vLightPosZ.z = m_aActiveLights[2].vPos.z;
		m_vLightPosZ.w = m_aActiveLights[3].vPos.z;

		// Atten. Store 1/(R*R) - is actually 4/(R*R) so that atten is always 1m out from the light source - its a small optimization in the shader
		m_vLightAttenSq.x  = 4f / (m_aActiveLights[0].fAtten*m_aActiveLights[0].fAtten);
		m_vLightAttenSq.y  = 4f / (m_aActiveLights[1].fAtten*m_aActiveLights[1].fAtten);
		m_vLightAttenSq.z  = 4f / (m_aActiveLights[2].fAtten*m_aActiveLights[2].fAtten);
		m_vLightAttenSq.w  = 4f / (m_aActiveLights[3].fAtten*m_aActiveLights[3].fAtten);

		// Send the values to the shader stuff	
		Shader.SetGlobalVector("_VtxLightPosX", m_vLightPosX);
		Shader.SetGlobalVector("_VtxLightPosY", m_vLightPosY);
		Shader.SetGlobalVector("_VtxLightPosZ", m_vLightPosZ);
		Shader.SetGlobalVector("_VtxLightAttenSq", m_vLightAttenSq);

		Shader.SetGlobalVector("_VtxLightCol0", m_aActiveLights[0].vCol);
		Shader.SetGlobalVector("_VtxLightCol1", m_aActiveLights[1].vCol);
		Shader.SetGlobalVector("_VtxLightCol2", m_aActiveLights[2].vCol);
		Shader.SetGlobalVector("_VtxLightCol3", m_aActiveLights[3].vCol);
	}
}
