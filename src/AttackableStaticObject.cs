/*
 * Immobile attackable counted as a large unit for lock-on. Init moves friendly instances onto the
 * friendly-vehicle hitbox layer and enables turret behaviour, and Start sets level 0. OnKilled
 * spawns pooled explosions, wobbles the camera and despawns at once.
 */
using UnityEngine;

public class AttackableStaticObject : AttackableObject
{
	public GameObject m_ExplosionPrefab = null;
	[SerializeField] GameObject[] m_explosionPrefabs;
	[SerializeField] Transform[] m_explosionLocations;

	protected override void Init()
	{
		base.Init();
		if (Friendly)
		{
			int n = LayerMask.NameToLayer("Hitbox - FriendlyVehicle");
			SetLayerRecursively(gameObject, n);
		}
		GetComponent<BehaviourHandlerTurretAttack>().enabled = true;
	}

	protected void Start()
	{
		SetLevel(0);
	}

	public override AttackableLockType BaseType
	{
		get { return AttackableLockType.LargeUnit; }
	}

	public override void OnKilled(AttackInfo atk)
	{
		base.OnKilled(atk);
		m_bMarkedForDespawn = true;

		if (m_ExplosionPrefab != null)
		{
			GameObject kaboom = PTPoolManager.AllocFromPool(m_ExplosionPrefab, PTPoolManager.EObjectType.FX);
			// The single explosion appears one unit above the pivot.
			kaboom.transform.position = transform.position + new Vector3(0, 1, 0);
		}

		// m_explosionLocations is read with the same index, so it needs at least as many entries
		// as m_explosionPrefabs; null prefab slots are skipped.
		for (int i = 0; i < m_explosionPrefabs.Length; i++)
		{
			if (m_explosionPrefabs[i] != null)
			{
				Vector3 pos = m_explosionLocations [i].position;
				Quaternion rot = m_explosionLocations [i].rotation;

				PTPoolManager.AllocFromPool(m_explosionPrefabs[i], PTPoolManager.EObjectType.FX, pos, rot);
			 
			}
		}

		Game.GetInstance().GetCameraManager().TriggerWobble();

		DespawnNow();
	}
}
