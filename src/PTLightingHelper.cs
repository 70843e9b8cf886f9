/*
 * Switches a scene between game lighting and two bake set-ups by toggling four assigned
 * GameObjects. SetMode writes their active state and GetMode infers the mode back from it, so the
 * two must change together. Awake forces Game mode and softens the game light's shadows.
 */
using UnityEngine;

public class PTLightingHelper : MonoBehaviour
{
    public LightProbeGroup m_probes;
    public GameObject m_gameLight;
    public GameObject m_bakedLights;

    public GameObject m_excludeFromLightmapBake;
    public GameObject m_excludeFromLightprobeBake;
    
    void Awake()
    {
        // Forcing Game mode on load switches off baked-light and exclusion objects that were left
        // active in the scene.
        SetMode(PTLightingHelperMode.Game);

        if(m_gameLight != null)
        {
            Light l = m_gameLight.GetComponent<Light>();
            if(l != null)
            {
                l.shadowBias = 0.25f;
                l.shadowStrength = 0.35f;
            }
        }
    }

    // note this is a slightly hacky, but could be easily rewritten to use an enum or state flag
    public PTLightingHelperMode GetMode()
    {
        // Without a baked-lights object, the modes cannot be told apart and Game is reported.
        if(m_bakedLights != null)
        {
            if(!m_bakedLights.activeInHierarchy)
            {
                return PTLightingHelperMode.Game;
            }
            else
            {
                // In both bake modes, the lightmap-exclusion object is active only for BakeProbes,
                // so its state separates the two.
                if(m_excludeFromLightmapBake != null && m_excludeFromLightmapBake.activeInHierarchy)
                {
                    return PTLightingHelperMode.BakeProbes;
                }
                else
                {
                    return PTLightingHelperMode.BakeLightmaps;
                }
            }
        }
		return PTLightingHelperMode.Game;
    }

    public void SetMode(PTLightingHelperMode eMode)
    {
        if(eMode == PTLightingHelperMode.Game)
        {
            if(m_gameLight != null)
                m_gameLight.SetActive(true);
            if(m_bakedLights != null)
                m_bakedLights.SetActive(false);
            if(m_excludeFromLightmapBake != null)
               m_excludeFromLightmapBake.SetActive(false);
            if(m_excludeFromLightprobeBake != null)
               m_excludeFromLightprobeBake.SetActive(false);
               
        }
        else //Baked lights
        {
            if(m_gameLight != null)
                m_gameLight.SetActive(false);
            if(m_bakedLights != null)
                m_bakedLights.SetActive(true);
            if(m_excludeFromLightmapBake != null)
               m_excludeFromLightmapBake.SetActive(eMode == PTLightingHelperMode.BakeProbes);
            if(m_excludeFromLightprobeBake != null)
               m_excludeFromLightprobeBake.SetActive(eMode == PTLightingHelperMode.BakeLightmaps);
        }
    }
}
