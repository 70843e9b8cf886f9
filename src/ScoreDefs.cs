/*
 * Holds the XML-loaded scoring data: per-event score definitions, global scoring parameters and
 * per-challenge-type XP rewards. After deserialization fills ScoreDefList, PostLoad builds an ID
 * dictionary, and Get finds definitions only through that dictionary, so it returns null until
 * PostLoad has run. CalculateMissionStarXP turns the stars newly earned in a mission into XP,
 * using the matching ChallengeXPDef's per-star weights and the mission level's XP scale from the
 * levelling data.
 */
using UnityEngine; 
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System;

[XmlRoot("ScoreDefs")]
public class ScoreDefs : PTXmlResource 
{
	[XmlAttribute("Type")] public string Type { get { return "ScoreDefs"; } set {} }

	[XmlAttribute("ScoringParams")] private ScoreDefParams m_Params;

	private List<ScoreDef> m_scoreDefList = new List<ScoreDef>();
	public List<ScoreDef> ScoreDefList
	{
		get { return m_scoreDefList; }
		set { m_scoreDefList = value; }
	}

	private List<ChallengeXPDef> m_challengeXPDefs = new List<ChallengeXPDef>();
	public List<ChallengeXPDef> ChallengeXPDefs
	{
		get { return m_challengeXPDefs; }
		set { m_challengeXPDefs = value; }
	}

	//XML Serialization requires a public set and get... ugh....
	public ScoreDefParams ScoringParams
	{
		get { return m_Params; }
		set { m_Params = value; }
	}

	/// <summary>
	/// Filled only by PostLoad, so edits to ScoreDefList made afterwards are not reflected here.
	/// </summary>
	private Dictionary<string, ScoreDef > m_scoreDefDict = new Dictionary<string, ScoreDef>();
	

	/// <summary>
	/// Returns null for an unknown ID, and a null id makes TryGetValue throw.
	/// </summary>
	public ScoreDef Get( string id )
	{
		ScoreDef ret = null;

		if( m_scoreDefDict.TryGetValue( id, out ret ) )
		{
			return ret;
		}
		return null;
	}

	public override void PostLoad()
	{
		//Add each ScoreDef to dictionary for easy lookup based on ID
		m_scoreDefDict.Clear();

		// Dictionary.Add throws on a repeated m_ID, so IDs in the XML must be unique.
		for (int i = 0; i < ScoreDefList.Count; i++)
			m_scoreDefDict.Add (ScoreDefList[i].m_ID, ScoreDefList[i]);

	}

	public ScoreDefParams GetScoringParams()
	{
		return m_Params;
	}

	/// <summary>
	/// Only the star tiers crossed in this mission earn XP. Stars held before are totalStars -
	/// newStars, and tier k adds its weight when it was below k before and is reached now. Example:
	/// totalStars 3 and newStars 2 give currentStars 1, so the weights 0.35 + 0.4 = 0.75 apply with
	/// the defaults; with m_xp 100 and a scale of 1.5, baseXP is 150 and the cast truncates 112.5
	/// to 112.
	/// </summary>
	public int CalculateMissionStarXP(EChallengeType type, int newStars, int totalStars, int missionLevel)
	{
		GameDataChallenge challenge = GameData.GetInstance().GetSelectedChallenge();

		//Enemy levelling uses level 1 stats for level 0 missions, so we have to handle that here
		if (missionLevel < 1)
			missionLevel = 1;

		if (challenge.GetSpecialMissionType() == SpecialMissionType.Prologue)
			return 0;

		//find reward XP for type
		for (int j = 0; j < m_challengeXPDefs.Count; j++)
		{
			if (m_challengeXPDefs [j].m_challengeType == type)
			{
				int amount = 0;
				int currentStars = totalStars - newStars;
				float weightedValue = 0.0f;


				// Overkill missions always pay only the first-star weight, whatever star counts
				// were passed in.
				if (challenge.GetSpecialMissionType() == SpecialMissionType.Overkill)
				{
	                currentStars = 0;
					totalStars = 1;
				}

				if (currentStars < 1 && totalStars >= 1)
					weightedValue += m_challengeXPDefs [j].m_star1Weight;

				if (currentStars < 2 && totalStars >= 2)
					weightedValue += m_challengeXPDefs [j].m_star2Weight;

				if (currentStars < 3 && totalStars >= 3)
					weightedValue += m_challengeXPDefs [j].m_star3Weight;

				float missionXPScale = GameData.GetInstance().GetLevellingData().GetEnemyScalingData(missionLevel).fMissionXPScale;

	            float baseXP = m_challengeXPDefs[j].m_xp * missionXPScale;
				amount = (int)(weightedValue * (float)baseXP);
				return amount;

			}
		}

		//otherwise
		return 0;
		

	}
}


public class ScoreDef
{
	[XmlAttribute("ID")] public string m_ID = string.Empty;
	[XmlAttribute("BaseScore")] public int m_baseScore = 0;
	[XmlAttribute("XP")] public int m_xp = 0;
	[XmlAttribute("Stat")] public string m_statID = string.Empty;
	[XmlAttribute("MultiInc")] public float m_multiplierIncrement = 0.0f;
	[XmlAttribute("MultiFreeze")] public float m_multiplierFreezeTime = 0.0f;
	[XmlAttribute("KillTotal")] public bool m_killTotal = false;
	[XmlAttribute("SwiftDeathTime")] public float m_swiftDeathTime = 0.0f;
	
	public ScoreDef() { }
}

public class ScoreDefParams
{
	[XmlAttribute("TimeBonusScale")] public float m_timeBonusScale = 1.0f;
	[XmlAttribute("HealthBonusScale")] public float m_healthBonusScale = 1.0f;
	[XmlAttribute("MultiplierDecayRate")] public float m_multiplierDecayRate = 0.5f;
	[XmlAttribute("MultiplierDecayAccTime")] public float m_multiplierDecayAccTime = 5.0f;
	[XmlAttribute("MultiplierFreezeAfterCutscene")] public float m_multiplierFreezeAfterCutscene = 3.0f;
	[XmlAttribute("SwiftDeathBonusScale")] public float m_swiftDeathBonusScale = 1.0f;
	[XmlAttribute("ExecutionBonusScale")] public float m_executionBonusScale = 1.0f;
	[XmlAttribute("KillBeforeSpawnUnitsBonusScale")] public float m_killBeforeSpawnUnitsBonusScale = 1.0f;
}

public class ChallengeXPDef
{
	[XmlAttribute("XP")] public float m_xp = 0;
	[XmlAttribute("ChallengeType")] public EChallengeType m_challengeType = EChallengeType.Challenge;
	/// <summary>
	/// The default weights sum to 1.0, so earning all three stars from none pays the whole m_xp
	/// times the scale.
	/// </summary>
	[XmlAttribute("Star1")] public float m_star1Weight = 0.25f;
	[XmlAttribute("Star2")] public float m_star2Weight = 0.35f;
	[XmlAttribute("Star3")] public float m_star3Weight = 0.4f;
	
}
