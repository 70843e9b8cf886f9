/*
 * Plain data types for wargear: attachment-point mappings, item sets, liveries with their pattern
 * and layout texture lists, and paint colours. WargearLiveryData is the only type here with
 * behaviour. Its lookups search the pattern map and layout lists by id. Its random pickers filter
 * those same lists by unlock state, using the game's unlock definitions, and then pick one entry
 * with Unity's Random.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs an id with the name of a child GameObject. WargearItem resolves an attachment's key to
/// this def, then searches the knight's hierarchy for a child named attachPoint.
/// </summary>
public class WargearAttachmentDef
{
    public WargearAttachmentDef(string id, string attachPoint)
    {
        this.id = id;
        this.attachPoint = attachPoint;
    }

    public string id;
    public string attachPoint;
}

[System.Serializable]
public class WargearSetData
{
    public WargearSetData(string id)
    {
        m_setId = id;
    }

    public string m_setId = string.Empty;
    public List<string> m_items = new List<string>();
    /// <summary>
    /// With these defaults the level range runs from 0 to 100.
    /// </summary>
    public int m_minLevel;
    public int m_maxLevel = 100;
    public bool m_namedItemsOnly;
}

[System.Serializable]
public class WargearLiveryData : object
{
    public WargearLiveryData()
    {
    }

    /// <summary>
    /// Linear search by exact id. An unknown id falls back to the first pattern map, and only an
    /// empty list yields null. Example: with ids "a" and "b", GetPattern("c") returns the "a"
    /// entry.
    /// </summary>
    public WargearTextureListEntry GetPattern(string id)
    {
        for (int index = 0; index < m_patternMaps.Count; ++index)
        {
            if (m_patternMaps[index].m_id == id)
                return m_patternMaps[index];
        }

        if (m_patternMaps.Count > 0)
            return m_patternMaps[0];

        return null;
    }

    /// <summary>
    /// Same lookup with first-entry fallback as GetPattern, but over m_patternLayouts.
    /// </summary>
    public WargearTextureListEntry GetPatternLayout(string id)
    {
        for (int index = 0; index < m_patternLayouts.Count; ++index)
        {
            if (m_patternLayouts[index].m_id == id)
                return m_patternLayouts[index];
        }

        if (m_patternLayouts.Count > 0)
            return m_patternLayouts[0];

        return null;
    }

    /// <summary>
    /// Collects the pattern maps whose unlock state is Unlocked and returns one of them uniformly.
    /// Random.Range with int bounds excludes the upper bound, so with 3 unlocked entries it picks
    /// index 0, 1 or 2. At least one entry must be unlocked, because indexing an empty list at 0
    /// throws.
    /// </summary>
    public WargearTextureListEntry GetRandomPattern()
    {
        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
        List<WargearTextureListEntry> availableLayouts = new List<WargearTextureListEntry>();

        foreach (WargearTextureListEntry entry in m_patternMaps)
        {
            UnlockDef unlockDef = unlockDefs.GetUnlockDef(entry.m_unlockId);
            if (unlockDef.GetUnlockState() == UnlockState.Unlocked)
                availableLayouts.Add(entry);
        }

        int selection = Random.Range(0, availableLayouts.Count);
        return availableLayouts[selection];
    }

    /// <summary>
    /// Same unlock filtering and uniform pick as GetRandomPattern, applied to m_patternLayouts.
    /// </summary>
    public WargearTextureListEntry GetRandomLayout()
    {
        UnlockDefs unlockDefs = GameData.GetInstance().GetUnlockDefs();
        List<WargearTextureListEntry> availableLayouts = new List<WargearTextureListEntry>();

        foreach (WargearTextureListEntry entry in m_patternLayouts)
        {
            UnlockDef unlockDef = unlockDefs.GetUnlockDef(entry.m_unlockId);
            if (unlockDef.GetUnlockState() == UnlockState.Unlocked)
                availableLayouts.Add(entry);
        }

        int selection = Random.Range(0, availableLayouts.Count);
        return availableLayouts[selection];
    }

    public WargearLiveryType m_type;

    public string m_id = string.Empty;
    public string m_name = string.Empty;

    public string m_thumbnailFileName = string.Empty;

    public string m_primaryCol = string.Empty;
    public string m_secondaryCol = string.Empty;
    public string m_trimCol = string.Empty;

    public bool m_hidden;

    public string m_unlockId = string.Empty;
    public EItemEffectType m_bonusStatType = EItemEffectType.None;
    public float m_bonusStatPercentage = 0.0f;

    public string m_diffuseMapFileName = string.Empty;
    public string m_specularMapFileName = string.Empty;

    public string m_baseColMaskFileName = string.Empty;
    public string m_trimMaskFileName = string.Empty;

    /// <summary>
    /// Order matters in both lists: the by-id lookups return index 0 when the id is not found.
    /// </summary>
    public List<WargearTextureListEntry> m_patternMaps = new List<WargearTextureListEntry>();
    public List<WargearTextureListEntry> m_patternLayouts = new List<WargearTextureListEntry>();
}

[System.Serializable]
public class WargearTextureListEntry : object
{
    public WargearTextureListEntry()
    {
    }

    public string m_id;
    public string m_name;
    public string m_textureFileName;
    public string m_maskFileName;
    public string m_thumbnailFileName;
    public string m_unlockId = string.Empty;
    public EItemEffectType m_bonusStatType = EItemEffectType.None;
    public float m_bonusStatPercentage = 0.0f;
}

[System.Serializable]
public class WargearColor
{
    public string m_id = string.Empty;
    public string m_name = string.Empty;
    public Color m_uiColor = Color.white;
    public string m_unlockId = string.Empty;
    public int m_idx = 0;
    public Texture2D m_gradientTex;
    public bool m_validForLoot = false;
}
