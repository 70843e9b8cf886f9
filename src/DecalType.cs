/*
 * Editable settings for one kind of decal: material, UV rectangle, size, lifetime and fade-in.
 */
using UnityEngine;

[System.Serializable]
public class DecalType
{
	public string               Name = string.Empty;
    public Material             Mtl; 
    public float                U0;
    public float                V0;
    public float                U1 = 1.0f;
    public float                V1 = 1.0f;
    public float                Width = 1.0f;
    public float                Height = 1.0f;
    public float                Lifetime = 5.0f;
    public float                SizeVariance;
    public bool                 FadeIn = false;

    /// <summary>
    /// Assigned in DecalManager.Start to the list shared by each type with this material.
    /// </summary>
    [System.NonSerialized]
    public DecalInstanceList    m_targetList;
}
