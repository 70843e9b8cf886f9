/*
 * Starts a list of tweeners in order, each followed by its own delay, and can hold the sequence
 * until an entry finishes. Play(true) sets progress to 0.5, which marks the sequence as running,
 * and InternalUpdate launches entries only while progress stays between 0 and 1. Once every entry
 * has been launched and none is tweening, progress becomes 1 and rate 0, so IsTweening turns
 * false.
 */
using UnityEngine;

[System.Serializable]
public class PTTweenSequenceEntry
{
  public PTTweener tweener;
  public bool      waitUntilComplete = false;
  /// <summary>
  /// Seconds to wait after this entry starts before the next one is launched.
  /// </summary>
  public float     delayAfter        = 0f;
}

public class PTTweenSequencer : PTTweener
{
  public PTTweenSequenceEntry[] m_tweenerSequence;
  private int                   m_currentTweener;
  private float                 m_delayTimer;

  /// <summary>
  /// Index of the entry the sequence is held on, or -1 when nothing holds it.
  /// </summary>
  private int m_waitUntilCompleteIndex = -1;

  /// <summary>
  ///   Start things rolling
  /// </summary>
  private void Start()
  {
    InternalUpdate( 0f );
  }

  /// <summary>
  ///   Advance the play factor.
  /// </summary>
  private void Update()
  {
    InternalUpdate( RealTime.deltaTime );
  }

  /// <summary>
  ///   Advance the play factor by the timestep x the rate.
  /// </summary>
  /// <param name="fTimeStep">The amount the advance the value.</param>
  protected override void InternalUpdate( float fTimeStep )
  {
    // If we are in the middle of playing, advance our time.
    if ( ( m_fValue > 0f ) && ( m_fValue < 1f ) )
    {
      if ( ( m_waitUntilCompleteIndex >= 0 ) )
      {
        if ( m_tweenerSequence[m_waitUntilCompleteIndex].tweener.IsTweening() )
        {
          return;
        }
        m_waitUntilCompleteIndex = -1;
      }

      if ( m_currentTweener < m_tweenerSequence.Length )
      {
        m_delayTimer -= fTimeStep;
        // The timer counts down by the frame time; with delayAfter 0.3, the next entry starts on
        // the first frame where the accumulated time reaches 0.3.
        if ( m_delayTimer <= 0f )
        {
          PTTweenSequenceEntry sequenceEntry = m_tweenerSequence[m_currentTweener];

          if ( sequenceEntry.tweener != null )
          {
            sequenceEntry.tweener.Play( true );
            m_delayTimer = sequenceEntry.delayAfter;

            if ( sequenceEntry.waitUntilComplete )
            {
              m_waitUntilCompleteIndex = m_currentTweener;
            }
          }

          // A null entry still uses up its slot, and since the timer is left at or below zero, the
          // next entry starts on the following frame.
          m_currentTweener++;
        }
      }
      else if ( m_currentTweener >= m_tweenerSequence.Length )
      {
        bool isTweening = false;

        for ( int i = 0; i < m_tweenerSequence.Length; i++ )
        {
          isTweening |= m_tweenerSequence[i].tweener != null && m_tweenerSequence[i].tweener.IsTweening();
        }

        if ( !isTweening )
        {
          m_fRate  = 0f;
          m_fValue = 1f;
        }
      }
    }
  }

  public override void Play( bool bForward )
  {
    if ( bForward )
    {
      // Forward play does not rewind m_currentTweener, which only Reset does; playing backward
      // leaves progress unchanged.
      m_fValue = 0.5f;
      m_fRate  = 1f;
    }

    enabled = true;

    InternalUpdate( 0f );
  }

  public override void Skip()
  {
    m_fValue           = 1f;
    m_fRate            = 0f;
    // Moves past the end so no further entries are launched.
    m_currentTweener   = m_tweenerSequence.Length + 1;
    m_waitUntilCompleteIndex = -1;

    for ( int i = 0; i < m_tweenerSequence.Length; i++ )
    {
      if ( m_tweenerSequence[i].tweener != null )
      {
        m_tweenerSequence[i].tweener.Skip();
      }
    }
  }

  public override void Reset()
  {
    m_currentTweener    = 0;
    m_fValue = 0f;
    m_fRate  = 0f;
    m_currentTweener = 0;
    m_waitUntilCompleteIndex = -1;

    for ( int i = 0; i < m_tweenerSequence.Length; i++ )
    {
      if ( m_tweenerSequence[i].tweener != null )
      {
        m_tweenerSequence[i].tweener.Reset();
      }
    }
  }

  /// <summary>
  ///   Does nothing
  /// </summary>
  public override void ApplyValue()
  {
  }
}
