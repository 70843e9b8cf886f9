/*
 * Developer mission list screen. On each Enter it clones a hidden template entry once for every
 * enabled level and initialises each clone with its level. Its buttons switch to the DevMenu or
 * DevLoot screens.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIScreen_DevMissions : UIScreen
{
    /// <summary>
    /// Scene template that is copied for each level; the template itself stays inactive.
    /// </summary>
    public LevelListEntry m_LevelListEntryTemplate;

    private List<LevelListEntry> m_LevelEntries = new List<LevelListEntry>();

    public override void BeginEnter()
    {
        FrontEnd.GetInstance().ChangeCamera("Default", false);
    }

    public override void Enter()
    {
        InitLevelList();
    }

    public void DevMenuButtonPressed()
    {
        PTUIScreenManager.ActivateScreen("DevMenu", PTUIScreenActivate.Normal,false,false);
    }

    public void EquipmentButtonPressed()
    {
        PTUIScreenManager.ActivateScreen("DevLoot", PTUIScreenActivate.Normal,false,false);
    }

    /// <summary>
    /// The first pass clones the template for each enabled level under the template's parent,
    /// copying its scale and zeroing its position, and records the level index. The second pass
    /// initialises each clone with its recorded level and shows it.
    /// </summary>
    void InitLevelList()
    {
        GameData gameData = GameData.GetInstance();

        int iNumLevels = gameData.GetNumLevels();
        m_LevelListEntryTemplate.gameObject.SetActive(false);

        List<int> availableLevelIndices = new List<int>();
        for (int i = 0; i < iNumLevels; i++)
        {
            if (gameData.GetLevel(i).GetEnabled())
            {
                GameObject entry = Object.Instantiate(m_LevelListEntryTemplate.gameObject) as GameObject;
                entry.transform.SetParent(m_LevelListEntryTemplate.transform.parent);
                entry.transform.localScale = m_LevelListEntryTemplate.transform.localScale;
                entry.transform.localPosition = Vector3.zero;
                m_LevelEntries.Add(entry.GetComponent<LevelListEntry>());
                availableLevelIndices.Add(i);
            }
        }

        for (int i = 0; i < availableLevelIndices.Count; i++)
        {
            m_LevelEntries[i].Init(gameData.GetLevel(availableLevelIndices[i]));
            m_LevelEntries[i].gameObject.SetActive(true);
        }
    }

    public void DialogTestButtonPressed()
    {
    }
}
