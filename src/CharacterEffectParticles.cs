/*
 * Runs a pooled particle effect with an optional fading, flickering point light and an optional
 * repeating positional sound. Allocation starts the emitters and arms both timers. Update runs the
 * light timer from 1 down to 0 over LightDuration seconds, and plays a sound each time the sound
 * timer runs out while the effect is unfinished. IsFinished becomes true only after the light
 * timer ends and every emitter has stopped and has no live particles.
 */
using UnityEngine;

public class CharacterEffectParticles : CharacterEffect
{
    public ParticleSystem[] Emitters;
    public float LightDuration = 0.5f;
    public float LightFlicker = 0.3f;
    public PTPointLight Light;
    public AnimationCurve LightIntensity;
    public string ParticleAudioID;
    public float ParticleAudioMinTime = 0.3f;
    public float ParticleAudioMaxTime = 0.6f;
    public float ParticleAudioRadius;

    private float m_fLightTimer;
    private float m_fSoundTimer;

    public override void OnAllocFromPool()
    {
        base.OnAllocFromPool();

        if (Light != null)
        {
            Light.enabled = true;
            // The light timer is a fraction running from 1 to 0, not a count of seconds.
            m_fLightTimer = 1.0f;
            UpdateLight();
        }
        else
        {
            m_fLightTimer = 0.0f;
        }

        if(ParticleAudioID != null)
        {
            // Any non-null ID arms the sound, so the first sound plays one second after
            // allocation.
            m_fSoundTimer = 1.0f;
        }
        else
        {
            m_fSoundTimer = 0.0f;
        }

        for (int i = 0; i < Emitters.Length; ++i)
        {
            if (Emitters[i] != null)
            {
                Emitters[i].Play();
            }
        }
    }

    public override void OnReturnToPool()
    {
        if (Light != null)
        {
            Light.enabled = false;
        }

        for (int i = 0; i < Emitters.Length; ++i)
        {
            if (Emitters[i] != null)
            {
                Emitters[i].Stop();
                Emitters[i].Clear();
            }
        }
    }

	void Update ()
	{
        if(m_fLightTimer > 0.0f)
        {
            // Dividing by LightDuration fits the countdown to the duration: with 0.5, the timer
            // drops by 2 per second and ends after 0.5 s.
            m_fLightTimer = Mathf.Max(0.0f, m_fLightTimer - Time.deltaTime / LightDuration);
            UpdateLight();
        }

        if (m_fSoundTimer > 0.0f && !IsFinished())
        {
            m_fSoundTimer = Mathf.Max(0.0f, m_fSoundTimer - Time.deltaTime);
            if (m_fSoundTimer <= 0.0f)
            {
                // The same random offset is added on all three axes, so sounds scatter along the
                // diagonal: radius 2 and a roll of 0.5 give an offset of (0.5, 0.5, 0.5).
                Vector3 vPos = transform.position + Vector3.one * Random.Range(-ParticleAudioRadius, ParticleAudioRadius);
                PTAudio.GetInstance().Play(ParticleAudioID, vPos);
                // Later sounds repeat at a random interval between the min and max times, 0.3 to
                // 0.6 s by default.
                m_fSoundTimer = Random.Range(ParticleAudioMinTime, ParticleAudioMaxTime);
            }
        }
    }

    void UpdateLight()
    {
        // The factor lies between 1 and 1 - LightFlicker, which is 0.7 to 1 with the default 0.3.
        float flicker = Random.Range(1.0f, 1.0f - LightFlicker);
        // The curve is sampled at 1 - timer, so it runs from its 0 key at spawn to its 1 key when
        // the light ends.
        Light.LightData.fIntensity = LightIntensity.Evaluate(1.0f - m_fLightTimer) * flicker;
        if(m_fLightTimer <= 0.0f)
        {
            Light.enabled = false;
        }
    }

    public override bool IsFinished()
    {
        bool bPlaying = m_fLightTimer > 0.0f;
        for (int i = 0; i < Emitters.Length; ++i)
        {
            if (Emitters[i] != null)
            {
                // An emitter that has stopped but still shows particles keeps the effect
                // unfinished.
                bPlaying |= (Emitters[i].isPlaying || Emitters[i].particleCount > 0);
            }
        }
        return(!bPlaying);
    }
}
