/*
 * Drives one mission marker on a map. It resolves its level from GameData by mission ID and picks
 * the mesh to show; for patrol missions that mesh is a swap chosen by environment ID, with a
 * rotation and mirroring seeded by the patrol. Each frame it fades the model by scaling Y and
 * pushing a _MapAlpha value through a MaterialPropertyBlock, and it animates colour-channel glitch
 * displacement on material slots named map_orange or map_red. Awake prepares materials and then
 * calls Reset, and Update does the per-frame work. TriggerUnlockingAnim starts an unlocking
 * gradient that Update later replaces with the unlocked materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionModel : MonoBehaviour
{
    [SerializeField]
    protected string m_missionID;

    [SerializeField]
    protected GameObject m_uiConnector;

    /// <summary>
    /// Returned unchanged by GetLabelOffset; defaults to (1, 1).
    /// </summary>
    [SerializeField]
    protected Vector2 m_2DpanelOffset = Vector2.one;

    [SerializeField]
    protected List<MissionModelSwap> m_MissionModelSwaps = new List<MissionModelSwap>();

    [SerializeField]
    protected SpecialMissionType m_specialMissionType;

    private int m_missionIndex;
    private GameDataLevel m_level;
    private bool m_isPatrol;
    private bool m_unlocked;
    /// <summary>
    /// Rest rotation that Reset restores and that ResetRotation eases back to; for patrols
    /// RefreshPatrolModel regenerates it from the seed.
    /// </summary>
    private Quaternion m_initialRotation;
    private Quaternion m_rotationLerpFrom;
    /// <summary>
    /// Runs from 1 down to 0 after ResetRotation; while it is above 0, Update slerps the transform
    /// back toward m_initialRotation.
    /// </summary>
    private float m_rotationLerpTimer;
    /// <summary>
    /// Fade amount in [0, 1], where 1 is fully shown; it drives both the Y scale and _MapAlpha in
    /// Update.
    /// </summary>
    private float m_fadeIn;
    private bool m_visible;
    private GameObject m_activeMeshObject;
    private GameObject m_activeUIConnector;
    private GameObject m_missionDetailsUIConnector;
    private MaterialPropertyBlock m_propBlock;
    private int m_mapAlphaPropertyId;
    /// <summary>
    /// m_currentEnvID and m_currentSeed cache the last patrol state built, so RefreshPatrolModel
    /// rebuilds only when either value changes.
    /// </summary>
    private string m_currentEnvID = string.Empty;
    private bool m_initialised;
    private int m_currentSeed;
    /// <summary>
    /// Taken from the level in Awake; while true, InitialiseMaterials keeps the locked materials in
    /// place until TriggerUnlockingAnim clears it.
    /// </summary>
    private bool m_waitingForUnlock = false;
    private bool m_unlockingInProgress = false;
    private float m_unlockingAnimTimer = 0f;
    /// <summary>
    /// Set by InitialiseMaterials; TriggerUnlockingAnim does nothing while it is false.
    /// </summary>
    private bool m_bHasMeshRenderer = false;

    [SerializeField]
    private Material m_lockedOrangeMat;
    [SerializeField]
    private Material m_unlockedOrangeMat;
    [SerializeField]
    private Material m_unlockingOrangeMat;

    [SerializeField]
    private Material m_lockedRedMat;
    [SerializeField]
    private Material m_unlockedRedMat;
    [SerializeField]
    private Material m_unlockingRedMat;

    /// <summary>
    /// Slot indices into the renderer's materials for the map_orange and map_red materials; -1
    /// means no such slot was found.
    /// </summary>
    private int m_orangeMaterialIndex = -1;
    private int m_redMaterialIndex = -1;

    /// <summary>
    /// Length in seconds of the unlocking gradient animation.
    /// </summary>
    [SerializeField]
    private float m_unlockingAnimTime = 2f;
    [SerializeField]
    private Gradient m_orangeGradient;
    [SerializeField]
    private Gradient m_redGradient; 

    private enum EGlitchMode
    {
    	None,
    	Normal,
    	Exagerated
    }
    
    /// <summary>
    /// In exaggerated mode the glitch timer advances 12 times faster, so the 5-second cycle takes
    /// about 0.42 s.
    /// </summary>
    private const float m_exageratedGlitchEffectRateMultiplier = 12f;
    private EGlitchMode m_glitchEffectStyle = EGlitchMode.None;
    
    [SerializeField]
    private AnimationCurve m_redGlitchHorizontalCurve;
    [SerializeField]
    private AnimationCurve m_redGlitchVerticalCurve;
    [SerializeField]
    private AnimationCurve m_greenGlitchHorizontalCurve;
    [SerializeField]
    private AnimationCurve m_greenGlitchVerticalCurve;
    [SerializeField]
    private AnimationCurve m_blueGlitchHorizontalCurve;
    [SerializeField]
    private AnimationCurve m_blueGlitchVerticalCurve;
    
    /// <summary>
    /// The glitch timer span, in seconds, during which displacement is written; t = timer / 5.
    /// </summary>
    private const float m_glitchEffectTime = 5f;
    private float m_glitchEffectTimer = 0f;

    public string GetMissionID()
    {
        return m_missionID;
    }

    public int GetMissionIndex()
    {
        return m_missionIndex;
    }

    /// <summary>
    /// Falls back to this object when no connector has been assigned.
    /// </summary>
    public GameObject GetUIConnector()
    {
        if (m_activeUIConnector == null)
        {
            return this.gameObject;
        }
        return m_activeUIConnector;
    }
    
    /// <summary>
    /// Falls back to GetUIConnector when no child named Mission_Details_Connector was found.
    /// </summary>
    public GameObject GetMissionDetailsUIConnector()
    {
    	if (m_missionDetailsUIConnector != null)
    	{
    		return m_missionDetailsUIConnector;
    	}
        return GetUIConnector();
    }

    public Vector2 GetLabelOffset()
    {
        return m_2DpanelOffset;
    }

    public void Awake()
    {
        m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);        
        // m_isPatrol is only assigned in Reset, so on the first Awake it still holds false and
        // materials come from this object's own MeshRenderer.
        m_waitingForUnlock = GameData.GetInstance().GetLevelByID(m_missionID).GetNeedToPlayUnlockAnimOnMap();
        if (!m_isPatrol)
        {
        	InitialiseMaterials();
        }
        Reset();       
    }

    /// <summary>
    /// Update calls this every frame for patrols, so the heavy work happens only when the seed or
    /// environment ID changes.
    /// </summary>
    private void RefreshPatrolModel()
    {
        GameDataPatrol patrol = m_level.GetChallenge(0) as GameDataPatrol;
        if (patrol != null)
        {
            bool unlockGroup = false;
            m_unlocked = m_level.GetUnlocked(ref unlockGroup);

            GameDataPatrolEnvironment environment = patrol.GetPatrolEnvironment();
            // "Locked" overrides everything. The environment's own ID is used only when an
            // environment exists and the patrol has recharged; otherwise "Scanning" is used.
            string envID = "Scanning";
            if (environment != null && patrol.HasRecharged())
            {
                envID = environment.GetEnvID();
            }
            if (!m_unlocked)
            {
                envID = "Locked";
            }

            int seed = patrol.GetSeed();
            if (seed != m_currentSeed || envID != m_currentEnvID)
            {
                m_currentEnvID = envID;
                m_currentSeed = seed;

                // Seeded random, so the same seed always yields the same rotation and mirroring.
                // The rotation is drawn before the mirror roll, so reordering these calls would
                // change both results.
                PTRandom random = new PTRandom((uint)seed, false);
                if (m_unlocked)
                {
                    m_initialRotation = Quaternion.Euler(0, random.Range(0f, 360f), 0);
                }
                else
                {
                    m_initialRotation = Quaternion.identity;
                }

                // Cleared before the search; if no swap matches envID it stays null, and Update
                // then skips the property-block work.
                m_activeMeshObject = null;
                for (int i = 0; i < m_MissionModelSwaps.Count; i++)
                {
                    bool activate = false;
                    if (m_MissionModelSwaps[i].m_envID == envID)
                    {
                        m_activeMeshObject = m_MissionModelSwaps[i].m_model;
                        m_activeUIConnector = m_MissionModelSwaps[i].m_uiConnector;
                        m_missionDetailsUIConnector = SceneUtil.FindChildGameObjectRecursive(m_activeMeshObject, "Mission_Details_Connector");
                        activate = true;
                    }

                    // Calls SetActive only when the state actually differs.
                    if (activate != m_MissionModelSwaps[i].m_model.activeSelf)
                    {
                        m_MissionModelSwaps[i].m_model.SetActive(activate);
                    }
                }

                if (m_activeMeshObject != null)
                {
                    m_activeMeshObject.transform.localRotation = m_initialRotation;

                    // Locked models are never mirrored. Unlocked models have an even chance of a
                    // negative X scale.
                    bool mirror = m_unlocked && random.Range(0f, 1f) > 0.5f;
                    Vector3 scale = m_activeMeshObject.transform.localScale;
                    // Taking the absolute value first stops a rebuild from flipping a scale that
                    // is already negative back to positive.
                    scale.x = Mathf.Abs(scale.x);
                    if (mirror)
                    {
                        scale.x = -scale.x;
                    }
                    m_activeMeshObject.transform.localScale = scale;
                }
            }
        }
    }

    /// <summary>
    /// Re-resolves the level and sets connector defaults, then refreshes the patrol model if there
    /// is one. On the first call only, it caches the rotation and property data; it then restores
    /// rotation, visibility and full fade, gates Overkill missions and randomises the glitch phase.
    /// </summary>
    public void Reset()
    {
        m_missionIndex = GameData.GetInstance().GetLevelIndexByID(m_missionID);
        m_level = GameData.GetInstance().GetLevel(m_missionIndex);

        m_isPatrol = m_level.GetChallenge(0).IsPatrol();

        if (m_activeMeshObject == null)
        {
            m_activeMeshObject = this.gameObject;
        }

        if (m_activeUIConnector == null)
        {
            m_activeUIConnector = m_uiConnector;
        }
        
        if (m_missionDetailsUIConnector == null)
        {
            m_missionDetailsUIConnector = SceneUtil.FindChildGameObjectRecursive(gameObject, "Mission_Details_Connector");
        }

        if (m_isPatrol)
        {
            RefreshPatrolModel();
        }

        if (!m_initialised)
        {
            // Captured only on the first Reset, so later calls restore the authoring rotation
            // rather than a mid-lerp one.
            m_initialRotation = transform.localRotation;
            m_mapAlphaPropertyId = Shader.PropertyToID("_MapAlpha");
            m_propBlock = new MaterialPropertyBlock();

            m_initialised = true;
        }

        m_rotationLerpTimer = 0f;
        transform.localRotation = m_initialRotation;
        // Starts fully faded in, so no fade-in animation plays after a Reset.
        m_fadeIn = 1f;
        m_visible = true;

        bool activate = true;
        if (m_specialMissionType == SpecialMissionType.Overkill)
        {
            // Overkill missions stay inactive unless PerformanceManager allows high-spec special
            // missions.
            activate = PerformanceManager.AllowHighSpecSpecialMissions();
        }
        gameObject.SetActive(activate);

        // Randomise timer intially so not all mission models will be glitching at the same time
        m_glitchEffectTimer = Random.Range(0f, 10f);
    }

    /// <summary>
    /// Records the current rotation and sets the timer to 1; Update then eases back to
    /// m_initialRotation.
    /// </summary>
    public void ResetRotation()
    {
        m_rotationLerpTimer = 1f;
        m_rotationLerpFrom = transform.localRotation;
    }

    public void Update()
    {
        if (m_isPatrol)
        {
            RefreshPatrolModel();
        }

        if (m_rotationLerpTimer > 0f)
        {
            // The timer drops by 2 per second, so the return takes 0.5 s. Progress 1 - timer runs
            // from 0 to 1, and the slerp weight toward m_rotationLerpFrom is 1 - EaseIn(progress).
            m_rotationLerpTimer = Mathf.Max(m_rotationLerpTimer - Time.deltaTime * 2f, 0f);
            transform.localRotation = Quaternion.Slerp(m_initialRotation, m_rotationLerpFrom, 1f-PTMath.EaseIn(1f-m_rotationLerpTimer));
        }

        if (m_visible)
        {
            if (m_fadeIn < 1f)
            {
                // Fades at 1.5 per second, so a full fade from 0 to 1 takes about 0.67 s.
                m_fadeIn = Mathf.Clamp01(m_fadeIn + Time.deltaTime * 1.5f);
            }
        }
        else
        {
            if (m_fadeIn > 0f)
            {
                m_fadeIn = Mathf.Clamp01(m_fadeIn - Time.deltaTime * 1.5f);
            }

            if (m_fadeIn <= 0f)
            {
                // Deactivation also stops Update; Show reactivates the object.
                gameObject.SetActive(false);
            }
        }

        Vector3 newScale = transform.localScale;
        // The model collapses vertically through the eased fade value.
        newScale.y = PTMath.EaseIn(m_fadeIn);
        transform.localScale = newScale;

        if (m_activeMeshObject != null)
        {
            // One shared block is applied to every renderer under the active mesh, including its
            // own, so all parts fade together.
            m_propBlock.SetFloat(m_mapAlphaPropertyId, m_fadeIn);
            SetPropertyBlockRecursive(m_activeMeshObject.transform, m_propBlock);

            Renderer r = m_activeMeshObject.renderer;
            if (r != null)
            {
                r.SetPropertyBlock(m_propBlock);
            }
        }
        
        if (m_unlockingInProgress)
        {
        	m_unlockingAnimTimer += Time.deltaTime;
        	// The gradient is sampled at elapsed / duration; with the default 2 s, it is sampled
        	// at 0.5 after 1 s. These writes change the assigned unlocking material objects
        	// themselves.
        	m_unlockingOrangeMat.color = m_orangeGradient.Evaluate(m_unlockingAnimTimer/m_unlockingAnimTime);
        	m_unlockingRedMat.color = m_redGradient.Evaluate(m_unlockingAnimTimer/m_unlockingAnimTime);
        	
        	if (m_unlockingAnimTimer > m_unlockingAnimTime)
        	{
        		m_unlockingInProgress = false;
        		m_glitchEffectStyle = EGlitchMode.Normal;
        		SetUnlockedMaterials();
        		// Resets the unlocking materials to their gradient start colours so a later unlock
        		// begins from the start.
        		m_unlockingOrangeMat.color = m_orangeGradient.Evaluate(0f);
        		m_unlockingRedMat.color = m_redGradient.Evaluate(0f);
        	}
        }
        if (m_glitchEffectStyle != EGlitchMode.None)
        {
            if (m_glitchEffectStyle == EGlitchMode.Normal)
            {
                // In normal mode the timer runs in real time up to 10 and then restarts at a
                // random point in [-5, 0]. Displacement is written only while the timer is at most
                // 5, so for the rest of the cycle the last values written stay on the materials.
                if (m_glitchEffectTimer >= 10f)
                {
                    m_glitchEffectTimer = Random.Range(-m_glitchEffectTime, 0f);
                }
                m_glitchEffectTimer += Time.deltaTime;
            }
            else if (m_glitchEffectStyle == EGlitchMode.Exagerated)
            {
                // Wraps to 0 at 5. The increment happens after this check, so the timer can pass 5
                // for one frame, and that frame writes nothing.
                if (m_glitchEffectTimer >= m_glitchEffectTime)
                {
                	m_glitchEffectTimer = 0f;
                }
                m_glitchEffectTimer += m_exageratedGlitchEffectRateMultiplier * Time.deltaTime;
            }
            
            if (m_glitchEffectTimer <= m_glitchEffectTime)
            {
                MeshRenderer renderer = GetComponent<MeshRenderer>();
                float intensity = 1f;
                switch (m_glitchEffectStyle)
                {
                    case EGlitchMode.Exagerated:
                        // In exaggerated mode every curve output is tripled.
                        intensity = 3f;
                        break;
                    case EGlitchMode.Normal:
                        intensity = 1f;
                        break;
                }
                
                // Normalises the timer: for example, timer 2.5 gives t = 0.5. Negative timers in
                // normal mode give negative t.
                float t = m_glitchEffectTimer/m_glitchEffectTime;
                if (m_orangeMaterialIndex != -1)
                {
                	// The same three channel curves, scaled by intensity, are written to both the
                	// orange and red slots.
                	renderer.materials[m_orangeMaterialIndex].SetVector ("_RedDisplacement", new Vector4 (m_redGlitchHorizontalCurve.Evaluate (t) * intensity, m_redGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                	renderer.materials[m_orangeMaterialIndex].SetVector ("_GreenDisplacement", new Vector4 (m_greenGlitchHorizontalCurve.Evaluate (t) * intensity, m_greenGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                	renderer.materials[m_orangeMaterialIndex].SetVector ("_BlueDisplacement", new Vector4 (m_blueGlitchHorizontalCurve.Evaluate (t) * intensity, m_blueGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                }
                
                if (m_redMaterialIndex != -1)
                {
                    renderer.materials[m_redMaterialIndex].SetVector ("_RedDisplacement", new Vector4 (m_redGlitchHorizontalCurve.Evaluate (t) * intensity, m_redGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                    renderer.materials[m_redMaterialIndex].SetVector ("_GreenDisplacement", new Vector4 (m_greenGlitchHorizontalCurve.Evaluate (t) * intensity, m_greenGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                    renderer.materials[m_redMaterialIndex].SetVector ("_BlueDisplacement", new Vector4 (m_blueGlitchHorizontalCurve.Evaluate (t) * intensity, m_blueGlitchVerticalCurve.Evaluate (t) * intensity, 0f, 0f));
                }
            }
        }
    }

    /// <summary>
    /// Walks the hierarchy depth-first and applies the block to every renderer it finds.
    /// </summary>
    private void SetPropertyBlockRecursive(Transform t, MaterialPropertyBlock b)
    {
        if (t == null || b == null)
        {
            return;
        }

        Renderer r = t.renderer;
        if (r != null)
        {
            r.SetPropertyBlock(b);
        }

        for (int i = 0; i < t.childCount; i++)
        {
            SetPropertyBlockRecursive(t.GetChild(i), b);
        }
    }

    public void Show()
    {
        m_visible = true;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only clears the flag; Update fades the model out and then deactivates it.
    /// </summary>
    public void Hide()
    {
        m_visible = false;
    }

    /// <summary>
    /// Finds the orange and red slot indices and assigns locked or unlocked materials to them.
    /// Patrols in the Locked or Scanning state are skipped and keep both indices at -1.
    /// </summary>
    private void InitialiseMaterials()
    {
    	m_orangeMaterialIndex = -1;
        m_redMaterialIndex = -1;
        if (!m_isPatrol || (m_isPatrol && !m_currentEnvID.Equals("Locked") && !m_currentEnvID.Equals("Scanning")))
        {
        	MeshRenderer renderer = null;
        	if (m_isPatrol)
        	{
        		renderer = m_activeMeshObject.GetComponent<MeshRenderer>();
        	}
        	else
        	{
        		renderer = GetComponent<MeshRenderer>();
        	}
        	if (null != renderer)
        	{
        		m_bHasMeshRenderer = true;
        	}
        	else
        	{
        		m_bHasMeshRenderer = false;
        		return;
        	}
        	
        	// Stops as soon as both names have been found; until then, a later match for the same
        	// name overwrites the earlier index.
        	for (int i = 0; i < renderer.materials.Length; i++)
        	{
        		if (renderer.materials[i].name.Contains("map_orange"))
        		{
        			m_orangeMaterialIndex = i;
        			if (m_redMaterialIndex != -1)
        			{
        				break;
        			}
        		}
        		if (renderer.materials[i].name.Contains("map_red"))
        		{
        			m_redMaterialIndex = i;
        			if (m_orangeMaterialIndex != -1)
        			{
        				break;
        			}
        		}
        	}
        	
        	GameDataLevel level = GameData.GetInstance().GetLevelByID(m_missionID);
        	bool unlocked = level.GetUnlocked();
        	
        	// The materials are edited as an array and assigned back, because changing elements of
        	// the array Unity returns does not alter the renderer.
        	Material[] materials = renderer.materials;
        	
        	// Locked or waiting-for-unlock models show the locked materials with no glitch.
        	// Unlocked models start the normal glitch from timer 0.
        	if (!unlocked || m_waitingForUnlock)
        	{
        		if (m_orangeMaterialIndex != -1) materials[m_orangeMaterialIndex] = m_lockedOrangeMat;
        		if (m_redMaterialIndex != -1) materials[m_redMaterialIndex] = m_lockedRedMat;
        		m_glitchEffectStyle = EGlitchMode.None;
        	}
        	else 
        	{
        		if (m_orangeMaterialIndex != -1) materials[m_orangeMaterialIndex] = m_unlockedOrangeMat;
        		if (m_redMaterialIndex != -1) materials[m_redMaterialIndex] = m_unlockedRedMat;
        		m_glitchEffectTimer = 0f;
        		m_glitchEffectStyle = EGlitchMode.Normal;
        	}
        	renderer.materials = materials;
        }
    }
    
    /// <summary>
    /// Starts the unlock: it swaps in the unlocking materials and sets the exaggerated glitch.
    /// Update later ends the animation, installs the unlocked materials and drops back to the
    /// normal glitch.
    /// </summary>
    public void TriggerUnlockingAnim()
    {
    	if (!m_bHasMeshRenderer) {
    		return;
    	}

    	// Rescans when either slot index is missing, since a scan may have run while the model was
    	// locked or scanning.
    	if (m_orangeMaterialIndex == -1 || m_redMaterialIndex == -1)
    	{
    		InitialiseMaterials();
    	}
    	
        m_waitingForUnlock = false;
    	
    	MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (null != renderer)
        {
        	Material[] materials = renderer.materials;
        	if (m_orangeMaterialIndex != -1) materials[m_orangeMaterialIndex] = m_unlockingOrangeMat;
        	if (m_redMaterialIndex != -1) materials[m_redMaterialIndex] = m_unlockingRedMat;
        	renderer.materials = materials;
        	
        	m_unlockingInProgress = true;
        	m_unlockingAnimTimer = 0f;
        	m_glitchEffectStyle = EGlitchMode.Exagerated;
        }
    }
    
    /// <summary>
    /// Called by Update when the unlocking timer exceeds m_unlockingAnimTime.
    /// </summary>
    private void SetUnlockedMaterials()
    {
    	MeshRenderer renderer = GetComponent<MeshRenderer>();
    	if (null != renderer)
        {
        	Material[] materials = renderer.materials;
        	if (m_orangeMaterialIndex != -1) materials[m_orangeMaterialIndex] = m_unlockedOrangeMat;
        	if (m_redMaterialIndex != -1) materials[m_redMaterialIndex] = m_unlockedRedMat;
        	renderer.materials = materials;
        }  	
    }
}
