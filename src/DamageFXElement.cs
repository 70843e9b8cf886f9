/*
 * One damage effect inside a DamageFX hierarchy. Once HP falls to its threshold it activates,
 * moves to a random preset local pose, and plays its particles, audio and an optional light flash,
 * optionally repeating at random intervals. Init collects the components and leaves the object
 * inactive; DamageFX calls CheckForActivation on each hit and Stop at zero HP.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A local position, rotation and scale preset that Trigger applies to the effect's transform.
/// </summary>
[System.Serializable]
public class DamageFXPosition
{
	public Vector3 pos;
	public Quaternion rot;
	public Vector3 scale;

	public DamageFXPosition(Vector3 pos, Quaternion rot, Vector3 scale)
	{
		this.pos = pos;
		this.rot = rot;
		this.scale = scale;
	}
}

public class DamageFXElement : MonoBehaviour
{
	/// <summary>
	/// The effect activates when the HP fraction is at or below this value; 0.85 means after losing
	/// 15%.
	/// </summary>
	public float HPThreshold = 0.85f;
	public Gradient LightFlashGradient = new Gradient();
	public float LightFlashDuration = 0.1f;
	/// <summary>
	/// If RetriggerMin is above zero, each trigger schedules the next one after a random time
	/// between RetriggerMin and RetriggerMax seconds.
	/// </summary>
	public float RetriggerMin;
	public float RetriggerMax;

	[SerializeField] List<DamageFXPosition> Positions = new List<DamageFXPosition>();

	List<ParticleSystem> m_particleSystems = new List<ParticleSystem>();
	List<AudioSource> m_audioSources = new List<AudioSource>();
	PTPointLight m_light = null;
	bool m_active;

	float m_retriggerTimer;
	/// <summary>
	/// Counts from 1 down to 0 over LightFlashDuration seconds and is used, inverted, as the
	/// gradient position.
	/// </summary>
	float m_flashTimer;

	[HideInInspector] public int CurrentPositionIdx;

	public void Init()
	{
		gameObject.SetActive(false);
		m_active = false;

		m_particleSystems.Clear();
		m_audioSources.Clear();

		m_light = GetComponent<PTPointLight>();

		FindComponentsRecursive(transform);

		Stop();
	}

	private void FindComponentsRecursive(Transform t)
	{
		ParticleSystem particleSystem = t.GetComponent<ParticleSystem>();
		if (particleSystem != null)
		{
			m_particleSystems.Add(particleSystem);
		}

		AudioSource audioSource = t.GetComponent<AudioSource>();
		if (audioSource != null)
		{
			m_audioSources.Add(audioSource);
		}

		for (int i = 0; i < t.childCount; i++)
		{
			FindComponentsRecursive(t.GetChild(i));
		}
	}

	public void Update()
	{
		if (m_active)
		{
			// Retrigger
			if (m_retriggerTimer > 0f)
			{
				m_retriggerTimer -= Time.deltaTime;
				if (m_retriggerTimer <= 0f)
				{
					Trigger();
				}
			}

			// Flash test
			if (m_flashTimer > 0f)
			{
				// Dividing by the duration normalises the timer: with a 0.1 s duration and a 0.02
				// s frame it drops by 0.2, and the gradient is sampled at 1 minus the timer.
				m_flashTimer -= Time.deltaTime / LightFlashDuration;
				m_light.LightData.color = LightFlashGradient.Evaluate(1f - m_flashTimer);
				if (m_flashTimer <= 0f)
				{
					m_light.enabled = false;
				}
			}
		}
	}

	public void CheckForActivation(float fHPPercentage)
	{
		// Activation happens once; later calls are ignored while the element stays active.
		if (!m_active && fHPPercentage <= HPThreshold)
		{
			m_active = true;
			gameObject.SetActive(true);
			Trigger();
		}
	}

	private void Trigger()
	{
		// Positions needs at least one entry; the int overload of Random.Range excludes its upper
		// bound, so the index is always in range.
		CurrentPositionIdx = Random.Range(0, Positions.Count);
		DamageFXPosition pos = Positions[CurrentPositionIdx];
		transform.localPosition = pos.pos;
		transform.localRotation = pos.rot;
		transform.localScale = pos.scale;

		for (int i = 0; i < m_particleSystems.Count; i++)
		{
			m_particleSystems[i].Play();
		}

		for (int i = 0; i < m_audioSources.Count; i++)
		{
			m_audioSources[i].Play();
		}

		if (m_light != null)
		{
			m_light.LightData.color = LightFlashGradient.Evaluate(0);
			m_flashTimer = 1f;
			m_light.enabled = true;
		}

		if (RetriggerMin > 0f)
		{
			m_retriggerTimer = Random.Range(RetriggerMin, RetriggerMax);
		}
	}

	public void Stop()
	{
		for (int i = 0; i < m_particleSystems.Count; i++)
		{
			m_particleSystems[i].Stop();
		}

		for (int i = 0; i < m_audioSources.Count; i++)
		{
			m_audioSources[i].Stop();
		}

		if (m_light != null)
		{
			m_light.enabled = false;
		}

		// Zeroing the timer stops Update from retriggering; m_active stays set, so
		// CheckForActivation will not start the effect again.
		m_retriggerTimer = 0f;
	}

	public List<DamageFXPosition> GetPositions()
	{
		return Positions;
	}
}
