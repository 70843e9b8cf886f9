/*
 * Field-only data classes that group tuning values by area. None has methods or field
 * initializers, so every value, array and list comes from whatever fills them, and collections
 * stay null until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Two integer fields; CurrF below has the same shape with floats.
/// </summary>
public class Curr
{
	public int H;
	public int S;
}

public class CurrF
{
	public float H;
	public float S;
}

public class CS
{
	public int FL;
	public bool VIP;
}

/// <summary>
/// Pairs a Band value with its Mult; CBV holds an array of these.
/// </summary>
public class CPen
{
   public float Band;
   public float Mult;
}

/// <summary>
/// Mixes many float arrays with scalar values. Array lengths are not checked here, so any code that
/// indexes them depends on the data supplying enough entries.
/// </summary>
public class CBV
{
	public float[] Mods;
	public float[] CostMods;
	public float[] QPs;
	public float[] QTs;
	public float[] IQCs;
	public CPen[] CPens;
	public float CPenMult;
	public float QRampPen;
	public int CBT;
	public float[] SCG;
	public float[] HCG;
	public CurrF TM;
	public CurrF[] QCMs;
	public CurrF[] QTMs;
	public int HT;
	public int HCI;
	public float HCF; 
	public float SB;
    public int MinLMin;
    public int MaxLMax;
    public float[] UM;
}

/// <summary>
/// Drop scales are split by mission kind and by first clear versus replay, and the pity timer is
/// given as a minimum and a maximum.
/// </summary>
public class LootParams
{
	public float DropScale_Global;
	public float DropScale_Story_FirstTime;
	public float DropScale_Story_Replay;
	public float DropScale_Challenge_FirstTime;
	public float DropScale_Challenge_Replay;
	public float DropScale_Patrol;
	public float DropScale_Daily;

	public float PityTimerMin;
	public float PityTimerMax;

	public float [] NamedItemChance;
}

public class SI
{
	public float MH;
	public float RAMINH;
	public float RAMAXH;
	public float MaxIntegrityToUseAdvertRepair;
	public float TFP;
	public float LM;
	public float RCPPP;
	public int RCMin;
	public float RTPPP;
}

public class CNS
{
    public float XPMUL;
    public float CURMUL;
    public float LOOTRATEMUL;
    public float LOOTQUALBIAS;
    public float DMGMUL;
    public float HPMUL;
}

/// <summary>
/// Colour uses UnityEngine.Color, which is why this file imports UnityEngine.
/// </summary>
public class VIPBen
{
	public int UnlockAt;
	public float LDQ;
	public float CuRe;
	public float RR;
	public float CrSp;
	public int PInc;
	public float PReg;
	public Color Colour;
	public bool LoyaltyCrates;
	
}

/// <summary>
/// Per-rank values sit in separate lists and arrays, and nothing here ties their lengths together.
/// Chapters 1 to 7 each have their own two-mid-section chance, and one field covers chapter 8
/// onward.
/// </summary>
public class Patrols
{
	public List<int> PointsForRank;
	public List<float> SoftCurrencyMult;
	public List<int> BonusHealthPercentage;
	public List<int> BonusKillsPercentage;
	public List<float> BonusTimeDiffPercentage;
    public int[] EnemyLevel;
    public float[] EnemyPatrolDamageModifier;
    public string[] EnemyPatrolDamageModifierLevelCompleted;
	public int RechargeTime;
	public int RechargeCost;
	public int ThreatMultiplier;
	public float ThreatBandMultiplier;
	public int PatrolSoftCurrencyRewardLevelOffset;
	public int InitialPatrolSoftCurrencyRewardLevelOffset;
	public int PatrolBonusItemRewardLevelOffset;
	public int InitialPatrolBonusItemRewardLevelOffset;
	public int InitialPatrolEnemyLevel;
	public int AmountOfInitialPatrols;
	public float TwoMidSectionCountChanceChapter1;
	public float TwoMidSectionCountChanceChapter2;
	public float TwoMidSectionCountChanceChapter3;
	public float TwoMidSectionCountChanceChapter4;
	public float TwoMidSectionCountChanceChapter5;
	public float TwoMidSectionCountChanceChapter6;
	public float TwoMidSectionCountChanceChapter7;
	public float TwoMidSectionCountChanceChapter8Plus;
	public string FirstProgressionPatrolSlotLevelID;
	public string SecondProgressionPatrolSlotLevelID;
}

/// <summary>
/// Some limits here are strings and others are ints, so each must be read by the code that uses it
/// with the matching type.
/// </summary>
public class Tutorials
{
	public int DynamicShieldConcecutiveBlockFailCount;
	public float DynamicShieldTutorialDisplayTime;
	public string DynamicShieldSpawnLevelCap;
	public int DynamicShieldMaxPlayerLevel;
	public int DynamicShieldMaxShieldBlocks;
	public string DynamicCarapaceWeaponAllowFromLvlCompleted;
	public string DynamicMeleeSpawnLevelCap;
	public string CutsceneAndMeleeWeaponLockoutInfoLevelCap;
	public string StopShowingAmmoHintLevel;
}
		
/// <summary>
/// Int limits by named tier plus a scrap count; nothing here enforces an order between the tiers.
/// </summary>
public class InventoryLimits
{
	public int Low;
	public int Mid;	
	public int Hard;	
	public int SuperHard;	
	public int UltraHard;	
	public int NumToScrap;
}	

/// <summary>
/// The minimum looted quality is stored as a string, not as an ItemQuality value.
/// </summary>
public class ReviewGame
{
	public int AskToReviewMaxCount;
	public int AskToReviewMinMissionCountSinceLast;
	public int AskToReviewMaxReviveTokensUsed;
	public string AskToReviewMinQualityItemLooted;
	public int MaxShowCountWithoutNeverOption;
}	

public class SocialValues
{
	public int MaxRewardedFBInvite;
	public int HardCurrencyPerRewardedFBInvite;
}

public class FailureTips
{
	public int OutOfAmmoCount;
	public float EnemiesHealthPercentage;
	public int EnemiesHealthPercentageUnitCount;
}

public class AnalyticsCV
{
	public int MinutesUntilNewSessionAfterResume;
}

public class NotificationSnds
{
	public string TestNotif;
	public string SupplyRun;
	public string Hour48Notif;
	public string OneWeekNotif;
	public string KnightRepairNotif;
	public string PatrolAvailableNotif;
	public string ForgingDoneNotif;
	public string DailyRewardDue;
}

/// <summary>
/// FailPercentages is a plain array with no length rule here.
/// </summary>
public class MeleeSequenceValues
{
	public float[] FailPercentages;
}
