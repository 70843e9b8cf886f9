/*
 * Shows an item's info text, forces a mesh update so its bounds are current, and sets the frame
 * height to the text height plus 32.
 */
using UnityEngine;

public class ItemInfoPanel : MonoBehaviour 
{
    public RectTransform    Frame;
    public PTTextMeshPro    BodyText;
    
    public void ShowItem(InventoryItem itm)
    {
        BodyText.text = itm.GetInfoPanelText();
        BodyText.ForceMeshUpdate();

        var size = Frame.sizeDelta;
        size.y = BodyText.bounds.size.y + 32.0f;
        Frame.sizeDelta = size;
    }
}
