/*
 * Plain data for one leaderboard player. LeaderboardPanel reads it to set up a row, and the
 * defaults mark a missing id and name.
 */
using UnityEngine;

public class LeaderboardUser
{
	public string strUID = "NULL";

	public string strDisplayName = "UNKNOWN";

	public int iLevel = 1;

	public long iRank;

	public long iScore;

	public int iGearRating;

	public string strFacebookID = string.Empty;

	public string strGameCenterID = string.Empty;

	public bool bIsLocalPlayer;

	public bool bIsFriend;

	public int iDefaultAvatar;

	public Texture2D texAvatar;
}
