/*
 * A one-off achievement that unlocks once, flags the manager for an online sync and reports itself
 * online at that moment.
 */
using UnityEngine;

public class Achievement_Binary : Achievement
{
	public Achievement_Binary( string strGameID, string strName, string strDescription, string strUnlockText, int awardValue=1, bool isVisble=true )
		: base( strGameID, strName, strDescription, strUnlockText, awardValue, isVisble, 3, null )
	{
		
	}

	public void Unlock()
	{
		// Repeat calls do nothing, so an already unlocked achievement is never reported twice.
		if( !m_isUnlocked )	// If this achievement isn't yet unlocked...
		{
			AchievementManager achievementMgr = AchievementManager.GetInstance();
			achievementMgr.FlagSynchronisationRequired();

			m_needsToSync = true;
			m_isUnlocked = true;	// Force an Unlock, ignoring the count
			ReportUnlockedAchievementOnline(false);
		}
	}
}
