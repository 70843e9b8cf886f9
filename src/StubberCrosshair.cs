/*
 * After the base update, fills the ammo image with stubber charges as a fraction of the maximum,
 * so 3 of 4 gives 0.75. It skips the update when the player has no cooldown.
 */
using UnityEngine;
using UnityEngine.UI;

public class StubberCrosshair : BaseCrosshair
{
    [SerializeField]
    public Image m_AmmoIndicator;

    public override void Update()
    {
        base.Update();
        PlayerCooldown pCharges = Game.GetInstance().GetPlayer().GetStubberWeaponCooldown();

        if (pCharges == null)
        {
            return;
        }
        float fNumberOfCharges = pCharges.GetNumCharges();
        float fAmount = fNumberOfCharges / pCharges.GetMaxCharges();

        m_AmmoIndicator.fillAmount = fAmount;
    }

}
