using System.Collections.Generic;

/// <summary>
/// Where the wargear and crafting tutorials stand. An intervention raises a tutorial's flag when it
/// shows (SetFlagOnDisplay) and drops it when it completes (ClearFlagOnComplete): a tutorial is
/// active while its flag is up. Crafting's tutorial is complete once full crafting is available
/// (its intervention done or the feature unlocked) and it isn't running; the others are complete
/// unless running. UpdateTutorialFlags refreshes what the Is...Complete checks report.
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
	private static bool s_craftingComplete;
	private static bool s_craftingCollectComplete;
	private static bool s_wargearDragEquipComplete;
	private static bool s_wargearDetailEquipComplete;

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
		s_upToDate = false;
	}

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
		s_craftingComplete = GameDataUnlocking.IsFullCraftingAvailable() && !IsTutorialFlagActive( k_craftingFlag );
		s_craftingCollectComplete = !IsTutorialFlagActive( k_craftingCollectFlag );
		s_wargearDragEquipComplete = !IsTutorialFlagActive( k_wargearDragEquipFlag );
		s_wargearDetailEquipComplete = !IsTutorialFlagActive( k_wargearDetailEquipFlag );
		s_upToDate = true;
	}

	public static bool IsCraftingTutorialComplete()
	{
		UpdateIfNeeded();
		return s_craftingComplete;
	}

	public static bool IsCraftingCollectTutorialComplete()
	{
		UpdateIfNeeded();
		return s_craftingCollectComplete;
	}

	public static bool IsWargearDragEquipTutorialComplete()
	{
		UpdateIfNeeded();
		return s_wargearDragEquipComplete;
	}

	public static bool IsWargearDetailEquipTutorialComplete()
	{
		UpdateIfNeeded();
		return s_wargearDetailEquipComplete;
	}

	private static void UpdateIfNeeded()
	{
		if ( !s_upToDate )
		{
			UpdateTutorialFlags();
		}
	}
}
