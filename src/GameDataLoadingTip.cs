/*
 * Describes one loading-screen tip: its text ID, the level whose unlocking makes it available, and
 * optional replacement tip IDs keyed by input method. TryUnlock polls the level's unlock state
 * until it first succeeds, after which the flag stays set.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDataLoadingTip
{
    public enum SubTipEnum
    {
        Pencil,
        ForceTouch,
    }

    public string m_tipStringID;
    public int m_levelIndex;
    public bool m_unlocked;
    public bool m_isSubTip;

    private Dictionary<SubTipEnum, string> m_subTips = new Dictionary<SubTipEnum, string>();

    public GameDataLoadingTip(string strID, string unlockAt, bool isSubTip)
    {
        m_tipStringID = strID;
        m_levelIndex = GameData.GetInstance().GetLevelIndexByID(unlockAt);
        m_unlocked = false;
        m_isSubTip = isSubTip;
    }

    public void TryUnlock()
    {
        // A negative level index never unlocks through this method, and an already unlocked tip
        // skips the query.
        if( m_unlocked == false && m_levelIndex >= 0 )
        {
             bool isNew = false;
             m_unlocked = GameDataUnlocking.GetLevelUnlocked(m_levelIndex, ref isNew);
        }
    }

    public bool IsUnlocked()
    {
        return m_unlocked;
    }

    public string GetTipStringID()
    {
        return m_tipStringID;
    }


    public void SetSubTip(SubTipEnum subTip, string tipID)
    {
        // Passing null clears the entry, so GetSubTip then returns null for it.
        if (tipID == null)
            m_subTips.Remove(subTip);
        else
            m_subTips[subTip] = tipID;
    }

    public string GetSubTip(SubTipEnum subTip)
    {
        string subTipID = null;
        m_subTips.TryGetValue(subTip, out subTipID);
        return subTipID;
    }
}
