using UnityEngine;
using Rotorz.ReorderableList;

/// <summary>
/// Scroll list whose rows carry WargearTextureListEntry.
/// </summary>
public class UICustomisationTextureList : UICustomisationScrollList<WargearTextureListEntry>
{
}
