using System;
using UnityEngine;

[Serializable]
public class AnimatedCrateVariation
{
    public CrateModelType m_type;
    public GameObject[] m_decorObjects;
    public ParticleSystem[] m_particleEffects;
    public Color m_color;
    public Color m_glowColor;
    public string m_animName;
    public string m_openingSoundID;

    public void EnableDecor()
    {
        foreach (GameObject go in m_decorObjects)
        {
            go.SetActive(true);
        }
    }

    public void StartParticles()
    {
        for (int i = 0; i < m_particleEffects.Length; ++i)
        {
            m_particleEffects[i].gameObject.SetActive(true);
            m_particleEffects[i].Play();
            // While time is paused, one short simulated step makes looping effects show from the
            // first frame.
            if (Time.timeScale==0f)
            {
                // special case for while the menu is paused.
                // have to simulate it for one frame to ensure it animates in the first frame
                // otherwise it can look odd with loops
                m_particleEffects[i].Simulate(0.01f, true, true);
            }
        }
    }

    public void UpdateParticles()
    {
        for (int i = 0; i < m_particleEffects.Length; ++i)
        {
            // Particles are advanced by real time, so they keep moving while the game is paused.
            m_particleEffects[i].Simulate(RealTime.deltaTime, true, false);
        }
    }
};
