/*
 * Flies a pooled rocket in a straight line at constant Speed. Each frame it casts a ray from two
 * frames back to the next position. Launch resets state and stores the firer, and Update advances
 * or ends the flight. CheckForHit resolves shields, hits on the firer, damage and the explosion.
 * SetVisible toggles smoke, renderers and glow objects, optionally delaying emission through a
 * coroutine.
 */
using UnityEngine;

public class ProjectileRocket : Projectile
{
	public ParticleSystem SmokeParticles;
	public Renderer MainRenderer;
	public float Speed = 10.0f;
	public string TrailAudioID = string.Empty;
	public Renderer[] ExtraRenderers;
	public GameObject[] Glows;

	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3.0f;
	private const float k_fTimeBeforeDespawn = 2.0f;

	public GameObject ExplosionPrefab;

	protected AttackableObject m_parent; // allows us to ignore players own collider, etc

	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vOldPos;
	private Vector3 m_vPrevPos;
	private float m_fTimeOffScreen;
	private float m_fDespawnTimer;
	private EState m_eState;

	[SerializeField]
	private bool m_delayParticleEmission;

	[SerializeField]
	private ParticleSystem[] m_extraParticleSystems;

	private enum EState
	{
		Active,
		Dead
	};

	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1.0f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

		m_parent = parent;
		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		// Both history fields start at the launch point, so the first ray begins there.
		m_vOldPos = m_vPrevPos = m_vFrom;

		this.transform.localPosition = vFrom;
		this.transform.LookAt(vAt);

		SetVisible(true);
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;

		PTAudio.GetInstance().Play(TrailAudioID, Vector3.zero, 1.0f, false, transform);
	}

	public override void OnReturnToPool()
	{
		if (null != SmokeParticles)
		{
			SmokeParticles.Stop();
			SmokeParticles.Clear();
		}
	}

	private void Update()
	{
		float dt = Time.deltaTime;

		switch (m_eState)
		{
			case EState.Active:
				// m_vOldPos takes the position from before the last move, so each ray spans the
				// last frame's move plus this one and overlaps the previous ray.
				m_vOldPos = m_vPrevPos;
				m_vPrevPos = this.transform.position;
				Vector3 vTo = this.transform.position + (m_vDir * Speed) * dt;

				bool bHit = CheckForHit(m_vOldPos, vTo);
				if (!bHit)
				{
					// Only moved here when the flight did not end; on an ending hit CheckForHit
					// already placed the rocket at the hit point.
					this.transform.position = vTo;

					m_fDespawnTimer += dt;

					if (MainRenderer.isVisible)
					{
						m_fTimeOffScreen = 0.0f;
					}
					else
					{
						m_fTimeOffScreen += dt;
					}

					// Ends after 3 seconds of flight or after more than 0.2 seconds with the main
					// renderer unseen.
					if (m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
					{
						m_eState = EState.Dead;
						SetVisible(false);
					}
				}

				break;
			case EState.Dead:
				m_fTimeOffScreen += Time.deltaTime;
				// The dead timer continues from m_fTimeOffScreen. A rocket killed off screen (past
				// 0.2) waits about 1.8 more seconds, while one killed on screen waits up to 2.
				if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
				{
					PTPoolManager.ReturnToPool(gameObject);
				}

				break;
		}
	}

	// in (morePrecise) mode all hits along the ray are gathered and the nearest one is used. used for player only
	private bool Raycast(Ray r, out RaycastHit rh, float dist, int iCollisionLayers, bool morePrecise = false)
	{
		if (!morePrecise)
		{
			return Physics.Raycast(r, out rh, dist, iCollisionLayers);
		}

		RaycastHit[] hits = Physics.RaycastAll(r, dist, iCollisionLayers);
		if (hits.Length == 0)
		{
			rh = default(RaycastHit);
			return false;
		}

		float result = float.MaxValue;
		int index = -1;
		for (int i = 0; i < hits.Length; ++i)
		{
			if (hits[i].distance < result)
			{
				result = hits[i].distance;
				index = i;
			}
		}

		rh = hits [index];
		return true;
	}

	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
		// Both ends are raised by m_yOffsetToCollision, so the ray runs that far above the flight
		// path.
		vFrom.y += m_yOffsetToCollision;
		vTo.y += m_yOffsetToCollision;

		Vector3 vDir = vTo - vFrom;
		Ray r = new Ray(vFrom, vDir.normalized);

		// Draws only a unit-length ray along the direction, for 2 seconds, not the cast distance.
		Debug.DrawRay(r.origin, r.direction, Color.cyan, 2.0f);

		RaycastHit rh;

		// Only rockets fired by a Player use the nearest-hit raycast.
		bool isPlayer = (m_parent as Player) != null;
		if (Raycast(r, out rh, vDir.magnitude, m_iCollisionLayers, isPlayer))
		{
			Vector3 vHitPoint = rh.point;
			this.transform.position = vHitPoint;
			vTo = vHitPoint;

			AttackableObject atk = Projectile.GetAttackable(rh.collider.gameObject);
			EShieldHitResult eResult = EShieldHitResult.Impacted;
			bool bShield = false;
			bool bEndProjectile = true;

			m_AttackInfo.HitPos = rh.point;
			m_AttackInfo.HitNormal = rh.normal;
			m_AttackInfo.HitCollider = rh.collider;
			m_AttackInfo.OriginPos = m_vFrom;

			if (atk != null)
			{
				bShield = atk.gameObject.layer == LayerHelper.GetShieldLayer();
				if (bShield)
				{
					PlayerShield shield = atk as PlayerShield;
					eResult = shield.TestForBlock(m_AttackInfo);
				}
			}

			if (eResult == EShieldHitResult.Blocked)
			{
				//Do nothing
			}
			else if (eResult == EShieldHitResult.PassedThrough)
			{
				//continue on going through shield
				bEndProjectile = false;
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());	//Hit this, don't hit it again and again and again
			}
			else if (atk != null && atk == m_parent)
			{
				bEndProjectile = false;
			}
			else
			{
				AttackableObjectManager.ApplyDamage(m_AttackInfo, atk);

				if (eResult != EShieldHitResult.PartBlocked)
				{
					GameObject inst = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);

					if (inst)
					{
						if (bShield == false)
						{
							// Non-shield hits move the explosion with SnapToTarget; shield hits
							// explode at the hit point.
							vTo = SnapToTarget(vTo, atk, ExplosionSnapDist);
						}

						inst.transform.localPosition = vTo;
						inst.transform.localRotation = Quaternion.identity;
					}
				}
			}

			//Kill projectile
			if (bEndProjectile)
			{
				m_eState = EState.Dead;
				SetVisible(false);
			}

			return bEndProjectile;
		}

		return false;
	}

	private void SetVisible(bool bEnable)
	{
		if (bEnable)
		{
			if (m_delayParticleEmission)
			{
				// With delayed emission, smoke starts through the coroutine instead of Play.
				StartCoroutine(DelayedParticleEmission(3));
			}
			else if (null != SmokeParticles)
			{
				SmokeParticles.Play();
			}
			MainRenderer.enabled = true;

			for (int index = 0; index < ExtraRenderers.Length; ++index)
			{
				ExtraRenderers[index].enabled = true;
			}

			for (int index = 0; index < Glows.Length; ++index)
			{
				Glows[index].SetActive(true);
			}
		}
		else
		{
			if (null != SmokeParticles)
			{
				SmokeParticles.Stop();
			}
			MainRenderer.enabled = false;

			for (int index = 0; index < ExtraRenderers.Length; ++index)
			{
				ExtraRenderers[index].enabled = false;
			}

			for (int index = 0; index < Glows.Length; ++index)
			{
				Glows[index].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Starts each system playing with emission off, waits one frame per yield, then activates each
	/// system's GameObject and turns emission on. With 3, emission begins three frames after the
	/// call. A null smoke system or a null array is skipped.
	/// </summary>
	private System.Collections.IEnumerator DelayedParticleEmission(int frames)
	{
		if (null != SmokeParticles)
		{
			SmokeParticles.enableEmission = false;
			SmokeParticles.Play();
			SmokeParticles.enableEmission = false;
		}

		if (m_extraParticleSystems != null)
		{
			foreach (ParticleSystem ps in m_extraParticleSystems)
			{
				ps.enableEmission = false;
				ps.Play();
				ps.enableEmission = false;
			}
		}

		for (int i = 0; i < frames; ++i)
		{
			yield return null;
		}

		if (null != SmokeParticles)
		{
			SmokeParticles.gameObject.SetActive(true);
			SmokeParticles.enableEmission = true;
		}

		if (m_extraParticleSystems != null)
		{
			foreach (ParticleSystem ps in m_extraParticleSystems)
			{
				ps.gameObject.SetActive(true);
				ps.enableEmission = true;
			}
		}
	}
}
