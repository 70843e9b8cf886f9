/*
 * Serves slot sprites in four styles, each taken from its own inspector-assigned array and indexed
 * directly by the integer sub-type. An index outside an array's bounds throws rather than
 * returning null.
 */
using UnityEngine;

public class WargearIconList : MonoBehaviour
{
    [SerializeField] Sprite[] m_slotIcons;
    [SerializeField] Sprite[] m_slotCutouts;
    [SerializeField] Sprite[] m_slotSmalls;
    [SerializeField] Sprite[] m_slotSmallCutouts;

    public Sprite GetItemSlotIcon(int subType)
    {
        return m_slotIcons[subType];
    }

    public Sprite GetItemSlotCutout(int subType)
    {
        return m_slotCutouts[subType];
    }

    public Sprite GetItemSlotSmallIcon(int subType)
    {
        return m_slotSmalls[subType];
    }

    public Sprite GetItemSlotSmallCutout(int subType)
    {
        return m_slotSmallCutouts[subType];
    }
}
