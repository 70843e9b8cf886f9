using UnityEngine;
using GameSparks.Core;

/// <summary>
/// One friends-list entry parsed from GameSparks data, plus its avatar state.
/// </summary>
public class BackEndFriend
{
	// Parsed GS data.
	public string	strUID = "NULL";
	public string	strDisplayName = "UNKNOWN";
	public string	strFacebookID = string.Empty;
	public string	strGameCenterID = string.Empty;
	public string	strFacebookName = string.Empty;
	public string	strGameCenterName = string.Empty;
	public bool		bIsLocalPlayer = false;
	public int		iLevel = 0;
	public int		iGearRating = 0;
	public Texture2D texAvatar;
	public int		iDefaultAvatar = 0;
	/// <summary>
	/// Stays true until a real avatar is loaded; the avatar loader retries while it is set.
	/// </summary>
	public bool		bHasDefaultAvatar = true;
	public string	strScoreBeatChallengeId = null;

	/// <summary>
	/// Gets the default avatar.
	/// </summary>
	/// <returns>The default avatar.</returns>
	public Texture2D GetDefaultAvatar()
	{
		// Loads from Resources on each call; may be null if the asset is not found.
		Texture2D defaultAvatarTexture = Resources.Load("default_profile_pic") as Texture2D;

		return defaultAvatarTexture;
	}

	/// <summary>
	/// Gets the avatar.
	/// </summary>
	/// <returns>The avatar.</returns>
	public Texture2D GetAvatar()
	{
		return (texAvatar != null) ? texAvatar : GetDefaultAvatar();
	}

	/// <summary>
	/// Gets the name of the social.
	/// </summary>
	/// <returns>The social name.</returns>
	public string GetSocialName()
	{
		// Always show us what we set our name to.
		if(bIsLocalPlayer)
		{
			return BackEnd.GetInstance().GetPlayerSocialName(true);
		}

		// Facebook name beats Game Center name, which beats the GameSparks display name.
		if(strFacebookID != string.Empty && strFacebookName != string.Empty)
		{
			return strFacebookName;
		}

		if(strGameCenterID != string.Empty && strGameCenterName != string.Empty)
		{
			return strGameCenterName;
		}

		return strDisplayName;
	}

	/// <summary>
	/// Get the name that shoule be displayed to this friend.
	/// </summary>
	/// <returns>The our name displayed to this friend.</returns>
	public string GetOurNameDisplayedToThisFriend()
	{
		// Shows our name on the network this friend shares, falling back to the knight name.
		if(strFacebookID != string.Empty)
		{
			string strFacebookName = BackEnd.GetInstance().GetFacebookName();
			if(strFacebookName != null && strFacebookName != string.Empty)
			{
				return strFacebookName;
			}
		}

		if(strGameCenterID != string.Empty)
		{
			string strGameCenterName = BackEnd.GetInstance().GetGameCenterName();
			if(strGameCenterName != null && strGameCenterName != string.Empty)
			{
				return strGameCenterName;
			}
		}

		return GameData.GetInstance().GetPlayerData().GetKnightName();
	}
}
