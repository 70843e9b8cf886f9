/*
 * Moves a Transform's local position between m_fromPosition and m_toPosition using the base tween
 * states: In heads to the target, Out heads back, and Reverse swaps the two ends. In can step
 * linearly with MoveTowards or ease with SmoothDamp, while Out always uses SmoothDamp. An optional
 * acceleration factor rescales m_speed every frame, and Reset restores the position and speed
 * captured on enable.
 */
using UnityEngine;

/// <summary>
///   Tween for translation animations using Anchored Position.
/// </summary>
public class PTPositionTweener : PTBaseTweener
{
  [SerializeField]
  private Vector3 m_fromPosition;

  [SerializeField]
  private Vector3 m_toPosition;

  [SerializeField]
  private Transform m_transform;

  [SerializeField]
  private float m_accelerationAmount;

  [SerializeField]
  private bool m_fromOrigin = true;

  [SerializeField]
  private bool m_smoothTween = true;

  private Vector3 m_currentPosition;
  private Vector3 m_originalPosition;
  private float   m_smoothTime = 0.2f;
  private Vector3 velocity     = Vector3.zero;

  public Vector3 ToPosition
  {
    get { return m_toPosition; }
    set { m_toPosition = value; }
  }

  public Vector3 FromPosition
  {
    get { return m_fromPosition; }
    set { m_fromPosition = value; }
  }

  private void OnEnable()
  {
    // Captured before base.OnEnable because its Reset call writes m_originalPosition back to the
    // transform and sets m_speed from m_originalSpeed; in the other order, the first enable would
    // set speed to 0.
    m_originalPosition = m_transform.localPosition;
    m_originalSpeed    = m_speed;
    base.OnEnable();

    if ( m_fromOrigin )
    {
      // With m_fromOrigin set, the tween starts from wherever the object was placed.
      m_fromPosition = m_originalPosition;
    }
  }

  private void OnDisable()
  {
    Reset();
  }

  private new void Update()
  {
    base.Update();
  }

  public override void StartTweening()
  {
    base.StartTweening();

    if ( !m_reverse )
    {
      // StartTweening is the only place that seeds m_currentPosition from the start point; a
      // reversed start keeps the current position.
      m_currentPosition = m_fromPosition;
    }

    m_speed = m_originalSpeed;
  }

  /// <summary>
  ///   Handles the first animation cycle.
  /// </summary>
  protected override void ExecuteStateIn()
  {
    if ( m_accelerationAmount != 0f )
    {
      // Multiplies every frame: an amount of 1.1 raises speed by 10 percent per frame and 0.9
      // lowers it; negative results are clamped to 0.
      m_speed *= m_accelerationAmount;

      if ( m_speed < 0f )
      {
        m_speed = 0f;
      }
    }

    if ( !m_reverse )
    {
      if ( m_smoothTween )
      {
        // SmoothDamp eases over about m_smoothTime seconds with m_speed as its maximum speed,
        // while MoveTowards moves m_speed units per second.
        m_currentPosition = Vector3.SmoothDamp( m_currentPosition, m_toPosition, ref velocity, m_smoothTime, m_speed );
      }
      else
      {
        m_currentPosition = Vector3.MoveTowards( m_currentPosition, m_toPosition, m_speed * Time.deltaTime );
      }
    }
    else if ( m_smoothTween )
    {
      m_currentPosition = Vector3.SmoothDamp( m_currentPosition, m_fromPosition, ref velocity, m_smoothTime, m_speed );
    }
    else
    {
      m_currentPosition = Vector3.MoveTowards( m_currentPosition, m_fromPosition, m_speed * Time.deltaTime );
    }
  }

  /// <summary>
  ///   Handles the second animation cycle.
  /// </summary>
  protected override void ExecuteStateOut()
  {
    if ( m_accelerationAmount != 0f )
    {
      m_speed *= m_accelerationAmount;

      if ( m_speed < 0f )
      {
        m_speed = 0f;
      }
    }

    if ( !m_reverse )
    {
      m_currentPosition = Vector3.SmoothDamp( m_currentPosition, m_fromPosition, ref velocity, m_smoothTime, m_speed );
    }
    else
    {
      m_currentPosition = Vector3.SmoothDamp( m_currentPosition, m_toPosition, ref velocity, m_smoothTime, m_speed );
    }
  }

  protected override bool ReachedValue()
  {
    if ( !m_reverse )
    {
      // A phase ends once the position is within 0.001 units of its target, since SmoothDamp
      // approaches a target without landing on it exactly.
      if ( m_currentState == State.In && Vector3.Distance( m_currentPosition, m_toPosition ) <= 0.001f )
      {
        return true;
      }

      if ( m_currentState == State.Out && Vector3.Distance( m_currentPosition, m_fromPosition ) <= 0.001f )
      {
        return true;
      }
    }
    else
    {
      if ( m_currentState == State.In && Vector3.Distance( m_currentPosition, m_fromPosition ) <= 0.001f )
      {
        return true;
      }

      if ( m_currentState == State.Out && Vector3.Distance( m_currentPosition, m_toPosition ) <= 0.001f )
      {
        return true;
      }
    }

    return false;
  }

  protected override void ApplyValue()
  {
    m_transform.localPosition = m_currentPosition;
  }

  protected override void Reset()
  {
    base.Reset();
    m_transform.localPosition = m_originalPosition;
    // Clearing velocity keeps SmoothDamp momentum from carrying into the next tween, and the speed
    // is restored after acceleration changed it.
    velocity                  = Vector3.zero;
    m_speed                   = m_originalSpeed;
  }
}
