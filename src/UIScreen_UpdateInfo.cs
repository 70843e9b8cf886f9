/*
 * Front-end screen type that adds nothing beyond its base class.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScreen_UpdateInfo : UIFrontEndScreen
{
	public UIScreen_UpdateInfo()
	{
	}
}
