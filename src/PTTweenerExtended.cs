using UnityEngine;

/// <summary>
/// A tween from 0 to 1 (or back) over its duration, in unscaled time, that a subclass applies to
/// what it animates. Over PTTweener it adds a start delay (RestartWithDelay) and an Init step.
/// The component disables itself when a tween ends; Play and RestartWithDelay enable it again.
/// </summary>
public abstract class PTTweenerExtended : MonoBehaviour
{
	public float duration = 0.5f;
	public float delay = 0f;

	protected float m_fValue;
	protected float m_fRate;
	protected float m_fDelayRemaining;

	protected virtual void Awake()
	{
		Init();
	}

	/// <summary>
	/// Sets the tween up and applies its current value, so the element shows its starting state.
	/// </summary>
	protected virtual void Init()
	{
		ApplyValue();
	}

	protected virtual void OnEnable()
	{
	}

	private void Update()
	{
		InternalUpdate( RealTime.deltaTime );
	}

	protected virtual void InternalUpdate( float fTimeStep )
	{
		if ( m_fDelayRemaining > 0.0f )
		{
			m_fDelayRemaining -= fTimeStep;
			if ( m_fDelayRemaining > 0.0f )
			{
				return;
			}
			// What is left of the step after the delay runs the tween on.
			fTimeStep = -m_fDelayRemaining;
			m_fDelayRemaining = 0.0f;
		}

		if ( m_fRate > 0.0f )
		{
			m_fValue += m_fRate * fTimeStep;
			if ( m_fValue >= 1.0f )
			{
				m_fValue = 1.0f;
				m_fRate = 0.0f;
				enabled = false;
			}
		}
		else if ( m_fRate < 0.0f )
		{
			m_fValue += m_fRate * fTimeStep;
			if ( m_fValue <= 0.0f )
			{
				m_fValue = 0.0f;
				m_fRate = 0.0f;
				enabled = false;
			}
		}

		ApplyValue();
	}

	/// <summary>
	/// Plays from the current value towards 1 (forward) or 0, with no delay.
	/// </summary>
	public virtual void Play( bool bForward )
	{
		m_fDelayRemaining = 0.0f;
		StartTween( bForward );
		enabled = true;
		InternalUpdate( 0f );
	}

	/// <summary>
	/// Goes back to the start of the direction (0 forward, 1 backward), shows it, and plays after
	/// the delay.
	/// </summary>
	public virtual void RestartWithDelay( bool bForward )
	{
		m_fValue = bForward ? 0.0f : 1.0f;
		StartTween( bForward );
		m_fDelayRemaining = delay;
		enabled = true;
		if ( m_fDelayRemaining > 0.0f )
		{
			ApplyValue();
		}
		else
		{
			InternalUpdate( 0f );
		}
	}

	/// <summary>
	/// Ends the tween at once at its end value.
	/// </summary>
	public virtual void Skip()
	{
		m_fValue = 1.0f;
		m_fRate = 0.0f;
		m_fDelayRemaining = 0.0f;
		ApplyValue();
	}

	/// <summary>
	/// Stops the tween and puts it back to its start value.
	/// </summary>
	public virtual void Reset()
	{
		m_fValue = 0.0f;
		m_fRate = 0.0f;
		m_fDelayRemaining = 0.0f;
		ApplyValue();
	}

	/// <summary>
	/// True while the tween is waiting out its delay or moving.
	/// </summary>
	public virtual bool IsTweening()
	{
		return m_fRate != 0.0f || m_fDelayRemaining > 0.0f;
	}

	/// <summary>
	/// Progress of the tween, 0 to 1.
	/// </summary>
	public virtual float GetTweenValue()
	{
		return m_fValue;
	}

	private void StartTween( bool bForward )
	{
		if ( duration <= 0.0f )
		{
			// No duration: straight to the end.
			m_fValue = bForward ? 1.0f : 0.0f;
			m_fRate = 0.0f;
		}
		else
		{
			m_fRate = ( bForward ? 1.0f : -1.0f ) / duration;
		}
	}

	protected abstract void ApplyValue();
}
