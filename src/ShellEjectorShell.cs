/*
 * A pooled casing that flies off with the velocity set by Init, plays a sound on its first
 * collision, and returns itself to the pool when its lifetime runs out. OnAllocFromPool caches the
 * physics components and resets the timer and collision count, so it must run before Init.
 */
using UnityEngine;

public class ShellEjectorShell : PTPoolable {
	
	public float				m_lifeTime;
	public string				m_collisionAudioID;
	
	BoxCollider					m_physicsCollider;
	Rigidbody					m_rigidBody;
	int							m_colCount;
	float						m_ttl;
	
	public void Init(Vector3 vel)
	{
		m_rigidBody.velocity = vel;
		Vector3 angVel = Vector3.zero;
		angVel.y = Random.Range(150.0f,400.0f);
		angVel.x = Random.Range(-90.0f,-90.0f);
		
		m_rigidBody.angularVelocity = angVel;
	}

	override public void OnAllocFromPool ()
	{
		m_rigidBody = GetComponent<Rigidbody>();
		m_physicsCollider = GetComponent<BoxCollider>();
		m_colCount = 0;
		m_ttl = m_lifeTime;
	}

	void Update()
	{
		m_ttl -= Time.deltaTime;
		if(m_ttl <= 0.0f)
		{
			PTPoolManager.ReturnToPool(this.gameObject);
		}
	}
	
	void OnCollisionEnter(Collision col)
	{
		if(m_colCount == 0 && m_collisionAudioID != null && m_physicsCollider != null)
		{
			PTAudio.GetInstance().Play( m_collisionAudioID, Vector3.zero,1.0F,false,m_physicsCollider.transform );
		}
		m_colCount ++;
	}
}
