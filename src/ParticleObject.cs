using UnityEngine;

public class ParticleObject : PTPoolable
{
	public ParticleSystem[] m_Particles;
	public string PTAudioID;

	/// <summary>
	/// Play restarts every system each time the object is reused. Looping systems keep isPlaying
	/// true, so the object then never returns to the pool.
	/// </summary>
	public override void OnAllocFromPool()
	{
		PTAudio.GetInstance().Play(PTAudioID, transform.position, false);

		// Reset the particle component
		for( int i = 0; i < m_Particles.Length; ++ i)
		{
			m_Particles[i].Play ();
		}
	}

	// Update is called once per frame
	void Update () 
	{
		bool bIsPlaying = false;
		for( int i = 0; i < m_Particles.Length; ++ i)
		{
			// The object returns only once every system has stopped. An empty array counts as
			// stopped on the first frame.
			bIsPlaying |= m_Particles[i].isPlaying;
		}

		// When the particle component loop has ended, return the object to the pool
		if(!bIsPlaying)
		{
			//despawn
			PTPoolManager.ReturnToPool(gameObject);
		}
	}
}
