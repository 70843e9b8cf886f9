/// <summary>
/// Holds a player's combat stats: item-derived integers, scaled factors, and weapon damage, blast
/// radius, subtype and shield values marked as calculated. The info panel methods format seven
/// stats as newline-separated text, either all together or split 3/2/2 across left, centre and
/// right columns. They read GameData's current player stats, not the instance they are called on.
/// </summary>
public class PlayerStats
{
  public int m_iItemStrength;
  public int m_iItemToughness;
  public int m_iItemCritChance;
  public int m_iItemCritDamage;

  public float m_fHPScale;
  public float m_fToughnessAsPercentage;
  public float m_fBaseDamageScale;  
  public float m_fCritChance;
  public float m_fCritDamage;
  
  // Calculated values, (NOT SERIALISED)
  public float m_fGunDamage;
  public float m_fCannonDamage;
  public float m_fCarapaceDamage;
  public float m_fMeleeDamage;
  public float m_fCannonBlastRadius;
  public float m_fCarapaceBlastRadius;
  public ItemSubType m_gunSubtype;
  public ItemSubType m_cannonSubtype;
  public ItemSubType m_carapaceSubtype;
  public ItemSubType m_meleeSubtype;   
  
  public float m_fShieldBlockValue;
  public int m_iShieldBlockLevel;

  public PlayerStats()
  {
    m_iShieldBlockLevel = 0;
  }

  public string GetInfoPanelText()
  {
    // playerData.GetStats() is read here, so calling this on another PlayerStats instance still
    // shows the current player's values.
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    PlayerStats stats = playerData.GetStats();
    float iBaseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();
    // HP is m_fHPScale times base HP, e.g. 1.5 x 200 = 300 with "n0"; the damage bonus is the
    // scale minus 1, so 1.25 shows as 25.0 percent under "p1", with symbols following the current
    // culture.
    string txt =
      (stats.m_fHPScale * iBaseHP).ToString("n0") + "\n" +
      stats.m_iItemToughness.ToString("n0") + "\n" +
      stats.m_fToughnessAsPercentage.ToString("p1") + "\n" +
      stats.m_iItemStrength.ToString("n0") + "\n" +
      (stats.m_fBaseDamageScale - 1).ToString("p1") + "\n" +
      stats.m_fCritChance.ToString("p1") + "\n" +
      stats.m_fCritDamage.ToString("p1");
    return txt;
  }

  /// <summary>
  /// Same first three lines as GetInfoPanelText: HP, toughness and toughness percentage.
  /// </summary>
  public string GetInfoPanelText_SplitLeft()
  {
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    PlayerStats stats = playerData.GetStats();
    float iBaseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();
    string txt =
      (stats.m_fHPScale * iBaseHP).ToString("n0") + "\n" +
      stats.m_iItemToughness.ToString("n0") + "\n" +
      stats.m_fToughnessAsPercentage.ToString("p1");
    return txt;
  }

  /// <summary>
  /// Needs no base HP, since it shows only strength and the damage bonus.
  /// </summary>
  public string GetInfoPanelText_SplitCentre()
  {
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    PlayerStats stats = playerData.GetStats();
    string txt =
      stats.m_iItemStrength.ToString("n0") + "\n" +
      (stats.m_fBaseDamageScale - 1).ToString("p1");
    return txt;
  }

  /// <summary>
  /// Crit chance and crit damage are stored as fractions, so 0.05 prints as 5.0 percent.
  /// </summary>
  public string GetInfoPanelText_SplitRight()
  {
    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
    PlayerStats stats = playerData.GetStats();
    string txt =
      stats.m_fCritChance.ToString("p1") + "\n" +
      stats.m_fCritDamage.ToString("p1");
    return txt;
  }
}
