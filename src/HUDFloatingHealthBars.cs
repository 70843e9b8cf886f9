/*
 * Keeps at most one floating health bar per attackable. ActivateBar skips invalid or dead targets
 * and melee mode, then either refreshes an existing bar's timer or takes a new bar from the pool
 * under the active parent. Bars call RemoveBar to leave the list and return to the pool. Reset
 * clears the list and destroys the parent's children.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUDFloatingHealthBars : MonoBehaviour
{
	public Transform				m_activeBarParent;
	public HUDFloatingHealthBar		m_barTemplate;

	List< HUDFloatingHealthBar >	m_bars			= new List< HUDFloatingHealthBar >();

	public void	Awake()
	{
		// The template stays inactive so it never shows itself and only serves as the pool source.
		m_barTemplate.gameObject.SetActive( false );
	}

	public void	Reset()
	{
		m_bars.Clear();

		for ( int i = 0; i < m_activeBarParent.childCount; ++i )
		{
			Destroy( m_activeBarParent.GetChild( i ).gameObject );
		}
	}

	public void	ActivateBar( AttackableObjectReference atkRef )
	{
		if ( !atkRef.IsValid() || atkRef.Attackable.IsDead() )
		{
			return;
		}

		if (Game.GetInstance().IsInMeleeMode())
		{
			return;
		}

		bool	bFound	= false;

		for ( int i = 0; i < m_bars.Count; ++i )
		{
			// Bars are matched by reference equality; any match refreshes that bar's timer instead
			// of adding another.
			if ( m_bars[ i ].GetAttackableRef() == atkRef )
			{
				bFound	= true;
				m_bars[ i ].ResetTimer();
			}
		}

		if ( !bFound )
		{
			var bar	= PTPoolManager.AllocFromPool( m_barTemplate.gameObject );
			bar.transform.SetParent( m_activeBarParent, false );
			bar.transform.localScale = Vector3.one;
			HUDFloatingHealthBar		barComp	= bar.GetComponent< HUDFloatingHealthBar >();
			barComp.Init( this, atkRef );
			m_bars.Add( barComp );
		}

	}

	public void	RemoveBar( HUDFloatingHealthBar bar )
	{
		m_bars.Remove( bar );
		PTPoolManager.ReturnToPool( bar.gameObject );
	}
}
