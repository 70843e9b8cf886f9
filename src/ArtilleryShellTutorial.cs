/*
 * Two tutorial stages that hand a fired shell from one to the next through the parent tutorial's
 * Projectile field. FindProjectile listens for the tank's main weapon to fire and stores the shell
 * it reports. ShowBlockInfo then freezes time and frames that shell with a holed background and an
 * info dialog. It resumes only when the weapon is pressed inside the focus circle, so it must run
 * after FindProjectile has succeeded.
 */
using UnityEngine;

public class ArtilleryShellTutorial : FB_BaseTutorial
{
    /// <summary>
    /// Filled by FindProjectile on success; ShowBlockInfo reads its position on entry, so it must
    /// be non-null by then.
    /// </summary>
    public Projectile Projectile = null; 
}

public class ArtilleryShellTutorial_FindProjectile : PTTutorialStage
{
    private Projectile m_projectile = null;
    private bool m_bProjectileShot = false;

    public override void OnEnter()
    {
        base.OnEnter();

        if(((FB_BaseTutorial)m_parentTutorial).AttackableObject != null)
            ((AttackableBurstaTank)((FB_BaseTutorial)m_parentTutorial).AttackableObject).GetMainWeapon().OnProjectileShot += OnShootShell;

        m_bProjectileShot = false;
    }

    public override bool Process(float fTimeStep)
    {
        if(m_bProjectileShot && m_projectile != null)
        {
            ((ArtilleryShellTutorial)m_parentTutorial).Projectile = m_projectile;
            OnSucceeded();
        }
        else if(m_bProjectileShot)
        {
            OnFailed();
        }

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    private void OnShootShell(Projectile artilleryShell)
    {
        m_bProjectileShot = true;
        m_projectile = artilleryShell;
    }
}

public class ArtilleryShellTutorial_ShowBlockInfo : PTTutorialStage
{
    [SerializeField]
    private string          m_infoStringID = string.Empty;
    private TutorialHUD     m_tutHud = null;
    private bool            m_bWeaponPressToResume = false;

    public override void OnEnter()
    {
        base.OnEnter();

        // Time is frozen until OnExit restores it to 1.
        Time.timeScale = 0f;
        m_bWeaponPressToResume = false;
        PlayerWeaponControl.GetInstance().m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = true;
        Game.GetInstance().GetPlayer().OnWeaponPress += OnWeaponPressed;

        m_tutHud = Game.GetInstance().GetTutorialHUD();
        Vector2 screenPos = Game.GetInstance().GetCameraManager().GetMainCamera().WorldToScreenPoint(((ArtilleryShellTutorial)m_parentTutorial).Projectile.transform.position);
        m_tutHud.ToggleBackgroundWithHole(true, screenPos, ETutorialBackgroundHoleScale.Big );
        m_tutHud.ToggleInfoDialogOverTarget(true, screenPos, m_infoStringID);
        // Lets TutorialScreenManager.CheckInputIsInsideFocusCircle measure presses against this
        // shell's screen position.
        TutorialScreenManager.GetInstance().SetTargetHolePos( screenPos );
    }

    public override bool Process(float fTimeStep)
    {
        if(m_bWeaponPressToResume)
            OnSucceeded();

        return GetStageIsCompleted();
    }

    public override void OnExit()
    {
        base.OnExit();

        m_tutHud.ToggleBackgroundWithHole(false, Vector2.zero, ETutorialBackgroundHoleScale.Big);
        m_tutHud.ToggleInfoDialogOverTarget(false, Vector2.zero, string.Empty);
        Game.GetInstance().GetPlayer().OnWeaponPress -= OnWeaponPressed;
        PlayerWeaponControl.GetInstance().m_defaultWeaponInputOnlyAllowedInsideLargeFocusCircle = false;
        Time.timeScale = 1.0f;
    }

    public void OnWeaponPressed( bool insideLargeFocusCircle )
    {
        // Presses outside the circle are ignored, so the game stays paused.
        if(insideLargeFocusCircle)
            m_bWeaponPressToResume = true;
    }
}
