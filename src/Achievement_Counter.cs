/*
 * Tracks an integer counter toward a target that may be negative, in which case it counts down.
 * Increment clamps the counter at the target, flags synchronisation only when the value changed,
 * reports the increment online and unlocks once the target is met. Save and Load keep the counter
 * under the save key plus ".int".
 */
using UnityEngine;

public class Achievement_Counter : Achievement
{
	public Achievement_Counter( string strGameID, string strName, string strDescription, string strUnlockText, int awardValue, bool isVisble, int countTarget, int count = 0 )
	: base( strGameID, strName, strDescription, strUnlockText, awardValue, isVisble, 3f, null )
	{
		m_countTarget = countTarget;
		m_counter = count;
		CheckCount();
	}

	public override void Reset()
	{
		base.Reset();
		
		m_counter = 0;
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
				// For a countdown both values are negative, so a counter of -5 against a target of
				// -10 still yields 50.
				float fPercent = ((float) m_counter / (float) m_countTarget) * 100f;
				return Mathf.Max( 0f, fPercent );
			}
		}
	}

	public override bool IsIncremental
	{
		get
		{
			return true;
		}
	}

	
	public int Counter
	{
		get
		{
			return m_counter;
		}
	}

	public void Increment( int iIncrement = 1 )
	{
		int iPreviousCount = m_counter;

		// The clamp keeps the counter from passing the target: target 10, counter 8, Increment(5)
		// gives min(13, 10) = 10; target -10, counter -8, Increment(-5) gives max(-13, -10) = -10.
		if( m_countTarget >= 0 )
		{
			m_counter = Mathf.Min( (iPreviousCount + iIncrement), m_countTarget );
		}
		else
		{
			m_counter = Mathf.Max( (iPreviousCount + iIncrement), m_countTarget );
		}

		if( m_counter != iPreviousCount )
		{
			AchievementManager.GetInstance().FlagSynchronisationRequired();

			m_needsToSync = true;
		}
		
		ReportIncrementalAchievementOnline( iIncrement );

		CheckCount();
	}
	
	private bool IsCountFulfilled()
	{
		bool bFulfilled = (m_countTarget >= 0) && (m_counter >= m_countTarget);;
		bFulfilled |= (m_countTarget < 0) && (m_counter <= m_countTarget);
	   
		return bFulfilled;
	}

	private void CheckCount()
	{
		if( IsCountFulfilled() )
		{
			// set unlocked
			m_isUnlocked = true;
		}
	}

	public override void Save( PTKeyValueStore kvs )
	{
		base.Save( kvs );

		kvs.SetInt( SaveLoadKey + ".int", m_counter );
	}

	public override void Load( PTKeyValueStore kvs )
	{
		base.Load( kvs );

		m_counter = kvs.GetInt( SaveLoadKey + ".int", 0 );
	}

	
	// VARIABLES
	private int m_countTarget;
	private int m_counter;
}
