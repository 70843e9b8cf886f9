/*
 * Destroys a piece of scenery. Start shows the intact mesh when one is set, hides the leftover
 * mesh and, when dissolving is on, gathers every chunk renderer. Killing it, or calling Trigger
 * directly, swaps the intact mesh for the chunks, plays a random damage clip chosen by damage
 * type, and spawns the configured explosions. After that, Update fades each chunk out over its own
 * random lifetime and finally disables both itself and the chunks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-renderer dissolve state: the remaining lifetime and a property block of its own, so each
/// chunk fades independently.
/// </summary>
class SceneryDebrisChunk
{
    public Renderer m_renderer;
    public float m_timeToLive;
    public MaterialPropertyBlock m_mtlPropertyBlock;
}

public class AttackableSceneryItem : AttackableObject
{
    /// <summary>
    /// The lock type comes from the serialized m_CarapaceLockType.
    /// </summary>
    public override AttackableLockType BaseType { get { return m_CarapaceLockType;  } }

    [SerializeField] private float m_minDissolveDelay = 2.0f;
    [SerializeField] private float m_maxDissolveDelay = 6.0f;
    /// <summary>
    /// Intact mesh shown until destruction; when it is set, m_ChunksPrefab must also be set because
    /// the two are swapped.
    /// </summary>
    [SerializeField] private GameObject m_SwapMesh;
    /// <summary>
    /// Hidden at Start and shown on destruction.
    /// </summary>
    [SerializeField] private GameObject m_LeaveBehindMesh;
    [SerializeField] private GameObject m_ChunksPrefab;
    [SerializeField] private AnimationClip[] m_DefaultDamageAnimClips;
    [SerializeField] private AnimationClip[] m_HeavyDamageAnimClips;
    /// <summary>
    /// Enables per-chunk dissolving in Update; the renderer search needs m_ChunksPrefab.
    /// </summary>
    [SerializeField] private bool m_dissolveChunks;
    [SerializeField] private GameObject[] m_explosionPrefabs;
    /// <summary>
    /// Matched to m_explosionPrefabs by index; missing or null entries fall back to this object's
    /// transform.
    /// </summary>
    [SerializeField] private Transform[] m_explosionLocations;
    [SerializeField] private AttackableLockType m_CarapaceLockType;

    private List<SceneryDebrisChunk> m_chunks = new List<SceneryDebrisChunk>();
    /// <summary>
    /// Name of the clip last added to the chunks' Animation; it is removed before the next one is
    /// added, so only one damage clip is kept.
    /// </summary>
    private string m_lastAnimName = string.Empty;
    /// <summary>
    /// Set by Trigger; gates the dissolve in Update.
    /// </summary>
    private bool m_triggered;
    /// <summary>
    /// Cached shader ID of _DissolveAmount.
    /// </summary>
    private int m_dissolveAmountPropertyId;

    void Start()
    {
        if (m_SwapMesh != null)
        {
            m_SwapMesh.SetActive(true);
            m_ChunksPrefab.SetActive(false);
        }

        if (m_LeaveBehindMesh != null)
        {
            m_LeaveBehindMesh.SetActive(false);
        }

        if (m_dissolveChunks)
        {
            m_dissolveAmountPropertyId = Shader.PropertyToID("_DissolveAmount");
            // Collects the renderers once; walking the Transform hierarchy finds the chunks
            // whether they are active or not.
            FindChunksRecursive(m_ChunksPrefab.transform);
        }
    }

    /// <summary>
    /// Depth-first walk that includes t itself; each Renderer gets a random lifetime between the
    /// min and max dissolve delays.
    /// </summary>
    void FindChunksRecursive(Transform t)
    {
        Renderer renderer = t.GetComponent<Renderer>();
        if (renderer != null)
        {
            SceneryDebrisChunk chunk = new SceneryDebrisChunk
            {
                m_timeToLive = UnityEngine.Random.Range(m_minDissolveDelay, m_maxDissolveDelay),
                m_renderer = renderer,
                m_mtlPropertyBlock = new MaterialPropertyBlock()
            };

            chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);

            m_chunks.Add(chunk);
        }

        for (int i = 0; i < t.childCount; ++i)
        {
            FindChunksRecursive(t.GetChild(i));
        }
    }

    public override void OnKilled(AttackInfo atk)
    {
        // Trigger runs before the base kill handling.
        Trigger(atk);
        base.OnKilled(atk);
    }

    public void Trigger(AttackInfo atk)
    {
        if (m_SwapMesh != null)
        {
            m_SwapMesh.SetActive(false);
            m_ChunksPrefab.SetActive(true);
        }

        if (m_LeaveBehindMesh != null)
        {
            m_LeaveBehindMesh.SetActive(true);
        }

        // AOE hits play a heavy clip and all other hits a default one; with no attack, the default
        // clip plays and the death sound is played here.
        if (atk != null)
        {
            switch (atk.DamageType)
            {
                case AttackDamageType.Single:
                    PlayRandomDefaultDamageAnim();
                    break;
                case AttackDamageType.AOE:
                    PlayRandomHeavyDamageAnim();
                    break;
                default:
                    PlayRandomDefaultDamageAnim();
                    break;
            }
        }
        else
        {
            PlayRandomDefaultDamageAnim();
            PTAudio.GetInstance().Play(m_DeathAudioID, transform.position);
        }

        m_triggered = true;

        for (int i = 0; i < m_explosionPrefabs.Length; ++i)
        {
            if (m_explosionPrefabs[i] != null)
            {
                Vector3 explosionPosition;
                Quaternion explosionRotation;

                if (i < m_explosionLocations.Length && m_explosionLocations[i] != null)
                {
                    explosionPosition = m_explosionLocations[i].position;
                    explosionRotation = m_explosionLocations[i].rotation;
                }
                else
                {
                    explosionPosition = transform.position;
                    explosionRotation = transform.rotation;
                }

                PTPoolManager.AllocFromPool(m_explosionPrefabs[i], PTPoolManager.EObjectType.FX, explosionPosition, explosionRotation);
            }
        }
    }

    void Update()
    {
        // Nothing happens until Trigger has run.
        if (m_triggered && m_dissolveChunks)
        {
            bool aChunkIsVisible = false;
            for (int i = 0; i < m_chunks.Count; ++i)
            {
                SceneryDebrisChunk chunk = m_chunks[i];
                // The Max stops the lifetime at exactly 0 instead of letting it go negative.
                if (chunk.m_timeToLive >= 0f)
                {
                    chunk.m_timeToLive = Mathf.Max(0f, chunk.m_timeToLive - Time.deltaTime);
                }

                if (chunk.m_timeToLive <= 0f)
                {
                    chunk.m_renderer.gameObject.SetActive(false);
                }
                else
                {
                    aChunkIsVisible = true;

                    // Dissolving happens only in the final second: with 0.25 s left the shader
                    // gets 0.75, and above 1 s the block is left alone.
                    float dissolveAmount = Mathf.Clamp(chunk.m_timeToLive, 0f, 1f);
                    if (dissolveAmount < 1f)
                    {
                        chunk.m_mtlPropertyBlock.SetFloat(m_dissolveAmountPropertyId, 1f - dissolveAmount);
                        chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
                    }
                }
            }

            // Once every chunk is hidden, the component stops updating and the whole chunks object
            // is turned off.
            if (!aChunkIsVisible)
            {
                enabled = false;
                m_ChunksPrefab.SetActive(false);
            }
        }
    }

    private void PlayRandomDefaultDamageAnim()
    {
        // Picks uniformly from the whole array, because the integer Random.Range excludes its
        // upper bound.
        AnimationClip randomClip = m_DefaultDamageAnimClips[UnityEngine.Random.Range(0, m_DefaultDamageAnimClips.Length)];

        if (randomClip != null)
        {
            var anim = m_ChunksPrefab.GetComponent<Animation>();
            // Removes the previous damage clip, if still present, before adding the new one under
            // its own name.
            if (anim.GetClip(m_lastAnimName))
            {
                anim.RemoveClip(m_lastAnimName);
            }
            anim.AddClip(randomClip, randomClip.name);
            m_lastAnimName = randomClip.name;
            anim.Play(m_lastAnimName);
        }
    }

    private void PlayRandomHeavyDamageAnim()
    {
        // With no heavy clips, nothing plays.
        if (m_HeavyDamageAnimClips == null || m_HeavyDamageAnimClips.Length == 0)
        {
            return;
        }

        AnimationClip randomClip = m_HeavyDamageAnimClips[UnityEngine.Random.Range(0, m_HeavyDamageAnimClips.Length)];

        if (randomClip != null)
        {
            var anim = m_ChunksPrefab.GetComponent<Animation>();
            if (anim.GetClip(m_lastAnimName))
            {
                anim.RemoveClip(m_lastAnimName);
            }
            anim.AddClip(randomClip, randomClip.name);
            m_lastAnimName = randomClip.name;
            anim.Play(m_lastAnimName);
        }
    }
}
