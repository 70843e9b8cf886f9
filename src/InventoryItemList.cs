using UnityEngine;

public class InventoryItemList : MonoBehaviour
{
}
