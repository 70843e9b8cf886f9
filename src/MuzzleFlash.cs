/*
 * Muzzle flash that fades the mesh alpha and the light intensity and jitters the mesh scale and
 * spin for m_effectLenght seconds after Play. Init must run before Play: it caches the material
 * instance and the light's starting intensity, and picks a random spin direction. Update counts
 * the timer down and calls Stop when it runs out. After that it deactivates the GameObject once no
 * particles are left alive. Play turns the object back on and restarts every part of the effect.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour 
{
	public ParticleSystem[] MuzzleFlashParticles;
	public MeshRenderer MuzzleFlashMesh;
	public PTPointLight MuzzleFlashLight;
	[SerializeField]
	private float m_effectLenght = 1.0f;
	private float m_currentEffectTimer;
	private Material m_meshMaterial;
	private float m_ptLightInitialIntensity;
	private bool m_playing;
	private bool m_usingShotDir;
	private Vector3 m_shotDir = Vector3.zero;
	private Vector3 m_scale;
	private float m_rot;
	private float m_rotDir;
	
	public void Awake()
	{
		if( MuzzleFlashMesh != null )
		{
			// Base scale, cached once; each frame's jittered scale is taken from it.
			m_scale = MuzzleFlashMesh.transform.localScale;
		}
	}

	public void Init()
	{
		m_rot = 0;
		if( Random.Range( 0f, 1f ) > 0.5f )
		{
			m_rotDir = 1f;
		}
		else
		{
			m_rotDir = -1f;
		}

		if( MuzzleFlashMesh != null )
		{
			// Unity's renderer.material gives this renderer its own material instance, so changing
			// the alpha leaves other users of the material unchanged.
			m_meshMaterial = MuzzleFlashMesh.material;
		}
		
		if( MuzzleFlashLight != null )
		{
			// Captured here because ResetMuzzleFlash sets the intensity to 0; calling Init after a
			// Play would capture that 0.
			m_ptLightInitialIntensity = MuzzleFlashLight.LightData.fIntensity;
		}

		m_playing = false;
	}
	
	private void Update()
	{
		// Example: with a length of 1, the timer runs from 1 down to 0; once it reaches 0 or below
		// while playing, Stop runs.
		if( m_currentEffectTimer > 0 )
		{
			m_currentEffectTimer -= Time.deltaTime;
			Update_MuzzleFlashEffect();
		}
		else if( m_playing )
		{
			Stop();
		}

		// The object stays active until every particle has died, so trails are not cut off;
		// deactivating it also stops Update until Play turns it back on.
		if( !m_playing )
		{
			bool hasParticles = false;
			for( int i = 0; i < MuzzleFlashParticles.Length; i++ )
			{
				hasParticles |= ( MuzzleFlashParticles[ i ].particleCount > 0 );
			}

			if( !hasParticles )
			{
				gameObject.SetActive( false );
			}
		}
	}
	
	public void Play()
	{
		if( !gameObject.activeSelf )
		{
			gameObject.SetActive( true );
		}
		ResetMuzzleFlash();
		m_usingShotDir = false;
		m_playing = true;
	}

	public void Play( Vector3 shotDir )
	{
		if( !gameObject.activeSelf )
		{
			gameObject.SetActive( true );
		}
		ResetMuzzleFlash();
		m_playing = true;
		m_usingShotDir = true;
		m_shotDir = shotDir;
	}

	private void Stop()
	{
		if( m_meshMaterial != null )
		{
			// Alpha 0 hides the mesh while keeping its colour.
			m_meshMaterial.color = new Color( m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, 0f );
		}

		for( int i = 0; i < MuzzleFlashParticles.Length; i++ )
		{
			MuzzleFlashParticles[ i ].Stop();
		}

		if( MuzzleFlashLight != null )
		{
			MuzzleFlashLight.enabled = false;
		}

		m_playing = false;
		// The negative timer keeps the first branch of Update from running again until the next
		// Play.
		m_currentEffectTimer = -1f;
	}

	private void ResetMuzzleFlash()
	{
		if( m_meshMaterial != null )
		{
			m_meshMaterial.color = new Color( m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, 1f );
		}

		for( int i = 0; i < MuzzleFlashParticles.Length; i++ )
		{
			MuzzleFlashParticles[ i ].Play();
		}

		if( MuzzleFlashLight != null )
		{
			MuzzleFlashLight.enabled = true;
			MuzzleFlashLight.LightData.fIntensity = 0f;
		}

		m_currentEffectTimer = m_effectLenght;
	}

	private void Update_MuzzleFlashEffect()
	{
		// Runs from 1 at the start of the flash to 0 at its end.
		float timeLeftInEffectRatio = ( m_currentEffectTimer / m_effectLenght );

		if( m_meshMaterial != null )
		{
			float alpha = PTMath.EaseIn( timeLeftInEffectRatio );
			m_meshMaterial.color = new Color( m_meshMaterial.color.r, m_meshMaterial.color.g, m_meshMaterial.color.b, alpha );
		}

		if( MuzzleFlashLight != null )
		{
			// Uses the raw timer, not the ratio: with m_effectLenght 0.5, the light starts at half
			// its cached intensity.
			MuzzleFlashLight.LightData.fIntensity = ( m_currentEffectTimer * m_ptLightInitialIntensity );
		}

		if( m_usingShotDir )
		{
			Debug.DrawLine( transform.position, transform.position + m_shotDir * 8f, Color.red );
			transform.LookAt( transform.position + m_shotDir );
		}

		if( MuzzleFlashMesh != null )  
		{
			// Skips the scale jitter while the game is paused.
			if( Time.timeScale > 0 )
			{
				// Example: a random factor of 1.0 at ratio 0.5 gives 1.0 × 0.85 = 0.85 of the base
				// scale.
				Vector3 scale = m_scale * Random.Range( 0.5f, 1.25f );
				scale *= Mathf.Lerp( 0.7f, 1f, timeLeftInEffectRatio );
				
				MuzzleFlashMesh.transform.localScale = scale;
			}
			
			// m_rot keeps growing and Rotate is relative, so the spin speeds up: at 60 fps each
			// frame turns about 13.3° more than the frame before.
			m_rot += Time.deltaTime * 800;
			MuzzleFlashMesh.transform.Rotate( new Vector3( 0, 0, m_rot * m_rotDir ) );
		}
	}
}
