/*
 * Ejects spent casings after a delay following each trigger, and can also run its particles
 * continuously. Trigger queues one delay per request, and Update counts down only the head of the
 * queue, so ejections happen one after another. For example, three triggers in one frame with the
 * default 0.2 s delay eject at about 0.2, 0.4 and 0.6 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShellEjector : MonoBehaviour {
	
	public GameObject 			m_shellPrefab;
	public ParticleSystem		m_particles;
	public float 				m_speed = 1.0f;
	public float 				m_delay = 0.2f;
	
	bool						m_continuousEjection;
	
	List<float>					m_ejectQueue = new List<float>();
	
	public void Trigger()
	{
		m_ejectQueue.Add(m_delay);
	}
	
	void Update()
	{
		if(m_ejectQueue.Count > 0)
		{
			m_ejectQueue[0] -= Time.deltaTime;
			if(m_ejectQueue[0] <= 0.0f)
			{
				m_ejectQueue.RemoveAt(0);
				EjectShell();
			}
		}
	}

	void EjectShell()
	{
		if(m_shellPrefab != null)
		{
			GameObject newShell = PTPoolManager.AllocFromPool(m_shellPrefab,PTPoolManager.EObjectType.FX,transform.position,transform.rotation);

			ShellEjectorShell script = newShell.GetComponent<ShellEjectorShell>();
			script.Init(transform.right * m_speed);
		}
		
		if(m_particles != null)
		{
			m_particles.Play();
		}
	}
	
	public void SetContinuousEjection(bool enabled)
	{
		// performance check
		if(PerformanceManager.GetPerformanceLevel() < EPerformanceLevel.Medium)
		{
			return;
		}
		
		if(m_particles)
		{
			if(m_continuousEjection != enabled)
			{
				if(enabled)
				{
					m_particles.Play();
				}
			}
			
			m_continuousEjection = enabled;
			
			if(!m_particles.gameObject.activeSelf)
			{
				m_particles.gameObject.SetActive(true);
			}
			
			m_particles.enableEmission = enabled;
		}
	}
}
