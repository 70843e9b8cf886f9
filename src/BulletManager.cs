/*
 * Scene singleton, registered in Awake, that owns every live Bullet. Launch creates a shot, using
 * DefaultDef when def is null. Update advances each shot with one shared time step and camera
 * frustum, and drops the shots that report they are dead.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletManager : MonoBehaviour
{
	static BulletManager s_Instance = null;

	List<Bullet> m_Bullets = new List<Bullet>();
	public BulletDef DefaultDef;

	public BulletManager()
	{
	}

	// -----------------------------------
	// Standard Functions
	// -----------------------------------

	void Awake()
	{
		s_Instance = this;
	}

	// -----------------------------------
	// General Functions
	// -----------------------------------

	public static BulletManager GetInstance()
	{
		return s_Instance;
	}

	public void Launch( BulletDef def, Vector3 vFrom, Vector3 vAt, AttackableObject parent, int iNPCAttackID, bool bApplyDamageModifier, FactionType sourceFaction )
	{
		if( def == null )
		{
			def = DefaultDef;
		}

		Bullet bullet = new Bullet();
		// The new shot is first advanced on the next Update, not in the frame it was launched.
		m_Bullets.Add( bullet );
		bullet.Launch( this, def, vFrom, vAt, parent, sourceFaction, iNPCAttackID, bApplyDamageModifier );
	}

	void Update()
	{
		int iNumBullets = m_Bullets.Count;

		if( m_Bullets.Count > 0 )
		{
			// The frustum planes are worked out once per frame and shared by all bullets, not once
			// per bullet.
			Plane[] camFrustum = GeometryUtility.CalculateFrustumPlanes( Game.GetInstance().GetCameraManager().GetMainCamera() );

			float fTimeStep = Time.deltaTime;

			// reverse order so we can remove bullets without changing index numbers
			for( int i = iNumBullets - 1; i >= 0; --i )
			{
				if( m_Bullets[ i ].Update( fTimeStep, camFrustum ) )
				{
					m_Bullets.RemoveAt( i );
				}
			}
		}
	}
}
