using System.Collections.Generic;

/// <summary>
/// What a periodic challenge is: its texts and image, where it sorts in the list, the limits a
/// player must be within to enter, its special kind, the special knight's weapons and livery, and
/// what replays cost.
/// </summary>
public class PeriodicChallengeDef
{
	public string NameID = string.Empty;
	public string DescriptionID = string.Empty;
	public string InfoID = string.Empty;
	public string ChallengeImage = string.Empty;
	public int ChallengeListSortOrder;
	public int MaxLevel = int.MaxValue;
	public int MaxGearRating = int.MaxValue;
	public PeriodicChallengeSpecialType SpecialType = PeriodicChallengeSpecialType.None;
	public ItemSubType[] Loadout = new ItemSubType[0];
	public string LiveryID = string.Empty;

	/// <summary>
	/// Hard currency a paid attempt costs, by how many paid attempts came before; the last goes on.
	/// </summary>
	public List<int> ReplayCosts = new List<int>();
	public int MaxAdvertAttempts;

	public void Init( Dictionary<string, object> json )
	{
		NameID = PTJSONUtil.GetString( json, "name", NameID );
		DescriptionID = PTJSONUtil.GetString( json, "description", DescriptionID );
		InfoID = PTJSONUtil.GetString( json, "info", InfoID );
		ChallengeImage = PTJSONUtil.GetString( json, "image", ChallengeImage );
		ChallengeListSortOrder = PTJSONUtil.GetInt( json, "sortOrder", ChallengeListSortOrder );
		MaxLevel = PTJSONUtil.GetInt( json, "maxLevel", MaxLevel );
		MaxGearRating = PTJSONUtil.GetInt( json, "maxGearRating", MaxGearRating );
		SpecialType = PeriodicChallengeData.ReadEnum( json, "specialType", SpecialType );
		LiveryID = PTJSONUtil.GetString( json, "livery", LiveryID );
		MaxAdvertAttempts = PTJSONUtil.GetInt( json, "maxAdvertAttempts", MaxAdvertAttempts );

		List<ItemSubType> loadout = new List<ItemSubType>();
		foreach ( object subType in PeriodicChallengeData.ReadList( json, "loadout" ) )
		{
			ItemSubType value;
			if ( System.Enum.TryParse( System.Convert.ToString( subType ), out value ) )
			{
				loadout.Add( value );
			}
		}
		Loadout = loadout.ToArray();

		ReplayCosts.Clear();
		foreach ( object cost in PeriodicChallengeData.ReadList( json, "replayCosts" ) )
		{
			ReplayCosts.Add( System.Convert.ToInt32( cost, System.Globalization.CultureInfo.InvariantCulture ) );
		}
	}
}
