/*
 * While the game is not paused, plays the carapace weapon interaction animation in unscaled time.
 * It succeeds once the configured time has passed or once the special weapon cooldown reports
 * fewer charges than its maximum. Firing a carapace weapon jumps the timer to its end, so the next
 * unpaused Process call succeeds.
 */
using UnityEngine;

public class WeaponTutorial_UpdateCarapaceWeaponAnim : PTTutorialStage 
{
	[SerializeField]
	private float m_TimeBeforeFinish = 2.0f;
	
	private float m_timer;
	private TutorialHUD m_tutHud;
	private PlayerCooldown m_cooldown;

	public override void OnEnter()
	{
		base.OnEnter();

		m_timer = 0.0f;

		m_tutHud = Game.GetInstance().GetTutorialHUD();

		PlayerWeaponControl.GetInstance().OnCarapaceWeaponBegin += OnCarapaceWeaponShot;

		m_cooldown = Game.GetInstance().GetPlayer().GetSpecialWeaponCooldown();
	}

	public override bool Process(float fTimeStep) 
	{
		// While the game is paused, neither the timer nor the charge check advances.
		if (!Game.GetInstance().IsPaused())
		{
			float deltaTime = Time.unscaledDeltaTime;
			m_timer += deltaTime;

			// show the animation until timer end
			if (m_timer < m_TimeBeforeFinish)
			{
				m_tutHud.UpdateCarapaceWeaponInteractionAnim(deltaTime);
			}
			else
			{
				OnSucceeded();
			}

			// player needs to shoot a carapace weapon
			if (m_cooldown.GetNumCharges() < m_cooldown.GetMaxCharges())
			{
				OnSucceeded();
			}
		}

		return GetStageIsCompleted();
	}

	public override void OnExit()
	{
		base.OnExit();

		PlayerWeaponControl.GetInstance().OnCarapaceWeaponBegin -= OnCarapaceWeaponShot;
	}

	private void OnCarapaceWeaponShot()
	{
		// end the tutorial
		m_timer = m_TimeBeforeFinish;
	}
}
