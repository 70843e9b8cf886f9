/*
 * Flies a pooled homing missile from its launch point towards a fixed target position, turning its
 * direction gradually each frame and raising its speed by Acceleration every frame. One of the
 * Launch overloads must run first to reset position, timers, state and speed. Update then sweeps
 * each frame's step with CheckForHit, which handles shields, damage and the explosion. A missile
 * ends on a hit, after 3 seconds of flight or after 0.2 seconds off screen; it is then hidden and
 * returned to the pool shortly after.
 */
using UnityEngine;

public class ProjectileMissile : Projectile
{
	public float Acceleration;
	public ParticleSystem SmokeParticles;
	public Renderer MainRenderer;
	public float BaseSpeed = 10.0f;
	public string PTAudioID = string.Empty;

	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3.0f;
	private const float k_fTimeBeforeDespawn = 0.2f;

	public GameObject ExplosionPrefab;

	public AudioClip[] m_TrailSounds;
	public bool DoRaycasts;

	protected AudioSource m_AudioSrc;

	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vTargetLocalTargetPoint;
	private Vector3 m_vTargetPos;
	private float m_fTimeOffScreen;
	private float m_fDespawnTimer;
	private EState m_eState;
	private float m_fValidTargetTimer;
	private float m_fCurrentSpeed = 0.0f;
	private float m_spin;
	private AttackableObjectReference m_Target;

	public enum EPathType
	{
		Curved,
		Straight
	};

	public EPathType PathType;

	private enum EState
	{
		Active,
		Dead
	};

	public float SpinRate = 700f;
	/// <summary>
	/// The base class gets vFrom + vDir as its aim point and zero target velocity. The target's
	/// world target point is read once here, so target must refer to a live attackable. Update
	/// steers towards that stored position and never re-reads it from the target.
	/// </summary>
	public void Launch(Vector3 vFrom, Vector3 vDir, AttackableObjectReference target, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false)
	{
		base.Launch(vFrom, vFrom + vDir, Vector3.zero, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod);

		m_vFrom = vFrom;
		m_vDir = vDir;
		m_Target = target;

		this.transform.localPosition = vFrom;
		this.transform.LookAt(m_vFrom + m_vDir);

		SetVisible(true);
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		m_fCurrentSpeed = BaseSpeed;

		m_vTargetLocalTargetPoint = m_Target.Attackable.GetLocalTargetPoint();
		m_vTargetPos = m_Target.Attackable.transform.TransformPoint(m_vTargetLocalTargetPoint);

		PTAudio.GetInstance().Play(PTAudioID, vFrom);

		m_AudioSrc = GetComponent <AudioSource>();
		if (m_AudioSrc != null && m_TrailSounds.Length > 0)
		{
			m_AudioSrc.clip = m_TrailSounds[Random.Range(0, m_TrailSounds.Length)];
			m_AudioSrc.Play();
		}
	}

	/// <summary>
	/// vAt becomes the steering target, and the starting direction is the unit vector from vFrom to
	/// vAt.
	/// </summary>
	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bModifyDamage = false, float fDamageBuffFactor = 1.0f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bModifyDamage, fDamageBuffFactor);

		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		m_vTargetPos = vAt;

		this.transform.localPosition = vFrom;
		this.transform.LookAt(vAt);

		SetVisible(true);
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		m_fCurrentSpeed = BaseSpeed;

		if (m_AudioSrc != null && m_TrailSounds.Length > 0)
		{
			PTAudio.GetInstance().Play(m_TrailSounds[Random.Range(0, m_TrailSounds.Length)], this.transform.position);
		}
	}

	/// <summary>
	/// Clears the smoke so a reused instance starts without trails from its last flight.
	/// </summary>
	public override void OnReturnToPool()
	{
		SmokeParticles.Stop();
		SmokeParticles.Clear();
	}

	private void Update()
	{
		float dt = Time.deltaTime;

		switch (m_eState)
		{
			case EState.Active:
				Vector3 vFrom = this.transform.position;

				//Steer towards target
				Vector3 vToTarget = (m_vTargetPos - vFrom).normalized;

				Vector3 flatToTarget = m_vTargetPos - vFrom;
				flatToTarget.y = 0.0f;
				// flatDir keeps the heading from before this frame's turn, for the 90 degree check
				// below.
				Vector3 flatDir = m_vDir;

				float turnMult = 20.0f;

				//Only use flat movement if on a curved path
				if (PathType == EPathType.Curved)
				{
					//speed up turn rate the closer we are
					float distFlat = flatToTarget.magnitude;
					// A horizontal distance of 20 or more gives 4, 10 gives 12 and 0 gives 20.
					// Straight paths keep 20 at every distance.
					turnMult = Mathf.Lerp(20.0f, 4.0f, Mathf.Clamp(distFlat / 20.0f, 0.0f, 1.0f));
				}

				// Turns a fraction dt * turnMult of the way to the target direction. At 60 frames
				// per second with turnMult 20 that is about a third per frame, and a fraction of 1
				// or more lands exactly on it.
				m_vDir = Vector3.Lerp(m_vDir, vToTarget, dt * turnMult).normalized;

				float dif = Vector3.Angle(m_vDir, flatDir);

				// A turn of over 90 degrees in one frame means the target was passed. The old
				// heading is kept and the target point is pushed 1000 units ahead along it, so the
				// missile flies on straight instead of looping back.
				if (dif > 90.0f)
				{
					m_vDir = flatDir;

					m_vTargetPos += m_vDir.normalized * 1000.0f;
				}

				// Added once per frame, not scaled by dt.
				m_fCurrentSpeed += Acceleration;

				Vector3 vTo = vFrom + (m_vDir * m_fCurrentSpeed) * dt;

				this.transform.position = vTo;
				this.transform.LookAt(vTo + m_vDir);

				if(SpinRate != 0)
				{
					// LookAt above rewrites the rotation every frame, so the roll must be the
					// total accumulated angle m_spin rather than a per-frame step.
					transform.Rotate (0,0, m_spin, Space.Self);
					m_spin += Time.deltaTime * SpinRate;
				}

				bool bHit = CheckForHit(vFrom, vTo);
				if (!bHit)
				{
					// Timers only advance on frames without an ending hit; passing through a
					// shield counts as no hit.
					m_fDespawnTimer += dt;

					if (MainRenderer.isVisible)
					{
						m_fTimeOffScreen = 0.0f;
					}
					else
					{
						m_fTimeOffScreen += dt;
					}

					if (m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
					{
						m_eState = EState.Dead;
						SetVisible(false);
					}
				}

				break;
			case EState.Dead:
				// m_fTimeOffScreen doubles as the dead timer and keeps its value. A missile killed
				// for being off screen (already past 0.2) returns on the next frame, while one
				// killed on screen waits up to 0.2 seconds.
				m_fTimeOffScreen += Time.deltaTime;
				if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
				{
					PTPoolManager.ReturnToPool(gameObject);
				}

				break;
		}
	}

	/// <summary>
	/// Returns true only when the projectile ended. Blocked ends it with no damage or explosion.
	/// PassedThrough keeps it flying and drops the shield layer from m_iCollisionLayers, so this
	/// instance ignores that layer afterwards. Any other result applies damage, and every result
	/// but PartBlocked also spawns the explosion.
	/// </summary>
	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
		Vector3 vDir = vTo - vFrom;
		Ray r = new Ray(vFrom, vDir.normalized);
		RaycastHit rh;
		if (Physics.Raycast(r, out rh, vDir.magnitude, m_iCollisionLayers))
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
			else
			{
				//hit
				AttackableObjectManager.ApplyDamage(m_AttackInfo, atk);

				if (eResult != EShieldHitResult.PartBlocked)
				{
					GameObject inst = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);

					if (inst)
					{
						if (bShield == false)
						{
							// Non-shield hits move the explosion with SnapToTarget; shield hits
							// explode at the ray hit point.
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
			SmokeParticles.Play();
			MainRenderer.enabled = true;
		}
		else
		{
			SmokeParticles.Stop();
			MainRenderer.enabled = false;
		}
	}
}
