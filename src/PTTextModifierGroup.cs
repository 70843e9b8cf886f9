using UnityEngine;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Pairs a font and a size multiplier with one language; PTTextModifierGroup picks the entry whose
/// m_language matches the current language.
/// </summary>
[System.Serializable]
public class PTTextModifier
{
	public TextMeshProFont m_font;
	public PTLanguage m_language;
	public float m_sizeMultiplier = 1.0f;
}

/// <summary>
/// This is a class for storing the fonts that will be available, based on the languages we ship with.
/// </summary>
[System.Serializable]
public class PTTextModifierGroup : MonoBehaviour
{
	//making a list to shoehorn this into the inspector
	[SerializeField]
	public List<PTTextModifier> m_fontList = new List<PTTextModifier>();

    int m_fontIndexForCurrentLanguage = -1;
    
    void Awake()
    {
        UpdateSettingIndex();
    }
    
    /// <summary>
    /// Call only after UpdateSettingIndex has run (Awake does this); before that the index is -1
    /// and the lookup throws. An empty m_fontList also throws.
    /// </summary>
    public TextMeshProFont GetCurrentLanguageFont(ref float sizeMultiplier)
    {
        sizeMultiplier = m_fontList[m_fontIndexForCurrentLanguage].m_sizeMultiplier;

        return m_fontList[m_fontIndexForCurrentLanguage].m_font;
    }

    public void UpdateSettingIndex()
    {
        //if we don't match the system language we will default back to english as the first language
        m_fontIndexForCurrentLanguage = 0;
        // Uses the language chosen in PTLanguages, not the device language, so call RefreshAll
        // after the language changes. With no match, entry 0 is used.
        PTLanguage systemLanguage = PTLanguages.GetCurrentLanguage();
        for (int i = 0; i < m_fontList.Count; i++)
        {

            if (m_fontList[i].m_language == systemLanguage)
            {
				m_fontIndexForCurrentLanguage = i;
				break;
            }
        }
    }

    /// <summary>
    /// This method will go through all the active PTTextModifierGroups and will tell them to refresh there font, 
    /// for example after a LText block is loaded.
    /// </summary>
	public static void RefreshAll()
    {        
        // Finds only active objects, so inactive groups keep their old index until their own Awake
        // or the next refresh.
        PTTextModifierGroup[] modifierObjects = FindObjectsOfType(typeof(PTTextModifierGroup)) as PTTextModifierGroup[];

        foreach (PTTextModifierGroup modifier in modifierObjects)
        {
            modifier.UpdateSettingIndex();
        }
    }
}
