using System.Collections.Generic;
using UnityEngine;

public class UIIcons : ScriptableObject
{
    private	const string k_strUIIconsAssetName	= "UIIcons";
    private	const string k_strUIIconsAssetPath	= "Bravadex/UI/UI Prefabs";
    private	const string k_strUIIconsAssetExt	= ".asset";
    private	static UIIcons s_Instance = null;

    // wargear
    #region This is all automatically built before build, please do not edit
    public List<UISpriteInfo>	m_WargearSlot = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_WargearSlotCutout = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_WargearSlotSmall = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_WargearSlotSmallCutout = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_Crates = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_Consumables = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_Currencies = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_Misc = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_WargearSlotLocked = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_WargearAdvisorActions = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_ChallengeRanks = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_RewardBackings = new List<UISpriteInfo>();
    public List<UISpriteInfo>	m_LoyaltyIcons = new List<UISpriteInfo>();
    #endregion

    public Sprite GetWargearIcon(ItemSubType item, bool cutout)
    {
        int index = (int) item;
        if (cutout)
        {
            if (index < 0 || index >= m_WargearSlotCutout.Count)
            {
                return null;
            }
            return m_WargearSlotCutout[index];
        }
        else
        {
            if (index < 0 || index >= m_WargearSlotCutout.Count)
            {
                return null;
            }
            return m_WargearSlot[index];
        }
    }
    public Sprite GetWargearIconSmall(ItemSubType item, bool cutout = false)
    {
        int index = (int)item;
        if (cutout)
        {
            if (index < 0 || index >= m_WargearSlotCutout.Count)
            {
                return null;
            }
            return m_WargearSlotSmallCutout[index];
        }
        else
        {
            if (index < 0 || index >= m_WargearSlotCutout.Count)
            {
                return null;
            }
            return m_WargearSlotSmall[index];
        }
    }

    public Sprite GetItemSlotLockedIcon(EWargearLocked locked)
    {
        return m_WargearSlotLocked[(int)locked];
    }
    public Sprite GetConsumableIcon(EConsumable cons)
    {
        return m_Consumables[(int)cons];
    }
    public Color GetConsumableIconColour(EConsumable cons)
    {
        return m_Consumables[(int)cons].KeyColour;
    }
    public Sprite GetCurrencyIcon(ECurrencyType curr)
    {
        return m_Currencies[(int)curr];
    }
    public Color GetCurrencyIconColour(ECurrencyType curr)
    {
        return m_Currencies[(int)curr].KeyColour;
    }
    public Sprite GetMiscIcon(EMiscUIIcon icon)
    {
        return m_Misc[(int)icon];
    }
    public Color GetMiscIconColour(EMiscUIIcon icon)
    {
        return m_Misc[(int)icon].KeyColour;
    }

    public Sprite GetWargearAdvisorActionIcon(EWargearAdvisorActionIcon icon)
    {
        return m_WargearAdvisorActions[(int)icon];
    }

    public Sprite GetCrateIcon(EUICrateIcon icon)
    {
        return m_Crates[(int)icon];
    }

    public Color GetCrateIconColour(EUICrateIcon icon)
    {
        return m_Crates[(int)icon].KeyColour;
    }

    public Sprite GetRewardBacking(ERewardBackings icon)
    {
        return m_RewardBackings[(int) icon];
    }

    public Sprite GetChallengeRankIcon(EUIChallengeRank icon)
    {
        return GetChallengeRankIcon((int)icon);

    }
    public Sprite GetChallengeRankIcon(int rank)
    {
        return m_ChallengeRanks[rank];
    }

    public Sprite GetLoyaltyIcon(ELoyaltyLevels loyaltyLevel)
    {
        return m_LoyaltyIcons[ (int) loyaltyLevel];
    }


    public static UIIcons GetInstance ()
    {
		if (ReferenceEquals(s_Instance, null))
        {
			s_Instance = Resources.Load(	k_strUIIconsAssetName ) as UIIcons;
			if (ReferenceEquals(s_Instance, null))
            {
				s_Instance = ScriptableObject.CreateInstance<UIIcons>();
			}
		}
		return s_Instance;
	}

    public static void _SetDirty()
    {
#if UNITY_EDITOR
        UnityEditor.EditorUtility.SetDirty(GetInstance());
#endif
    }
}
