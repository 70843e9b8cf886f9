/*
 * Editor-side component holding a livery's textures and a serialised WargearLiveryData.
 * GetLiveryData returns that same instance, so changes made through it change the component's
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WargearEditorTextureListEntry
{
}

public class WargearLivery : MonoBehaviour
{
    public Texture2D m_diffuseMap;
    public Texture2D m_specularMap;

    public Texture2D m_baseColMask;
    public Texture2D m_trimMask;

    public Texture2D m_thumbnail;

    public List<WargearEditorTextureListEntry> m_patternMaps;
    public List<WargearEditorTextureListEntry> m_patternLayouts;
    [SerializeField]
    protected WargearLiveryData m_liveryData = new WargearLiveryData();

    public WargearLiveryData GetLiveryData()
    {
        return m_liveryData;
    }

    public void StoreAndValidateLiveryData()
    {
    }
}
