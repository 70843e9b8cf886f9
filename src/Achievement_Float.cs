/*
 * Float counterpart of the counter achievement: the value moves toward a target, possibly
 * negative, and is clamped at it. Unlike the integer version, Increment reports nothing online
 * itself; CheckCount reports the unlock instead, on every call once the target is met, including
 * from the constructor. The value is saved under the save key plus ".float".
 */
using UnityEngine;

public class Achievement_Float : Achievement
{
	public Achievement_Float( string strGameID, string strName, string strDescription, string strUnlockText, int iValue, bool bVisible, float fTarget, float fCounter = 0f )
	: base( strGameID, strName, strDescription, strUnlockText, iValue, bVisible, 3f, null )
	{
		m_fTarget = fTarget;
		m_fCounter = fCounter;
		CheckCount();
	}

	public override void Reset()
	{
		base.Reset();
		
		m_fCounter = 0f;
	}
	
	public void Increment( float fIncrement )
	{
		float fPreviousCount = m_fCounter;

		if( m_fTarget >= 0f )
		{
			m_fCounter = Mathf.Min( (fPreviousCount + fIncrement), m_fTarget );
		}
		else
		{
			m_fCounter = Mathf.Max( (fPreviousCount + fIncrement), m_fTarget );
		}

		// Exact float comparison works here because a value that the clamp held at the target
		// equals its previous value.
		if( m_fCounter != fPreviousCount )
		{
			AchievementManager.GetInstance().FlagSynchronisationRequired();

			m_needsToSync = true;
		}

		CheckCount();
	}
	
	private void CheckCount()
	{
		if( ((m_fTarget >= 0f) && (m_fCounter >= m_fTarget))
		  || ((m_fTarget < 0f) && (m_fCounter <= m_fTarget)) )
		{
			// set unlocked
			m_isUnlocked = true;

			ReportUnlockedAchievementOnline( false );
		}
	}

	public override void Save( PTKeyValueStore kvs )
	{
		base.Save( kvs );

		kvs.SetFloat( SaveLoadKey + ".float", m_fCounter );
	}

	public override void Load( PTKeyValueStore kvs )
	{
		base.Load( kvs );

		m_fCounter = kvs.GetFloat( SaveLoadKey + ".float", 0f );
	}

	public override float PercentComplete
	{
		get
		{
			if( m_isUnlocked )
			{
				return 100f;
			}
			else
			{
				float fPercent = (m_fCounter / m_fTarget) * 100f;
				return Mathf.Max( 0f, fPercent );
			}
		}
	}

	// VARIABLES
	private float m_fTarget;
	private float m_fCounter;
}
