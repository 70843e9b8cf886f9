/*
 * Keeps a ParticleSystem on the same GameObject animating while Time.timeScale is 0 by stepping it
 * manually each frame with RealTime.deltaTime. Play starts the system and, when time is paused,
 * gives it a tiny restarting step. Update stops the manual stepping once the system is no longer
 * alive.
 */
using UnityEngine;

public class PTPauseFriendlyParticleSystem : MonoBehaviour {
	
    private ParticleSystem m_pfx;
	
    private bool m_playing;
	
    void Awake()
    {
        m_pfx = GetComponent<ParticleSystem>();
        m_playing = false;
    }
	
    public void Play()
    {
        m_playing = true;
		
        if (null == m_pfx)
        {
            m_pfx = GetComponent<ParticleSystem>();
        }
        if (null != m_pfx)
        {
            m_pfx.Play();
            if (Time.timeScale == 0f)
            {
                m_pfx.Simulate(0.01f, true, true);
            }
        }
    }
	
    void Update()
    {
        if (m_playing && null != m_pfx)
        {
            if (Time.timeScale == 0f)
            {			
                m_pfx.Simulate(RealTime.deltaTime, true, false);
            }
			
            if (!m_pfx.IsAlive())
            {
                m_playing = false;
            }
        }
    }
	
    /// <summary>
    /// Reports whether live particles remain rather than reading m_playing, so it stays true while
    /// the last particles fade.
    /// </summary>
    public bool IsPlaying()
    {
        return (m_pfx.particleCount > 0);
    }
}
