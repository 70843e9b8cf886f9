/*
 * Groups the values, attempt count, retry delay and result callbacks of one score post into plain
 * public fields; it has no methods, so its users do all the handling.
 */
using System;
using System.Collections.Generic;

internal class ScorePostData
{
	// Vars.
	public string	m_type;
	public float	m_timeBeforeRetrying;
	public int		m_postAttemptCount;
	public int		m_score;
	public string	m_strChallengeID;
	public int		m_level;
	public List<BackEndFriend> m_backendFriends;
	public Action<int, int, int, List<float>> m_onScorePostedSuccess;
	public Action<string> m_onScorePostedFailed;
	public int		m_pcIndex;
	public Action<int, int, int, int> m_onPCParticipationDataRequestAndScoreOptionallyPostedSuccess;
}
