/*
 * Runs a pooled fireball. Allocation starts its particles, a small camera shake and a sound.
 * Update spawns a ground decal once, shrinks a fading sphere and dims a light over Duration
 * seconds, then returns the object to the pool once no particle system is playing. The sphere and
 * light follow the timer, while the return to the pool depends only on the particles.
 */
using UnityEngine;

public class Fireball : PTPoolable {
	
	public ParticleSystem[] m_Particles;
	public float Scale0 = 8.0f;
	public float Scale1 = 12.0f;
	public float Duration = 0.5f;
	public PTPointLight m_Light;
	public GameObject m_Sphere;

    public string m_DeathDecal = string.Empty;

    public string PTAudioID = string.Empty;

    private float m_fTimer;
	private bool m_bDecalDone;
	
	
	//PTPoolAble

	public override void OnAllocFromPool()
	{
		for(int i = 0; i < m_Particles.Length; ++i) {
			m_Particles[i].Play();
		}
		
		m_fTimer = Duration;
		m_bDecalDone = false;
		UpdateSphere();

		Game.GetInstance().GetCameraManager().TriggerSmallShake();

        PTAudio.GetInstance().Play(PTAudioID, transform.position);
	}
	
	void DoDecal()
	{
        // An empty decal name skips the spawn but still marks the decal done, so DoDecal runs once
        // per allocation.
        if (m_DeathDecal != string.Empty)
        {
            // Spawn the decal a little above the ground to prevent z-fighting.
            Vector3 vDecalPos = transform.position;
            vDecalPos.y += 0.5f;
            DecalManager.SpawnDecal(m_DeathDecal, vDecalPos, Vector3.up, 5.0f);
        }
        m_bDecalDone = true;
	}
	
	void UpdateSphere()
	{
		if(m_Sphere != null) {
			if(m_fTimer > 0.0f) {
				m_Sphere.SetActive(true);
				
				// The timer fraction runs from 1 to 0, so the sphere grows from Scale0 to Scale1;
				// with the defaults, it is 10 halfway through.
				float fScale = Mathf.Lerp(Scale1, Scale0, m_fTimer / Duration);
				m_Sphere.transform.localScale = new Vector3(fScale, fScale, fScale);
				
				// The colour fades from white at alpha 0.25 to fully transparent black.
				m_Sphere.renderer.material.color = Color.Lerp(new Color(0.0f, 0.0f, 0.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 0.25f), m_fTimer / Duration);
			}
			else {
				m_Sphere.SetActive(false);
			}
		}
	}
	
	void Update ()
	{
		if(!m_bDecalDone) {
			DoDecal();
		}
		
		m_fTimer -= Time.deltaTime;
		
		UpdateSphere();
		
		if(m_fTimer > 0.0f) {
			// Light intensity falls linearly from 3 to 0 as the timer runs out.
			m_Light.LightData.fIntensity = (m_fTimer / Duration) * 3.0f;
			m_Light.enabled = true;
		}
		else {
			m_Light.enabled = false;
		}

        bool bParticle = false;
        for (int i = 0; i < m_Particles.Length; ++i) {
            bParticle |= m_Particles[i].isPlaying;
        }
        if(!bParticle) {
            PTPoolManager.ReturnToPool(gameObject);
        }
	}
}
