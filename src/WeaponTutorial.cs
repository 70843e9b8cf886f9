/*
 * Declares an FB_BaseTutorial subclass that adds no members of its own.
 */
using UnityEngine;

public class WeaponTutorial : FB_BaseTutorial
{
}
