/*
 * Dialog that shows the localised text for a string id, or empty text when the id is null, and
 * appends any extra message as given, without localising it.
 */
using UnityEngine;

public class UIDialog_CurrencyMessage : PTUIDefaultDialog
{
    [SerializeField] private PTTextMeshPro m_textObject;

    public override void SetMessage(string strID, string extendedMsg)
    {
        if (strID == null)
        {
            m_textObject.text = string.Empty;
        }
        else
        {
            m_textObject.text = GameText.Get(strID);
        }

        if (extendedMsg != null)
        {
            m_textObject.text += extendedMsg;
        }
    }
}
