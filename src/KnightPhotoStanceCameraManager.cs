/*
 * Moves three camera reference transforms (near, far and pivot) to the "NearPos", "FarPos" and
 * "Pivot" children of the selected stance object. SetStance records where the transforms are now
 * as the source and finds the targets. Update re-reads the targets every frame, so moving markers
 * are followed, and blends from source to target over about two seconds unless the change was
 * instant.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class KnightPhotoStanceCameraManager : MonoBehaviour
{
    private const float k_fBlendSpeed = 0.5f;

    private static KnightPhotoStanceCameraManager s_instance;

    [SerializeField]
    protected Transform m_nearPosObj;
    [SerializeField]
    protected Transform m_farPosObj;
    [SerializeField]
    protected Transform m_pivotPosObj;
    [SerializeField]
    protected GameObject[] m_stances;

    private Vector3 m_vSrcNearPos;
    private Vector3 m_vSrcFarPos;
    private Vector3 m_vSrcPivotPos;

    private Vector3 m_vDstNearPos;
    private Vector3 m_vDstFarPos;
    private Vector3 m_vDstPivotPos;

    private GameObject m_nearObj;
    private GameObject m_farObj;
    private GameObject m_pivotObj;

    private float m_blendTimer;

    private void Awake()
    {
        // SRC and DST are the same at the beginning
        SetStance(0, true);
        s_instance = this;
    }

    public static KnightPhotoStanceCameraManager GetInstance()
    {
        return s_instance;
    }

    void Update()
    {
        if (m_nearObj != null)
        {
            m_vDstNearPos = m_nearObj.transform.position;
        }
        if (m_farObj != null)
        {
            m_vDstFarPos = m_farObj.transform.position;
        }
        if (m_pivotObj != null)
        {
            m_vDstPivotPos = m_pivotObj.transform.position;
        }

        if (m_blendTimer > 0)
        {
            // The timer runs from 1 down to 0 at 0.5 per second, so a blend takes two seconds.
            m_blendTimer = Mathf.Max(0, m_blendTimer - Time.deltaTime * k_fBlendSpeed);

            // The blend weight goes from source (1) to target (0) with eased ends; a timer of 0.5
            // gives 0.5, halfway between the two.
            float blend = Mathf.SmoothStep(0, 1, m_blendTimer);

            m_nearPosObj.position = Vector3.Lerp(m_vDstNearPos, m_vSrcNearPos, blend);
            m_farPosObj.position = Vector3.Lerp(m_vDstFarPos, m_vSrcFarPos, blend);
            m_pivotPosObj.position = Vector3.Lerp(m_vDstPivotPos, m_vSrcPivotPos, blend);
        }
        else
        {
            m_nearPosObj.position = m_vDstNearPos;
            m_farPosObj.position = m_vDstFarPos;
            m_pivotPosObj.position = m_vDstPivotPos;
        }
    }

    public void SetStance(int stanceIdx, bool instant = false)
    {
        // Uses the current positions as the source, so a change mid-blend continues smoothly from
        // wherever the transforms are.
        m_vSrcNearPos = m_nearPosObj.position;
        m_vSrcFarPos = m_farPosObj.position;
        m_vSrcPivotPos = m_pivotPosObj.position;

        // Any index outside the stance array falls back to stance 0.
        if (stanceIdx < 0 || stanceIdx >= m_stances.Length)
        {
            stanceIdx = 0;
        }

        GameObject stance = m_stances[stanceIdx];

        m_nearObj = SceneUtil.FindChildGameObjectRecursive(stance, "NearPos");
        m_farObj = SceneUtil.FindChildGameObjectRecursive(stance, "FarPos");
        m_pivotObj = SceneUtil.FindChildGameObjectRecursive(stance, "Pivot");

        m_vDstNearPos = m_nearObj.transform.position;
        m_vDstFarPos = m_farObj.transform.position;
        m_vDstPivotPos = m_pivotObj.transform.position;
        
        if (instant)
        {
            m_blendTimer = 0;

            m_nearPosObj.position = m_vDstNearPos;
            m_farPosObj.position = m_vDstFarPos;
            m_pivotPosObj.position = m_vDstPivotPos;
        }
        else
        {
            m_blendTimer = 1;
        }
    }
}
