using UnityEngine;

/// <summary>
///   Base class for any tween that involves a range from a beginning to an end value.
/// </summary>
public abstract class PTBaseFromToValueTweener : PTBaseTweener
{
  [SerializeField]
  protected float m_fromValue;
  [SerializeField]
  protected Transform[] m_transformList;
  [SerializeField]
  protected float m_toValue = 1f;
  protected float m_currentValue = 1f;

  /// <summary>
  /// The base OnEnable is protected and not virtual, so this private method forwards to it so that
  /// Unity calls it.
  /// </summary>
  private void OnEnable()
  {
    base.OnEnable();
  }

  private new void Update()
  {
    base.Update();
  }

  /// <summary>
  ///   Handles the first animation cycle.
  /// </summary>
  protected override void ExecuteStateIn()
  {
    // The direction of the step follows the sign of to minus from, so ranges that decrease also
    // work.
    if ( m_fromValue < m_toValue )
    {
      m_currentValue += m_speed * Time.deltaTime;
    }
    else
    {
      m_currentValue -= m_speed * Time.deltaTime;
    }
  }

  /// <summary>
  ///   Handles the second animation cycle.
  /// </summary>
  protected override void ExecuteStateOut()
  {
    if ( m_fromValue < m_toValue )
    {
      m_currentValue -= m_speed * Time.deltaTime;
    }
    else
    {
      m_currentValue += m_speed * Time.deltaTime;
    }
  }

  /// <summary>
  ///   Check if we have reached the start or end value so the animation cycle can stop.
  /// </summary>
  protected override bool ReachedValue()
  {
    // The checks use >= and <=, so a frame that overshoots the end still ends the cycle; the value
    // is not clamped.
    if ( m_fromValue < m_toValue )
    {
      if ( m_currentState == State.In && m_currentValue >= m_toValue )
      {
        return true;
      }

      if ( m_currentState == State.Out && m_currentValue <= m_fromValue )
      {
        return true;
      }
    }
    else
    {
      if ( m_currentState == State.In && m_currentValue <= m_toValue )
      {
        return true;
      }

      if ( m_currentState == State.Out && m_currentValue >= m_fromValue )
      {
        return true;
      }
    }

    return false;
  }

  protected override void Reset()
  {
    base.Reset();
    // Each cycle restarts from the start value; with from 0 and to 1, a speed of 1 takes about one
    // second per leg.
    m_currentValue = m_fromValue;
  }
}
