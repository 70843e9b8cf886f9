using UnityEngine;
using Rotorz.ReorderableList;

/// <summary>
/// Scroll list whose rows carry WargearColor.
/// </summary>
public class UIPaintColorList : UICustomisationScrollList<WargearColor>
{
}
