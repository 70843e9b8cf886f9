/*
 * Shows one VIP benefit: SetUp uses a zero-based index into m_sprites for the icon and adds one
 * for the text keys, so index 0 reads STR_VIP_BENEFIT_1 and STR_VIP_BENEFIT_DESC_1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialog_VIPBenefit : PTUIDialogBase
{
    #region serialized_variables

    [SerializeField]
    private PTTextMeshPro m_titleText;
    [SerializeField]
    private PTTextMeshPro m_descriptionText;
    [SerializeField]
    private Sprite[] m_sprites;
    [SerializeField]
    private Image m_icon;

    #endregion


    public void SetUp(int benefit)
    {
        m_icon.sprite = m_sprites[benefit];
        m_titleText.text = GameText.Get("STR_VIP_BENEFIT_" + (benefit + 1));
        m_descriptionText.text = GameText.Get("STR_VIP_BENEFIT_DESC_" + (benefit + 1));
    }


}
