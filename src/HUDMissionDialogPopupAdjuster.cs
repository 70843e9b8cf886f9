/*
 * Toggles the dialogue box and resizes two line objects to match its state: 600 units wide when
 * the box is on and 100 when it is off, so the lines stretch or shrink with the box.
 */
using UnityEngine;

// ====================================================================================================
// class:
// ====================================================================================================
public class HUDMissionDialogPopupAdjuster : MonoBehaviour
{

    // ----------------------------------------
    // private exposed member variables:
    // ----------------------------------------
    [SerializeField]
    private GameObject m_dialogueEdge;

    [SerializeField]
    private GameObject m_line1;

    [SerializeField]
    private GameObject m_line2;

    [SerializeField]
    private GameObject m_dialogueBox;

    // ====================================================================================================
    // METHODS:
    // ====================================================================================================
    // ----------------------------------------
    // SetDialogueOn:
    // ----------------------------------------
    public void SetDialogueOn( bool on )
    {
        float width = 600;
		
		// Choose the desired size
        if (on)
        {
            m_dialogueBox.SetActive(true);            
        }
        else
        {
            width = 100;
            m_dialogueBox.SetActive(false);
        }

        // Change Line1&2
        RectTransform line1 = m_line1.GetComponent<RectTransform>();
        // The size is read, changed and written back because sizeDelta is a struct property and
        // cannot be edited in place.
        Vector2 line1Size = line1.sizeDelta;
        line1Size.x = width;
        line1.sizeDelta = line1Size;

        RectTransform line2 = m_line2.GetComponent<RectTransform>();
        Vector2 line2Size = line2.sizeDelta;
        line2Size.x = width;
        line2.sizeDelta = line2Size;                   
    }

}
