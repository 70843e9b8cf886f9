/*
 * Closes the generic scroll list over WargearLiveryData so it can be attached as a component.
 */
using UnityEngine;

public class UICustomisationLiveryList : UICustomisationScrollList<WargearLiveryData>
{
}
