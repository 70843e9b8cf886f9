/*
 * Singleton that dresses a knight model to match a KnightState. For each item slot it either loads
 * the wargear prefab for the equipped item and set and attaches its pieces to the knight's bones,
 * or resolves a livery. It then rebuilds slot textures through WargearTexturer and swaps per-slot
 * instanced materials onto every matching renderer. Init supplies the knight and optional
 * reflection and must run before RefreshKnight does anything; OnExitFE and OnExitGame turn
 * refreshing off again. Update fades a front-end highlight glow that PulseSlot starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class WargearManager : MonoBehaviour
{
    public static TalroLor s_Log = TalroLor.Create("WargearManager");

    private static WargearManager s_instance = null;
    /// <summary>
    /// Creates the instance lazily on a GameObject marked DontDestroyOnLoad, so it survives scene
    /// loads and every caller shares it.
    /// </summary>
    public static WargearManager GetInstance()
    {
        if (s_instance == null)
        {
            GameObject instanceObject = new GameObject("[WargearManager]");
            DontDestroyOnLoad(instanceObject);
            s_instance = instanceObject.AddComponent<WargearManager>();
        }

        return s_instance;
    }

    /// <summary>
    /// Gates RefreshKnight and PlayEquippedAnim. Init sets it; OnExitFE and OnExitGame clear it.
    /// </summary>
    bool m_isInitialised = false;

    WargearTexturer m_texturer;

    bool m_isFrontEnd;
    KnightState m_knightState;
    GameObject m_knightRoot;
    GameObject m_knightReflectionRoot;

    /// <summary>
    /// One entry per ItemSlot value after the first: entry i holds slot i + 1.
    /// </summary>
    WargearSlotState[] m_slotState;

    Animator m_powerFistAnimator;

    /// <summary>
    /// The livery values last applied. RefreshKnight compares the knight state against these to
    /// decide whether textures must be rebuilt.
    /// </summary>
    string m_currentTrimColor = string.Empty;
    string m_currentSpecialLivery = string.Empty;
    string m_currentPattern = string.Empty;
    string m_currentPatternLayout = string.Empty;
    string m_currentEmblem = string.Empty;


    public WargearManager()
    {
        // Initialise slot states.
        int numSlotStates = System.Enum.GetValues(typeof(ItemSlot)).Length - 1;
        m_slotState = new WargearSlotState[numSlotStates];

        WargearDatabase db = WargearDatabase.GetInstance();
        for (int i = 0; i < numSlotStates; ++i)
        {
            ItemSlot slot = (ItemSlot)(i + 1);

            WargearSlotState slotState = new WargearSlotState();
            // Starts every slot on its None sub-type def, so RefreshKnight can read
            // m_itemDef.liveryItem before any item is equipped.
            slotState.m_itemDef = db.FindItemDef(slot, ItemSubType.None);

            m_slotState[i] = slotState;
            m_slotState[i].m_slot = slot;
        }

        InitMaterials();
    }

    /// <summary>
    /// Recreates the texturer and clones one material per slot from the database's template,
    /// indexed by the slot's integer value. Slots with no template keep their previous material,
    /// which is null on the first call.
    /// </summary>
    void InitMaterials()
    {
        WargearDatabase db = WargearDatabase.GetInstance();

        int numSlotStates = System.Enum.GetValues(typeof(ItemSlot)).Length - 1;

        m_texturer = new WargearTexturer(this);

        // Initialise instanced materials per slot.
        for (int i = 0; i < numSlotStates; ++i)
        {
            ItemSlot slot = (ItemSlot)(i + 1);
            Material materialTemplate = db.GetItemSlotMaterials()[(int)slot];
            if (materialTemplate != null)
            {
                m_slotState[i].m_instancedMtl = new Material(materialTemplate);
                // The suffix keeps the template name as a prefix, which AssignMaterialsRecursive
                // relies on when it matches renderer materials.
                m_slotState[i].m_instancedMtl.name = materialTemplate.name + " [WGInst]";

                // Texture is null on the first initialisation - but nevermind as it'll be populated correctly shortly.
                Texture2D dummyTex = m_texturer.GetTextureForSlot(slot);
                if(dummyTex != null)
                {
                    m_slotState[i].m_instancedMtl.SetTexture("_MainTex", dummyTex);
                }
                else
                {
                    // Falls back to the database's checkerboard so the material still gets a main
                    // texture.
                    m_slotState[i].m_instancedMtl.SetTexture("_MainTex", db.CheckerboardTexture);                    
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds materials and forces a full refresh. Setting the special livery to "-" makes it
    /// differ from the knight's value (unless that is also "-"), so the livery counts as recoloured
    /// and textures are rebaked.
    /// </summary>
    public void Reinit()
    {
        InitMaterials();

        m_currentSpecialLivery = "-";
        m_bForceReassignMaterials = true;
        RefreshKnight();
    }

    /// <summary>
    /// Binds the knight, reflection and mode, then clears each slot's attached-prefab record so
    /// RefreshKnight attaches fresh copies to this knight. Glow is switched off only after the
    /// refresh, so materials assigned during it start unlit.
    /// </summary>
    public void Init(KnightState knightState, GameObject knightRoot, GameObject knightReflection = null, bool isFrontEnd = false)
    {
        m_isFrontEnd = isFrontEnd;
        m_knightState = knightState;
        m_knightRoot = knightRoot;
        m_knightReflectionRoot = knightReflection;

        m_bForceReassignMaterials = true;
        m_isInitialised = true;

        foreach (WargearSlotState slotState in m_slotState)
        {
            slotState.Reset();
        }


        RefreshKnight();

        Color glow = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        // Clear FE glows.
        foreach (WargearSlotState slotState in m_slotState)
        {
            SetMaterialGlow(slotState.m_instancedMtl, false, glow);

            if (slotState.m_otherMtls != null)
            {
                for (int i = 0; i < slotState.m_otherMtls.Count; ++i )
                    SetMaterialGlow(slotState.m_otherMtls[i], false, glow);
            }
        }
    }

    /// <summary>
    /// Sets glow to 2. On the next front-end frame Update clamps it to 1, so the highlight starts
    /// at full strength and fades to zero over about one second. The index (int)slot - 1 matches
    /// the constructor's layout.
    /// </summary>
    public void PulseSlot(ItemSlot slot)
    {
        m_slotState[((int)slot) - 1].m_FEGlow = 2.0f;
    }

    /// <summary>
    /// Does nothing until Init has run. The trigger name is indexed by the slot's integer value, so
    /// the table must follow ItemSlot order, with an empty entry for value 0.
    /// </summary>
    public void PlayEquippedAnim(ItemSlot slot)
    {
        string[] mapping = new string[]
        {
            string.Empty,
            "Equip_Helm",
            "Equip_Carapace",
            "Equip_Shoulders",
            "Equip_Chest",
            "Equip_Legplates",
            "Equip_Shield",
            "Equip_LightWpn",
            "Equip_HeavyWpn",
            "Equip_CarapaceWpn",
            "Equip_MeleeWpn"
        };

        if (m_isInitialised)
        {
            string animName = mapping[(int)slot];

            // The melee slot uses the power fist's own animator when RefreshKnight found one. In
            // that case neither the knight nor its reflection gets a trigger.
            bool isPowerFist = (slot == ItemSlot.Weapon_Melee && m_powerFistAnimator != null);

            if (!isPowerFist)
            {
                Animator knightAnimator = m_knightRoot.GetComponent<Animator>();
                knightAnimator.SetTrigger(animName);

                if (m_knightReflectionRoot != null)
                {
                    Animator knightReflectionAnimator = m_knightReflectionRoot.GetComponent<Animator>();
                    knightReflectionAnimator.SetTrigger(animName);
                }
            }
            else
            {
                // HACK: we need to handle the power fist separately as it has a synced audio clip.
                m_powerFistAnimator.SetTrigger("PlayEquipAnim");
            }
        }

    }

    string[] m_aStanceTriggers = new string[]
    {
        "Photo_Pose01",
        "Photo_Pose02",
        "Photo_Pose03",
        "Photo_Pose04",
        "Photo_Pose05",
    };

    /// <summary>
    /// idx is one-based: idx 3 sets Photo_Pose03 true and the other four false, while 0 or any
    /// value above 5 clears all five. Each bool is set on both the knight and its reflection.
    /// </summary>
    public void SetStanceAnim(int idx)
    {
        for (int i = 0; i < m_aStanceTriggers.Length; ++i)
        {
            bool state = (i == (idx - 1));

            Animator knightAnimator = m_knightRoot.GetComponent<Animator>();
            knightAnimator.SetBool(m_aStanceTriggers[i], state);

            if (m_knightReflectionRoot != null)
            {
                Animator knightReflectionAnimator = m_knightReflectionRoot.GetComponent<Animator>();
                knightReflectionAnimator.SetBool(m_aStanceTriggers[i], state);
            }
        }
    }

    /// <summary>
    /// Clears every pose bool, then cross-fades to Idle with zero duration so the switch is
    /// immediate on both models.
    /// </summary>
    public void ClearStanceAnim()
    {
        SetStanceAnim(0);

        Animator knightAnimator = m_knightRoot.GetComponent<Animator>();
        knightAnimator.CrossFade("Idle", 0.0f);

        if (m_knightReflectionRoot != null)
        {
            Animator knightReflectionAnimator = m_knightReflectionRoot.GetComponent<Animator>();
            knightReflectionAnimator.CrossFade("Idle", 0.0f);
        }
    }

    /// <summary>
    /// Runs only while a FrontEnd instance exists. Each slot with glow left decays by the frame
    /// time. Once it reaches zero, the keywords are switched off and later frames skip that slot.
    /// </summary>
    void Update()
    {
        if(FrontEnd.GetInstance() != null)
        {
            Color colour = new Color(1.0f, 0.6f, 0.3f);
            for (int i = 0; i < m_slotState.Length; ++i)
            {
                WargearSlotState slotState = m_slotState[i];
                if(slotState.m_FEGlow > 0.0f)
                {
                    slotState.m_FEGlow = Mathf.Clamp(slotState.m_FEGlow - Time.deltaTime, 0.0f, 1.0f);

                    float glow = Mathf.Clamp01(slotState.m_FEGlow);
                    // The colour scales with the remaining glow: at 0.5 the tint is (0.5, 0.3,
                    // 0.15).
                    Color glowCol = colour * glow;
                    glowCol.a = Mathf.Clamp01(slotState.m_FEGlow - 1.0f);
                    bool isActive = (slotState.m_FEGlow > 0.0f);
                    SetMaterialGlow(slotState.m_instancedMtl, isActive, glowCol);

                    if(slotState.m_otherMtls != null)
                    {
                        for (int j = 0; j < slotState.m_otherMtls.Count; ++j)
                            SetMaterialGlow(slotState.m_otherMtls[j], isActive, glowCol);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The paired FRONTEND_FX and NO_FRONTEND_FX keywords are flipped together so exactly one
    /// shader variant is selected, and the colour is written either way. Null materials are
    /// ignored.
    /// </summary>
    private void SetMaterialGlow(Material mtl, bool enable, Color glow)
    {
        if (mtl != null)
        {
            if (enable)
            {
                mtl.EnableKeyword("FRONTEND_FX");
                mtl.DisableKeyword("NO_FRONTEND_FX");
                mtl.SetColor("_FEGlow", glow);
            }
            else
            {
                mtl.DisableKeyword("FRONTEND_FX");
                mtl.EnableKeyword("NO_FRONTEND_FX");
                mtl.SetColor("_FEGlow", glow);
            }
        }
    }

    public void SetKnightState(KnightState ks)
    {
        m_knightState = ks;
    }

    /// <summary>
    /// Flushes textures with the true flag and disables refreshing. It also clears the
    /// force-reassign flag, which Init sets again before its own refresh.
    /// </summary>
    public void OnExitFE()
    {
        m_texturer.FlushUnusedTextures(true);
        m_bForceReassignMaterials = false;
        m_isInitialised = false;
    }

    public void OnExitGame()
    {
        m_isInitialised = false;
    }

    bool m_bForceReassignMaterials = true;

    /// <summary>
    /// One pass that syncs the knight to its state. It compares livery strings, updates each slot's
    /// prefab or livery and colours, and rebakes textures if anything visual changed. It reassigns
    /// materials when a rebake, a new prefab or a forced reassign requires it. Returns at once
    /// before Init.
    /// </summary>
    public void RefreshKnight()
    {
        if (!m_isInitialised)
            return;

        WargearDatabase db = WargearDatabase.GetInstance();

        // Runs before any values are read, so the comparisons below see the automated colouring.
        m_knightState.ApplyAutomatedColoring();

        // Consumes the force flag so only this refresh is forced.
        bool needsToRebake = m_bForceReassignMaterials;
        m_bForceReassignMaterials = false;

        bool recoloredLivery = false;

        if (m_knightState.CurrentTrimColor != m_currentTrimColor)
        {
            recoloredLivery = true;
            m_currentTrimColor = m_knightState.CurrentTrimColor;
        }

        if (m_knightState.CurrentSpecialLivery != m_currentSpecialLivery)
        {
            recoloredLivery = true;
            m_currentSpecialLivery = m_knightState.CurrentSpecialLivery;
        }

        if (m_knightState.CurrentPattern != m_currentPattern)
        {
            recoloredLivery = true;
            m_currentPattern = m_knightState.CurrentPattern;
        }

        if (m_knightState.CurrentPatternLayout != m_currentPatternLayout)
        {
            recoloredLivery = true;
            m_currentPatternLayout = m_knightState.CurrentPatternLayout;
        }

        if (m_knightState.CurrentEmblem != m_currentEmblem)
        {
            recoloredLivery = true;
            m_currentEmblem = m_knightState.CurrentEmblem;
        }

        bool textureNeedsUpdate = recoloredLivery;

        foreach (WargearSlotState slotState in m_slotState)
        {
            // This reads the def left by the previous refresh or the constructor, before the def
            // is looked up again below. With nothing equipped, that earlier def alone decides the
            // branch.
            bool isEquipSlot = !slotState.m_itemDef.liveryItem;

            KnightStateSlot knightStateSlot = m_knightState.GetSlot(slotState.m_slot);
            InventoryItem invItem = m_knightState.GetEquippedItem(slotState.m_slot);

            if(isEquipSlot)
            {
                bool containsEquip = false;

                string requestedSetId = string.Empty;
                if (invItem != null)
                {
                    ItemSubType subType = invItem.GetSubType();

                    // Case: Equips defined wargear itemDef for equipped item type. Falls back to None.
                    slotState.m_itemDef = db.FindItemDef(slotState.m_slot, subType);
                    if (slotState.m_itemDef == null)
                    {
                        slotState.m_itemDef = db.FindItemDef(slotState.m_slot, ItemSubType.None);
                    }

                    // Prefers the knight slot's set. If that set is empty or lacks the item, it
                    // falls back to the def's default set; if the default also lacks it, the slot
                    // is cleared below.
                    requestedSetId = knightStateSlot.SetID;
                    containsEquip = db.DoesItemExist(slotState.m_itemDef.id, requestedSetId);
                    if (!containsEquip || requestedSetId == string.Empty)
                    {
                        requestedSetId = slotState.m_itemDef.defaultSetId;
                        containsEquip = db.DoesItemExist(slotState.m_itemDef.id, requestedSetId);
                    }
                }

                if(!containsEquip)
                {
                    // Case: Performs removal of wargearitemprefab and fails gracefully.
                    slotState.m_loadedPrefab = null;
                    slotState.m_attachedPrefab = null;

                    slotState.DestroyAttachments();
                }
                else
                {
                    string prefabFilename = WargearDatabase.GetWargearItemPrefabFilename(requestedSetId, slotState.m_itemDef.id, false);

                    // Load prefab if it doesn't exist.
                    if (slotState.m_loadedPrefabFilename != prefabFilename || slotState.m_loadedPrefab == null)
                    {
                        slotState.m_loadedPrefabFilename = prefabFilename;
                        slotState.m_loadedPrefab = Resources.Load(prefabFilename) as GameObject;
                        // A newly loaded prefab brings new materials onto the knight, so material
                        // reassignment is forced.
                        needsToRebake = true;
                    }

                    // Create attachments to the knight.
                    if (slotState.m_attachedPrefab != slotState.m_loadedPrefab)
                    {
                        slotState.DestroyAttachments();

                        // The instance is a temporary container: its pieces move to the knight and
                        // its root is destroyed afterwards.
                        GameObject attachedInstance = Object.Instantiate(slotState.m_loadedPrefab) as GameObject;

                        WargearItem itemRoot = attachedInstance.GetComponent<WargearItem>();

                        // We need to strip these scripts for the FE to avoid activating non-FrontEnd scripts.
                        if (m_isFrontEnd)
                        {
                            MonoBehaviour[] behaviours = attachedInstance.GetComponentsInChildren<MonoBehaviour>(true);
                            foreach (MonoBehaviour b in behaviours)
                            {
                                // The WargearItem root is kept because Attach is called on it
                                // below. Unity's Destroy takes effect at the end of the frame.
                                if(b.tag != "WargearManagerIgnore" && b != itemRoot)
                                {
                                    Object.Destroy(b);
                                }
                            }
                        }

                        // Must run before Attach, while every piece is still under the instance,
                        // so that each piece's other materials are cloned and tracked for glow and
                        // cleanup.
                        FindAndInstanceNonCustomisableMaterials(slotState, attachedInstance);
                        slotState.m_attachedObjects = itemRoot.Attach(m_knightRoot);
                        slotState.m_attachedPrefab = slotState.m_loadedPrefab;
                        slotState.m_setId = requestedSetId;

                        foreach(GameObject obj in slotState.m_attachedObjects)
                        {
                            // Example: a child "Barrel" loaded from "Items/Set/Gun" becomes
                            // "Barrel [Items/Set/Gun]".
                            obj.name = obj.name + " [" + slotState.m_loadedPrefabFilename + "]";
                            // Each attached piece receives OnAttach with the knight root; pieces
                            // without a handler are allowed.
                            obj.SendMessage("OnAttach", m_knightRoot, SendMessageOptions.DontRequireReceiver);
                        }

                        // Destroys the container along with any pieces Attach could not place.
                        // Placed pieces survive because they were reparented.
                        Object.Destroy(attachedInstance);

                        if (slotState.m_slot == ItemSlot.Weapon_Melee)
                        {
                            // Cleared first so that a melee weapon without a power fist leaves
                            // PlayEquippedAnim on the knight's animator.
                            m_powerFistAnimator = null;

                            PlayerMeleeWeapon weapon = m_knightRoot.GetComponentInChildren<PlayerMeleeWeapon>();
                            if (weapon != null)
                                m_powerFistAnimator = weapon.GetPowerFistAnimatorComponent();
                        }
                    }
                }
            }
            else
            {
                // If slot has a livery item..
                WargearLiveryData liveryToUse = null;

                if (invItem != null)
                {
                    string requestedSetID = invItem.GetSetID();
                    // A special livery replaces the inventory set only when one is current and
                    // this slot is painted with it.
                    if (m_currentSpecialLivery != string.Empty && knightStateSlot.PaintState == ItemPaintState.SpecialLivery)
                    {
                        // nb. This parameter is useful for when another player is viewing your knight.
                        requestedSetID = m_currentSpecialLivery;
                    }

                    // An unknown or empty set id falls back to the def's default. If that is
                    // unknown too, the slot keeps its previous livery.
                    if (!db.DoesLiveryExist(requestedSetID) || requestedSetID == string.Empty)
                    {
                        requestedSetID = slotState.m_itemDef.defaultSetId;
                    }

                    if (db.DoesLiveryExist(requestedSetID))
                    {
                        liveryToUse = db.GetLivery(requestedSetID);
                        slotState.m_setId = requestedSetID;
                        // Only a different livery marks textures dirty; re-resolving the same one
                        // does not.
                        if (slotState.m_livery != liveryToUse)
                        {
                            slotState.m_livery = liveryToUse;
                            textureNeedsUpdate = true;
                        }
                    }
                }
            }

            // Applies to both kinds of slot. An empty slot keeps its last recorded colours and
            // paint state.
            if (invItem != null)
            {
                // Detect changes. Used to force a rebake.
                if (knightStateSlot.PrimaryColor != slotState.m_primaryCol ||
                    knightStateSlot.SecondaryColor != slotState.m_secondaryCol ||
                    knightStateSlot.PaintState != slotState.m_paintState)
                {
                    slotState.m_primaryCol = knightStateSlot.PrimaryColor;
                    slotState.m_secondaryCol = knightStateSlot.SecondaryColor;
                    slotState.m_paintState = knightStateSlot.PaintState;
                    textureNeedsUpdate = true;
                }
            }
        }

        // Any texture change also forces material reassignment.
        needsToRebake |= textureNeedsUpdate;

        if (textureNeedsUpdate)
        {
            // The cache is marked unused, refilled for every slot's current prefab or livery, and
            // flushed after this block, in that order.
            m_texturer.MarkCachedTexturesAsUnused();

            foreach (WargearSlotState slotState in m_slotState)
            {
                if (slotState.m_itemDef.liveryItem == false)
                {
                    if (slotState.m_loadedPrefab != null)
                    {
                        WargearItem itemRoot = slotState.m_loadedPrefab.GetComponent<WargearItem>();
                        if (itemRoot != null)
                        {
                            // Item textures are cached from the loaded prefab asset, not from the
                            // attached copies.
                            m_texturer.CacheTexturesForItem(itemRoot);
                            m_texturer.UpdateItemTexture(m_knightState, slotState);
                        }
                    }
                }
                else
                {
                    m_texturer.CacheTexturesForLivery(m_knightState, slotState.m_livery);
                }
            }

            // Livery regions are baked only after every slot has been cached.
            RebakeMainTexture();
        }

        // Runs on every refresh, including those where no textures changed.
        m_texturer.FlushUnusedTextures(false);

        // Reassign materials to swap the texture.
        // This is a costly operation so we don't do it unless necessary.
        if (needsToRebake)
        {
            List<Renderer> castersAndReceivers = new List<Renderer>();
            // The knight and its reflection share the same per-slot materials.
            AssignMaterialsRecursive(m_knightRoot.transform, db.GetItemSlotMaterials(), castersAndReceivers);
            if(m_knightReflectionRoot != null)
                AssignMaterialsRecursive(m_knightReflectionRoot.transform, db.GetItemSlotMaterials(), castersAndReceivers);
        }

        if (m_isFrontEnd)
        {
            // Front-end knights hide every damage-effect object on both models.
            DamageFXElement[] damageFXElements = m_knightRoot.GetComponentsInChildren<DamageFXElement>();
            foreach (DamageFXElement elem in damageFXElements)
                elem.gameObject.SetActive(false);
            if (m_knightReflectionRoot != null)
            {
                damageFXElements = m_knightReflectionRoot.GetComponentsInChildren<DamageFXElement>();
                foreach (DamageFXElement elem in damageFXElements)
                    elem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Before the first texture update this can be null, as noted in InitMaterials.
    /// </summary>
    public Texture2D GetMainTexture()
    {
        return m_texturer.GetTextureForSlot(ItemSlot.Chest);
    }

    /// <summary>
    /// Destroys the clones from a previous attachment before cloning the new prefab's materials, so
    /// the list tracks only the current instance.
    /// </summary>
    void FindAndInstanceNonCustomisableMaterials(WargearSlotState slotState, GameObject rootObj)
    {
        // Remove destroyed instances.
        if (slotState.m_otherMtls != null)
        {
            foreach(Material mtl in slotState.m_otherMtls)
                Destroy(mtl);
        }

        slotState.m_otherMtls = new List<Material>();

        FindAndInstanceNonCustomisableMaterialsRecursive(slotState, rootObj.transform);
    }

    void FindAndInstanceNonCustomisableMaterialsRecursive(WargearSlotState slotState, Transform obj)
    {
        // Muzzle flash affects all other materials in the slot it's attached to - causing amazing visual glitches.
        // For now, we'll favour accepting the colour glitch.
        bool activeMaterial = true;
        // The name check is case-insensitive. Only the matching object's own renderer is skipped;
        // its children are still visited.
        if (obj.name.ToLower().Contains("muzzle"))
        {
            activeMaterial = false;
        }

        if(activeMaterial)
        {
            Renderer renderer = obj.GetComponent<Renderer>();
            if (renderer != null)
            {
                // sharedMaterials is read and written as a whole array, so clones go in without
                // renderer.materials creating extra per-renderer instances.
                Material[] materials = renderer.sharedMaterials;
                bool materialsChanged = false;
                for (int i = 0; i < materials.Length; ++i)
                {
                    Material mtl = materials[i];
                    // The slot's own instanced material is left for AssignMaterialsRecursive;
                    // every other material gets a private clone.
                    if (mtl != null && mtl != slotState.m_instancedMtl)
                    {
                        Material instMtl = new Material(mtl);

                        // Add it to the list of secondary materials to destroy/glow/etc
                        slotState.m_otherMtls.Add(instMtl);

                        materials[i] = instMtl;
                        materialsChanged = true;
                    }
                }
                if (materialsChanged)
                    renderer.sharedMaterials = materials;
            }
        }

        for (int i = 0; i < obj.childCount; ++i)
        {
            FindAndInstanceNonCustomisableMaterialsRecursive(slotState, obj.GetChild(i));
        }
    }

    /// <summary>
    /// Replaces each renderer material whose name starts with a slot template's name with that
    /// slot's instanced material. srcMtls[j] pairs with m_slotState[j - 1], and index 0 is skipped.
    /// Instanced names keep the template prefix, so repeat passes match them again, and when
    /// several templates match, the last one wins. Shadow flags are set on every renderer visited.
    /// </summary>
    void AssignMaterialsRecursive(Transform t, List<Material> srcMtls, List<Renderer> renderers)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (r != null)
        {
            r.receiveShadows = PerformanceManager.SelfShadowingEnabled(m_isFrontEnd);
            r.castShadows = PerformanceManager.ShadowsEnabled(m_isFrontEnd);

            Material[] mtls = r.sharedMaterials;
            bool materialsChanged = false;
            for (int i = 0; i < mtls.Length; ++i)
            {
                for (int j = 1; j < srcMtls.Count; ++j)
                {
                    if (mtls[i] != null && mtls[i].name.StartsWith(srcMtls[j].name))
                    {
                        mtls[i] = m_slotState[j - 1].m_instancedMtl;
                        materialsChanged = true;
                    }
                }
            }
            if(materialsChanged)
            {
                r.sharedMaterials = mtls;
                renderers.Add(r);
            }
        }

        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            AssignMaterialsRecursive(child, srcMtls, renderers);
        }
    }

    /// <summary>
    /// Brackets the livery region updates between Begin and End. Only livery slots contribute here,
    /// since RefreshKnight already updated equipment textures.
    /// </summary>
    void RebakeMainTexture()
    {
        m_texturer.BeginLiveryTextureUpdate();

        foreach (WargearSlotState slotState in m_slotState)
        {
            if (slotState.m_itemDef.liveryItem)
            {
                m_texturer.UpdateLiveryTextureRegion(m_knightState, slotState);
            }
        }

        m_texturer.EndLiveryTextureUpdate();
    }
}
