/*
 * Only holds public inspector settings; RequireComponent makes Unity add a BoxCollider alongside
 * it.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class PTLightProbeBox : MonoBehaviour
{
    public bool m_raycast = true;
    public float m_baseSpacing= 25f;
    public int m_maxSubdivs = 3;
    public int m_vcount = 3;
    public float m_subdivThreshold = 0.25f;
}
