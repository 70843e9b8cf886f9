/*
 * Each frame, after the base crosshair update, mirrors the player cannon's charges on the ammo
 * bar: max charges set the slot count, current charges set how many are lit.
 */
using UnityEngine;
using UnityEngine.UI;

public class GatlingCrosshair : BaseCrosshair
{
	public ReplicateImage	m_AmmoBar;
	public Image			m_ReloadIndicatorL;
	public Image			m_ReloadIndicatorR;

	override public void Update()
	{
		base.Update();

		//update bullet count
		PlayerCannon cannon = Game.GetInstance().GetPlayer().GetCannon();
		int bulletCount = cannon.GetCooldown().GetNumCharges();
		int bulletMax = cannon.GetCooldown().GetMaxCharges();

		m_AmmoBar.count = bulletMax;
		m_AmmoBar.litCount = bulletCount;
	}
}
