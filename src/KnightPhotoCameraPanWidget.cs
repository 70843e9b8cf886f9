/*
 * Self-centring pan control for the knight photo camera. While the primary mouse button or touch
 * is not held, a knob near the centre snaps back to zero. GetValue turns the knob's anchored
 * position into a pan input from -1 to 1 on each axis.
 */
using UnityEngine;

public class KnightPhotoCameraPanWidget : MonoBehaviour
{
    public float MaxX = 84;
    public float MaxY = 84;

    public float SnapThreshold = 15;

    void Start ()
    {
    }

    private RectTransform m_rectTransform;

    void Update ()
    {
        // Fetched on first use here, in GetValue and in Reset, because any of them may run first.
        if (m_rectTransform == null)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        if(!Input.GetMouseButton(0))
        {
            Vector2 localPos = m_rectTransform.anchoredPosition;

            // Snaps only when both axes lie in [-15, 15) with the default threshold; x = 10, y =
            // 20 stays put.
            if (localPos.x < SnapThreshold && localPos.x >= -SnapThreshold &&
                localPos.y < SnapThreshold && localPos.y >= -SnapThreshold)
            {
                localPos.x = 0;
                localPos.y = 0;
                m_rectTransform.anchoredPosition = localPos;
            }
        }
    }

    public Vector2 GetValue()
    {
        if (m_rectTransform == null)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        Vector2 pos = m_rectTransform.anchoredPosition;

        // Divides by the maximum travel, so x = 42 gives 0.5 and x = 120 clamps to 1.
        pos.x = Mathf.Clamp(pos.x / MaxX, -1, 1);
        pos.y = Mathf.Clamp(pos.y / MaxY, -1, 1);

        return pos;
    }

    public void Reset()
    {
        if (m_rectTransform == null)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        m_rectTransform.anchoredPosition = new Vector2(0, 0);
    }
}
