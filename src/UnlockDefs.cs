/*
 * Keeps the XML-loaded list of unlock definitions together with the player's progress on each.
 * PostLoad indexes the definitions by ID, marks the shared fallback definition unlocked, and
 * registers Load and Save with the save-game system, which then restores and stores each
 * definition's unlocked flag and last-seen state. UnlockDef.GetUnlockState checks the level, VIP,
 * special and achievement requirements and the price, and it sets the unlocked flag for good once
 * nothing blocks it. The seen-tracking methods compare that state with the last one stored to
 * count unlocks whose state the player has not yet seen change.
 */
using UnityEngine; 
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[XmlRoot("UnlockDefs")]
public class UnlockDefs : PTXmlResource 
{
	[XmlAttribute("Type")] public string Type { get { return "UnlockDefs"; } set {} }

	private List<UnlockDef> m_unlockDefList = new List<UnlockDef>();
	public List<UnlockDef> UnlockDefList
	{
		get { return m_unlockDefList; }
		set { m_unlockDefList = value; }
	}
	
	private Dictionary<string, UnlockDef > m_unlockDefDict = new Dictionary<string, UnlockDef>();
    /// <summary>
    /// Returned by GetUnlockDef for unknown IDs. PostLoad marks it unlocked, and its empty ID keeps
    /// GetUnseen false for it.
    /// </summary>
    private UnlockDef m_defaultDef = new UnlockDef();

	public override void PostLoad()
	{
		//Add each unlock to dictionary for easy lookup based on ID
		m_unlockDefDict.Clear();
		// A repeated m_unlockId makes Dictionary.Add throw.
		for (int i = 0; i < UnlockDefList.Count; i++)
			m_unlockDefDict.Add (UnlockDefList[i].m_unlockId, UnlockDefList[i]);

        // Load and Save run only through these handlers, so unlock progress is restored and stored
        // only when GameData calls them.
        GameData.GetInstance().RegisterSaveGameHandlers(this.Load, this.Save);
        m_defaultDef.m_isUnlocked = true;
	}
    public void Load(PTKeyValueStore kvs)
    {
        for (int i = 0; i < m_unlockDefList.Count; i++)
        {
            UnlockDef unlockDef = m_unlockDefList[i];
            // Keys are UnlockDefs.<id> and UnlockDefs.<id>_lastseen. A missing key reads as locked
            // and as the UnlockState whose value is 0.
            unlockDef.m_isUnlocked = kvs.GetBool(string.Format("UnlockDefs.{0}", unlockDef.m_unlockId), false);
            unlockDef.m_lastSeenState = (UnlockState)kvs.GetInt(string.Format("UnlockDefs.{0}_lastseen", unlockDef.m_unlockId), 0);
        }
    }
    public void Save(PTKeyValueStore kvs)
    {
        for (int i = 0; i < m_unlockDefList.Count; i++)
        {
            UnlockDef unlockDef = m_unlockDefList[i];
            // The unlocked flag is written only when true, so a locked def leaves any stored key
            // as it is; the last-seen state is written every time.
            if (unlockDef.m_isUnlocked) kvs.SetBool(string.Format("UnlockDefs.{0}", unlockDef.m_unlockId), unlockDef.m_isUnlocked);
            kvs.SetInt(string.Format("UnlockDefs.{0}_lastseen", unlockDef.m_unlockId), (int)unlockDef.m_lastSeenState);
        }
    }

    /// <summary>
    /// Unknown IDs get the shared default def, which counts as unlocked, so callers never receive
    /// null.
    /// </summary>
    public UnlockDef GetUnlockDef(string unlockID)
    {
        UnlockDef ret = null;

        if (m_unlockDefDict.TryGetValue(unlockID, out ret))
        {
            return ret;
        }
        else
        {
			return m_defaultDef;
        }
    }

    //Lock definition == special/itemName
    public List<UnlockDef> GetLockedDefs(string special)
    {
        List<UnlockDef> ret = new List<UnlockDef>();
        
        for (int i = 0; i < m_unlockDefList.Count; i++)
        {
            // Reads the stored flag without calling GetUnlockState, so a def whose requirements
            // are met but which was never evaluated still counts as locked.
            if (!m_unlockDefList[i].m_isUnlocked && m_unlockDefList[i].m_special == special)
            {
                ret.Add(m_unlockDefList[i]);
            }
        }
        return ret;
    }

    /// <summary>
    /// Just gets all items that haven't been unlocked yet.
    /// </summary>
    public List<UnlockDef> GetAllLockedDefs()
    {
        List<UnlockDef> ret = new List<UnlockDef>();

        for (int i = 0; i < m_unlockDefList.Count; i++)
        {
            if (!m_unlockDefList[i].m_isUnlocked)
            {
                ret.Add(m_unlockDefList[i]);
            }
        }
        return ret;
    }

    /// <summary>
    /// Unlocks all the unlocks, useful for cheat functions.
    /// </summary>
    public void UnlockAll()
    {
        // Requests a save straight away so the unlocks persist.
        foreach (UnlockDef u in m_unlockDefList) u.MarkAsUnlocked();
        GameData.GetInstance().RequestSaveGame();
    }

    //count the number of unlock that match the level given
    public int GetNumItemsUnlockedAtLevel(int level)
    {
        int count = 0;
        // Counts every def at this level, whether unlocked or not.
        foreach (UnlockDef u in m_unlockDefList)
        {
            if(u.m_level == level)
                count++;
        }
        return count;
    }

    public bool IsDefUnlocked(string unlockID)
    {
        UnlockDef ret = null;
        // Unlike GetUnlockDef, an unknown ID gives false here.
        return m_unlockDefDict.TryGetValue(unlockID, out ret) && ret.m_isUnlocked;
    }

    /// <summary>
    /// Returns true when no def has this special, since nothing with it is left locked.
    /// </summary>
    public bool IsAllItemsUnlocked(string special)
    {
        for (int i = 0; i < m_unlockDefList.Count; i++)
        {
            if (m_unlockDefList[i].m_special == special)
            {
                if (m_unlockDefList[i].m_isUnlocked == false)
                {
                    return false;
                }
            }    
        }
        return true;
    }
    
    public void RefreshUnlocksSeen()
    {
        // Each MarkAsSeen calls GetUnlockState, which can also mark defs unlocked;
        // GetNumUnlocksUnseen has the same side effect.
        foreach (UnlockDef u in m_unlockDefList) u.MarkAsSeen();
    }

    public int GetNumUnlocksUnseen()
    {
        int count = 0;
        foreach (UnlockDef u in m_unlockDefList) if (u.GetUnseen()) count++;
        return count;
    }
}

public class UnlockDef
{
    [XmlAttribute("UnlockID")] public string m_unlockId = string.Empty;
    [XmlAttribute("Level")]public int m_level = 0;
    [XmlAttribute("SoftCurrency")] public int m_softCurrency = 0;
    [XmlAttribute("HardCurrency")] public int m_hardCurrency = 0;
    [XmlAttribute("VIP")] public int m_vip = 0;
    [XmlAttribute("Special")] public string m_special = string.Empty;
    [XmlAttribute("Achievement")] public string m_achievementID = string.Empty;

    public bool m_isUnlocked = false;               //do we have this unlock in our current profile?
    public UnlockState m_lastSeenState;             //whether what was the last state we've seen it in

    public UnlockDef(){}

    public bool GetUnseen()
    {
        // Defs with an empty ID, such as the default def, never count as unseen.
        if (string.IsNullOrEmpty(m_unlockId)) return false;
        else return m_lastSeenState != GetUnlockState();
    }
    public void MarkAsSeen()
    {
        m_lastSeenState = GetUnlockState();
    }
    public void MarkAsUnlocked()
    {
        m_isUnlocked = true;
    }

    /// <summary>
    /// Determine if the unlock has been unlocked, and if so, unlock it now and return Unlocked.
    /// </summary>
    public UnlockState GetUnlockState()
    {
        UnlockState ret = UnlockState.Unlocked;

        if (m_isUnlocked)
        {
            return ret;
        }

        // Each unmet requirement sets ProgressLocked, and nothing resets it afterwards, so one
        // unmet requirement is enough.
        if (m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level)
        {
            ret = UnlockState.ProgressLocked;
        }
        // A nonempty special always blocks here, so such defs unlock only through MarkAsUnlocked
        // or a loaded flag.
        if (m_special != string.Empty)
        {
            ret = UnlockState.ProgressLocked;
        }
        if (m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip)
        {
            ret = UnlockState.ProgressLocked;
        }
        if (m_achievementID != string.Empty)
        {
            Achievement achieve = AchievementManager.GetInstance().GetAchievement(m_achievementID);
            // An achievement ID that the manager cannot find does not block.
            if (achieve != null && achieve.IsUnlocked == false)
            {
                ret = UnlockState.ProgressLocked;
            }
        }

        if (ret == UnlockState.Unlocked)
        {
            // A priced def with no other block reports CurrencyLocked and is not marked unlocked.
            // Example: level 5 needed and player at 3 gives ProgressLocked; player at 6 with soft
            // price 100 gives CurrencyLocked; player at 6 with no price gives Unlocked.
            if ((m_hardCurrency > 0 || m_softCurrency > 0))
            {
                return UnlockState.CurrencyLocked;
            }
        }

        if (ret == UnlockState.Unlocked)
        {
            // Sets the flag for good, so later calls return early and the next Save stores it.
            m_isUnlocked = true;
        }

        return ret;
    }

    public string GetLockedText()
    {
        if (m_isUnlocked)
            return "[NOT LOCKED!]";

        // Reasons are reported in the order level, VIP, achievement, special, then price, and a
        // hard price is shown ahead of a soft one.
        if (m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level)
        {
            return string.Format(GameText.Get("STR_REQUIRESLEVELRED"), m_level);
        }

        if (m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip)
        {
            string VIP_str = GameText.RomanNumerals(m_vip);
            return string.Format(GameText.Get("STR_REQUIRESVIP"), VIP_str);
        }
        
        if (m_achievementID != string.Empty)
        {
            Achievement achieve = AchievementManager.GetInstance().GetAchievement(m_achievementID);
            if (achieve != null && achieve.IsUnlocked == false)
            {
                return string.Format(GameText.Get("STR_REQUIRESACHIEVEMENTRED"), GameText.Get(achieve.Name));
            }
        }

        if (m_special != string.Empty)
        {
            // The special's text is shown with a colour tag in front.
            return "<#ff2020>" + GameText.Get(m_special);
        }

        if (m_hardCurrency > 0)
        {
            return GameText.GetCurrencyString(ECurrencyType.Hard, m_hardCurrency);
        }

		// Also reached when both prices are 0, giving the soft-currency string for 0.
		return GameText.GetCurrencyString(ECurrencyType.Soft, m_softCurrency);
	}

	public string GetLongProgressLockedText(string itemName)
	{
		if (m_isUnlocked)
			return "[NOT LOCKED!]";

		if (m_level > 0 && GameData.GetInstance().GetPlayerData().GetCurrentLevel() < m_level)
		{
			return string.Format(GameText.Get("STR_REQUIRESLEVELLONG"), itemName, m_level);
		}

		if (m_vip > 0 && GameData.GetInstance().GetPlayerData().GetVIPLevel() < m_vip)
		{
			string VIP_str = GameText.RomanNumerals(m_vip);
			return string.Format(GameText.Get("STR_REQUIRESVIP_LONG"), itemName, VIP_str);
		}
		if (m_achievementID != string.Empty)
		{
			Achievement achieve = AchievementManager.GetInstance().GetAchievement(m_achievementID);

			if (achieve != null && achieve.IsUnlocked == false)
			{
				return string.Format(GameText.Get("STR_REQUIRESSACHIEVEMENLONG"), itemName, GameText.Get(achieve.Name));
			}
		}

		if (m_special != string.Empty)
		{
			// Uses the special key with _LONG appended, and unlike the short text it adds no
			// colour tag.
			return GameText.Get(m_special + "_LONG");
		}
		// Covers only progress locks, so a def blocked just by its price ends here.
		return "[NOT PROGRESS LOCKED!]";
	}
}
