/*
 * Runs a tween as a per-frame state machine for subclasses: In and Out phases move a value, with a
 * Wait phase of m_waitTime seconds after each. Each frame Update runs the current phase's Execute
 * method, then ApplyValue, then ReachedValue, and a true result moves to the next stage.
 * TransitionToNextStage uses m_previousState to alternate, so the cycle runs In, Wait, Out, Wait,
 * In. Reset sets the state to None, and Update then does nothing until StartTweening, or OnEnable
 * with m_playOnAwake, sets In.
 */
using UnityEngine;

/// <summary>
///   Base class for each tween containing the behavior of the animation.
/// </summary>
public abstract class PTBaseTweener : MonoBehaviour
{
  [SerializeField]
  protected int m_id;
  protected State m_currentState;
  protected State m_previousState;
  protected float m_originalSpeed;
  protected float m_currentWaitTime;
  protected bool m_reverse;
  protected bool m_isTweening;

  [SerializeField]
  protected float m_speed = 1f;

  [SerializeField]
  protected float m_waitTime = 1f;

  [SerializeField] protected bool m_playOnAwake = true;
  [SerializeField] protected bool m_looping     = true;

  public bool Reverse
  {
    get { return m_reverse; }

    set
    {
      // Reverse cannot be turned on while looping; the assignment is ignored.
      if ( m_looping && value )
      {
        return;
      }

      m_reverse = value;
    }
  }

  public bool Looping
  {
    get { return m_looping; }

    set
    {
      // Turning looping on clears reverse, so these setters never leave both true.
      if ( m_reverse && value )
      {
        m_reverse = false;
      }

      m_looping = value;
    }
  }

  public int ID
  {
    get { return m_id; }
  }

  public float Speed
  {
    get { return m_speed; }

    set
    {
      m_speed         = value;
      // Keeps a copy of the speed so subclasses can restore it after changing m_speed during a
      // tween.
      m_originalSpeed = m_speed;
    }
  }

  protected void OnEnable()
  {
    Reset();

    if ( m_playOnAwake )
    {
      m_previousState = State.Wait;
      m_currentState  = State.In;
      m_isTweening    = true;
    }
  }

  public void Update()
  {
    if ( m_currentState == State.None )
    {
      return;
    }

    if ( m_currentState == State.In )
    {
      ExecuteStateIn();
    }
    else if ( m_currentState == State.Out )
    {
      // A non-looping tween is stopped on its first Out frame, after one In and one Wait; the
      // calls below still run for this frame.
      if ( !m_looping )
      {
        StopTweening();
        m_reverse    = false;
        m_isTweening = false;
      }

      ExecuteStateOut();
    }
    else if ( m_currentState == State.Wait )
    {
      m_currentWaitTime += Time.deltaTime;

      if ( m_currentWaitTime < m_waitTime )
      {
        return;
      }

      TransitionToNextStage();
      return;
    }

    ApplyValue();

    if ( ReachedValue() )
    {
      TransitionToNextStage();
    }
  }

  /// <summary>
  ///   Starts the animation cycle.
  /// </summary>
  public virtual void StartTweening()
  {
    if ( !m_reverse )
    {
      // When reversing, Reset is skipped, so the tween goes on from its current value.
      Reset();
    }

    m_previousState = State.Wait;
    m_currentState  = State.In;
    m_isTweening    = true;
  }

  /// <summary>
  ///   Stops the animation cycle.
  /// </summary>
  public void StopTweening()
  {
    Reset();
  }

  public bool IsTweening()
  {
    return m_isTweening;
  }

  /// <summary>
  ///   Handles the transition to the next tweener state.
  /// </summary>
  private void TransitionToNextStage()
  {
    // Leaving a Wait: the phase recorded before it selects the opposite one, and previous becomes
    // Wait again so the next call takes the last branch.
    if ( m_previousState == State.In )
    {
      m_previousState = State.Wait;
      m_currentState  = State.Out;
    }
    else if ( m_previousState == State.Out )
    {
      m_previousState = State.Wait;
      m_currentState  = State.In;
    }
    else
    {
      // Leaving In or Out: remember which one ended and start the wait timer from zero.
      m_previousState = m_currentState;
      m_currentState  = State.Wait;
      m_currentWaitTime = 0f;
    }
  }

  /// <summary>
  ///   Make use of the tween value here.
  /// </summary>
  protected virtual void ApplyValue()
  {
  }

  protected virtual void ExecuteStateIn()
  {
  }

  protected virtual void ExecuteStateOut()
  {
  }

  protected virtual bool ReachedValue()
  {
    return false;
  }

  protected virtual void Reset()
  {
    m_previousState = State.None;
    m_currentState  = State.None;
    m_isTweening    = false;
    m_currentWaitTime = 0f;
  }

  protected enum State
  {
    None,
    In,
    Wait,
    Out,
    Count
  }
}
