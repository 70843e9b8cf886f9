using UnityEngine;

/// <summary>
/// Scroll list whose rows carry WargearTextureListEntry.
/// </summary>
public class UICustomizationTextureList : UICustomisationScrollList<WargearTextureListEntry>
{
}
