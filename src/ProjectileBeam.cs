/*
 * Grows a beam from its launch point at Speed each frame, raycasting only the newly covered
 * segment against the layers Launch chose and stretching MainObject's x scale to the beam's
 * length. A hit that is not passed through stops the beam, applying damage and spawning an
 * explosion where allowed; a beam longer than MaxRange also stops. A stopped beam fades its cloned
 * material's alpha at FadeSpeed and returns to the pool when fully transparent.
 */
using UnityEngine;

public class ProjectileBeam : Projectile
{
	private const float k_fTimeOffScreenThreshold = 0.2f; 	// timer before despawning after standing offscreen
	private const float k_fFlightTimeBeforeDespawn = 3f;	// timer before despawning after firing
	private const float k_fTimeBeforeDespawn = 2f;

	private enum EState
	{
		Active,
		Dead,
	};

	public GameObject MainObject;
	public GameObject ExplosionPrefab;
	public Renderer[] Renderers;
	public float Speed = 10f;
	public float MaxRange = 500f;
	public string PTAudioID = string.Empty;
	public float FadeSpeed = 2f;

	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vPos;
	private Vector3 m_vScale;
	private Vector4 m_vShaderControl;
	private float m_fTimeOffScreen;
	private float m_fDespawnTimer;
	private EState m_eState;
	private float m_fIntensity;
	private Material m_MtlInst;

	public override void Launch( Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1f )
	{
		base.Launch( vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor );

		// Each beam builds its own material once so fading one beam does not fade the others sharing
		// the prefab.
		if( m_MtlInst == null )
		{
			m_MtlInst = new Material( Renderers[0].sharedMaterial );
		}

		foreach (Renderer r in Renderers)
		{
			r.sharedMaterial = m_MtlInst;
		}

		m_vFrom = vFrom;
		m_vDir = ( vAt - vFrom ).normalized;
		m_vPos = vFrom;
		transform.localPosition = vFrom;
		transform.LookAt( vAt );

		SetVisible( true );
		m_fTimeOffScreen = 0f;
		m_fDespawnTimer = 0f;
		m_eState = EState.Active;
		m_fIntensity = 1f;
		// The x scale starts at 0 and then holds the beam's length, while the other axes keep the
		// prefab's scale.
		m_vScale = MainObject.transform.localScale;
		m_vScale.x = 0f;
		MainObject.transform.localScale = m_vScale;
		PTAudio.GetInstance().Play( PTAudioID, vFrom );
		// Shader control y stays 2 and w stays 0; UpdateBeam rewrites x and z from the length.
		m_vShaderControl.Set( 10f, 2f, 20f, 0f );
	}

	public override void OnReturnToPool()
	{
	}

	void Update()
	{
		float fDt = Time.deltaTime;

		switch( m_eState )
		{
			case EState.Active:
				{
					// Advance foward to first hit
					Vector3 vFrom = m_vPos;
					Vector3 vTo = m_vPos + ( m_vDir * Speed * fDt );
					bool bTravelComplete = CheckForHit( vFrom, vTo );
					// A stopping hit has already sized the beam to the hit point inside
					// CheckForHit, so only unstopped travel grows it here.
					if( !bTravelComplete )
					{
						UpdateBeam( m_vFrom, vTo );

						// Example: at the default Speed 10 and MaxRange 500, an unobstructed beam
						// stops after about 50 seconds.
						if( m_vScale.x > MaxRange )
						{
							m_eState = EState.Dead;
						}
					}

					m_vPos = vTo;
				}
				break;

			case EState.Dead:
				{
					// Fade out
					m_fIntensity = Mathf.Max( 0f, m_fIntensity - (Time.deltaTime * FadeSpeed ));
					if( m_fIntensity <= 0f )
					{
						SetVisible( false );
						PTPoolManager.ReturnToPool( gameObject );
					}
				}
				break;
		}

		// Alpha and the shader vector are pushed every frame in both states, so the material
		// tracks both length and fade.
		Color rendererColor = m_MtlInst.color;
		rendererColor.a = m_fIntensity;
		m_MtlInst.color = rendererColor;
		m_MtlInst.SetVector( "_Control", m_vShaderControl );
	}

	/// <summary>
	/// Length is measured from the launch point, so the beam always starts at m_vFrom.
	/// </summary>
	void UpdateBeam( Vector3 vFrom, Vector3 vTo )
	{
		float fDist = (vTo - vFrom).magnitude;
		m_vScale.x = fDist;
		MainObject.transform.localScale = m_vScale;
		m_vShaderControl.x = fDist;
		m_vShaderControl.z = fDist * 2f; // this gets passed into the shader as the timing period.
	}

	/// <summary>
	/// Returns true only when a hit stops the beam, after moving m_vPos and the beam's end to the
	/// hit point; no hit, or a shield pass-through, returns false.
	/// </summary>
	bool CheckForHit( Vector3 vFrom, Vector3 vTo )
	{
		Vector3 vDelta = vTo - vFrom;
		Ray ray = new Ray( vFrom, vDelta.normalized );
		RaycastHit hit;
		if( Physics.Raycast( ray, out hit, vDelta.magnitude, m_iCollisionLayers ) )
		{
			vTo = hit.point;
			m_vPos = vTo;
			UpdateBeam( m_vFrom, vTo );

			AttackableObject target = Projectile.GetAttackable( hit.collider.gameObject );

			EShieldHitResult shieldHitResult = EShieldHitResult.Impacted;
			bool bGoodShieldBet = false;

			bool bGoodToStop = true;

			m_AttackInfo.HitPos = hit.point;
			m_AttackInfo.HitNormal = hit.normal;
			m_AttackInfo.HitCollider = hit.collider;
			m_AttackInfo.OriginPos = m_vFrom;

			if( target != null )
			{
				// Only a hit on the shield layer is tested for a block; every other hit counts as
				// Impacted.
				bGoodShieldBet = ( target.gameObject.layer == LayerHelper.GetShieldLayer() );
				if( bGoodShieldBet )
				{
					PlayerShield playerShield = target as PlayerShield;
					shieldHitResult = playerShield.TestForBlock( m_AttackInfo );
				}
			}

			if( shieldHitResult == EShieldHitResult.Blocked )
			{
				// no damage, blocking stops all.
			}
			else if( shieldHitResult == EShieldHitResult.PassedThrough )
			{
				bGoodToStop = false;
				// Clearing the shield bit makes later raycasts of this beam ignore the shield
				// layer, so the beam continues through it.
				m_iCollisionLayers &= ~( 1 << LayerHelper.GetShieldLayer() );
			}
			else
			{
				AttackableObjectManager.ApplyDamage( m_AttackInfo, target );

				// only display the hit if it wasn't a partial block.
				if( shieldHitResult != EShieldHitResult.PartBlocked )
				{
					if (ExplosionPrefab != null)
					{
						GameObject explosionObj = PTPoolManager.AllocFromPool( ExplosionPrefab, PTPoolManager.EObjectType.FX );
						if( explosionObj )
						{
							if( !bGoodShieldBet )
							{
								// Explosions on non-shield hits move to the target's mid-height
								// when it lies within ExplosionSnapDist.
								vTo = SnapToTarget( vTo, target, ExplosionSnapDist );
							}
							explosionObj.transform.localPosition = vTo;
							explosionObj.transform.localRotation = Quaternion.identity;
						}
					}
				}
			}

			if( bGoodToStop )
			{
				m_eState = EState.Dead;
			}

			return bGoodToStop;
		}
		return false;
	}

	void SetVisible( bool bEnable )
	{
		if( bEnable )
		{
			MainObject.SetActive( true );
		}
		else
		{
			MainObject.SetActive( false );
		}
	}
}
