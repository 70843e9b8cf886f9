/*
 * Manages a pool of charges that refill one increment at a time. While below max, Process counts a
 * timer down from 1 at 1/cooldown per second. Each time the timer runs out it adds the increment,
 * plays the recharge sound if one is set, and restarts at 1. The consume methods remove charges,
 * clamping at zero. Process also stores the recharging and overheated flags it is given, which the
 * getters expose.
 */
using UnityEngine;
using System;

public class PlayerCooldown
{
	private float m_fDuration;
	private int m_iMaxCharges;
	private float m_fRate;
    private float m_fTimer;
	private int m_iCurrentCharges;
	private int m_iChargeIncrement;
    private bool m_isRecharging;
    private float m_fPrimaryThreshold;
    private float m_fSecondaryThreshold;
    private bool m_isOverheated;
    private System.Action m_CooldownReadyCallback;
    public string m_RechargeAudio;
    public Transform m_Parent;

    public System.Action Callback
    {
        get { return m_CooldownReadyCallback; }
        set { m_CooldownReadyCallback = value; }
    }

    public bool IsRecharging { get { return m_isRecharging; } }
    public bool IsOverheated { get { return m_isOverheated; } }
    public float PrimaryThreshold { get { return m_fPrimaryThreshold; } }
    public float SecondaryThreshold { get { return m_fSecondaryThreshold; } }

	public void	Init( int iMaxCharges, float fCooldownTime, int iChargeIncr = 1, float primaryThreshold = 0.0f, float secondaryThreshold = 0.0f )
	{
        m_iMaxCharges = iMaxCharges;
		m_iCurrentCharges = iMaxCharges;
		m_fTimer = 0;
        // A 9 s cooldown gives a rate of about 0.111 per second.
        m_fRate = 1.0f / fCooldownTime;
		m_iChargeIncrement = iChargeIncr;
        m_isRecharging = false;
        m_fPrimaryThreshold = primaryThreshold;
        m_fSecondaryThreshold = secondaryThreshold;
	}

    public void SetCooldownTime( float newTime )
    {
        m_fRate = 1.0f / newTime;
    }

    public void Process ( float fTimeStep, bool isRecharging = true, bool isOverheated = false )
	{
        if (isRecharging && (m_iCurrentCharges < m_iMaxCharges))
        {
            // Tick down to zero, then transfer to charges.
            if (m_fTimer > 0.0f)
            {
                // The first Process call below max only arms the timer, so each refill cycle
                // begins one tick late.
                m_fTimer -= fTimeStep * m_fRate;
                if (m_fTimer <= 0.0f)
                {
                    // The timer resets to exactly 1, so any overshoot past zero is discarded
                    // rather than carried over.
                    m_fTimer = 1.0f;
                    // With max 3, current 2 and an increment of 2, the count caps at 3.
                    m_iCurrentCharges = Mathf.Min(m_iMaxCharges, m_iCurrentCharges + m_iChargeIncrement);
                    if ( m_RechargeAudio != null && m_Parent != null ) 
                        PTAudio.GetInstance().Play( m_RechargeAudio, m_Parent.position, false );

                }

                // Charges were below max on entry, so this fires only on the tick that fills the
                // pool.
                if ( m_iCurrentCharges == m_iMaxCharges && m_CooldownReadyCallback != null )
                    m_CooldownReadyCallback();
            }
            else
            { 
                // Set timer to 1.0f so recharge will start on next tick.
                m_fTimer = 1.0f;
            }
        }

        // The flags are stored after the tick, so the getters report this call's arguments.
        m_isRecharging = isRecharging;
        m_isOverheated = isOverheated;
    }

    public int GetNumCharges()
	{
        return m_iCurrentCharges;
	}

    public int GetMaxCharges()
    {
        return m_iMaxCharges;
    }

    public float GetTimerValue()
    {
       // The value counts down from 1 during a refill and keeps its last value while charges are
       // full.
       return m_fTimer;
    }

    public void ConsumeCharge()
	{
        m_iCurrentCharges = Mathf.Max( 0, m_iCurrentCharges-1 );
	}

    public void ConsumeCharges(int iCount)
    {
        m_iCurrentCharges = Mathf.Max(0, m_iCurrentCharges - iCount);
    }

    public void SetAtLeastOneCharge()
    {
        // Raises the count to 1 only when it is zero and leaves higher counts alone.
        m_iCurrentCharges = Mathf.Max(m_iCurrentCharges, 1);
    }
}
