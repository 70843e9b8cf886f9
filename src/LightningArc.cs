/*
 * Pooled lightning beam effect. Init puts the object at vFrom facing vAt, stretches the mesh's z
 * scale to the distance, moves the impact root to the far end, and starts the sound and particles.
 * Update then drives the shader through a MaterialPropertyBlock for Duration seconds. It hides the
 * mesh when that time runs out and returns the object to the pool half a second later.
 * OnReturnToPool clears the particles so a reused arc starts clean.
 */
using UnityEngine;

public class LightningArc : PTPoolable
{
	public GameObject MeshObject;
	public ParticleSystem[] ImpactEffects;
	public GameObject ImpactEffectRoot;
	public float Duration = 0.25f;
	public string PTAudioID = string.Empty;

	private Vector3 m_vFrom;
	private Vector3 m_vAt;

	private Vector3 m_scale;
	private float m_length;

	private float m_timeToLive;
	private float m_animTimer;

	private Vector4 m_vShaderControl;

	private int m_colorPropertyId;

	private int m_effectControlPropertyId;
	private int m_animTimeId; 

	private MaterialPropertyBlock m_mtlPropertyBlock;

	public void Init( Vector3 vFrom, Vector3 vAt )
	{
		m_effectControlPropertyId = Shader.PropertyToID( "_Control" );
		m_animTimeId = Shader.PropertyToID( "_AnimTime" );

		m_mtlPropertyBlock = new MaterialPropertyBlock();
		// The block is still empty here; Update fills in _AnimTime and _Control.
		MeshObject.renderer.SetPropertyBlock( m_mtlPropertyBlock );
		 
		MeshObject.SetActive( true );

		// The current scale is read on each Init; only its z is overwritten with the beam length.
		m_scale = transform.localScale;

		transform.localPosition = vFrom;
		transform.LookAt( vAt );

		m_length = ( vAt - vFrom ).magnitude;
		m_scale.z = m_length;

		MeshObject.transform.localScale = m_scale;

		ImpactEffectRoot.transform.localPosition = ( Vector3.forward ) * m_length;

		PTAudio.GetInstance().Play( PTAudioID, vFrom, false );

		for( int i = 0; i < ImpactEffects.Length; i++ )
		{
			ImpactEffects[ i ].Clear();
			ImpactEffects[ i ].Play();
		}

		m_timeToLive = Duration;
		m_animTimer = Random.Range( 0f, 100f ); // random start time so multiple instances don't animate in sync

		// Calling Update at once sets the shader values before the first frame is rendered.
		Update ();
	}
	
	public override void OnReturnToPool()
	{
		for( int i = 0; i < ImpactEffects.Length; i++ )
		{
			ImpactEffects[ i ].Clear();
		}
	}

	private void Update()
	{
		if( m_timeToLive <= 0f )
		{
			MeshObject.SetActive( false );
			// Example: with Duration 0.25, the mesh hides after 0.25 s and the object returns to
			// the pool after about 0.75 s, leaving time for the impact particles.
			if( m_timeToLive < -0.5f )
			{ 
				PTPoolManager.ReturnToPool( gameObject );
			}
		}
		else
		{
			// The remaining-life ratio runs from 1 down to 0 and is passed through EaseIn;
			// _Control.w carries the result to the shader.
			float t = PTMath.EaseIn( m_timeToLive / Duration );
			m_animTimer += Time.deltaTime;
			m_mtlPropertyBlock.SetFloat( m_animTimeId, m_animTimer );

			// texture materials use U as along the length
			m_vShaderControl.x = m_length * 0.02f;
			m_vShaderControl.y = m_length * 2f;
			m_vShaderControl.z = m_length * 2f;
			m_vShaderControl.w = t;
			m_mtlPropertyBlock.SetVector( m_effectControlPropertyId, m_vShaderControl );

			MeshObject.renderer.SetPropertyBlock( m_mtlPropertyBlock );
		}

		m_timeToLive -= Time.deltaTime;
	}
}
