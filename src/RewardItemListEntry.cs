/*
 * Fills a list row's description label from a reward's instance data, picking the text by the
 * data's runtime type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardItemListEntry : MonoBehaviour
{
    public TextMeshProUGUI m_descriptionLabel;

    public RewardItemListEntry() {}

    public void ShowReward(RewardInstance reward)
    {
        RewardInstanceData rid = reward.GetInstanceData();
        // Reset to white first so that only item rewards end up with a quality colour.
        m_descriptionLabel.color = Color.white;
        if (rid != null)
        {
            // Checked in the order item, currency, consumable. Any other data type shows its type
            // name.
            RewardInstanceDataItem rdi = rid as RewardInstanceDataItem;
            RewardInstanceDataCurrency rdc = rid as RewardInstanceDataCurrency;
            RewardInstanceDataConsumable rdcon = rid as RewardInstanceDataConsumable;
            if (rdi!=null)
            {
                // Two lines of text: the localised name, then quality and gear score, for example
                // "<quality>, GS:250".
                m_descriptionLabel.text = GameText.Get(rdi.m_nameStringID) + "\n" + rdi.m_quality.ToString() + ", GS:" + rdi.m_gearScore;
                m_descriptionLabel.color = InventoryItem.GetQualityColor(rdi.m_quality);
            }
            else if (rdc != null)
            {
                m_descriptionLabel.text = GameText.GetCurrencyString(rdc.m_curType, rdc.m_count);
            }
            else if (rdcon != null)
            {
                GameDataConsumable gameDataConsumable = GameData.GetInstance().GetConsumables().Get(rdcon.m_consumable);
                // The name comes from the consumable's game data, with the count on a second line,
                // for example "x3".
                m_descriptionLabel.text = GameText.Get(gameDataConsumable.GetNameStringId()) + "\nx" + rdcon.m_count;
            }
            else
            {
                m_descriptionLabel.text = reward.GetInstanceData().GetType().ToString();
            }
        }
        else
        {
            // Without instance data, the reward's own type name is shown.
            m_descriptionLabel.text = reward.GetType().ToString() + "\n(not fully implemented)";
        }
    }
}
