using UnityEngine;

/// <summary>
/// Scroll list whose rows carry WargearTextureListEntry.
/// </summary>
public class UICustomisationTextureList : UICustomisationScrollList<WargearTextureListEntry>
{
}
