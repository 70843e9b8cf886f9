/*
 * Drives a pooled crate prefab through its drop-and-open presentation. Init picks the setup
 * matching a crate model type, hides the configured children and enables that setup's decor. It
 * also gives the crate its own copies of the tint and glow materials, coloured for the setup. Play
 * starts the setup's animation, and the AnimEvent methods play impact, door and opening sounds and
 * start particles. Update keeps the setup's particles simulating and fades the shadow as the crate
 * base rises. Init must run before Play, GetOpeningProgress, SetSpeedScale or the AnimEvent
 * methods, because they use the animator and setup it stores.
 */
using UnityEngine;

public class AnimatedCrate : PTPoolable
{
    public Transform m_cameraAttachTransform;
    public Transform m_crateBase;
    public Renderer m_crateShadow;
    public AnimatedCrateVariation[] m_crateSetups;
    public GameObject[] m_hideChildrenOf;
    public SpriteRenderer m_iconWargearBase;
    public SpriteRenderer m_iconWargearCutout;
    public SpriteRenderer m_iconOre;
    public SpriteRenderer m_iconGold;
    public SpriteRenderer m_iconConsumable;
    public SpriteRenderer m_iconCustomisation;
    public Material m_sharedTintableMtl;
    public Material m_sharedGlowMtl;
    public PTPauseFriendlyParticleSystem[] m_impactDust;
    public PTPauseFriendlyParticleSystem[] m_itemSparkles;

    private AnimatedCrateVariation m_variation;
    private Material m_instancedTintableMaterial;
    private Material m_instancedGlowMaterial;
    private Animator m_animator;

    public void Init(CrateModelType type)
    {
        // Falls back to the first setup when none matches. The loop does not break, so with
        // several matches the last one wins. An empty m_crateSetups array throws here.
        m_variation = m_crateSetups[0];
        for (int i = 0; i < m_crateSetups.Length; ++i)
        {
            if (m_crateSetups[i].m_type == type)
            {
                m_variation = m_crateSetups[i];
            }
        }

        // Only direct children of each listed object are deactivated, not deeper descendants,
        // before the chosen setup's decor is switched on.
        foreach (GameObject go in m_hideChildrenOf)
        {
            for (int i = 0; i < go.transform.childCount; ++i)
            {
                go.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        m_variation.EnableDecor();

        // The instanced material is created on the first Init and reused later, so a later Init
        // only recolours it. Renderers swapped by an earlier call already hold the instance, so
        // the swap below finds nothing more to replace.
        if (m_instancedTintableMaterial == null)
        {
            m_instancedTintableMaterial = new Material(m_sharedTintableMtl);
        }
        m_instancedTintableMaterial.color = m_variation.m_color;
        SwapMaterialRecursive(transform, m_sharedTintableMtl, m_instancedTintableMaterial);

        if (m_instancedGlowMaterial == null)
        {
            m_instancedGlowMaterial = new Material(m_sharedGlowMtl);
        }
        m_instancedGlowMaterial.color = m_variation.m_glowColor;
        SwapMaterialRecursive(transform, m_sharedGlowMtl, m_instancedGlowMaterial);

        // AudioBankSetup is optional on the prefab; without it this step is skipped.
        AudioBankSetup abs = GetComponent<AudioBankSetup>();
        if (abs != null)
        {
            abs.Initialize();
        }
        m_animator = GetComponent<Animator>();

        // Update re-enables the shadow after setting its alpha.
        m_crateShadow.enabled = false;
    }

    /// <summary>
    /// Depth-first walk over t and all its descendants. It replaces src only where it is a
    /// renderer's sharedMaterial, which is the first material slot, and leaves other renderers as
    /// they are.
    /// </summary>
    void SwapMaterialRecursive(Transform t, Material src, Material dst)
    {
        Renderer r = t.GetComponent<Renderer>();
        if (r != null)
        {
            if (r.sharedMaterial == src)
            {
                r.sharedMaterial = dst;
            }
        }
        for (int i = 0; i < t.childCount; ++i)
        {
            SwapMaterialRecursive(t.GetChild(i), src, dst);
        }
    }

    public void Play()
    {
        m_animator.Play(m_variation.m_animName);
        PTAudio.GetInstance().Play2D("LootCrate_FallWhoosh", 1f);
    }

    public float GetOpeningProgress()
    {
        // Normalized time of the current state on layer 0: 0 at its start and 1 after one full
        // play. It can exceed 1 for a looping state.
        return m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    public void SetSpeedScale(float ss)
    {
        m_animator.speed = ss;
    }

    void Update()
    {
        if (m_variation != null)
        {
            m_variation.UpdateParticles();
        }

        // update crate shadow
        Color c = Color.black;
        // Shadow alpha falls linearly with the base's local height: y=0 gives 1, y=2.5 gives 0.5,
        // y>=5 gives 0, and a negative y clamps to 1.
        c.a = Mathf.Clamp(1f-(m_crateBase.transform.localPosition.y/5f), 0f, 1f);
        // Reading Renderer.material gives this shadow its own material instance, so the colour
        // change stays on this renderer.
        m_crateShadow.material.SetColor("_Color", c);
        m_crateShadow.enabled = true;
    }

    public Transform GetCameraAttachTransform()
    {
        return m_cameraAttachTransform;
    }
    
    public void SetContentsWargear(InventoryItem itm)
    {
        m_iconWargearBase.gameObject.SetActive(true);
        m_iconWargearCutout.gameObject.SetActive(true);
        // The same icon lookup is used for both sprites, with the flag false for the base and true
        // for the cutout. Only the base is tinted with the item's quality colour.
        m_iconWargearBase.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm.GetSubType(), false);
        m_iconWargearCutout.sprite = UIIcons.GetInstance().GetWargearIconSmall(itm.GetSubType(), true);
        m_iconWargearBase.color = itm.GetQualityColor();
    }

    public void SetContentsReward(RewardInstance reward)
    {
        RewardInstanceData data = reward.GetInstanceData();
        RewardInstanceDataCurrency dataCurrency = data as RewardInstanceDataCurrency;
        RewardInstanceDataConsumable dataConsumable = data as RewardInstanceDataConsumable;
        RewardInstanceDataCustomisation dataCustomisation = data as RewardInstanceDataCustomisation;
        if (dataCurrency != null)
        {
            // Hard currency shows the gold icon, and any other currency type shows the ore icon.
            // Icons are only switched on here, never off.
            if (dataCurrency.m_curType == ECurrencyType.Hard)
            {
                m_iconGold.gameObject.SetActive(true);
            }
            else
            {
                m_iconOre.gameObject.SetActive(true);
            }
        }
        if (dataCustomisation != null)
        {
            m_iconCustomisation.gameObject.SetActive(true);
        }
        if (dataConsumable != null)
        {
            m_iconConsumable.gameObject.SetActive(true);
            m_iconConsumable.sprite = UIIcons.GetInstance().GetConsumableIcon(dataConsumable.m_consumable);
        }
    }

    public void AnimEvent_CrateImpactAudio(float vol)
    {
        PTAudio.GetInstance().Play2D("LootCrate_Impact", vol);
        // Dust systems that are still playing are not restarted, so a second impact event does not
        // cut them short.
        for (int i = 0; i < m_impactDust.Length; ++i)
        {
            if (!m_impactDust[i].IsPlaying())
            {
                m_impactDust[i].Play();
            }
        }
    }

    public void AnimEvent_CrateDoorAudio()
    {
        PTAudio.GetInstance().Play2D("LootCrate_DoorOpen", 0.7f);
    }

    public void AnimEvent_CrateOpenAudio()
    {
        // A null or empty opening sound ID on the setup falls back to the standard opening sound.
        if (m_variation.m_openingSoundID == null || m_variation.m_openingSoundID == string.Empty)
        {
            PTAudio.GetInstance().Play2D("LootCrate_OpenStandard", 1f);
        }
        else
        {
            PTAudio.GetInstance().Play2D(m_variation.m_openingSoundID, 1f);
        }
    }

    public void AnimEvent_StartParticles()
    {
        m_variation.StartParticles();
        // Each sparkle object is activated before Play, so sparkles that start inactive still run.
        for (int i = 0; i < m_itemSparkles.Length; ++i)
        {
            m_itemSparkles[i].gameObject.SetActive(true);
            m_itemSparkles[i].Play();
        }
    }
}
