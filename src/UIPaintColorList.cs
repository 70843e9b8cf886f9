/*
 * Closes the generic scroll list over WargearColor so it can be attached as a component.
 */
using UnityEngine;

public class UIPaintColorList : UICustomisationScrollList<WargearColor>
{
}
