/*
 * Per-slot runtime record that WargearManager fills in. It holds the loaded and attached prefab,
 * the instanced materials and the livery, plus the last applied set, paint and colour values that
 * are compared for change detection.
 */
using UnityEngine;
using System.Collections.Generic;

public class WargearSlotState
{
    public GameObject m_loadedPrefab;
    public Material m_instancedMtl;
    public List<Material> m_otherMtls;
    public WargearItemDef m_itemDef;
    public ItemSlot m_slot;
    public WargearLiveryData m_livery;
    public string m_loadedPrefabFilename = string.Empty;

    public List<GameObject> m_attachedObjects = new List<GameObject>();
    public GameObject m_attachedPrefab;

    public string m_setId = string.Empty;
    public ItemPaintState m_paintState;
    public string m_primaryCol = string.Empty;
    public string m_secondaryCol = string.Empty;
    public float m_FEGlow = 0.0f;

    /// <summary>
    /// Forgets the attached prefab so the next refresh re-attaches, and drops glow. The attached
    /// objects themselves are left alive.
    /// </summary>
    public void Reset()
    {
        m_attachedPrefab = null;
        m_attachedObjects.Clear();

        m_FEGlow = 0.0f;
    }

    public void DestroyAttachments()
    {
        // Destroy attached wargear
        foreach(GameObject attached in m_attachedObjects)
        {
            MonoBehaviour.Destroy(attached);
        }
        m_attachedObjects.Clear();
    }
}
