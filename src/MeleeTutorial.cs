/*
 * Melee tutorial that carries the didShowMeleeBarInteractionHint flag for its stages. Aborting
 * also hides the background-with-hole overlay and the tap-on-melee indicator.
 */
using UnityEngine;

public class MeleeTutorial : FB_BaseTutorial
{
	public bool didShowMeleeBarInteractionHint = false;

	public override void OnAbort()
	{
		base.OnAbort();
		TutorialHUD tutHud = Game.GetInstance().GetTutorialHUD();
		tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
		tutHud.ToggleTapOnMeleeIndicator(false);
	}
}
