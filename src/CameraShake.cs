using UnityEngine;

/// <summary>
/// Builds one position offset per Process call from two decaying effects: a random shake inside a
/// sphere, and a wobble made of summed sines and cosines. The trigger methods only reset timers and
/// force, and the offset restarts from zero on each call, so nothing builds up between calls.
/// </summary>
public class CameraShake
{
    private float m_fShakeTimer = 0.0f;
    private float m_fWobbleTimer = 0.0f;
    private float m_fWobbleCycle = 0.0f;

    private Vector3 m_vPosOfs = Vector3.zero;
    private const float c_fSmallShakeForce = 0.25f;
    private const float c_fBigShakeForce = 0.5f;

    private float m_fCurrentShakeForce = c_fSmallShakeForce;

    public void Process(float fTimeStep)
    {
        m_vPosOfs = Vector3.zero;

        if (m_fShakeTimer > 0.0f)
        {
            m_vPosOfs += Random.insideUnitSphere * (m_fCurrentShakeForce * m_fShakeTimer);
            // The timer falls at twice the step, so a timer of 1 lasts half a second and a timer
            // of 2 lasts one second, with the radius shrinking linearly. A big shake starts at a
            // radius of 0.5 × 2 = 1.
            m_fShakeTimer -= fTimeStep * 2.0f;
        }

        if (m_fWobbleTimer > 0.0f)
        {
            m_fWobbleCycle += fTimeStep;

            float fAmp = 0.015f;
            Vector3 vDir;
            // Each axis sums a sine and a cosine, so x and z reach at most 0.03 and y reaches 0.06
            // before scaling by the remaining timer.
            vDir.x = (Mathf.Sin(m_fWobbleCycle * 15.0f) + Mathf.Cos(m_fWobbleCycle * 39.0f)) * fAmp;
            vDir.y = (Mathf.Sin(m_fWobbleCycle * 23.0f) + Mathf.Cos(m_fWobbleCycle * 37.0f)) * fAmp * 2.0f;
            vDir.z = (Mathf.Sin(m_fWobbleCycle * 17.0f) + Mathf.Cos(m_fWobbleCycle * 22.0f)) * fAmp;

            m_fWobbleTimer -= fTimeStep * 2.0f;

            m_vPosOfs += vDir * m_fWobbleTimer;
        }
        else
        {
            // Picking a random phase while idle makes each wobble start at a different point of
            // its pattern.
            m_fWobbleCycle = Random.Range(0.0f, 1000.0f);
        }
    }

    public Vector3 GetPositionOffset()
    {
        return m_vPosOfs;
    }

    public void TriggerSmallShake()
    {
        m_fShakeTimer = 1.0f;
        m_fCurrentShakeForce = c_fSmallShakeForce;
    }

    public void TriggerBigShake()
    {
        m_fShakeTimer = 2.0f;
        m_fCurrentShakeForce = c_fBigShakeForce;
    }

    /// <summary>
    /// duration sets the timer directly, so the shake lasts half that many seconds.
    /// </summary>
    public void TriggerCustomShake(float force, float duration)
    {
        m_fShakeTimer = duration;
        m_fCurrentShakeForce = force;
    }

    public void TriggerWobble()
    {
        m_fWobbleTimer = 1.0f;
    }
}
