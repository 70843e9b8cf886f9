/*
 * Loops an NPC model's legacy Animation component between idle and look clips, with celebrate as a
 * one-off. Update polls each frame: when the current clip stops, idle hands off to look, and look
 * or celebrate return to idle. PlayAnimation stops everything, starts the chosen clip and sets the
 * state Update watches.
 */
using UnityEngine;

public class QuestsNPC : MonoBehaviour
{
	[SerializeField]
	GameObject m_model;

	[SerializeField]
	string m_idleAnim;

	[SerializeField]
	string m_lookAnim;

	[SerializeField]
	string m_celebrateAnim;

	public enum EAnimation
	{
		Idle,
		Look,
		Celebrate
	}

	/// <summary>
	/// Starts as Idle, so if the idle clip isn't playing on the first frame Update switches
	/// straight to look.
	/// </summary>
	EAnimation m_animation;

	private void Update()
	{
		switch( m_animation )
		{
			case EAnimation.Idle:
				if( !m_model.animation.IsPlaying( m_idleAnim ) )
				{
					m_model.animation.Play( m_lookAnim );
					m_animation = EAnimation.Look;
				}
				break;
			case EAnimation.Look:
				if( !m_model.animation.IsPlaying( m_lookAnim ) )
				{
					m_model.animation.Play( m_idleAnim );
					m_animation = EAnimation.Idle;
				}
				break;
			case EAnimation.Celebrate:
				if( !m_model.animation.IsPlaying( m_celebrateAnim ) )
				{
					m_model.animation.Play( m_idleAnim );
					m_animation = EAnimation.Idle;
				}
				break;
		}
	}

	public void PlayAnimation( EAnimation animation )
	{
		m_animation = animation;
		m_model.animation.Stop();
		switch( animation )
		{
			case EAnimation.Idle:
				m_model.animation.Play( m_idleAnim );
				break;
			case EAnimation.Look:
				m_model.animation.Play( m_lookAnim );
				break;
			case EAnimation.Celebrate:
				m_model.animation.Play( m_celebrateAnim );
				break;
		}
	}
}
