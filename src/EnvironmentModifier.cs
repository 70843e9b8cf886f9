/*
 * Pushes fog and canopy-shadow settings into global shader state once, when the component starts,
 * for shaders that read these globals.
 */
using UnityEngine;

public class EnvironmentModifier : MonoBehaviour
{
    [SerializeField] private bool m_fogEnabled = true;
    [SerializeField] private Color m_fogColor = Color.white;
    [SerializeField] private float m_fogRange = 500.0f;

    [SerializeField] private Color m_canopyColor = Color.white;
    [SerializeField] private float m_canopyRange = 10.0f;
    [SerializeField] private float m_canopyFallOff = 3.0f;
    [SerializeField] private float m_canopyMul = 0.01f;
    

    void Start()
    {
        SetFogColors();
    }

    private void SetFogColors()
    {
        if(m_fogEnabled) {
            // The two keywords are set opposite to each other in both branches, so exactly one fog
            // variant is enabled.
            Shader.EnableKeyword("PT_VERTEX_FOG");
            Shader.DisableKeyword("PT_NO_VERTEX_FOG");
            Shader.SetGlobalFloat("_FogRange", m_fogRange);
            Shader.SetGlobalColor("_FogColor", m_fogColor);   
        }
        else {
            // With fog disabled, _FogRange and _FogColor keep whatever values were last set.
            Shader.EnableKeyword("PT_NO_VERTEX_FOG");
            Shader.DisableKeyword("PT_VERTEX_FOG");
        }

        // Set canopy shadow value globals for use in game

        Shader.SetGlobalFloat("_CanopyRange", m_canopyRange);
        // The canopy globals are written whether or not fog is enabled.
        Shader.SetGlobalFloat("_CanopyMul", m_canopyMul);
        Shader.SetGlobalFloat("_CanopyFallOff", m_canopyFallOff);
        Shader.SetGlobalColor("_CanopyColor", m_canopyColor);
    }
}
