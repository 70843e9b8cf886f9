/*
 * Drives one consumable panel. Refresh reads the consumable of m_consumableType from GameData and
 * sets the count, name, plus box, blessing icons and panel sprite; the stored toggle counts only
 * while stock is above zero. RefreshIfNeeded re-runs Refresh only when the count changed. The two
 * trigger methods start sparkle or smoke effects and set timers that Update turns into an icon
 * scale animation driven by RealTime.deltaTime.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UIConsumablePanel : MonoBehaviour
{
	private const float		k_fConsumedAnimDuration	= 0.45f;
	private const float		k_fIconBounceAmount		= 0.2f;

	public EConsumable		m_consumableType;
	public PTUIScreenButton	m_button;
	public TextMeshProUGUI	m_counter;
	public TextMeshProUGUI	m_nameLabel;
	public UnityEngine.UI.Image	m_panel;
	public Sprite			m_panelSpriteInactive;
	public Sprite			m_panelSpriteActive;
	public GameObject		m_plus;
	public UnityEngine.UI.Image m_plusBox;
	public UnityEngine.UI.Image m_activeBlessing;
	public UnityEngine.UI.Image m_inactiveBlessing;
	public PTPauseFriendlyParticleSystem	m_sparkles;
	public PTPauseFriendlyParticleSystem	m_smoke;
	public GameObject		m_iconBounceRoot;
	public Color			m_availableColor;
	public Color			m_inactiveColor;

	private GameDataConsumable		m_consumable;
	private bool					m_toggledOn;
	/// <summary>
	/// Whether the activation effect has played; set here or from outside through
	/// SetPreviouslyActive so the sparkles play once per activation.
	/// </summary>
	private bool					m_previouslyActive;
	private int						m_count;
	private float					m_bounceTimer;
	private bool					m_consumed;
	/// <summary>
	/// Counts down from 1 to 0 over the consumed animation.
	/// </summary>
	private float					m_consumedTimer = 1;


	public void Refresh()
	{
		m_consumable = GameData.GetInstance().GetConsumables().Get(m_consumableType);
		int		count = m_consumable.GetCount();
		m_count = count;
		m_toggledOn = false;
		m_consumed = false;
		m_consumedTimer = 1;

		m_nameLabel.text = GameText.Get(m_consumable.GetNameStringId());

		// With no stock the panel always shows as off, whatever the stored toggle says.
		if (count > 0)
		{
			m_toggledOn = m_consumable.IsToggledOn();
		}

		if (count > 0)
		{
			m_plusBox.color = m_availableColor;
			m_plus.SetActive(false);
			m_counter.enabled = true;
			m_counter.text = m_consumable.GetCount().ToString();
		}
		else
		{
			m_plusBox.color = m_inactiveColor;
			m_plus.SetActive(true);
			m_counter.enabled = false;
		}
		m_activeBlessing.gameObject.SetActive(m_toggledOn);
		m_inactiveBlessing.gameObject.SetActive(!m_toggledOn);

		if (!m_toggledOn)
		{
			m_panel.sprite = m_panelSpriteInactive;
		}
		else
		{
			m_panel.sprite = m_panelSpriteActive;
		}
	}

	void Update()
	{
		// The bounce timer falls from 1 to 0 in about a third of a second; sin(pi * t) peaks at t
		// = 0.5, so the scale rises to 1.2 and back to 1.
		m_bounceTimer = Mathf.Max(0.0f, m_bounceTimer - RealTime.deltaTime * 3.0f);
		float scale = 1.0f + Mathf.Sin(Mathf.PI * m_bounceTimer) * k_fIconBounceAmount;
		if (m_consumed)
		{
			// Over 0.45 s the timer drops from 1 to 0; the factor t + 0.2 * sin(pi * t) is 1 at
			// the start, 0.7 at t = 0.5 and 0 at the end, so the icon shrinks away.
			m_consumedTimer = Mathf.Max(0.0f, m_consumedTimer - RealTime.deltaTime / k_fConsumedAnimDuration);
			scale *= m_consumedTimer + Mathf.Sin(Mathf.PI * m_consumedTimer) * k_fIconBounceAmount;
		}

		this.m_iconBounceRoot.transform.localScale = new Vector3(scale, scale, scale);
	}

	public void RefreshIfNeeded()
	{
		m_consumable = GameData.GetInstance().GetConsumables().Get(m_consumableType);
		int		count = m_consumable.GetCount();
		// Only a count change triggers Refresh; a toggle change with the same count is not picked
		// up here.
		if (count != m_count)
		{
			Refresh();
		}
	}

	public void IconTapped()
	{
		PTAudio.GetInstance().PlayUIButtonSound(PTAudio.EUIButtonAudio.Nav);
		UIScreen_PreMission.GetInstance().GoToShop(m_consumableType);
	}

	public bool TriggerActivateFXIfNeeded()
	{
		if (m_toggledOn && !m_previouslyActive)
		{
			m_previouslyActive = true;
			m_sparkles.Play();
			m_bounceTimer = 1.0f;
			return true;
		}

		return false;
	}

	public void SetPreviouslyActive(bool prevActive)
	{
		m_previouslyActive = prevActive;
	}

	public void SetInteractible(bool enable)
	{
		m_button.SetInteractable(enable);
	}

	public bool TriggerConsumeBlessingAnimIfNeeded()
	{
		if (m_toggledOn)
		{
			// Refresh clears m_consumed and the timer and may turn the toggle off, so the blessing
			// icons are forced on and the consumed flag is set only afterwards, starting the
			// shrink.
			Refresh();
			m_activeBlessing.gameObject.SetActive(true);
			m_inactiveBlessing.gameObject.SetActive(false);
			m_consumed = true;
			m_smoke.Play();
			return true;
		}

		return false;
	}
}
