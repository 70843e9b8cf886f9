/*
 * Declares an empty front-end screen type that has no members of its own.
 */
using UnityEngine;

public class UIScreen_SupplyDrops : UIFrontEndScreen
{

}
