/*
 * A destructible sub-part of a larger attackable whose destroyed look is either a zero scale or a
 * deactivated object, chosen by m_scaleToZeroWhenDestroyed. Initialize runs Init once until
 * OnKilled clears the flag. Init applies the destroyed or intact look according to
 * m_destroyOnSpawn. OnKilled marks the linked sub-turret or weapon as destroyed, hides the part
 * and spawns an explosion. LateUpdate keeps the scale at zero while the part is destroyed.
 */
using UnityEngine;

public class AttackableDestructibleBodyPart : AttackableObject
{
	[SerializeField] BehaviourHandlerDestroyableSubTurret m_destructibleSubTurret = null;
	[SerializeField] BehaviourHandlerDestructibleWeapon m_destructibleGenericWeapon = null;

	[SerializeField] GameObject m_explosion = null;
	[SerializeField] bool m_scaleToZeroWhenDestroyed = false;

	[SerializeField] bool m_initialTakeDammageValue = false;
	[SerializeField] bool m_destroyOnSpawn = false;

	bool m_isDestroyed = false;

	private bool isInitialized = false;

	public void Initialize()
	{
		if(!isInitialized)
		{
			Init();
			isInitialized = true;
		}
	}
	
	protected override void Init()
	{
		base.Init();

		if( m_destroyOnSpawn )
		{
			if( m_scaleToZeroWhenDestroyed )
			{
				transform.localScale = Vector3.zero;
			}
			else
			{
				gameObject.SetActive( false );
			}

			m_isDestroyed = true;
		}
		else
		{
			if( m_scaleToZeroWhenDestroyed )
			{
				transform.localScale = Vector3.one;
			}
			else
			{
				gameObject.SetActive( true );
			}

			m_isDestroyed = false;
		}

		// Whether the part takes damage after init comes from the serialized value, whatever its
		// destroyed state.
		EnableDamage( m_initialTakeDammageValue );
	}

	public override void OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );

		// Only one is flagged; the sub-turret wins when both are set.
		if( null != m_destructibleSubTurret )
			m_destructibleSubTurret.IsDestroyed = true;
		else if( null != m_destructibleGenericWeapon )
			m_destructibleGenericWeapon.FlagAsDestroyed();

		if( m_scaleToZeroWhenDestroyed )
		{
			transform.localScale = Vector3.zero;
		}
		else
		{
			gameObject.SetActive( false );
		}

		GameObject explosion = PTPoolManager.AllocFromPool(m_explosion, PTPoolManager.EObjectType.FX); 
		explosion.transform.position = transform.position;
		
		// Clearing this lets the next Initialize call run Init again.
		isInitialized = false;
		m_isDestroyed = true;
	}

	public override void LateUpdate ()
	{
		base.LateUpdate ();

		if( m_isDestroyed && m_scaleToZeroWhenDestroyed )
		{
			// Reapplied every LateUpdate, so anything that rescales the part during the frame is
			// overridden.
			transform.localScale = Vector3.zero;
		}
	}
}
