/*
 * Forwards a press on a loot list row to the open-salvage screen, passing the wargear and reward
 * entry components on the same object; either may be null.
 */
using UnityEngine;

public class LootItemListEntry : MonoBehaviour
{
    public LootItemListEntry()
    {
    }

    #region Methods-Public
    public void OnPressed()
    {
        WargearItemListEntry wargearListEntry = GetComponent<WargearItemListEntry>();
        RewardItemListEntry rewardEntry = GetComponent<RewardItemListEntry>();
        UIScreen_OpenSalvage.GetInstance().OnListItemPressed(wargearListEntry, rewardEntry);
    }
    #endregion
}
