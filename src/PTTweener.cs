using UnityEngine;

public abstract class PTTweener : MonoBehaviour
{
  public float duration = 0.5f;
  protected float m_fValue;
  protected float m_fRate;

  /// <summary>
  ///   Advance the play factor.
  /// </summary>
  private void Start()
  {
    // The first value is applied at Start, so the element shows its starting state before any
    // Play.
    InternalUpdate( 0f );
  }

  /// <summary>
  ///   Advance the play factor.
  /// </summary>
  private void Update()
  {
    // Unscaled real time is used, so tweens keep running while the game is paused.
    InternalUpdate( RealTime.deltaTime );
  }

  /// <summary>
  ///   Advance the play factor by the timestep x the rate.
  /// </summary>
  /// <param name="fTimeStep">The amount the advance the value.</param>
  protected virtual void InternalUpdate( float fTimeStep )
  {
    // If the rate is still greater than 0, advance the value.
    if ( m_fRate > 0.0f )
    {
      // With duration 0.5 the rate is 2, so the value goes from 0 to 1 in half a second.
      m_fValue += m_fRate * fTimeStep;
      if ( m_fValue >= 1.0f )
      {
        m_fValue = 1.0f;
        m_fRate = 0.0f;
        // The component disables itself when it finishes, and Play enables it again.
        enabled = false;
      }
    }

    // If the rate is still less then 0, reduce the value.
    if ( m_fRate < 0.0f )
    {
      m_fValue += m_fRate * fTimeStep;
      if ( m_fValue <= 0.0f )
      {
        m_fValue = 0.0f;
        m_fRate = 0.0f;
        enabled = false;
      }
    }

    // Apply the current Tween value.
    ApplyValue();
  }

  /// <summary>
  ///   Play the animation.
  /// </summary>
  /// <param name="bForward">True if we are going from 0 to 1.. false if we are going from 1 to 0.</param>
  public virtual void Play( bool bForward )
  {
    // If we are playing forward.
    if ( bForward )
    {
      // If we have no duration.
      if ( duration <= 0.0f )
      {
        // Our value is set to 1 and our rate to 0.
        m_fValue = 1.0f;
        // A zero or negative duration jumps straight to the end instead of dividing by zero.
        m_fRate = 0.0f;
      }
      else
      {
        // Set our rate to play for the duration we set.
        m_fRate = 1.0f / duration;
      }
    }
    else // If we are playing the animation backwards.
    {
      // If we have no duration.
      if ( duration <= 0.0f )
      {
        // Our value is 0 and our rate is 0
        m_fValue = 0.0f;
        m_fRate = 0.0f;
      }
      else
      {
        // Set our rate to play backwards for the duration we set.
        m_fRate = -1.0f / duration;
      }
    }

    // Enable the animation.
    enabled = true;

    // Kick off the first frame of the animation.
    InternalUpdate( 0f );
  }

  /// <summary>
  ///   Complete the animation immediately.  Used for cancels to get the UI into a known state.
  /// </summary>
  public virtual void Skip()
  {
    // Skip sets the value and rate before the update so that the end value is applied at once.
    m_fValue = 1.0f;
    m_fRate = 0.0f;

    // Kick off the first frame of the animation.
    InternalUpdate( 0f );
  }

  /// <summary>
  ///   Stop the animation and reset it to its initial value.
  /// </summary>
  public virtual void Reset()
  {
    m_fValue = 0.0f;
    m_fRate = 0.0f;

    // Kick off the first frame of the animation.
    InternalUpdate( 0f );
  }

  /// <summary>
  ///   If we are still playing, return true.
  /// </summary>
  /// <returns>return true if there is still playback happening.</returns>
  public virtual bool IsTweening()
  {
    // "Playing" means only that the rate is not zero; the position of the value is not checked.
    return m_fRate != 0.0f;
  }

  /// <summary>
  ///   Get our playback rate.
  /// </summary>
  public float GetRate()
  {
    return m_fRate;
  }

  /// <summary>
  ///   Get our playback progress.
  /// </summary>
  public float GetTweenValue()
  {
    return m_fValue;
  }

  public abstract void ApplyValue();
}
