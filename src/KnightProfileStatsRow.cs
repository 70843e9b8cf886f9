/*
 * Holds the text fields of a stats row or header. Init writes each label only when both the field
 * and its new text are non-null, so a null argument keeps the template's existing text.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnightProfileStatsRow : MonoBehaviour
{
    public PTTextMeshPro m_text1;
    public PTTextMeshPro m_text2;
    public Image m_background;

    public void Init(string text1, string text2 = null, bool altBGCol = false)
    {
        if (m_text1 != null && text1 != null)
        {
            m_text1.text = text1;
        }

        if (m_text2 != null && text2 != null)
        {
            m_text2.text = text2;
        }
    }
}
