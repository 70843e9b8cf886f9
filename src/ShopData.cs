/*
 * Describes premium supply crates as read from an XML resource. SupplyDropsData keeps one shared
 * instance: Init finds it by name in PTXmlResources and casts it, and Get returns that instance,
 * or null if Init has not run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;


public class PremiumCrate
{
    public ECurrencyType CurrencyType = ECurrencyType.Hard;
    public List<PremiumCrateRewardTemplate> RewardTemplates = null;
    public string RandomItemsRewardSetID = null;
    public string GuaranteedItemsRewardSetID = null;
    public string UnlockAt;
    public string ImageReference;
    public List<PremiumPack> PremiumPacks = null;
    public ItemQuality ItemQuality;
    public int NumberRewards = 0;
    public int ID;
    public bool IsFree = false;
}

public class PremiumPack
{
    public int Cost = 0;
    public int NumberRewardsMultiplier = 1;
}

public class PremiumCrateRewardTemplate
{
    public List<string> ItemTiers = null;
}

public class SupplyDropsData : PTXmlResource
{
    private static SupplyDropsData s_data;

    [XmlAttribute("Type")] public string Type { get { return "SupplyDropsData"; } set { } }

    public List<PremiumCrate> PremiumCrates;

	/// <summary>
	/// Does no loading itself, so callers need Init first.
	/// </summary>
	public static SupplyDropsData  Get()
	{
		return s_data;
	}
	
	public static void Init()
	{
        s_data = (SupplyDropsData)PTXmlResources.Instance.Find("SupplyDropsData");
	}
}
