using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class handles 'partially destructible' scenery. This class is different 
/// from 'DestructibleObject' which is always destructible, and from 
/// 'AttackableObject' which is always indestructible. This class can DO THE SAME 
/// BASIC THINGS that 'AttackableObject' can do, but has the option of being 
/// destructible - so it's a bit of both.
/// 
/// The way this works - this object will get put in the 'Scenery' layer, so bullets
/// will still hit it; it will have a mesh collider, that might be disabled.
/// 
/// This particular class can store either two groups of objects or three groups (based
/// on 'm_indestructibleChunks' not being null) 
/// 
/// The three groups, would be:
///   - the 'root' gameObject (the script lives on). This should have a model with a 
///     mesh collider that is not convex, but is good for hit-detection w/ bullets, etc.
///   - a 'm_chunks' gameObject child
///   - a series of m_indestructibleChunks
///   
/// The two groups, would be:
///   - A 'main' parent group, with a visible mesh collider, and a mesh renderer that
///     would be the 'full' object
///   - a second set of chunks, but this renderers/gameobjects for these would be 
///     children of the 'full' version, and NOT children of a second parent trans
/// 
/// For the 2-group approach, there's an automated system to set-up the scenery object
/// (see 'DoAutomatedSetup').
/// 
/// Generally consider having chunk meshes you don't want destroyed be added to 
/// the 'm_indestructiblechunks' list
/// </summary>
public class AttackableSemiDestructibleScenery : AttackableObject {

	/// <summary>
	/// The whole, unbroken model; Start requires it to have a renderer, and OnAttacked compares
	/// hits against its collider.
	/// </summary>
	public GameObject m_fullMesh;
    public bool m_usePhysics = true; //this needs to be enabled to make chunk physics work
    public Transform m_chunksParent;
	public GameObject[] m_indestructibleChunks; //for the 3-group approach...
    public bool m_dissolveChunks = true;
    public float m_chunkTimeToLive = 2.5f;

    public GameObject m_chunkExplosionPrefab; //this gets the offset from the central point of the mesh.collider, and instantiates the FX

    private List<SceneryChunk> m_chunkList = new List<SceneryChunk>();
    public string m_impactAudioID;
    private bool m_chunked = false;
    private bool m_finished = false;
    private int m_dissolveAmountPropertyId;

    void Start() {
        m_fullMesh.renderer.useLightProbes = true;
        m_dissolveAmountPropertyId = Shader.PropertyToID("_DissolveAmount");
        // Chunks must be found before SetChunked(false), because InitChunks only resets chunks
        // already in m_chunkList.
        FindChunks();
        SetChunked(false);

        if( m_chunkExplosionPrefab != null ) {
            PTPoolManager.InitPool( m_chunkExplosionPrefab, 2 );
        }
    }

    /// <summary>
    /// Rebuilds m_chunkList from the direct children of m_chunksParent, adding a SceneryChunk to
    /// any child that lacks one. Each chunk's local position, scale and rotation are captured here
    /// so InitChunks can put it back.
    /// </summary>
    private void FindChunks()
    {
        m_chunkList.Clear();
        for (int i = 0; i < m_chunksParent.childCount; i++) {
            Transform child = m_chunksParent.GetChild(i);
            SceneryChunk chunk = child.gameObject.GetComponent<SceneryChunk>();
            if (chunk == null)
            {
                chunk = child.gameObject.AddComponent<SceneryChunk>();
            }
            chunk.m_obj = child.gameObject;
            chunk.m_intialPos = child.transform.localPosition;
            chunk.m_intialScale = child.transform.localScale;
            chunk.m_intialRot = child.transform.localRotation;
            chunk.m_indestructible = false;
            chunk.m_physicsCollider = child.GetComponent<BoxCollider>();
            chunk.m_bulletCollider = child.GetComponent<MeshCollider>();
            chunk.m_renderer = child.GetComponent<Renderer>();
            chunk.m_collisionAudioID = m_impactAudioID;

            if (chunk.rigidbody != null)
            {
                chunk.rigidbody.interpolation = PerformanceManager.GetPhysicsInterpolationMode();
            }

            // A chunk without a renderer gets no property block, yet InitChunks writes to it
            // unconditionally, so every child needs a Renderer.
            if (chunk.m_renderer != null)
            {
                chunk.m_mtlPropertyBlock = new MaterialPropertyBlock();
                chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
            }

            // Matching is by GameObject reference, so an entry in m_indestructibleChunks that is
            // not a direct child of m_chunksParent has no effect.
            for (int j = 0; m_indestructibleChunks != null && j < m_indestructibleChunks.Length; j++)
            {
                if (m_indestructibleChunks[j] == chunk.m_obj)
                {
                    chunk.m_indestructible = true;
                }
            }

            m_chunkList.Add(chunk);
        }
    }

    public void SetChunked( bool chunked ) {
        if (chunked) {
            m_chunksParent.gameObject.SetActive( true );
            m_fullMesh.SetActive(false);
            m_chunked = true;
        } else {
            // Chunks are reset while still parented and before the chunk group is hidden, so the
            // next break starts from the original layout.
            InitChunks();
            m_fullMesh.SetActive( true );
            m_chunksParent.gameObject.SetActive( false );
            m_chunked = false;
        }
    }

    private void InitChunks() {
        m_chunked = false;
        m_finished = false;

        for (int i = 0; i < m_chunkList.Count; i++)
        {
            SceneryChunk chunk = m_chunkList[i];

            chunk.m_obj.renderer.useLightProbes = true;
            chunk.m_obj.renderer.lightProbeAnchor = m_fullMesh.transform;
            chunk.m_obj.renderer.castShadows = false;
            chunk.m_obj.renderer.receiveShadows = false;
            chunk.m_obj.SetActive(true);
			// With worldPositionStays false, the saved local transform applies relative to
			// m_chunksParent.
			chunk.m_obj.transform.SetParent( m_chunksParent, false );
            chunk.m_obj.transform.localPosition = m_chunkList[i].m_intialPos;
            chunk.m_obj.transform.localScale = m_chunkList[i].m_intialScale;
            chunk.m_obj.transform.localRotation = m_chunkList[i].m_intialRot;
            chunk.m_obj.layer = LayerHelper.GetSceneryLayer();
			chunk.m_destroyed = false;
			chunk.m_detached = false;
			// A 2.5 second base gives each chunk between 1.875 and 3.125 seconds, so pieces do not
			// all vanish together.
			chunk.m_timeToLive = m_chunkTimeToLive * Random.Range( 0.75f, 1.25f );
            chunk.m_mtlPropertyBlock.SetFloat(m_dissolveAmountPropertyId, 0);
            chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);

			if( chunk.m_physicsCollider != null ) {
				chunk.m_physicsCollider.enabled = false;
			}
			if( chunk.m_bulletCollider != null ) {
				chunk.m_bulletCollider.enabled = true;
			}
        }

    }

	/// <summary>
	/// Indestructible chunks stay active, so they remain as the leftover shape after the rest are
	/// hidden.
	/// </summary>
	private void HideAllChunks()
    {
        for (int i = 0; i < m_chunkList.Count; i++)
        {
            SceneryChunk chunk = m_chunkList[i];
            if( !chunk.m_indestructible )
            {
                chunk.m_obj.SetActive(false);
            }
        }
	}

    /// <summary>
    /// Editor setup for the two-group layout. Returns false and changes nothing if either root
    /// reference is missing. It leaves the object unchunked and clears m_chunkList, so Start must
    /// run FindChunks again.
    /// </summary>
    public bool DoAutomatedSetup() {
        if (m_fullMesh == null || m_chunksParent == null) {
            return false;
        }

        AllowHealthBar = false;
        Faction = FactionType.DestructibleObject;

        gameObject.layer = LayerHelper.GetSceneryLayer();
        m_fullMesh.layer = LayerHelper.GetSceneryLayer();
        m_chunksParent.gameObject.layer = LayerHelper.GetSceneryLayer();

        m_fullMesh.renderer.useLightProbes = true;
        m_fullMesh.renderer.lightProbeAnchor = m_fullMesh.transform;
        m_fullMesh.renderer.castShadows = true;
        m_fullMesh.renderer.receiveShadows = false;

        FindChunks();

        for (int i = 0; i < m_chunkList.Count; i++) {
            SceneryChunk chunk = m_chunkList[i];

            chunk.m_obj.renderer.useLightProbes = true;
            chunk.m_obj.renderer.lightProbeAnchor = m_fullMesh.transform;
            chunk.m_obj.renderer.castShadows = false;
            chunk.m_obj.renderer.receiveShadows = false;

            BoxCollider box = chunk.m_obj.GetComponent<BoxCollider>();            
            if( box == null ) {
                chunk.m_obj.AddComponent<BoxCollider>();
                box = chunk.m_obj.GetComponent<BoxCollider>() as BoxCollider;
                // A new box is shrunk to 65% of the mesh bounds, so falling pieces overlap their
                // neighbours less.
                box.size = box.size * .65f;
            }
            MeshCollider c = chunk.m_obj.GetComponent<MeshCollider>();
            if( c == null ) {
                chunk.m_obj.AddComponent<MeshCollider>();
                c = chunk.m_obj.GetComponent<MeshCollider>() as MeshCollider;
                // Assumes every chunk has a MeshFilter when a MeshCollider has to be added.
                MeshFilter m = chunk.m_obj.GetComponent<MeshFilter>() as MeshFilter;
                c.sharedMesh = m.sharedMesh;
            }

            chunk.m_obj.layer = LayerHelper.GetSceneryLayer();

            if( m_usePhysics ) {
                Rigidbody rb = chunk.m_obj.GetComponent<Rigidbody>() as Rigidbody;
                if( rb == null ) {
                    rb = chunk.m_obj.AddComponent<Rigidbody>() as Rigidbody;
                }
                // Kinematic until DestroyChunk releases it, so intact chunks do not fall on their
                // own.
                rb.isKinematic = true;
                rb.mass = 4;
                rb.drag = .025f;
                rb.angularDrag = 0.25f;
            }
            // Only the SceneryChunk component is removed, not the chunk object; FindChunks adds a
            // fresh one at runtime.
            DestroyImmediate(chunk);
        }

        m_chunkList.Clear();

        m_fullMesh.gameObject.SetActive(true);
        m_chunksParent.gameObject.SetActive(false);
        
        return true;
    }

    public override void OnAttacked(AttackInfo atk) {
        if( !m_chunked ) {
            SetChunked( true );
        }

        // A hit on a specific chunk collider destroys only that chunk.
        if( atk.HitCollider != null && atk.HitCollider != m_fullMesh.collider) {
            for (int i = 0; i < m_chunkList.Count; i++)
            {
                SceneryChunk chunk = m_chunkList[i];
                Vector3 vec;
                if (chunk.m_bulletCollider == atk.HitCollider 
                    && !chunk.m_destroyed )
                {
                    Vector3 v = atk.HitPos - atk.SourcePos;
                    vec = v.normalized;
                    DestroyChunk(m_chunkList[i], vec, atk.HitPos);
                }
            }
        } else {
            //HACK for sniper rifle:
            RaycastHit hitInfo = new RaycastHit();
            Vector3 dir = (atk.HitPos - atk.SourcePos).normalized;
            // The ray starts 1 unit before the hit point and is cast 2 units, so it catches chunks
            // within about a unit on either side of the impact along the shot line.
            Ray ray = new Ray(atk.HitPos - dir, dir);
            for( int i = 0, imax = m_chunkList.Count; i < imax; i++ ) {
                SceneryChunk chunk = m_chunkList[i];
                if( !chunk.m_destroyed && chunk.m_bulletCollider != null ) {
                    // Several chunks may be hit by a single ray.
                    if( chunk.m_bulletCollider.Raycast( ray, out hitInfo, 2 ) ) {
                        DestroyChunk( m_chunkList[i], dir, atk.HitPos );
                    }
                }
            }
        }

        // Damage handling in the base class runs on every hit, after the chunks have reacted.
        OnAttacked_Internal( atk, atk.Blockable, false, false );
    }

    private void DestroyChunk(SceneryChunk chunk, Vector3 impactDir, Vector3 hitPos)
    {
        // Destroyed and indestructible chunks are ignored, so repeated hits are harmless.
        if (!chunk.m_destroyed && !chunk.m_indestructible)
        {
            float baseForce = 32;
                
            Rigidbody rb = chunk.m_obj.rigidbody;
            if (rb == null)
            {
                // With no rigidbody the chunk simply disappears; it never becomes detached, so it
                // is counted as finished without dissolving.
                chunk.m_destroyed = true; //nothing to do
                chunk.m_obj.SetActive( false );
            }
            else
            {
                if (chunk.m_bulletCollider)
                {
                    chunk.m_bulletCollider.enabled = false;
                }
                if (chunk.m_physicsCollider)
                {
                    chunk.m_physicsCollider.enabled = true;
                }
                rb.isKinematic = false;
                 
                // Moving the chunk to the corpse layer takes it out of scenery hits.
                chunk.m_obj.layer = LayerHelper.GetCorpseLayer();
                chunk.m_obj.renderer.castShadows = true;

                // The push is horizontal only. It is scaled by -32 and applied at the centre of
                // mass, so the piece is thrown back toward the shooter with no spin from the hit
                // offset.
                impactDir.y = 0;
                rb.AddForceAtPosition(impactDir * -baseForce,
                    rb.transform.position, ForceMode.Impulse);

				chunk.m_detached = true;

                PTAudio.GetInstance().Play( m_impactAudioID, Vector3.zero, 1, false, this.transform, false );
            }

            if( m_chunkExplosionPrefab != null ) {
                GameObject obj = PTPoolManager.AllocFromPool( m_chunkExplosionPrefab );
                // This reads m_bulletCollider, so the explosion FX needs every destructible chunk
                // to have a mesh collider.
                Vector3 pos = chunk.m_bulletCollider.sharedMesh.bounds.center;
                pos = chunk.m_obj.transform.TransformPoint(pos);
                obj.transform.position = pos;
            }
        }
    }

	/// <summary>
	/// Counts down and dissolves detached chunks. Once any chunk has finished and no detached or
	/// indestructible chunk is on screen, everything left is hidden and the loop stops until a
	/// reset.
	/// </summary>
	public void Update()
    {
		if( m_chunked && !m_finished ) {
			bool isAnyChunkerVisible = false;

			int totalFinished = 0;
            for (int i = 0; i < m_chunkList.Count; i++)
            {
                SceneryChunk chunk = m_chunkList[i];
				if( chunk.m_detached ) {
					chunk.m_timeToLive = Mathf.Max( 0, chunk.m_timeToLive - Time.deltaTime );
					totalFinished += 1;

					if( m_dissolveChunks ) {
						// Dissolve goes from 0 to 1 over the final second; for example, 0.25
						// seconds left gives 0.75.
						if( chunk.m_timeToLive <= 1 ) {
							chunk.m_mtlPropertyBlock.SetFloat(m_dissolveAmountPropertyId, 1 - chunk.m_timeToLive);
							chunk.m_renderer.SetPropertyBlock(chunk.m_mtlPropertyBlock);
						}
						// Expiry only happens when dissolving is on. Otherwise detached chunks
						// stay detached forever, but they still count as finished.
						if( chunk.m_timeToLive <= 0 ) {
							chunk.m_obj.SetActive( false );
							chunk.m_destroyed = true;
							chunk.m_detached = false;
						}
					}
				}

				if( chunk.m_destroyed ) {
					totalFinished += 1;
				}

				if( chunk.m_detached || chunk.m_indestructible ) {
					isAnyChunkerVisible = isAnyChunkerVisible || chunk.m_obj.renderer.isVisible;
				}
			}

			if( totalFinished > 0 && !isAnyChunkerVisible ) {
				HideAllChunks();
				m_finished = true;
			}
        }
    }
}



internal class SceneryChunk : MonoBehaviour
{
    public Vector3 m_intialPos;
    public Vector3 m_intialScale;
    public Quaternion m_intialRot;

    public GameObject m_obj;
    public Renderer m_renderer;
    public MaterialPropertyBlock m_mtlPropertyBlock;
    public BoxCollider m_physicsCollider;
    public MeshCollider m_bulletCollider;

    public bool m_indestructible;
    public bool m_detached;
    public bool m_destroyed;
    public float m_timeToLive;

    public string m_collisionAudioID;

    private int m_colCount = 0;
    private float m_firstMagnitude;

    /// <summary>
    /// Impact volume is this collision's speed relative to the first collision's, so the first
    /// impact plays at 1 and later ones scale from it. Only the first three collisions make a
    /// sound.
    /// </summary>
    private void OnCollisionEnter(Collision col) {
        if (m_colCount == 0) {
            m_firstMagnitude = col.relativeVelocity.magnitude;
        }
        float velocity = col.relativeVelocity.magnitude / m_firstMagnitude;

        if (m_colCount < 3 && m_collisionAudioID != null && m_physicsCollider != null )
        {
            PTAudio.GetInstance().Play(m_collisionAudioID, Vector3.zero, velocity, false, m_physicsCollider.transform, false);
        }
        m_colCount++;
    }
}
