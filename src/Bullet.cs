/*
 * Moves a single shot in a straight line, detects hits, applies damage and draws the shot every
 * frame. BulletManager calls Launch to reset all state and then calls Update once per frame until
 * Update returns true. Update steps the position along m_vDir at the def's Speed and passes the
 * segment covered this frame to CheckForHit. If the shot survives, Update applies the off-screen
 * and flight-time despawn rules and rebuilds m_Matrix for Graphics.DrawMesh. A def with no
 * AttackDefiniton gives a harmless tracer that dies once it has gone its launch distance.
 */
using UnityEngine;

public class Bullet
{
	/// <summary>
	/// The shot dies once it has stayed outside the camera frustum for longer than this many
	/// seconds in a row.
	/// </summary>
	const float k_fTimeOffScreenThreshold = 0.2f;
	const float k_fFlightTimeBeforeDespawn = 3.0f;

	BulletManager m_Mgr = null;
	BulletDef m_Def = null;
	/// <summary>
	/// Render transform, rebuilt on every Active frame before drawing.
	/// </summary>
	Matrix4x4 m_Matrix;

	Vector3 m_vPos;
	Vector3 m_vFrom;
	Vector3 m_vAt;
	Vector3 m_vDir;
	float m_fTimeOffScreen = 0.0f;
	float m_fDespawnTimer = 0.0f;
	EState m_eState = EState.Active;
	float m_fDistTravelled = 0.0f;
	/// <summary>
	/// Raycast layer mask set in Launch; the shield bit is cleared once the shot passes through a
	/// shield, so shields are ignored after that.
	/// </summary>
	int m_iCollisionLayers = 0;
	int m_NPCAttackID = 0;
	int m_iLevel = 0;
	string m_sSourceUnitID;
	bool m_bApplyDamageModifier = false;
	AttackInfo m_AttackInfo = new AttackInfo();
	float m_DammageBuffFactor = 1.0f;
	FactionType m_SourceFaction = FactionType.Ork;
	/// <summary>
	/// Only set for shots with no AttackDefiniton: the launch-to-target distance that ends a
	/// harmless tracer.
	/// </summary>
	float m_range = 0.0f;

	enum EState
	{
		Active,
		Dead,
	}

	public Bullet()
	{
	}

	// -----------------------------------
	// Standard Functions
	// -----------------------------------

	public void Launch( BulletManager mgr, BulletDef def, Vector3 vFrom, Vector3 vAt, AttackableObject parent, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageModifier = false)
	{
		m_Mgr = mgr;
		m_Def = def;
		m_vPos = m_vFrom = vFrom;
		// If vAt equals vFrom, Unity's normalized returns the zero vector, so the shot stays where
		// it is until a despawn rule ends it.
		m_vDir = (vAt - vFrom).normalized;

		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		m_fDistTravelled = 0.0f;

		m_NPCAttackID = iNPCAttackID;

		// parent must be non-null; its level is later passed to GetAttackInfo to scale the attack.
		m_iLevel = parent.GetLevel();
		m_sSourceUnitID = parent.UnitID;

		m_bApplyDamageModifier = bApplyDamageModifier;
		m_SourceFaction = sourceFaction;

		// Example: launched from (0,0,0) at (0,0,10) with no attack def gives m_range 10, so the
		// tracer dies 10 units from its start.
		m_range = def.AttackDefiniton == null ? (vAt-vFrom).magnitude : 0.0f;

		if(parent.IsFriendly())
			m_iCollisionLayers = LayerHelper.EnemyShotLayerMask();
		else
			m_iCollisionLayers = LayerHelper.FriendlyAndEnemyShotMask();
	}

	public bool Update( float fTimeStep, Plane[] camFrustum )
	{
		switch( m_eState )
		{
		case EState.Active:
			{
				Vector3 vPrevPos = m_vPos;
				m_vPos += m_vDir * m_Def.Speed * fTimeStep;
				m_fDistTravelled += m_Def.Speed * fTimeStep;

				// True means the shot died this frame (a hit, or out of range), so the timers and
				// drawing are skipped for that frame.
				if( !CheckForHit( vPrevPos, m_vPos ) )
				{
					m_fDespawnTimer += fTimeStep;
					bool bInFrustum = true;

					// GetSide is true on the side each plane normal points to, so the point counts
					// as visible only when it is inside all six planes.
					for( int i = 0; i < 6; ++i )
					{
						if( !camFrustum[ i ].GetSide( m_vPos ) )
							bInFrustum = false;
					}

					if( bInFrustum )
						m_fTimeOffScreen = 0.0f;
					else
						m_fTimeOffScreen += fTimeStep;

					// Example: at 60 fps, 13 frames off screen add up to about 0.217 s, which is
					// over 0.2, so the shot dies.
					if( m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn )
						m_eState = EState.Dead;

					const float k_fMaxTracerStretch = 0.5f;

					// The tracer grows in from nothing. With Length 4 and 2 units travelled, the
					// section is 1 unit long; from 8 units on, it is the full 4.
					float fSectionLen = Mathf.Min( m_Def.Length, m_fDistTravelled * k_fMaxTracerStretch );
					float fSectionWidth = m_Def.Width;

					if( m_Def.RenderType == BulletDefRenderType.Mesh )
					{
						// The negative z scale mirrors the mesh along its forward axis, so
						// geometry on the mesh's +z side trails behind the shot.
						Vector3 vScale = new Vector3( fSectionWidth, fSectionWidth, -fSectionLen );
						Vector3 vPosition = m_vPos;

						m_Matrix.SetTRS( vPosition, Quaternion.LookRotation( m_vDir ), vScale );
					}
					else
					{
						// The beam quad is centred half a section behind the tip, so its front
						// edge sits at m_vPos.
						Vector3 vCenter = m_vPos - fSectionLen * 0.5f * m_vDir;

						// get a vector that faces camera
						Vector3 vFaceCam;
						{
							Vector3 vToCam = CameraManager.GetInstance().GetMainCamera().transform.position - m_vPos;
							vFaceCam = vToCam.normalized;
						}

						// make a translate and orthonormal basis for our beam
						Vector3 x, y, z;
						{
							x = m_vDir;
							z = vFaceCam;

							// y is at right angles to both the travel direction and the view
							// direction, so the quad's width faces the camera; z is then
							// recomputed to finish the basis. If the shot flies straight along the
							// view line, the cross product is zero and the width collapses.
							y = Vector3.Cross(x, z).normalized;
							z = Vector3.Cross(x, y);

							x = x * fSectionLen;
							y = y * fSectionWidth;
						}

						// The columns are written directly: column 0 is the length axis, column 1
						// the width axis, column 2 the unscaled normal and column 3 the centre.
						m_Matrix.m00 = x.x;
						m_Matrix.m10 = x.y;
						m_Matrix.m20 = x.z;
						m_Matrix.m30 = 0;

						m_Matrix.m01 = y.x;
						m_Matrix.m11 = y.y;
						m_Matrix.m21 = y.z;
						m_Matrix.m31 = 0;

						m_Matrix.m02 = z.x;
						m_Matrix.m12 = z.y;
						m_Matrix.m22 = z.z;
						m_Matrix.m32 = 0;

						m_Matrix.m03 = vCenter.x;
						m_Matrix.m13 = vCenter.y;
						m_Matrix.m23 = vCenter.z;
						m_Matrix.m33 = 1;
					}

					Graphics.DrawMesh( m_Def.RenderMesh, m_Matrix, m_Def.RenderMtl, 0 );

				}
			}
			break;

		case EState.Dead:
			return true;
		}

		Debug.DrawLine( m_vPos, m_vPos - m_vDir );

		return false;
	}

	bool CheckForHit( Vector3 vFrom, Vector3 vTo )
	{
		// Harmless tracer: no raycast, only the range check against the launch point.
		if( m_Def.AttackDefiniton == null )
		{
			if((m_vPos - m_vFrom).sqrMagnitude > m_range*m_range){
				m_eState = EState.Dead;
				return true;
			}
			else {
				return false;
			}
		}

		Vector3 vDir = vTo - vFrom;

		Ray r = new Ray( vFrom, vDir.normalized );

		RaycastHit rayCastHit;

		// The ray covers exactly this frame's movement, so a fast shot cannot skip past a collider
		// between frames.
		if( Physics.Raycast( r, out rayCastHit, vDir.magnitude, m_iCollisionLayers ) )
		{
			// Snapping to the hit point makes the impact FX and the ricochet sound play at the
			// contact point.
			m_vPos = rayCastHit.point;

			GameObject hitObject = rayCastHit.collider.gameObject;

			AttackableObject attackable = Projectile.GetAttackable( hitObject );

			bool bDestroyBullet = true;
			EShieldHitResult shieldResult = EShieldHitResult.Impacted;

			if( attackable != null )
			{
				// m_AttackInfo is one reused instance, refilled on every hit.
				m_Def.AttackDefiniton.GetAttackInfo( m_AttackInfo, m_iLevel );

				m_AttackInfo.HitPos = rayCastHit.point;
				m_AttackInfo.HitNormal = rayCastHit.normal;
				m_AttackInfo.HitCollider = rayCastHit.collider;
				m_AttackInfo.NPCAttackID = m_NPCAttackID;
				m_AttackInfo.OriginPos = m_vFrom;
				m_AttackInfo.SourceUnitID = m_sSourceUnitID;
				m_AttackInfo.SourceFaction = m_SourceFaction;

				if( m_bApplyDamageModifier )
				{
					// NPC strength is used on NPC bullets
					float fNpcStrength = GameData.GetInstance().GetSelectedLevel().GetNPCDamage();
					// Example: Damage 10, NPCDamageModifier 0.5 and NPC damage 2 give 10 × 0.5 × 2
					// = 10.
					m_AttackInfo.Damage *= m_Def.AttackDefiniton.NPCDamageModifier * fNpcStrength;
				}

				// check for impacting on a shield
				bool bIsShieldHit = attackable.gameObject.layer == LayerHelper.GetShieldLayer();

				if( bIsShieldHit )
				{
					PlayerShield shield = attackable as PlayerShield;
					shieldResult = shield.TestForBlock( m_AttackInfo );
				}
			}

			if( shieldResult == EShieldHitResult.Blocked )
			{
				// collision reaction handled by Player shield
			}
			else if( shieldResult == EShieldHitResult.PassedThrough )
			{
				bDestroyBullet = false;
				// Clears only the shield layer's bit (layer 10 clears 0x400), so later frames'
				// raycasts go through shields; "& 31" keeps the shift within 0 to 31.
				m_iCollisionLayers &= ~( 1 << ( LayerHelper.GetShieldLayer() & 31 ) );
			}
			else
			{
				if( attackable != null )
				{
					attackable.OnAttacked( m_AttackInfo );
				}

				// hide most of our impact effect if it was blocked by part of the player's shield
				bool bDoImpactEffect = shieldResult != EShieldHitResult.PartBlocked;

				if( bDoImpactEffect && m_Def.ImpactPrefab != null )
				{
					GameObject impact = PTPoolManager.AllocFromPool( m_Def.ImpactPrefab, PTPoolManager.EObjectType.FX );

					if( impact )
					{
						impact.transform.localPosition = m_vPos;
						impact.transform.localRotation = Quaternion.identity;
					}
				}
			}

			if( bDestroyBullet )
			{
				// play an audio ricochet SFX if we hit the player and died
				if( attackable != null && attackable.gameObject.name == "[Player]" )
				{
					PTAudio.GetInstance().Play( "Player_Ricochet", m_vPos, false );
				}

				m_eState = EState.Dead;
			}

			// bDestroyBullet is used to continue the hit test if the shield passed through
			return bDestroyBullet;
		}

		return false;
	}
}
