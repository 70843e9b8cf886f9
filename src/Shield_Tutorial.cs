/*
 * Declares an FB_BaseTutorial subclass that adds no members of its own.
 */
using UnityEngine;

public class Shield_Tutorial : FB_BaseTutorial
{
}
