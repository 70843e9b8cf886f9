using UnityEngine;
// Contains no explicit references to game objects or data - pure concepts and pure methods.
// Allows convenient procedural & algebraic movement/animation, which can be applied to whatever data is wanted.

public class PTValueTweener
{
    /// <summary>
    /// Value stays within 0..1. A sign in m_change gives the direction, and zero means the tweener
    /// is stopped.
    /// </summary>
    private float m_value;          // The current value of the timer
    private float m_change;         // The per-second change in the timer value
    private float m_rate;           // The absolute rate of change that the timer will have
    private bool m_loop;            // Whether the timer will loop or not
    private bool m_bounce;          // Whether the timer will bounce once it reaches the extreme of its range

    public PTValueTweener(float rate, bool loop, bool bounce)
    {
        m_rate = rate;
        m_loop = loop;
        m_bounce = bounce;

        // Starts stopped; call Start, Forward or Backward to begin moving.
        Reset();
    }

    /// <summary>
    /// Reset to the default state.
    /// </summary>
    public void Reset()
    {
        m_value = 0.0f;
        m_change = 0.0f;
    }

    public void Start()
    {
        m_value = 0.0f;
        m_change = m_rate;
    }

    public void Reverse()
    {
        m_change = -m_change;
    }

    /// <summary>
    /// Sets the value to moving forward
    /// </summary>
    public void Forward()
    {
        // Keeps the current direction if it is already forward; otherwise it starts forward at the
        // full rate.
        if (m_change <= 0.0f)
            m_change = m_rate;
    }

    public void Backward()
    {
        if (m_change >= 0.0f)
            m_change = -m_rate;
    }
    /// <summary>
    /// Stop the timer moving.
    /// </summary>
    public void Stop()
    {
        m_value = 0.0f;
        m_change = 0.0f;
    }

    public void Update(bool realTime = false)
    {   
        if (m_change != 0.0f)
        {            
            if(realTime)
                m_value += m_change * RealTime.deltaTime;
            else
                m_value += m_change * Time.deltaTime;
            
            // Clamps to the range ends. At rate 2 and delta 0.6, 0 becomes 1.2, which clamps to 1
            // before BounceLoopStop runs.
            if ( m_value >= 1.0f )
            {
                m_value = 1.0f;
                BounceLoopStop();
            }
            else if ( m_value <= 0.0f )
            {
                m_value = 0.0f;
                BounceLoopStop();
            }
        }
    }

    /// <summary>
    /// If the time has reached the end, decide whether to bounce, loop or stop.
    /// </summary>
    private void BounceLoopStop()
    
    {
        if (m_bounce)
        {
            // A looping bounce reverses direction at both ends forever.
            if (m_loop)
                m_change = -m_change;           // bounce = reverse, loop
            else
            {
                // A one-way bounce reverses its direction at 1, and it
                // stops only on returning to 0.
                if (m_value == 0.0f)            // one-way bounce = reverse, stop (once the value has returned to 0)
                    m_change = 0.0f;
                else
                    m_change = -m_change;
            }
        }
        else
        {
            // Restarts from 0 even when running backward. A negative change would then hit 0 again
            // on the next update and restart again.
            if (m_loop)
                m_value = 0.0f;                 // loop = restart
            else
                m_change = 0.0f;                // one-way = stop
        }
    }

    /// <summary>
    /// Is the timer active?
    /// </summary>
    public bool IsActive()
    {
        return !(m_change == 0.0f);
    }

    /// <summary>
    /// Get the current timer value.
    /// </summary>
    public float GetValue()
    {
        return m_value;
    }

    /// <summary>
    /// Get the current per-second rate of change of the timer value.
    /// </summary>
    public float GetChange()
    {
        return m_change;
    }
}
