/*
 * Explodes a physics bomb on its first collision: spawns a pooled explosion, optionally applies
 * area damage at level m_iLevel, shakes the camera and destroys itself. With no explosion prefab a
 * collision does nothing.
 */
using UnityEngine;

public class RigidbodyBomb : MonoBehaviour {
	public GameObject m_ExplosionPrefab;
	public bool m_AOEExplosionOnKilled;
	public int m_iLevel = 1;

	private void OnCollisionEnter(Collision col)
	{
		if (m_ExplosionPrefab != null)
		{
			Vector3 pos = this.transform.position;

			// game expects y rotation only for explosion
			Vector3 forward = transform.forward;
			forward.y = 0;
			forward.Normalize ();

			Quaternion rot = Quaternion.LookRotation(forward);

			GameObject other = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX, pos, rot);

			if (m_AOEExplosionOnKilled)
			{
				ExplosionPooled exp = other.GetComponent <ExplosionPooled>();
				if (null != exp)
				{
					exp.ApplyBlastAOE(transform.position, transform.position, m_iLevel);
				}
			}

			Game.GetInstance().GetCameraManager().TriggerSmallShake();

			Destroy(gameObject);
		}	
	}
}
