/*
 * Keeps a glow rect aligned with a target rect, placing it at an offset point in the target's
 * local space. Its height stays a fixed margin larger than the target's.
 */
using UnityEngine;

public class WargearStatPanelGlow : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_targetRect;
    private RectTransform m_myRectTrans;
    private float m_verticalSizeDelta;
    [SerializeField]
    private Vector2 m_offsetPos = Vector2.zero;

    /// <summary>
    /// The -999 sentinels make the first LateUpdate apply both position and height.
    /// </summary>
    private Vector3 m_previousTargetPos = Vector3.one * -999;
    private float m_previousTargetHeight = -999;

    void Awake() 
    {
        m_myRectTrans = GetComponent<RectTransform>();
        
        float targetHeight = m_targetRect.rect.height;
        float myHeight = m_myRectTrans.sizeDelta.y;

        // For example, a glow 120 high over a 100 high target gives a margin of 20, so a target of
        // 150 later gets a glow of 170.
        m_verticalSizeDelta = myHeight - targetHeight;
    }

    /// <summary>
    /// This runs after Update, so any target movement made that frame is applied.
    /// </summary>
    private void LateUpdate()
    {
        // Move to position of target
        if (m_targetRect.position != m_previousTargetPos)
        {
            m_myRectTrans.position = m_targetRect.TransformPoint(m_offsetPos);
            m_previousTargetPos = m_targetRect.position;
        }

        // Adjust scale of glow according to size of wargear stat boxes
        if (m_targetRect.rect.height != m_previousTargetHeight)
        {
            m_myRectTrans.sizeDelta = new Vector2(m_myRectTrans.sizeDelta.x, m_targetRect.rect.height + m_verticalSizeDelta);
            m_previousTargetHeight = m_targetRect.rect.height;
        }
    }
}
