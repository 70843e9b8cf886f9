/*
 * Shows a notification that plays its tween forward and stays for two seconds of scaled time. It
 * then plays the tween backwards and deactivates once tweening has stopped with the tween value at
 * or below zero.
 */
using UnityEngine;

public class HUDCheckpointNotification : MonoBehaviour
{
	const float	c_fDeactivateTime = 2.0f;

	PTTweener	m_Tweener;
	float		m_fDeactivateTimer;

	void	Awake()
	{
		m_Tweener	= this.GetComponent< PTTweener >();
		this.gameObject.SetActive( false );
	}

	public void	Show()
	{
		m_fDeactivateTimer	= 0.0f;

		this.gameObject.SetActive( true );
		m_Tweener.Play( true );
	}

	void	OnDisable()
	{
		// Clearing the timer here means the next Show starts a full two-second count.
		m_fDeactivateTimer	= 0.0f;

		this.gameObject.SetActive( false );
	}

	void	Update()
	{
		if ( m_fDeactivateTimer < c_fDeactivateTime )
		{
			m_fDeactivateTimer	+= Time.deltaTime;

			if ( m_fDeactivateTimer >= c_fDeactivateTime )
			{
				m_Tweener.Play( false );
			}
		}
		else
		{
			// Waits for the reverse tween to finish so the notification is not cut off mid-fade.
			if ( !m_Tweener.IsTweening() && m_Tweener.GetTweenValue() <= 0.0f )
			{
				this.gameObject.SetActive( false );
			}
		}
	}

}
