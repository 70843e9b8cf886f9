/*
 * Once at start, publishes the object's forward direction and a wind strength as global shader
 * values; the strength is one fifth of m_windMain, capped at 0.35.
 */
using UnityEngine;

public class WindZoneModifier : MonoBehaviour
{

	[SerializeField]
	private float m_windMain = 1.0f;

	// Use this for initialization
	void Start ()
	{
		Vector4 windDir = new Vector4( transform.forward.x , transform.forward.y, transform.forward.z, 0.0f );
		float str = Mathf.Min (m_windMain * .2f , .35f );
		Shader.SetGlobalVector( "_WindDirection",  windDir );
		Shader.SetGlobalFloat("_WindStrength", str);
	}
	
	void Update ()
	{
	
	}
}
