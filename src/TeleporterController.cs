/*
 * Drives a teleporter's effects over the lifetime of its component. On enable it starts the
 * animations and particles, activates objects, opens the portal, shows the shield and starts an
 * optional countdown. When the countdown expires, it kills the listed attackable scenery and
 * closes the portal. On disable it stops the effects and closes the portal as well.
 */
using UnityEngine;

/// <summary>
/// This component is used to turn the teleporter effects off and on, and to revert it back to an inactive state
/// </summary>
public class TeleporterController : MonoBehaviour
{
	public Animation[] m_animationsToPlay;
	public ParticleSystem[] m_particlesToPlay;
	public GameObject[] m_objectsToActivate;
	public GameObject[] m_objectsToDestroy;
	public float m_teleporterLifetime;
	public GameObject m_shield;
	public Animator m_portalAnimController;

	private bool m_startTimer;
	private float m_timeRemaining;

	private void OnEnable()
	{
		// A lifetime of 0 starts no countdown, so the portal stays open until the component is
		// disabled.
		if (m_teleporterLifetime != 0) m_startTimer = true;
		m_timeRemaining = m_teleporterLifetime;

		for (int i = 0; i < m_animationsToPlay.Length; i++)
		{
			Animation animation = m_animationsToPlay[i];
			animation.Play();
		}

		for (int i = 0; i < m_particlesToPlay.Length; i++)
		{
			ParticleSystem system = m_particlesToPlay[i];
			system.Play();
		}

		for (int i = 0; i < m_objectsToActivate.Length; i++)
		{
			GameObject obj = m_objectsToActivate[i];
			obj.SetActive(true);
		}
		m_portalAnimController.SetTrigger(Animator.StringToHash("OpenPortal"));
		if (m_shield != null) m_shield.SetActive(true);
	}

	private void OnDisable()
	{
		for (int i = 0; i < m_animationsToPlay.Length; i++)
		{
			Animation animation = m_animationsToPlay[i];
			animation.Stop();
		}

		for (int i = 0; i < m_particlesToPlay.Length; i++)
		{
			ParticleSystem system = m_particlesToPlay[i];
			system.Stop();
		}

		for (int i = 0; i < m_objectsToActivate.Length; i++)
		{
			GameObject obj = m_objectsToActivate[i];
			obj.SetActive(false);
		}
		// Shutdown also runs on disable, so the shield hides and the portal closes even if the
		// countdown had not expired.
		ShutdownTeleporter();
	}

	private void Update()
	{
		if (m_startTimer)
		{
			// A private copy of the lifetime is consumed, so each enable starts a fresh countdown.
			m_timeRemaining -= Time.deltaTime;
			if (m_timeRemaining <= 0f)
			{
				for (int i = 0; i < m_objectsToDestroy.Length; i++)
				{
					// Only objects that carry an AttackableSceneryItem are killed, each with a
					// null argument; any other listed objects are left alone.
					AttackableSceneryItem attackable = m_objectsToDestroy[i].GetComponent<AttackableSceneryItem>();
					if (attackable != null)
					{
						attackable.OnKilled(null);
					}
				}

				// This clears m_startTimer, so the kill loop runs at most once per enable; the
				// animations and particles keep playing until the component is disabled.
				ShutdownTeleporter();
			}
		}
	}

	private void ShutdownTeleporter()
	{
		m_startTimer = false;
		if (m_shield != null) m_shield.SetActive(false);
		m_portalAnimController.SetTrigger(Animator.StringToHash("ClosePortal"));
	}
}
