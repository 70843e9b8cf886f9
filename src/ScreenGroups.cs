/*
 * Registers the UI screen groups with PTUIScreenManager, each with a group name, a small integer,
 * an array of screen names and a boolean. Only the values 0 to 3 appear as the integer. 0 is used
 * for front-end screens that each sit alone in a group. 1 is used for the front-end core and
 * SectionC groups. 2 covers in-game UI, HUD and tutorial groups. 3 is used for shared elements,
 * the shop, dialogs and notifications. Only the shared-elements back layer passes true, and it is
 * also the only call with an empty screen array. Dialogs and Notifications pass null instead of an
 * array.
 */
using UnityEngine;

using PTUISM = PTUIScreenManager;

public class ScreenGroups
{
	public ScreenGroups()
	{}

    public static  void Register()
    {
        // Each group in this block holds exactly one screen and passes 0 and false. Group names
        // follow their screen names except Loyalty, which holds LoyaltyReward, and Advert, which
        // holds GWAdvert.
        PTUISM.RegisterScreenGroup("UIScreenGroup_ViewKnight", 0, new string[] { "ViewKnight" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_KnightPhoto", 0, new string[] { "KnightPhoto" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Profile", 0, new string[] { "Profile" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Settings", 0, new string[] { "Settings" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Quests", 0, new string[] { "Quests" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Customise", 0, new string[] { "Customise" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_EventDetails", 0, new string[] { "EventDetails" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_EnterName", 0, new string[] { "EnterName" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_VIP", 0, new string[] { "VIP" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_SupplyRun", 0, new string[] { "SupplyRun" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Wargear", 0, new string[] { "Wargear" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Crafting", 0, new string[] { "Crafting" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_SocialLogin", 0, new string[] { "SocialLogin" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_KnightProfile", 0, new string[] { "KnightProfile" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_DevMenu", 0, new string[] { "DevMenu" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_DevMissions", 0, new string[] { "DevMissions" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_DevLoot", 0, new string[] { "DevLoot" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Credits", 0, new string[] { "Credits" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Codex", 0, new string[] { "Codex" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Loyalty", 0, new string[] { "LoyaltyReward" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_Advert", 0, new string[] { "GWAdvert" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_EventsOverview", 0, new string[] { "EventsOverview" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_EventRewards", 0, new string[] { "EventRewards" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_UpdateInfo", 0, new string[] { "UpdateInfo" }, false);

        // SharedElements and its back layer both use 3. The back layer differs only by its empty
        // array and the true flag.
        PTUISM.RegisterScreenGroup("UIScreenGroup_SharedElements", 3, new string[] { "OpenSalvage" }, false);
        PTUISM.RegisterScreenGroup("UIScreenGroup_SharedElements_BackLayer", 3, new string[] { }, true);

        // The shop is the only group at 3 that holds more than one screen.
        PTUISM.RegisterScreenGroup("UIScreenGroup_Shop", 3, new string[] { "Shop", "ShopPackDetails" }, false);

        // FE_SectionB
        PTUISM.RegisterScreenGroup("UIScreenGroup_FE_Core", 1, new string[] { "Home", "CampaignMap", "MissionDetails" }, false);

        // InGamUI
        PTUISM.RegisterScreenGroup("UIScreenGroup_InGameUI_PeriodicChallenge", 2, new string[] { "PeriodicChallengePauseMenu", "PeriodicChallengeResultsScreen", "PeriodicChallengeFailureScreen" }, false);

        // FE_SectionC
        PTUISM.RegisterScreenGroup("UIScreenGroup_FE_SectionC", 1, new string[] { "Deal", "SupplyDrops" }, false);

        // In game UI screens
        PTUISM.RegisterScreenGroup("UIScreenGroup_InGameUI", 2, new string[] { "PreMission", "PauseMenu", "ResultsScreen", "PatrolResultsScreen", "FailureScreen", "LevelUp" }, false);

        // Dialogs
        PTUISM.RegisterScreenGroup("UIScreenGroup_Dialogs", 3, null, false);
        // Dialogs and Notifications pass null rather than the empty array the back layer uses.
        PTUISM.RegisterScreenGroup("UIScreenGroup_Notifications", 3, null, false);

        // HUD
        PTUISM.RegisterScreenGroup("UIScreenGroup_HUD", 2, new string[] { "HUD" }, false);
        // The HUD and the tutorial HUD are registered as separate groups, both at 2.
        PTUISM.RegisterScreenGroup("UIScreenGroup_TutorialHUD", 2, new string[] { "TutorialHUD" }, false);

        // Tutorial
        PTUISM.RegisterScreenGroup("UIScreenGroup_Tutorial", 2, new string[] { "Tutorial_WeaponDefault", "Tutorial_WeaponCannon", "Tutorial_WeaponCarapace", "Tutorial_Shield" }, false);
    }
}
