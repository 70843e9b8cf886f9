/*
 * Measures the combined local-space box of the active text and image items in ContentTransforms,
 * moves this object so that box's midpoint sits at its parent's origin, and can resize a bounds
 * image to cover the box. Update does one pass and then disables the component, so re-enabling it
 * is what triggers another fit; ExecuteInEditMode lets the same pass run in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class PTContentRectCenterer : MonoBehaviour
{
    [SerializeField] Transform[] ContentTransforms;

    void Update()
    {
        Extents extents = Update_TextBoxSizes();

        // Move to fit within the box
        Vector2 midpoint = (extents.max + extents.min) * 0.5f;


        // The bounds image is sized to the full span (40 in the example below) and placed at the
        // midpoint, so it covers content measured in the same local space.
        if (null != m_boundsImage)
        {
            RectTransform rectTransform = m_boundsImage.gameObject.GetComponent<RectTransform>();
            Vector2 sd = rectTransform.sizeDelta;
            sd.x = extents.max.x - extents.min.x;
            sd.y = extents.max.y - extents.min.y;
            rectTransform.sizeDelta = sd;
            m_boundsImage.gameObject.transform.localPosition = (extents.max + extents.min) * 0.5f;
        }


        // Example: items spanning x from 10 to 50 give a midpoint of 30, so this object ends up at
        // local x -30.
        transform.localPosition = -midpoint;

        this.enabled = false;
    }

    class Extents
    {
        public Vector2 min;
        public Vector2 max;
    }

    Extents Update_TextBoxSizes()
    {
        // Extents start inverted so the first item's edges replace them; if no active text or
        // image item is found, they stay inverted, min plus max sums to zero and the midpoint is
        // zero.
        Extents extents = new Extents();
        extents.max.x = float.MinValue;
        extents.max.y = float.MinValue;
        extents.min.x = float.MaxValue;
        extents.min.y = float.MaxValue;


        // Find up to 4 extents for the 4 corners, don't calculate area because there could be quite a lot of emptry space between some and not between others
        foreach (var t in ContentTransforms)
        {
            if (true == t.gameObject.activeSelf)
            {
                TextMeshProUGUI txt = t.GetComponent<TextMeshProUGUI>();
                if (null != txt)
                {
                    // Rebuilding the mesh first makes bounds reflect the current text before it is
                    // read.
                    txt.ForceMeshUpdate();

                    extents.max.x = Mathf.Max(extents.max.x, txt.transform.localPosition.x + txt.bounds.center.x + txt.bounds.extents.x);
                    extents.max.y = Mathf.Max(extents.max.y, txt.transform.localPosition.y + txt.bounds.center.y + txt.bounds.extents.y);
                    extents.min.x = Mathf.Min(extents.min.x, txt.transform.localPosition.x + txt.bounds.center.x - txt.bounds.extents.x);
                    extents.min.y = Mathf.Min(extents.min.y, txt.transform.localPosition.y + txt.bounds.center.y - txt.bounds.extents.y);
                }

                // An item with both a text and an image widens the extents by both; an image
                // counts as a box of sizeDelta centred on its local position.
                Image img = t.GetComponent<Image>();

                if (null != img)
                {
                    var rect = img.GetComponent<RectTransform>();

                    extents.max.x = Mathf.Max(extents.max.x, img.transform.localPosition.x + rect.sizeDelta.x / 2);
                    extents.max.y = Mathf.Max(extents.max.y, img.transform.localPosition.y + rect.sizeDelta.y / 2);
                    extents.min.x = Mathf.Min(extents.min.x, img.transform.localPosition.x - rect.sizeDelta.x / 2);
                    extents.min.y = Mathf.Min(extents.min.y, img.transform.localPosition.y - rect.sizeDelta.y / 2);
                }
            }
        }

        return extents;
    }

    float GetContainerWidth()
    {
        RectTransform rectTransform = this.transform.GetComponent<RectTransform>();
        var width = rectTransform.sizeDelta.x;
        return width;
    }

    [SerializeField] private GameObject m_boundsImage;
}
