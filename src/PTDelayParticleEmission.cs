using System.Collections;
using UnityEngine;

/// <summary>
/// This script disables the emmission of particles during particle movie record sessions.
/// This works around 2 existing Unity 5.6.4p1 problems wherein killing particle systems
/// has the side effect of resetting the frame that movie record starts on and using Unity's 
/// regular 'duration' key frame setting interferes with movie record as well.
/// After x number of frames, it will re-enabled emission for the particle system itself
/// and any child systems.
/// </summary>
public class PTDelayParticleEmission : MonoBehaviour
{
	private void OnEnable()
	{
		// Runs on each enable, so re-enabling restarts the delay.
		StartCoroutine(DelayedParticleEmission(m_delayFrameCount));
	}

	private IEnumerator DelayedParticleEmission(int frames)
	{
		// Setup up particle systems to start playing once emission is enabled.
		if(m_particleSystems != null && m_particleSystems.Length > 0)
		{
			foreach (var ps in m_particleSystems)
			{
				// Emission stays off around Play so the systems run during the delay without
				// emitting.
				ps.enableEmission = false;
				ps.Play();
				ps.enableEmission = false;
			}
		}

		// Each null yield waits one frame; with zero or fewer frames, emission is enabled within
		// the same call.
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}

		if (m_particleSystems != null && m_particleSystems.Length > 0)
		{
			foreach(var ps in m_particleSystems)
			{
				ps.gameObject.SetActive(true);
				ps.enableEmission = true;
			}
		}
	}

	[SerializeField]
	private ParticleSystem[] m_particleSystems;

	[SerializeField]
	private int m_delayFrameCount = 3;
}
