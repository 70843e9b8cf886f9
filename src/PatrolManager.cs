/*
 * Builds a seeded, procedurally assembled patrol level and then drives the player along it. Init
 * reads the selected challenge to get the seed, any special end encounter and the progression
 * limits. It then picks the enemy faction and the enemy kinds per spawner group, and calls
 * GenerateLevel, which chooses one start section, one or two mid sections and one end section.
 * GenerateLevel then starts the LoadLevel coroutine, which initialises those sections in order,
 * assigns enemies to their spawners and static-batches registered objects before marking the level
 * loaded. Every random choice draws from one PTRandom in a fixed call order, so the same seed and
 * progression give the same patrol. Process later moves the player onto each queued section spline
 * in turn, while static lightmap tables are shared between sections.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PatrolManager : MonoBehaviour
{
    /// <summary>
    /// Resource name of the MeleeDef that InitSpawners loads with an "Assets/" prefix and puts on
    /// Melee waypoint commands in Chapter01 and Chapter02 patrols.
    /// </summary>
    private const string k_strMeleeDefOveride = "MeleeDef_Early_Patrols";

    /// <summary>
    /// Buckets that PatrolSpawnerTypes are folded into through m_spawnerTypeGroupMap; Count sizes
    /// the per-group arrays m_enemySubGroups and m_priorityList.
    /// </summary>
    enum PatrolSpawnerGroupType
    {
        Human,
        Vehicle,
        Melee,

        Count
    }

    /// <summary>
    /// Per-group selection rule used by InitEnemySubgroups: how many enemy kinds the group ends up
    /// with, and whether one of them must come from a given spawner type.
    /// </summary>
    struct SpawnerGroupData
    {
        public bool m_alwaysSelectOne;
        public PatrolSpawnerTypes m_alwaysSelectType;
        public int m_numToChoose;

        /// <summary>
        /// With alwaysSelectOne set, enemies of alwaysSelectType are routed to the priority list by
        /// AddEnemyList, and one of them is picked first and counts toward numToChoose.
        /// </summary>
        public SpawnerGroupData(int numToChoose, bool alwaysSelectOne = false, PatrolSpawnerTypes alwaysSelectType = PatrolSpawnerTypes.Human_Assault)
        {
            m_numToChoose = numToChoose;
            m_alwaysSelectOne = alwaysSelectOne;
            m_alwaysSelectType = alwaysSelectType;
        }
    }

    [SerializeField] List<GameObject> m_startSectionPrefabs = new List<GameObject>();
    [SerializeField] List<GameObject> m_sectionPrefabs = new List<GameObject>();
    /// <summary>
    /// End modules carry a prefab plus m_containsGroundMelee; when a special knight ends the
    /// patrol, only modules with that flag can be chosen.
    /// </summary>
    [SerializeField] List<PatrolModule> m_endSectionPrefabs2 = new List<PatrolModule>();
    [SerializeField] PatrolEnemyDef m_orkEnemyDef;
    [SerializeField] PatrolEnemyDef m_chaosEnemyDef;

    /// <summary>
    /// Set in Init; stays null until then, which makes HasFinishedLoading report true.
    /// </summary>
    private static PatrolManager s_instance = null;
    /// <summary>
    /// Static, so it keeps the previous patrol's faction until the next Init reassigns it.
    /// </summary>
    private static FactionType s_missionFaction = FactionType.Ork;

    /// <summary>
    /// Maps a section ID to the index of its first lightmap in s_lightmapData; filled by
    /// AddLightMaps and cleared at the start of GenerateLevel.
    /// </summary>
    private static Dictionary<string, int> s_lightmapOffsets = new Dictionary<string, int>();
    private static List<LightmapData> s_lightmapData = new List<LightmapData>();

    public int m_softCurrencyReward { get; set; }

    /// <summary>
    /// Overwritten in GenerateLevel with 1 start + 1 or 2 mids + 1 end, so it is 3 or 4 once a
    /// level is generated.
    /// </summary>
    private int m_sectionsLong = 4;
    private List<GameObject> m_staticBatchingList = new List<GameObject>();

    private int m_seed;
    public int Seed
    {
        get { return m_seed; }
        set { m_seed = value; }
    }
    /// <summary>
    /// Created once in Init from m_seed; faction, enemies, section count, section choice, spawner
    /// enemies and gameplay variants all draw from it in sequence, so adding, removing or
    /// reordering a draw changes every later choice for a given seed.
    /// </summary>
    private PTRandom m_seededRandom;

    private bool m_debugPatrol;
    private string m_debugProgressionMaxLevel = string.Empty;

    public PatrolEnemyDef OrkEnemies
    {
        get { return m_orkEnemyDef; }
    }

    public PatrolEnemyDef ChaosEnemies
    {
        get { return m_chaosEnemyDef; }
    }

    private PatrolEnemyDef m_activeEnemyDef;
    public PatrolEnemyDef ActiveEnemyDef
    {
        get { return m_activeEnemyDef; }
    }

    private List<int> m_endModuleIndexFulfillingRequirementToBeUsed = new List<int>();

    public static PatrolManager GetInstance()
    {
        return s_instance;
    }

    public static FactionType MissionFaction
    {
        get { return s_missionFaction; }
    }

    /// <summary>
    /// Draws from the shared seeded generator, so each call shifts every random choice made after
    /// it.
    /// </summary>
    public int SeededRandom(int maxValue)
    {
        return m_seededRandom.Range(0, maxValue);
    }

    /// <summary>
    /// With no manager, callers waiting for a patrol are told loading is done; otherwise it waits
    /// for LoadLevel to set m_isInitialised.
    /// </summary>
    public static bool HasFinishedLoading()
    {
        if (GetInstance() == null)
        {
            return true;
        }

        return GetInstance().LevelLoaded;
    }

    /// <summary>
    /// Keyed by each section's EnvScene; GetRandomGameplay removes entries from these lists, so a
    /// variant is handed out at most once per level. Keys are added with Dictionary.Add, so every
    /// start, mid and registered end section needs a distinct EnvScene.
    /// </summary>
    private Dictionary<string, List<PatrolGamePlay>> m_availableGameplays = new Dictionary<string, List<PatrolGamePlay>>();

    /// <summary>
    /// Start section first, mids next, end section last; element 0's spline becomes the
    /// GameplayRoot start spline.
    /// </summary>
    private List<PatrolSection> m_patrolSequence = new List<PatrolSection>();
    /// <summary>
    /// Splines of every section after the first, in order; Process dequeues one each time the
    /// player reaches the end of the current spline.
    /// </summary>
    private Queue<GameSpline> m_patrolSplines = new Queue<GameSpline>();
    private bool m_isInitialised;

    /// <summary>
    /// Per group, the enemy kinds chosen for this patrol; spawners pick their enemy only from
    /// these.
    /// </summary>
    List<PatrolEnemyInfo>[] m_enemySubGroups = new List<PatrolEnemyInfo>[(int)PatrolSpawnerGroupType.Count];
    Dictionary<PatrolSpawnerGroupType, SpawnerGroupData> m_enemySubGroupData = new Dictionary<PatrolSpawnerGroupType, SpawnerGroupData>();

    /// <summary>
    /// Per group, candidates of the group's always-select spawner type, one of which is picked
    /// first.
    /// </summary>
    List<PatrolEnemyInfo>[] m_priorityList = new List<PatrolEnemyInfo>[(int)PatrolSpawnerGroupType.Count];

    Dictionary<PatrolSpawnerTypes, PatrolSpawnerGroupType> m_spawnerTypeGroupMap = new Dictionary<PatrolSpawnerTypes, PatrolSpawnerGroupType>();
    /// <summary>
    /// Per spawner type, the prefab names from the chosen subgroup, built lazily by
    /// GetRandomEnemyForSpawnerType.
    /// </summary>
    List<string>[] m_cachedSpawnerTypeEnemyNames = new List<string>[(int)PatrolSpawnerTypes.Count];
    bool m_isPeriodicChallenge;

    public bool isDebugPatrol()
    {
        return m_debugPatrol;
    }

    /// <summary>
    /// Non-None restricts end modules to ones with ground melee and gives the end melee spawner the
    /// special knight prefab.
    /// </summary>
    EPatrolSpecialKnightType m_eSpecialKnightAtEnd;

    public bool LevelLoaded
    {
        get { return m_isInitialised; }
    }

    /// <summary>
    /// Must run before anything else reads the seed or sections; because it fills
    /// m_enemySubGroupData and m_spawnerTypeGroupMap with Dictionary.Add, a second call on the same
    /// component throws on the duplicate keys.
    /// </summary>
    public void Init()
    {
        s_instance = this;
        m_isInitialised = false;
        m_debugPatrol = false;
        m_debugProgressionMaxLevel = string.Empty;

        EChallengeType selectedChallengeType = GameData.GetInstance().GetSelectedChallenge().GetChallengeType();
        m_isPeriodicChallenge = (selectedChallengeType == EChallengeType.Periodic);

        m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.None;
        GameDataChallenge activeChallenge = GameData.GetInstance().GetSelectedChallenge();

        if (activeChallenge.GetChallengeType() == EChallengeType.Periodic)
        {
            // A test seed of -1 means none is set, so the active periodic challenge's own seed is
            // used.
            if (GameData.GetInstance().GetPeriodicChallengeTestSeed() != -1)
            {
                m_seed = GameData.GetInstance().GetPeriodicChallengeTestSeed();
            }
            else
            {
                m_seed = GameData.GetInstance().GetActivePeriodicChallenge().Seed;
            }

            PeriodicChallengeSpecialType periodicSpecialType = GameData.GetInstance().GetActivePeriodicChallenge().GetSpecialType();
            switch (periodicSpecialType)
            {
                // A periodic special type other than Renegade or CustomPlayerPatrol leaves the
                // patrol without a special end knight.
                case PeriodicChallengeSpecialType.Renegade: m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.RenegadeKnight; break;
                case PeriodicChallengeSpecialType.CustomPlayerPatrol: m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.CustomPlayer; break;
                default: m_eSpecialKnightAtEnd = EPatrolSpecialKnightType.None; break;
            }
        } 
        else
        { 
            // Patrols that are not periodic are read as GameDataPatrol to get their own seed and
            // debug progression settings.
            GameDataPatrol selectedPatrol = activeChallenge as GameDataPatrol;

            m_seed = selectedPatrol.GetSeed();
            m_debugPatrol = selectedPatrol.GetIsDebugPatrol();
            m_debugProgressionMaxLevel = selectedPatrol.GetDebugProgressionMaxLevel();
        }

        // Built only after the seed is settled and before the first draw (the faction pick), so
        // all later draws follow from that seed.
        m_seededRandom = new PTRandom((uint)m_seed, false);

        // Set up the amounts of enemy in each spawner type (also what priority is)
        m_enemySubGroupData.Add(PatrolSpawnerGroupType.Human, new SpawnerGroupData(numToChoose: 3, alwaysSelectOne: true, alwaysSelectType: PatrolSpawnerTypes.Human_Assault));
        // Vehicles have no required type: all vehicle candidates compete for the three slots.
        m_enemySubGroupData.Add(PatrolSpawnerGroupType.Vehicle, new SpawnerGroupData(numToChoose: 3, alwaysSelectOne: false, alwaysSelectType: PatrolSpawnerTypes.Human_Assault));
        m_enemySubGroupData.Add(PatrolSpawnerGroupType.Melee, new SpawnerGroupData(numToChoose: 2, alwaysSelectOne: true, alwaysSelectType: PatrolSpawnerTypes.Melee));

        // InitEnemySubgroups walks every PatrolSpawnerTypes value below Count and looks it up
        // here, so each such type needs an entry or the lookup throws KeyNotFoundException.
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Human_Assault, PatrolSpawnerGroupType.Human);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Human_Rockets, PatrolSpawnerGroupType.Human);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Human_Grenades, PatrolSpawnerGroupType.Human);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Human_Captain, PatrolSpawnerGroupType.Human);

        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_Air, PatrolSpawnerGroupType.Vehicle);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_APC, PatrolSpawnerGroupType.Vehicle);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_DropPod, PatrolSpawnerGroupType.Vehicle);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_Fast, PatrolSpawnerGroupType.Vehicle);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_Hover, PatrolSpawnerGroupType.Vehicle);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Vehicle_Tanks, PatrolSpawnerGroupType.Vehicle);

        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Melee, PatrolSpawnerGroupType.Melee);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Melee_Air, PatrolSpawnerGroupType.Melee);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Melee_APC, PatrolSpawnerGroupType.Melee);
        m_spawnerTypeGroupMap.Add(PatrolSpawnerTypes.Melee_LongRange, PatrolSpawnerGroupType.Melee);

        // The level with this ID gates whether the faction may be chosen at random.
        GameDataLevel firstLevel = GameData.GetInstance().GetLevelByID("HB02");
        bool bChecksOnlyIfFirstTime = false;

        if (m_debugPatrol)
        {
            // For debug patrols, a result of 0 or -1 from comparing that level with the debug
            // progression limit enables the random faction pick.
            int iFirstLevelIndex = GameDataUnlocking.CheckWhichLevelIsFirst(firstLevel.GetID(), m_debugProgressionMaxLevel);
            if (iFirstLevelIndex == 0 || iFirstLevelIndex == -1)
            {
                bChecksOnlyIfFirstTime = true;
            }
        }

        //chance of using chaos on periodic challenges and debug patrols before chaos is unlocked
        if (!m_debugPatrol && firstLevel != null && firstLevel.IsAnyChallengeCleared() || (m_isPeriodicChallenge || bChecksOnlyIfFirstTime))
        {
            //Pick faction
            s_missionFaction = (FactionType)m_seededRandom.Range(0, 2);
        }
        else
        {
            // Reached unless one branch of the condition holds; since && binds tighter than ||, it
            // reads (not debug, level found and any challenge cleared) or periodic or the debug
            // check above. Only the random branch consumes a draw, so it shifts every later seeded
            // choice.
            s_missionFaction = FactionType.Ork;
        }

        // Any faction other than Ork uses the Chaos enemy definitions.
        m_activeEnemyDef = (s_missionFaction != FactionType.Ork) ? m_chaosEnemyDef : m_orkEnemyDef;
        
        // Picks out the enemies in each sub-Group for the patrol to fight
        InitEnemySubgroups();

        // Returns after only scheduling LoadLevel, so the level is not ready yet; LevelLoaded
        // stays false until the coroutine finishes.
        GenerateLevel();
        GameplayRoot gameplayRoot = gameObject.AddComponent<GameplayRoot>();
        // Element 0 already exists here because GenerateLevel adds the start section before it
        // returns.
        gameplayRoot.StartGameSpline = m_patrolSequence[0].Spline;
    }

    /// <summary>
    /// Empties lists that were already created and leaves null slots null; the other methods create
    /// them lazily.
    /// </summary>
    void ResetLists()
    {
        for (int iCategory = 0; iCategory < (int)PatrolSpawnerGroupType.Count; ++iCategory)
        {
            if (m_priorityList[iCategory] != null)
            {
                m_priorityList[iCategory].Clear();
            }

            if (m_enemySubGroups[iCategory] != null)
            {
                m_enemySubGroups[iCategory].Clear();
            }
        }

        for (int iSpawner = 0; iSpawner < (int)PatrolSpawnerTypes.Count; ++iSpawner)
        {
            if (m_cachedSpawnerTypeEnemyNames[iSpawner] != null)
            {
                m_cachedSpawnerTypeEnemyNames[iSpawner].Clear();
            }
        }
    }

    /// <summary>
    /// Candidates of the group's always-select type go to m_priorityList, all others to destList,
    /// which is passed by ref so a null slot in the caller's array gets a new list. For example,
    /// Human_Assault goes to the Human priority list, Human_Rockets to the Human list, and all
    /// vehicle types to the Vehicle list.
    /// </summary>
    void AddEnemyList(PatrolSpawnerGroupType spawnerGrpType, PatrolSpawnerTypes spawnerType, List<PatrolEnemyInfo> srcList, ref List<PatrolEnemyInfo> destList)
    {
        if (destList == null)
        {
            destList = new List<PatrolEnemyInfo>();
        }

        SpawnerGroupData spawnerGroupData = m_enemySubGroupData[spawnerGrpType];
        if (spawnerGroupData.m_alwaysSelectOne)
        {
            if (spawnerType == spawnerGroupData.m_alwaysSelectType)
            {
                if (m_priorityList[(int)spawnerGrpType] == null)
                {
                    m_priorityList[(int)spawnerGrpType] = new List<PatrolEnemyInfo>();
                }

                m_priorityList[(int)spawnerGrpType].AddRange(srcList);
            }
            else
            {
                destList.AddRange(srcList);
            }
        }
        else
        {
            destList.AddRange(srcList);
        }
    }

    /// <summary>
    /// A cache that is null or empty is rebuilt from the chosen subgroup, so a type with no enemies
    /// is rescanned on every call and then yields string.Empty.
    /// </summary>
    private string GetRandomEnemyForSpawnerType(PatrolSpawnerTypes spawnerType)
    {
        if (m_cachedSpawnerTypeEnemyNames[(int)spawnerType] == null ||
            m_cachedSpawnerTypeEnemyNames[(int)spawnerType].Count == 0)
        {
            m_cachedSpawnerTypeEnemyNames[(int)spawnerType] = new List<string>();

            PatrolSpawnerGroupType spawnerGroupType = m_spawnerTypeGroupMap[spawnerType];
            List<PatrolEnemyInfo> enemyList = m_enemySubGroups[(int)spawnerGroupType];
            if (enemyList != null &&
                enemyList.Count > 0)
            {
                foreach (PatrolEnemyInfo enemyInfo in enemyList)
                {
                    if (enemyInfo.m_spawnerType == spawnerType)
                    {
                        m_cachedSpawnerTypeEnemyNames[(int)spawnerType].Add(enemyInfo.m_prefabName);
                    }
                }
            }
        }

        if (m_cachedSpawnerTypeEnemyNames[(int)spawnerType].Count > 0)
        {
            // Each spawner draws independently, so two spawners of one type can get the same
            // prefab.
            int iRand = m_seededRandom.Range(0, m_cachedSpawnerTypeEnemyNames[(int)spawnerType].Count);
            return m_cachedSpawnerTypeEnemyNames[(int)spawnerType][iRand];
        }

        return string.Empty;
    }

    /// <summary>
    /// Maps the special end knight to its prefab name; None and any unlisted value fall to the
    /// default name.
    /// </summary>
    private string GetSpecialKnightPrefabName(EPatrolSpecialKnightType specialKnightType)
    {
        string strReturnVal = string.Empty;
        switch (specialKnightType)
        {
            case EPatrolSpecialKnightType.RenegadeKnight: strReturnVal = "Litany_Of_Destruction"; break;
            case EPatrolSpecialKnightType.CustomPlayer: strReturnVal = "UNSUPPORTED"; break;
            default: strReturnVal = "Litany_Of_Destruction"; break;
        }
        return strReturnVal;
    }

    /// <summary>
    /// Debug patrols use the index one past the debug progression level; others use the furthest
    /// unlocked level's index.
    /// </summary>
    private int GetIndexFurthestLevelUnlocked()
    {
        int iMainMissionIndex = 0;
        if (m_debugPatrol)
        {
            iMainMissionIndex = GameData.GetInstance().GetLevelIndexByID(m_debugProgressionMaxLevel) + 1;
        }
        else
        {
            iMainMissionIndex = GameData.GetInstance().GetLevelIndexByID(GameDataUnlocking.GetLevelIDFurthestUnlocked());
        }

        return iMainMissionIndex;
    }

    private string GetLevelIDFurthestCompleted()
    {
        if (m_debugPatrol)
        {
            return m_debugProgressionMaxLevel;
        }

        return GameDataUnlocking.GetLevelIDFurthestCompleted();
    }

    /// <summary>
    /// Runs in two phases. First every spawner type's candidates are gathered, filtered by
    /// progression or sorted by loadout, and split into priority and normal lists per group. Then,
    /// per group, one priority candidate is drawn and the rest come from the normal list up to
    /// numToChoose. For example Human gets 1 Human_Assault kind plus up to 2 others, Vehicle up to
    /// 3, Melee 1 Melee kind plus up to 1 other.
    /// </summary>
    private void InitEnemySubgroups()
    {
        ResetLists();

        // Per-group normal candidates for this call only; priority candidates accumulate in the
        // m_priorityList member.
        List<PatrolEnemyInfo>[] ptrSubGroup = new List<PatrolEnemyInfo>[(int)PatrolSpawnerGroupType.Count];

        string strMaxLevelID = GetLevelIDFurthestCompleted();

        for (int iEnemyType = 0; iEnemyType < (int)PatrolSpawnerTypes.Count; ++iEnemyType)
        {
            PatrolSpawnerTypes spawnerType = (PatrolSpawnerTypes)iEnemyType;
            List<PatrolEnemyInfo> validEnemies = new List<PatrolEnemyInfo>();
            
            // Periodic challenges ignore player progression and order candidates by the player's
            // loadout; other patrols take only enemies allowed up to the furthest completed level.
            if (m_isPeriodicChallenge)
            {
                // Get all enemies of the appropriate spawner type
                validEnemies = m_activeEnemyDef.GetPotentialEnemyNames(spawnerType, false, string.Empty);

                // We only need to sort any enemies if we find some
                if (validEnemies != null &&
                    validEnemies.Count > 0)
                {
                    SortEnemiesForLoadout(ref validEnemies);
                }
            }
            else
            {
                bool checkLevelID = true;
                validEnemies = m_activeEnemyDef.GetPotentialEnemyNames(spawnerType, checkLevelID, strMaxLevelID);
            }       
            
            PatrolSpawnerGroupType currentGroupType = m_spawnerTypeGroupMap[spawnerType];
            // Passes the array slot by ref so AddEnemyList can create the group's list on first
            // use.
            AddEnemyList(currentGroupType, spawnerType, validEnemies, ref ptrSubGroup[(int)currentGroupType]);
        }

        for (int iEnemyGrp = 0; iEnemyGrp < (int)PatrolSpawnerGroupType.Count; ++iEnemyGrp)
        {
            List<PatrolEnemyInfo> currentList = ptrSubGroup[iEnemyGrp];
            int iNumSelected = 0;

            if (m_priorityList[iEnemyGrp] != null &&
                m_priorityList[iEnemyGrp].Count > 0)
            {
                // Only groups with priority candidates consume a draw here.
                int iRand = m_seededRandom.Range(0, m_priorityList[iEnemyGrp].Count);
                if (m_enemySubGroups[iEnemyGrp] == null)
                {
                    m_enemySubGroups[iEnemyGrp] = new List<PatrolEnemyInfo>();
                }
                m_enemySubGroups[iEnemyGrp].Add(m_priorityList[iEnemyGrp][iRand]);
                ++iNumSelected;
            }

            if (currentList != null &&
                currentList.Count > 0)
            {
                // Works on a copy so picks removed below do not alter ptrSubGroup.
                List<PatrolEnemyInfo> copyList = new List<PatrolEnemyInfo>(currentList);

                int iNumToChooseFromList = m_enemySubGroupData[(PatrolSpawnerGroupType)iEnemyGrp].m_numToChoose - iNumSelected;
                // Caps the picks at the number of candidates; when the priority pick already fills
                // numToChoose the count is 0 and the loop is skipped.
                iNumToChooseFromList = Math.Min(copyList.Count, iNumToChooseFromList);
                for (int iLoop = 0; iLoop < iNumToChooseFromList; ++iLoop)
                {
                    PatrolEnemyInfo spawnerPrefab;
                    if (m_isPeriodicChallenge)
                    {
                        // Periodics just need the most powerful vehicle/melee/human enemies from the prototype
                        spawnerPrefab = copyList[0];
                        copyList.Remove(spawnerPrefab);
                    }
                    else
                    {
                        int iRolled = m_seededRandom.Range(0, copyList.Count);
                        spawnerPrefab = copyList[iRolled];
                        copyList.Remove(spawnerPrefab);
                    }

                    // Skips an enemy info that is already in the group, so the group holds no
                    // duplicates.
                    if (m_enemySubGroups[iEnemyGrp] == null ||
                        !m_enemySubGroups[iEnemyGrp].Contains(spawnerPrefab))
                    {
                        if (m_enemySubGroups[iEnemyGrp] == null)
                        {
                            m_enemySubGroups[iEnemyGrp] = new List<PatrolEnemyInfo>();
                        }

                        m_enemySubGroups[iEnemyGrp].Add(spawnerPrefab);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scores each candidate by adding its armor resistances to the player's gun and cannon attack
    /// types, plus the carapace type when one is equipped, then sorts ascending. If even the lowest
    /// score is at or below 1.5 with a carapace weapon or 0.8 without, the whole list is cleared
    /// and that spawner type supplies no enemies. Example without carapace: resistances 0.3 + 0.4 =
    /// 0.7 is at or below 0.8, so the list is emptied. The caller only passes non-empty lists,
    /// which the index 0 reads here rely on.
    /// </summary>
    void SortEnemiesForLoadout(ref List<PatrolEnemyInfo> enemyList)
    {
        // Melee doesn't get sorted as we can't tell what the player will use

        if (m_spawnerTypeGroupMap[enemyList[0].m_spawnerType] == PatrolSpawnerGroupType.Melee)
        {
            return;
        }

        // Ammo Type constants
        AttackType carapaceAmmoType = AttackType.RocketLauncher;
        AttackType gunAmmoType = AttackType.Stubber;
        AttackType cannonAmmoType = AttackType.BattleCannon;
        AttackType meleeAmmoType = AttackType.Chainsword;

        // The starting values above are overwritten inside the call; the returned flag says
        // whether a carapace weapon is equipped, which adds a third resistance and raises the
        // threshold below.
        bool validItem = GetAttackTypesForWeapons(ref carapaceAmmoType, ref gunAmmoType, ref cannonAmmoType, ref meleeAmmoType);

        foreach (PatrolEnemyInfo enemy in enemyList)
        {
            ArmorDef enemyArmor = enemy.m_armorDef;
            // Resistances is indexed by the AttackType value cast to int.
            enemy.m_weaponScore = enemyArmor.Resistances[(int)gunAmmoType] + enemyArmor.Resistances[(int)cannonAmmoType];
            if (validItem)
            {
                enemy.m_weaponScore += enemyArmor.Resistances[(int)carapaceAmmoType];
            }
        }

        // Ascending, so the lowest-resistance enemy sits at index 0, which is what periodic
        // selection takes first.
        enemyList.Sort(new Comparison<PatrolEnemyInfo>((a1, a2) => a1.m_weaponScore.CompareTo(a2.m_weaponScore)));

        if ((validItem && enemyList[0].m_weaponScore <= 1.5f) ||
            (!validItem && enemyList[0].m_weaponScore <= 0.8f))
        {
            enemyList.Clear();
        }
    }

    /// <summary>
    /// Starts from the default attack types and replaces each with the equipped weapon's own type
    /// for the listed subtypes. Only the carapace slot is checked for absence; the cannon, gun and
    /// melee items are used directly, so they must be equipped.
    /// </summary>
    private bool GetAttackTypesForWeapons(ref AttackType carapaceType, ref AttackType gunType, ref AttackType cannonType, ref AttackType meleeType)
    {
        // Find the Carapace, Cannon, Gun and Melee weapons for the player
        Inventory inv = GameData.GetInstance().GetInventory();
        InventoryItem carapace = inv.GetEquippedItem(ItemSlot.Weapon_Carapace);
        InventoryItem cannon = inv.GetEquippedItem(ItemSlot.Weapon_Cannon);
        InventoryItem gun = inv.GetEquippedItem(ItemSlot.Weapon_Gun);
        InventoryItem melee = inv.GetEquippedItem(ItemSlot.Weapon_Melee);

        //default ammo types (for no carapace weapon)
        carapaceType = AttackType.RocketLauncher;
        gunType = AttackType.Stubber;
        cannonType = AttackType.BattleCannon;
        meleeType = AttackType.Chainsword;

        bool hasCarapaceWeapon = carapace != null;

        if (hasCarapaceWeapon)
        {
            ItemSubType carapaceSubType = carapace.GetSubType();

            if (carapaceSubType == ItemSubType.AutoCannon)
            {
                carapaceType = AttackType.AutoCannon;
            }
            if (carapaceSubType == ItemSubType.MissileLauncher)
            {
                carapaceType = AttackType.MissileLauncher;
            }
        }

        ItemSubType cannonSubType = cannon.GetSubType();

        if (cannonSubType == ItemSubType.ThermalCannon)
        {
            cannonType = AttackType.ThermalCannon;
        }
        if (cannonSubType == ItemSubType.GatlingCannon)
        {
            cannonType = AttackType.GatlingCannon;
        }

        ItemSubType gunSubType = gun.GetSubType();

        if (gunSubType == ItemSubType.Melta)
        {
            gunType = AttackType.MeltaGun;
        }

        ItemSubType meleeSubType = melee.GetSubType();

        if (meleeSubType == ItemSubType.PowerFist)
        {
            meleeType = AttackType.PowerFist;
        }

        return hasCarapaceWeapon;
    }

    /// <summary>
    /// Registers the gameplay variants of every start, mid and qualifying end prefab by
    /// instantiating inactive copies under [BasePrefabs], then picks the actual sequence. The
    /// static lightmap tables are cleared first because sections add their lightmaps while loading.
    /// </summary>
    private void GenerateLevel()
    {
        s_lightmapData.Clear();
        s_lightmapOffsets.Clear();
        m_availableGameplays.Clear();

        int numOfMidSections = m_sectionPrefabs.Count;

        // create a parent for all base prefabs
        GameObject basePrefabs = new GameObject("[BasePrefabs]");

        // initialize start modules so we can use the gameplay variants
        for (int iLoop = 0; iLoop < m_startSectionPrefabs.Count; iLoop++)
        {
            GameObject startSection = Instantiate(m_startSectionPrefabs[iLoop]) as GameObject;
            startSection.transform.parent = basePrefabs.transform;
            startSection.SetActive(false);

            PatrolSection startModule = startSection.GetComponent<PatrolSection>();
            m_availableGameplays.Add(startModule.EnvScene, startModule.m_gameplayVariants);
        }

        // initialize mid modules
        for (int iLoop = 0; iLoop < numOfMidSections; iLoop++)
        {
            GameObject midSection = Instantiate(m_sectionPrefabs[iLoop]) as GameObject;
            midSection.transform.parent = basePrefabs.transform;
            midSection.SetActive(false);

            PatrolSection patrolSection = midSection.GetComponent<PatrolSection>();
            patrolSection.AmountOfTimesUsed = 0;

            m_availableGameplays.Add(patrolSection.EnvScene, patrolSection.m_gameplayVariants);
        }

        // initialize end modules
        for (int iLoop = 0; iLoop < m_endSectionPrefabs2.Count; iLoop++)
        {
            // When a special knight ends the patrol, only end modules with ground melee are
            // registered and made eligible.
            bool bKnightEncounterRequiresMelee = m_eSpecialKnightAtEnd != EPatrolSpecialKnightType.None;
            if ((!bKnightEncounterRequiresMelee) ||
                (bKnightEncounterRequiresMelee && m_endSectionPrefabs2[iLoop].m_containsGroundMelee))
            {
                GameObject endSection = Instantiate(m_endSectionPrefabs2[iLoop].m_moduleObject) as GameObject;
                endSection.transform.parent = basePrefabs.transform;
                endSection.SetActive(false);

                PatrolSection patrolSection = endSection.GetComponent<PatrolSection>();
                m_availableGameplays.Add(patrolSection.EnvScene, patrolSection.m_gameplayVariants);

                // Index into m_endSectionPrefabs2; the end section is later drawn only from these,
                // so at least one module must qualify.
                m_endModuleIndexFulfillingRequirementToBeUsed.Add(iLoop);
            }
        }

        // This is m_sectionPrefabs itself, so the RemoveAt below draws mids without replacement
        // and m_sectionPrefabs needs at least as many entries as mids are required.
        List<GameObject> tempMidSections = m_sectionPrefabs;

        int numOfStartSections = 1;
        int numOfMidSectionsNeeded = GetAmountOfMidSectionsNeeded();
        int numOfEndSections = 1;

        // For example, with two mids this is 1 + 2 + 1 = 4 sections.
        m_sectionsLong = numOfStartSections + numOfMidSectionsNeeded + numOfEndSections;

        // create start, mid and end sections
        for (int iLoop = 0; iLoop < m_sectionsLong; iLoop++)
        {
            if (iLoop == 0)
            {
                int iRandomStart = m_seededRandom.Range(0, m_startSectionPrefabs.Count);
                GameObject startSection = Instantiate(m_startSectionPrefabs[iRandomStart]) as GameObject;
                PatrolSection patrolSection = startSection.GetComponent<PatrolSection>();

                m_patrolSequence.Add(patrolSection);
            }
            else if (iLoop < m_sectionsLong - 1)
            {
                GameObject midSection = null;
                int iRandomMid = 0;

                iRandomMid = m_seededRandom.Range(0, tempMidSections.Count);
                midSection = Instantiate(tempMidSections[iRandomMid]) as GameObject;

                PatrolSection patrolSection = midSection.GetComponent<PatrolSection>();
                m_patrolSequence.Add(patrolSection);

                // remove the mid section that was added to the level
                tempMidSections.RemoveAt(iRandomMid);
            }
            else
            {
                // Draws a position in the qualifying list and maps it back to an index in
                // m_endSectionPrefabs2.
                int iRandomEndSection = m_endModuleIndexFulfillingRequirementToBeUsed[m_seededRandom.Range(0, m_endModuleIndexFulfillingRequirementToBeUsed.Count)];
                GameObject endSection = Instantiate(m_endSectionPrefabs2[iRandomEndSection].m_moduleObject) as GameObject;
                PatrolSection puzzleSection = endSection.GetComponent<PatrolSection>();

                m_patrolSequence.Add(puzzleSection);
            }
        }

        // Starts LoadLevel by name; the sections finish loading over later frames.
        StartCoroutine("LoadLevel");
    }

    /// <summary>
    /// Initialises sections one at a time, handing each the previous one so it can connect to it,
    /// and waits for each to finish loading before starting the next. Spawners are set up only
    /// after all sections exist. Objects registered through AddForStaticBatching are then combined,
    /// and LevelLoaded turns true only at the very end.
    /// </summary>
    private System.Collections.IEnumerator LoadLevel()
    {
        PatrolSection prevSection = null;
        m_staticBatchingList.Clear();

        // pass in the prev section so it can find a connection
        for (int iLoop = 0; iLoop < m_patrolSequence.Count; iLoop++)
        {
            if (iLoop > 0)
            {
                prevSection = m_patrolSequence[iLoop - 1];
            }

            m_patrolSequence[iLoop].Init(prevSection, false);

            //Don't want to add the first splines to the Patrol Splines Queue
            if (iLoop > 0)
            {
                // The first section's spline is already the start spline, so only later splines
                // wait in the queue for Process.
                m_patrolSplines.Enqueue(m_patrolSequence[iLoop].Spline);
            }

            while (!m_patrolSequence[iLoop].IsDoneLoading)
            {
                yield return null;
            }
        }

        InitSpawners();

        GameObject staticBatchingRoot = new GameObject("[StaticBatchingRoot]");
        foreach (GameObject obj in m_staticBatchingList)
        {
            obj.transform.parent = staticBatchingRoot.transform;
        }
        
        // find all the glows in the batching list and temporarily set them back to their original parent
        PTCameraFacingGlow[] glows = staticBatchingRoot.GetComponentsInChildren<PTCameraFacingGlow>();
        GameObject tempGlowsParent = new GameObject("[TempGlows]");
        foreach (PTCameraFacingGlow glow in glows)
        {
            glow.StoreParentBeforeBatching(tempGlowsParent.transform);
        }

        // actually combine the meshes by passing the true parent to the static batching
        StaticBatchingUtility.Combine(staticBatchingRoot);
        
        // now set the glows back to the batched parent
        foreach (PTCameraFacingGlow glow in glows)
        {
            glow.RestoreParentAfterBatching();
        }

        // remove the temp glow parent
        Destroy(tempGlowsParent);

        // Set last, so Process and HasFinishedLoading treat the level as ready only after
        // batching.
        m_isInitialised = true;
    }

    /// <summary>
    /// Gives every spawner in every section its enemy prefab: the end melee spawner gets the
    /// special knight when one is set, and all others get a random pick from the chosen subgroup
    /// (string.Empty if none). For non-periodic patrols in Chapter01 or Chapter02, Melee waypoint
    /// commands of Melee and Melee_APC spawners get the early-patrol MeleeDef, and are left alone
    /// if it fails to load.
    /// </summary>
    private void InitSpawners()
    {
        foreach (PatrolSection patrolSection in m_patrolSequence)
        {
            PatrolSpawner[] spawnerComponents = patrolSection.gameObject.GetComponentsInChildren<PatrolSpawner>();
            foreach (PatrolSpawner spawner in spawnerComponents)
            {
                if ((spawner.SpawnerType == PatrolSpawnerTypes.Melee) &&
                    m_eSpecialKnightAtEnd != EPatrolSpecialKnightType.None &&
                    spawner.IsEndMelee)
                {
                    string strPrefabName = GetSpecialKnightPrefabName(m_eSpecialKnightAtEnd);
                    spawner.Init(strPrefabName);
                }
                else
                {
                    string chosenEnemy = GetRandomEnemyForSpawnerType(spawner.SpawnerType);
                    spawner.Init(chosenEnemy);
                }


                if (!m_isPeriodicChallenge)
                {
                    int iMainMissionIndex = -1;
                    iMainMissionIndex = GetIndexFurthestLevelUnlocked();
                    // Same chapter lookup as GetAmountOfMidSectionsNeeded, repeated for each
                    // spawner.
                    GameDataChapter currentChapter = GameData.GetInstance().GetChapter(GameData.GetInstance().GetChapterFromLevel(iMainMissionIndex) + 1);

                    if (spawner.SpawnerType == PatrolSpawnerTypes.Melee || spawner.SpawnerType == PatrolSpawnerTypes.Melee_APC)
                    {
                        if (currentChapter.GetID().Equals("Chapter01") || 
                            currentChapter.GetID().Equals("Chapter02"))
                        {
                            List<SpawnerWaypoint> spawnWayPointList = spawner.GetWaypoints();
                            for (int iSpawnWayPoint = 0; iSpawnWayPoint < spawnWayPointList.Count; ++iSpawnWayPoint)
                            {
                                foreach (WaypointCommand wpCommand in spawnWayPointList[iSpawnWayPoint].lWaypointCommand)
                                {
                                    if (wpCommand.eWaypointCommand == EWPCommand.Melee)
                                    {
                                        MeleeDef meleeDefToOveride = Resources.Load("Assets/" + k_strMeleeDefOveride, typeof(ScriptableObject)) as MeleeDef;
                                        if (meleeDefToOveride != null)
                                        {
                                            wpCommand.oCommandObjParam = meleeDefToOveride;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Periodic challenges always get two mids; other patrols roll against the chapter's configured
    /// chance, with any chapter ID other than Chapter01 to Chapter07 using the Chapter8Plus value.
    /// For example, with a chance of 0.25 a roll of 0.2 gives 2 and 0.6 gives 1. A chance of
    /// exactly 0 returns 1 without drawing, which changes which values later choices receive.
    /// </summary>
    private int GetAmountOfMidSectionsNeeded()
    {
        int numNeeded = 1;
        if (m_isPeriodicChallenge)
        {
            numNeeded = 2;
        }
        else
        {
            int iMainMissionIndex = -1;
            iMainMissionIndex = GetIndexFurthestLevelUnlocked();

            GameDataChapter currentChapter = GameData.GetInstance().GetChapter(GameData.GetInstance().GetChapterFromLevel(iMainMissionIndex) + 1);
            String currentChapterID = currentChapter.GetID();

            // Manually set the chance of having two mid sections for each chapter
            switch (currentChapterID)
            {
                case "Chapter01":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter1 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter1) ? 2 : 1;
                    }
                    break;
                case "Chapter02":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter2 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter2) ? 2 : 1;
                    }
                    break;
                case "Chapter03":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter3 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter3) ? 2 : 1;
                    }
                    break;
                case "Chapter04":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter4 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter4) ? 2 : 1;
                    }
                    break;
                case "Chapter05":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter5 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter5) ? 2 : 1;
                    }
                    break;
                case "Chapter06":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter6 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter6) ? 2 : 1;
                    }
                    break;
                case "Chapter07":
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter7 == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter7) ? 2 : 1;
                    }
                    break;
                default:
                    if (CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter8Plus == 0.0f)
                    {
                        numNeeded = 1;
                    }
                    else
                    {
                        numNeeded = (m_seededRandom.Range(0.0f, 1.0f) <= CoreValues.Get().Patrols.TwoMidSectionCountChanceChapter8Plus) ? 2 : 1;
                    }
                    break;
            }
        }

        return numNeeded;
    }

    /// <summary>
    /// Objects added here are parented under [StaticBatchingRoot] and combined at the end of
    /// LoadLevel; the list is used only there, so additions after that are not batched.
    /// </summary>
    public void AddForStaticBatching(GameObject obj)
    {
        m_staticBatchingList.Add(obj);
    }

    public static void OnLevelExit()
    {
    }

    /// <summary>
    /// Looks up the scene's variant list, draws one at random and removes it from the stored list,
    /// so later calls for that scene return other variants. It needs a nonzero GetGameplayCount for
    /// the scene, since an unknown scene gives an empty list.
    /// </summary>
    public PatrolGamePlay GetRandomGameplay(string envSceneName)
    {
        List<PatrolGamePlay> availableGameplays = new List<PatrolGamePlay>();

        foreach (KeyValuePair<string, List<PatrolGamePlay>> kvp in m_availableGameplays)
        {
            if (envSceneName == kvp.Key)
            {
                availableGameplays = kvp.Value;
                break;
            }
        }

        int randomIndex = m_seededRandom.Range(0, availableGameplays.Count);
        PatrolGamePlay randomGameplay = availableGameplays[randomIndex];
        availableGameplays.Remove(randomGameplay);

        return randomGameplay;
    }

    /// <summary>
    /// Remaining variants for the scene, which shrinks as GetRandomGameplay hands them out; 0 for
    /// an unknown scene.
    /// </summary>
    public int GetGameplayCount(string envSceneName)
    {
        List<PatrolGamePlay> availableGameplays = new List<PatrolGamePlay>();

        foreach (KeyValuePair<string, List<PatrolGamePlay>> kvp in m_availableGameplays)
        {
            if (envSceneName == kvp.Key)
            {
                availableGameplays = kvp.Value;
                break;
            }
        }

        return availableGameplays.Count;
    }

    /// <summary>
    /// Unknown IDs get offset 0.
    /// </summary>
    public static int GetLightmapOffset(string envName)
    {
        if (s_lightmapOffsets.ContainsKey(envName))
        {
            return s_lightmapOffsets[envName];
        }
        return 0;
    }

    /// <summary>
    /// Records the section's offset as the number of lightmaps already held, then loads every
    /// Texture2D under the section's folder and appends them. For example, a first section adding 3
    /// maps gets offset 0 and the next gets 3. Add throws if strID was already registered in this
    /// level.
    /// </summary>
    public static void AddLightMaps(string envName, string facingDir, string strID)
    {
        s_lightmapOffsets.Add(strID, s_lightmapData.Count);
        string path = "Patrol Resources/" + envName + "/Light Maps/" + facingDir;
        UnityEngine.Object[] loadedLightMaps = Resources.LoadAll(path, typeof(Texture2D));
        LightmapData[] loadedLightmapData = new LightmapData[loadedLightMaps.Length];

        for (int iLoop = 0; iLoop < loadedLightMaps.Length; iLoop++)
        {
            loadedLightmapData[iLoop] = new LightmapData();
            loadedLightmapData[iLoop].lightmapFar = loadedLightMaps[iLoop] as Texture2D;
        }

        AppendNewLightMapData(loadedLightmapData);
    }

    /// <summary>
    /// Rebuilds the full array as old entries followed by new ones and hands it to Unity. For
    /// example, 3 existing plus 2 new give 5, with the new maps at 3 and 4, matching the offsets
    /// recorded in AddLightMaps.
    /// </summary>
    public static void AppendNewLightMapData(LightmapData[] appendLightmapData)
    {
        LightmapData[] currentLightmaps = s_lightmapData.ToArray();
        s_lightmapData.AddRange(appendLightmapData);

        int totalLightmaps = (currentLightmaps.Length + appendLightmapData.Length);
        LightmapData[] mergedLightmapData = new LightmapData[totalLightmaps];

        for (int iLoop = 0; iLoop < currentLightmaps.Length; ++iLoop)
        {
            mergedLightmapData[iLoop] = currentLightmaps[iLoop];
        }

        int index = 0;
        for (int iLoop = currentLightmaps.Length; iLoop < totalLightmaps; ++iLoop)
        {
            mergedLightmapData[iLoop] = appendLightmapData[index];
            ++index;
        }

        LightmapSettings.lightmaps = mergedLightmapData;
    }

    public int GetSoftCurrencyReward()
    {
        return m_softCurrencyReward;
    }

    public string GetDebugProgressionMaxLevelID()
    {
        return m_debugProgressionMaxLevel;
    }

    // We want to know all the splines in the level so we can register TrailNodes
    public List<GameSpline> GetGameSplines()
    {
        List<GameSpline> currentSplines = new List<GameSpline>();

        foreach (PatrolSection patrolSection in m_patrolSequence)
        {
            currentSplines.Add(patrolSection.Spline);
        }

        return currentSplines;
    }

    /// <summary>
    /// Drops queued splines up to and including startSpline, so the next transition in Process goes
    /// to the spline after it. The Contains check guarantees the loop finds startSpline; a spline
    /// not in the queue leaves it unchanged.
    /// </summary>
    public void OnRestartedFromCheckpoint(GameSpline startSpline)
    {
        if (m_patrolSplines.Contains(startSpline))
        {
            GameSpline poppedSpline = null;
            do
            {
                poppedSpline = m_patrolSplines.Dequeue();
            } while (poppedSpline != startSpline);            
        }
    }

    public int GetTestSeed()
    {
        return 0;
    }

    public List<GameSpline> GetAllGameSplines()
    {
        List<GameSpline> currentSplines = new List<GameSpline>();

        foreach (PatrolSection patrolSection in m_patrolSequence)
        {
            currentSplines.Add(patrolSection.Spline);
        }

        return currentSplines;
    }

    /// <summary>
    /// Acts only after loading. When the player's tracker reports the end of its spline, the next
    /// queued spline is dequeued, its first control point is moved onto the player's furthest
    /// passed point, and the player is put on it. Once the queue is empty, reaching the end changes
    /// nothing.
    /// </summary>
    public void Process()
    {
        if (m_isInitialised)
        {
            Player localPlayer = Game.GetInstance().GetPlayer();
            if( localPlayer == null )
            {
                return;
            }

            GameSplineTracker playerTracker = localPlayer.GetSplineTracker();
            if (playerTracker == null)
            {
                return;
            }

            if (playerTracker.EndReached())
            {
                GameSpline nextSplineInSequence = null;
                if (m_patrolSplines.Count > 0)
                {
                    // The spline leaves the queue here even if the player has no current spline,
                    // in which case no switch happens.
                    nextSplineInSequence = m_patrolSplines.Dequeue();
                }

                GameSpline splineOn = localPlayer.GetSpline();
                if (splineOn != null && nextSplineInSequence != null)
                {
                    GameSplineControlPoint currentLast = Game.GetInstance().GetPlayer().GetSpline().GetControlPoint(localPlayer.GetFurthestSplinePointPassed());
                    GameSplineControlPoint nextFirst = nextSplineInSequence.GetControlPoint(0);
                    // Moving the new spline's start onto the old one's last passed point makes the
                    // player continue without a jump at the seam.
                    nextFirst.m_vPos = currentLast.m_vPos;

                    Game.GetInstance().GetPlayer().SetGameSpline(nextSplineInSequence, true, 0);
                }
            }
        }
    }
}
