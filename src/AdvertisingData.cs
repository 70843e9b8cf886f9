/*
 * Holds advertising tuning values read as an XML resource; Init caches the instance found under
 * its type name and Get returns it.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class AdvertisingData : PTXmlResource
{
	// Variables
	public int RandomBlessingsPerMission;
	public float RestoreIntegrityPercentage;
	public int RestoreIntegrityHours;
	public int PatrolsPerDay;
	public int ReviveAmount;
	public int ReviveHours;
	public int FreeSoftCurrencyHours;

	// Holder
	static AdvertisingData s_data;

	// Functions
	static public AdvertisingData Get()
	{
		// Null until Init has run.
		return s_data;
	}

	new static public void Init()
	{
		s_data = (AdvertisingData)PTXmlResources.Instance.Find( "AdvertisingData" );
	}

	// XMLSerializer functions
	[XmlAttribute("Type")]
	public string Type
	{
		get { return "AdvertisingData"; }
		// The setter ignores its input, so the name stays fixed.
		set { }
	}
}
