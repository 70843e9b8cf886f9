/*
 * Keeps default resource paths for the player's cannon, carapace and small gun as private
 * constants.
 */
using UnityEngine;

public class PlayerLoadout
{
	private const string k_strDefaultCannon = "Player/Cannons/BattleCannon_Standard";

	private const string k_strDefaultCarapace = "Player/Carapace/Carapace_Rockets";

	private const string k_strDefaultSmallGun = "Player/SmallGuns/SmallGun_Stubber";

    public PlayerLoadout(Player parent)
    {

    }

    public void EquipPlayer()
    {
	}
}
