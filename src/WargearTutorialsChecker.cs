using System.Collections.Generic;

/// <summary>
/// Where the wargear and crafting tutorials stand. An intervention raises a tutorial's flag when it
/// shows (SetFlagOnDisplay) and drops it when it completes (ClearFlagOnComplete): a tutorial is
/// active while its flag is up. Crafting's tutorial is complete once full crafting is available
/// (its intervention done or the feature unlocked) and it isn't running, as UpdateTutorialFlags
/// last found; the others are complete unless running.
/// </summary>
public static class WargearTutorialsChecker
{
	public const string k_craftingFlag = "CraftingTutorial";
	public const string k_craftingCollectFlag = "CraftingCollectTutorial";
	public const string k_supplyDropFlag = "SupplyDropTutorial";
	public const string k_wargearDragEquipFlag = "WargearDragEquipTutorial";
	public const string k_wargearDetailEquipFlag = "WargearDetailEquipTutorial";

	private static HashSet<string> s_activeFlags = new HashSet<string>();

	private static bool s_upToDate = false;
	private static bool s_fullCraftingAvailable;

	public static bool IsCraftingTutorialActive
	{
		get { return IsTutorialFlagActive( k_craftingFlag ); }
	}

	public static bool IsSupplyDropTutorialActive
	{
		get { return IsTutorialFlagActive( k_supplyDropFlag ); }
	}

	public static bool IsDetailEquipTutorialActive
	{
		get { return IsTutorialFlagActive( k_wargearDetailEquipFlag ); }
	}

	public static void SetTutorialFlag( string flag )
	{
		s_activeFlags.Add( flag );
	}

	/// <summary>
	/// The tutorial finished: what it unlocked is looked at again.
	/// </summary>
	public static void ClearTutorialFlag( string flag )
	{
		s_activeFlags.Remove( flag );
		s_upToDate = false;
	}

	public static bool IsTutorialFlagActive( string flag )
	{
		return s_activeFlags.Contains( flag );
	}

	public static void UpdateTutorialFlags()
	{
		s_fullCraftingAvailable = GameDataUnlocking.IsFullCraftingAvailable();
		s_upToDate = true;
	}

	public static bool IsCraftingTutorialComplete()
	{
		if ( !s_upToDate )
		{
			UpdateTutorialFlags();
		}
		return s_fullCraftingAvailable && !IsTutorialFlagActive( k_craftingFlag );
	}

	public static bool IsCraftingCollectTutorialComplete()
	{
		return !IsTutorialFlagActive( k_craftingCollectFlag );
	}

	public static bool IsWargearDragEquipTutorialComplete()
	{
		return !IsTutorialFlagActive( k_wargearDragEquipFlag );
	}

	public static bool IsWargearDetailEquipTutorialComplete()
	{
		return !IsTutorialFlagActive( k_wargearDetailEquipFlag );
	}
}
