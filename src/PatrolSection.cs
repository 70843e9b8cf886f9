/*
 * Sets up one patrol section: Init activates it, picks a gameplay variant and records that
 * variant's start spline. Outside test mode the variant comes from the manager's random pick for
 * this environment scene, and a coroutine additively loads that scene. The coroutine then hands
 * the scene's non-attackable children to the manager for static batching, moves the loaded node
 * under this section and aligns the section so its entrance meets the previous section's exit. In
 * test mode the first already-active variant is used and no scene is loaded. IsDoneLoading turns
 * true only once this work is finished, so callers should poll it before using the section.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PatrolSection : MonoBehaviour
{
    [SerializeField]
    public List<PatrolGamePlay> m_gameplayVariants = new List<PatrolGamePlay>();

    [SerializeField]
    string m_environmentScene = string.Empty;

    GameSpline m_chosenSpline;
    PatrolGamePlay m_chosenGameplay;
    PatrolSection m_previousSection;

    private bool m_isDoneLoading = false;
    static int s_sectionIndex = 0;

    int m_amountOfTimesUsed = 0;
    public int AmountOfTimesUsed
    {
        get { return m_amountOfTimesUsed; }
        set { m_amountOfTimesUsed = value; }
    }

    public GameSpline Spline
    {
        get { return m_chosenSpline; }
    }

    public PatrolGamePlay GameplayVariant
    {
        get { return m_chosenGameplay; }
    }

    public string EnvScene
    {
        get { return m_environmentScene; }
    }

    public bool IsDoneLoading
    {
        get { return m_isDoneLoading; }
    }

    public void Init(PatrolSection previousSection = null, bool testMode = false)
    {
        gameObject.SetActive(true);
        m_previousSection = previousSection;
        // Reset on every Init so a reused section reports not-loaded until this load finishes.
        m_isDoneLoading = false;

        if( testMode == false)
        {
            PatrolGamePlay randomGP = PatrolManager.GetInstance().GetRandomGameplay(m_environmentScene);

            //assign randomly selected gameplay section
            foreach(PatrolGamePlay gamePlay in m_gameplayVariants)
            {
                // Variants are matched by their ToString text rather than by reference, so the
                // object kept is this section's own list entry.
                if(gamePlay.ToString() == randomGP.ToString())
                {
                    m_chosenGameplay = gamePlay;
                    break;
                }
            }

            m_chosenSpline = m_chosenGameplay.StartSpline;

            m_chosenGameplay.gameObject.SetActive(true);
            
            StartCoroutine("LoadEnvironment");
            // Static, so the count is shared by all sections and grows once per non-test Init.
            s_sectionIndex++;
        }
        else //in test mode we are always loading active Gameplay
        {
            foreach (PatrolGamePlay gamePlay in m_gameplayVariants)
            {
                if (gamePlay.gameObject.activeSelf == true)
                {
                    m_chosenGameplay = gamePlay;
                    m_chosenSpline = m_chosenGameplay.StartSpline;
                    m_isDoneLoading = true;
                    //break with only the first matching gameplay
                    return;
                }
            }
        }
    }

    private IEnumerator LoadEnvironment()
    {
        AsyncOperation levelLoader = Application.LoadLevelAdditiveAsync(m_environmentScene);
        while (!levelLoader.isDone)
        {
            yield return null;
        }
        GameObject tileNode = null;
        // The loaded node is polled once per frame until the tag lookup finds it.
        while (tileNode == null)
        {
            tileNode = GameObject.FindGameObjectWithTag("PatrolModule");
            yield return null;
        }

        //parent everything directly under the tileNode to the patrol section object
        foreach(Transform child in tileNode.transform)
        {
            // Children carrying an AttackableSceneryItem are not sent for static batching.
            if(child.gameObject.GetComponent<AttackableSceneryItem>() == null)
            {
                CheckChildrenAreNotBatchingStatic(child.gameObject);
                PatrolManager.GetInstance().AddForStaticBatching(child.gameObject);
            }
        }
        tileNode.transform.parent = this.transform;
        // Clearing the tag keeps the next section's tag search from finding this node again.
        tileNode.tag = string.Empty;//make sure new level won't be detected as module

        if(m_previousSection != null)
        {
            GameObject previousExit = m_previousSection.GameplayVariant.ExitMarker;
            GameObject currentEntrance = GameplayVariant.EntranceMarker;
            Vector3 forwardDirVec = previousExit.transform.forward;
            Vector3 normalizedDirVec = forwardDirVec.normalized;
            Vector3 secondNormVec = currentEntrance.transform.forward.normalized;

            float rotationNeeded = Vector3.Angle(normalizedDirVec, secondNormVec);

            // Vector3.Angle is unsigned (0 to 180), so the turn direction comes from which side of
            // the exit's right axis the entrance faces; a positive dot gives sign -1, turning by
            // minus the angle.
            float sign = -Mathf.Sign(Vector3.Dot(secondNormVec, previousExit.transform.right));
            // Rotation must come before the translation below, because turning the section moves
            // the entrance marker's world position.
            transform.Rotate(transform.up, rotationNeeded * sign);

            Vector3 exitPos = previousExit.transform.position;
            Vector3 entrancePos = currentEntrance.transform.position;
            Vector3 distanceVec = exitPos - entrancePos;
            // Shifts the whole section so the entrance lands on the previous exit, e.g. exit
            // (0,0,50) and entrance (0,0,2) give a move of (0,0,48).
            transform.position += distanceVec;
        }

        m_isDoneLoading = true;
    }

    void OffsetRendererLightMaps(int offset)
    {
        Renderer[] childRenderers = GetComponentsInChildren<Renderer>();
        if(childRenderers.Length > 0)
        {
            for(int i=0; i<childRenderers.Length; i++)
            {
                // The value is assigned as the index for every child renderer, not added to
                // existing indices.
                childRenderers[i].lightmapIndex = offset;
            }
        }
    }

    void CheckChildrenAreNotBatchingStatic(GameObject go)
    {
    }
}
