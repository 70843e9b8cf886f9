/*
 * Adds an extra legacy Animation object that plays alongside the Animator trigger of the base
 * attack. The sign of m_delayOnExtraAnim decides which of the two starts later, using a coroutine.
 * The extra object is shown when played and hidden again by OnAnimFinished or by any of the
 * attack-finished overrides.
 */
using UnityEngine;
using System.Collections;

public class BehaviourHandlerFaceTargetAttackPlusExtraAnimationObj : BehaviourHandlerFaceTargetAttack
{
	[SerializeField]
	private Animation m_anim;

	[SerializeField]
	private float m_delayOnExtraAnim = 0;

	public override void Init()
	{
		base.Init ();
	}

	protected override void OnBeginAttackAnim()
	{
		// Sets Active itself instead of calling the base method, since the trigger is now fired in
		// one of three ways.
		m_eAnimState = EAnimState.Active;

		// Example: 0.4 fires the Animator trigger now and the extra animation 0.4s later; -0.4
		// plays the extra animation now and fires the trigger 0.4s later.
		if( m_delayOnExtraAnim > 0 ) // then extra anim is delayed
		{
			m_Animator.SetTrigger(AnimTrigger);
			StartCoroutine( DelayedTriggerAnimationAnim(Mathf.Abs(m_delayOnExtraAnim)) );
		}
		else if ( m_delayOnExtraAnim < 0 ) // then animator anim is delayed
		{
			PlayAnimation();
			StartCoroutine(DelayedTriggerAnimatorAnim( Mathf.Abs(m_delayOnExtraAnim)) );
		}
		else // no delay
		{
			m_Animator.SetTrigger (AnimTrigger);
			PlayAnimation();
		}
	}

	IEnumerator DelayedTriggerAnimatorAnim( float delay )
	{
		yield return new WaitForSeconds( delay );
		
		m_Animator.SetTrigger(AnimTrigger);
		
		yield break;
	}

	IEnumerator DelayedTriggerAnimationAnim( float delay )
	{
		yield return new WaitForSeconds( delay );

		PlayAnimation();
		yield break;
	}

	void PlayAnimation()
	{
		m_anim.gameObject.SetActive(true);
		m_anim.Play();

	}

	public void OnAnimFinished()
	{
		m_anim.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the extra object even when the base call ignores the event because the weapon type
	/// does not match.
	/// </summary>
	public override void OnAttackAnimFinished()
	{
		base.OnAttackAnimFinished ();
		m_anim.gameObject.SetActive (false);
	}

	public override void OnSecondaryAttackAnimFinished()
	{
		base.OnSecondaryAttackAnimFinished ();
		m_anim.gameObject.SetActive (false);
	}
	
	public override void OnTertiaryAttackAnimFinished()
	{
		base.OnTertiaryAttackAnimFinished ();
		m_anim.gameObject.SetActive (false);
	}
	
	public override void OnQuaternaryAttackAnimFinished()
	{
		base.OnQuaternaryAttackAnimFinished ();
		m_anim.gameObject.SetActive (false);
	}

}
