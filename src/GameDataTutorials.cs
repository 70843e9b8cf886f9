/// <summary>
/// Counts how often each melee, weapon and shield tutorial or hint has been shown, persisted as
/// integers under "Tutorials." keys. The constructor registers Load and Save with GameData, and the
/// two methods must use the same key for each field. Several keys differ from the field names, e.g.
/// MeleeBarInteractionShowCount for MeleeTutorial_MeleeBarInteractionHintShowCount, so renaming a
/// field is harmless, but changing a key string loses previously saved counts.
/// </summary>
public class GameDataTutorials
{
  public int MeleeTutorial_MeleeBarInteractionHintShowCount;
  public int MeleeTutorial_BaseHitShowCount;
  public int MeleeTutorial_SecondBaseHitShowCount;
  public int MeleeTutorial_EnemyInitiatedShowCount;
  public int WeaponTutorial_StubberTutorialShowCount;
  public int WeaponTutorial_BattleCannonTutorialShowCount;
  public int WeaponTutorial_CarapaceTutorialShowCount;
  public int WeaponTutorial_GatlingCannonHintShowCount;
  public int WeaponTutorial_ThermalCannonHintShowCount;
  public int WeaponTutorial_MeltaGunHintShowCount;
  public int ShieldTutorial_RS02ShowCount;

  public GameDataTutorials()
  {
    // Load and Save run only through this registration, because nothing in the class calls them
    // itself.
    GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
  }

  /// <summary>
  /// Every counter defaults to 0 when its key is absent, matching a freshly constructed instance.
  /// </summary>
  public void Load(PTKeyValueStore kvs)
  {
    MeleeTutorial_MeleeBarInteractionHintShowCount = kvs.GetInt("Tutorials.MeleeBarInteractionShowCount", 0);
    MeleeTutorial_BaseHitShowCount = kvs.GetInt("Tutorials.BaseHitShowCount", 0);
    MeleeTutorial_SecondBaseHitShowCount = kvs.GetInt("Tutorials.MeleeTutorial_SecondBaseHitShowCount", 0);
    MeleeTutorial_EnemyInitiatedShowCount = kvs.GetInt("Tutorials.EnemyInitiatedShowCount", 0);
    WeaponTutorial_StubberTutorialShowCount = kvs.GetInt("Tutorials.StubberTutorialShowCount", 0);
    WeaponTutorial_BattleCannonTutorialShowCount = kvs.GetInt("Tutorials.BattleCannonTutorialShowCount", 0);
    WeaponTutorial_CarapaceTutorialShowCount = kvs.GetInt("Tutorials.CarapaceTutorialShowCount", 0);
    WeaponTutorial_GatlingCannonHintShowCount = kvs.GetInt("Tutorials.GatlingCannonHintShowCount", 0);
    WeaponTutorial_ThermalCannonHintShowCount = kvs.GetInt("Tutorials.ThermalCannonHintShowCount", 0);
    WeaponTutorial_MeltaGunHintShowCount = kvs.GetInt("Tutorials.MeltaGunHintShowCount", 0);
    ShieldTutorial_RS02ShowCount = kvs.GetInt("Tutorials.ShieldTutorial_RS02ShowCount", 0);
  }

  /// <summary>
  /// Writes all eleven counters on every save, including zeros, so a save always holds the full
  /// set.
  /// </summary>
  public void Save(PTKeyValueStore kvs)
  {
    kvs.SetInt("Tutorials.MeleeBarInteractionShowCount", MeleeTutorial_MeleeBarInteractionHintShowCount);
    kvs.SetInt("Tutorials.BaseHitShowCount", MeleeTutorial_BaseHitShowCount);
    kvs.SetInt("Tutorials.MeleeTutorial_SecondBaseHitShowCount", MeleeTutorial_SecondBaseHitShowCount);
    kvs.SetInt("Tutorials.EnemyInitiatedShowCount", MeleeTutorial_EnemyInitiatedShowCount);
    kvs.SetInt("Tutorials.StubberTutorialShowCount", WeaponTutorial_StubberTutorialShowCount);
    kvs.SetInt("Tutorials.BattleCannonTutorialShowCount", WeaponTutorial_BattleCannonTutorialShowCount);
    kvs.SetInt("Tutorials.CarapaceTutorialShowCount", WeaponTutorial_CarapaceTutorialShowCount);
    kvs.SetInt("Tutorials.GatlingCannonHintShowCount", WeaponTutorial_GatlingCannonHintShowCount);
    kvs.SetInt("Tutorials.ThermalCannonHintShowCount", WeaponTutorial_ThermalCannonHintShowCount);
    kvs.SetInt("Tutorials.MeltaGunHintShowCount", WeaponTutorial_MeltaGunHintShowCount);
    kvs.SetInt("Tutorials.ShieldTutorial_RS02ShowCount", ShieldTutorial_RS02ShowCount);
  }
}
