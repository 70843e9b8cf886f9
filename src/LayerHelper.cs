using UnityEngine;

/// <summary>
/// The game's physics layers, looked up by name in the project's layer settings, and the masks
/// each kind of ray or shot tests against. A name the settings lack gives -1 as a layer and adds
/// nothing to a mask.
/// </summary>
public static class LayerHelper
{
	private const string k_sDefault = "Default";
	private const string k_sIgnoreRaycast = "Ignore Raycast";
	private const string k_sPlayer = "Player";
	private const string k_sShield = "Shield";
	private const string k_sScenery = "Scenery";
	private const string k_sCorpse = "Corpse";
	private const string k_sStaticEnv = "StaticEnv";
	private const string k_sWeaponSelect = "WeaponSelect";
	private const string k_sHUD = "HUD";
	private const string k_sSmallHumanoid = "Hitbox - SmallHumanoid";
	private const string k_sFriendlySmallHumanoid = "Hitbox - FriendlySmallHumanoid";
	private const string k_sVehicle = "Hitbox - Vehicle";
	private const string k_sFriendlyVehicle = "Hitbox - FriendlyVehicle";

	public static int GetDefaultLayer()			{ return LayerMask.NameToLayer(k_sDefault); }
	public static int GetIgnoreRaycastLayer()	{ return LayerMask.NameToLayer(k_sIgnoreRaycast); }
	public static int GetPlayerLayer()			{ return LayerMask.NameToLayer(k_sPlayer); }
	public static int GetShieldLayer()			{ return LayerMask.NameToLayer(k_sShield); }
	public static int GetSceneryLayer()			{ return LayerMask.NameToLayer(k_sScenery); }
	public static int GetCorpseLayer()			{ return LayerMask.NameToLayer(k_sCorpse); }
	public static int GetWeaponSelectLayer()	{ return LayerMask.NameToLayer(k_sWeaponSelect); }

	/// <summary>
	/// The ground: what units align to and loot drops onto.
	/// </summary>
	public static int TerrainAlignmentLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv);
	}

	public static int StaticEnvLayerMask()
	{
		return LayerMask.GetMask(k_sStaticEnv);
	}

	/// <summary>
	/// Surfaces decals are put on.
	/// </summary>
	public static int DecalLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery);
	}

	public static int HUDLayerMask()
	{
		return LayerMask.GetMask(k_sHUD);
	}

	/// <summary>
	/// What the aiming ray from the camera stops on: enemies, scenery and the world.
	/// </summary>
	public static int AimingLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery, k_sSmallHumanoid, k_sVehicle);
	}

	/// <summary>
	/// What the player's shots hit: enemies, scenery and the world.
	/// </summary>
	public static int PlayerShotLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery, k_sSmallHumanoid, k_sVehicle);
	}

	/// <summary>
	/// What shots at enemies hit: enemies, scenery and the world.
	/// </summary>
	public static int EnemyShotLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery, k_sSmallHumanoid, k_sVehicle);
	}

	/// <summary>
	/// What shots at the player's side hit: the player, the shield, friendly units, scenery and
	/// the world.
	/// </summary>
	private static int FriendlyShotLayerMask()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery, k_sPlayer, k_sShield, k_sFriendlySmallHumanoid, k_sFriendlyVehicle);
	}

	public static int FriendlyAndEnemyShotMask()
	{
		return FriendlyShotLayerMask() | EnemyShotLayerMask();
	}

	/// <summary>
	/// The player's attacks hit the enemy side, enemy attacks the player's side, and anything else
	/// hits both.
	/// </summary>
	public static int GetLayerMaskForAttack(AttackSource eSource)
	{
		switch (eSource)
		{
			case AttackSource.Player:
				return PlayerShotLayerMask();
			case AttackSource.Enemy:
				return FriendlyShotLayerMask();
			default:
				return FriendlyAndEnemyShotMask();
		}
	}

	/// <summary>
	/// What blocks an enemy's line of sight to its target: the world and solid scenery.
	/// </summary>
	public static int GetLayerMaskForEnemyShotLOSTest()
	{
		return LayerMask.GetMask(k_sDefault, k_sStaticEnv, k_sScenery);
	}
}
