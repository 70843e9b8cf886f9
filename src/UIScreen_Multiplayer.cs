/*
 * Front-end screen with no behaviour beyond its base class.
 */
using UnityEngine;

public class UIScreen_Multiplayer : UIFrontEndScreen
{
	public UIScreen_Multiplayer()
	{
	}
}
